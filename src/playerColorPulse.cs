using UnityEngine;

public class playerColorPulse : MonoBehaviour {

	/// <summary>
	/// Taken from the first local player in the first frame that player exists, and kept.
	/// </summary>
	public Color colorStart;
	public Color colorEnd = Color.black;
	public float duration = 5.0f;
	bool hasPlayerColor;
	
	// Update is called once per frame
	void Update(){
		if(!hasPlayerColor && Player.localPlayers != null && Player.localPlayers[0]){
			colorStart = Player.localPlayers[0].playerColor;
			hasPlayerColor = true;
		}
		// t goes from 0 to 1 and back over 2 * duration seconds.
		float t = Mathf.PingPong(Time.time, duration) / duration;
		renderer.material.color = Color.Lerp(colorStart, colorEnd, t);
	}
}
