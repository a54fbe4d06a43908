using UnityEngine;

public class playerColorPulse : MonoBehaviour {

	/// <summary>
	/// The field initializer runs when the component is created, so localPlayers must already hold
	/// a player by then.
	/// </summary>
	public Color colorStart = Player.localPlayers[0].playerColor;
	public Color colorEnd = Color.black;
	public float duration = 5.0f;
	
	// Update is called once per frame
	void Update(){
		// t goes from 0 to 1 and back over 2 * duration seconds.
		float t = Mathf.PingPong(Time.time, duration) / duration;
		renderer.material.color = Color.Lerp(colorStart, colorEnd, t);
	}
}
