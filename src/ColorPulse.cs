/*
 * Pulses the material colour between two colours each frame, optionally taking the start colour
 * from the first local player and passing it to any attached particle system.
 */
using UnityEngine;

public class ColorPulse : MonoBehaviour {
	public Color colorStart = Color.white;
	public Color colorEnd = Color.black;
	public float duration = 5.0F;
  public bool usePlayerColor = false;

  private ParticleSystem ps;

  void Start() {
    ps = GetComponent<ParticleSystem>();
  }

	void Update() {
    if (usePlayerColor && Player.localPlayers != null && Player.localPlayers[0]) {
      colorStart = Player.localPlayers[0].playerColor;
    }

    if (ps) {
      ps.startColor = colorStart;
    }

		// PingPong rises then falls over duration: with duration 5, at time 7 it gives 3, so lerp
		// is 0.6.
		float lerp = Mathf.PingPong(Time.time, duration) / duration;
		renderer.material.color = Color.Lerp(colorStart, colorEnd, lerp);
	}
}
