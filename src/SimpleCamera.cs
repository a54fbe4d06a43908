using UnityEngine;

public class SimpleCamera : MonoBehaviour {
		
	private Vector3 position;
	
	// Update is called once per frame
	void Update () {
			if (Player.localPlayers != null) {
			// Follows the first local player from 10 units back along -z. An empty non-null array
			// throws here.
			Camera.main.transform.position = Player.localPlayers[0].transform.position - Vector3.forward * 10;
		}
	}
}
