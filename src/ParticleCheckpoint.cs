/*
 * Activates a checkpoint the first time a Player-tagged collider enters its trigger, or at Start,
 * without sound, when startActivated is set. Activation plays audio unless suppressed and swaps
 * the before and after textures. It also replaces the idle particles with post-contact and burst
 * particles coloured from this object's material.
 */
using UnityEngine;

public class ParticleCheckpoint : MonoBehaviour {

	public ParticleSystem burstParticles;
	public ParticleSystem[] swirlySystem;
	public ParticleSystem defaultParticles;
	public GameObject beforeTexture;
	public GameObject afterTexture;
	public ParticleSystem afterContactDefaultParticles;

	public bool startActivated = false;

	private float turnOffWindZeroTime;
	public float turnOffWindDelaySeconds = 1.0f;

	private float turnonWindZeroTime;
	public float turnOnWindDelaySeconds = 1.0f;
	private GameObject playerWindZone;
	private bool shouldTurnOffSoon;
	private bool shouldTurnOnSoon;

	private bool hasHitFirstTrigger = false;

	public void Start() {
		if (afterTexture) {
			afterTexture.SetActive(false);
		}
		playerWindZone = GameObject.Find("playerWindZone");

		if (startActivated) {
			activateCheckpoint(false);
		}
	}

	public void activateCheckpoint(bool playSound = true) {
		if (playSound) {
			MasterAudio.FireCustomEvent("Checkpoint Activated");
		}

		// Textures swap only when both are assigned; Start has already hidden afterTexture if it
		// is set.
		if (afterTexture && beforeTexture) {
			afterTexture.SetActive(true);
			beforeTexture.SetActive(false);
		}

		// Stops OnTriggerEnter from activating this checkpoint a second time.
		hasHitFirstTrigger = true;

		afterContactDefaultParticles.startColor = collider.gameObject.renderer.material.color;
		afterContactDefaultParticles.Play();
		defaultParticles.Stop();
		
		burstParticles.startColor = collider.gameObject.renderer.material.color;
		burstParticles.Play();
		playerWindZone = null;
	}
	
	public void OnTriggerEnter(Collider collider) {
		if (collider.tag == "Player" && !hasHitFirstTrigger) {
			// The player keeps a reference to this checkpoint's burst particles.
			collider.GetComponent<Player>().lastCollidedCheckpointParticleSystem = burstParticles;
			activateCheckpoint();
		}
	}
	
	public void Update() {
		return;
	}
}
