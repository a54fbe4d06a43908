using UnityEngine;

public class FinalBurstWhenAllRocksLightUp : MonoBehaviour {

    public SpriteRenderer[] rockSprites;
    public ParticleSystem finalBurstParticles0;
    public ParticleSystem finalBurstParticles1;
    private bool hasAlreadyFinalBurst;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
        // if Any rock is not lit up, do not go on
        bool anyRockUnlit = false;
	    // The flag turns true at the first sprite whose renderer is disabled. The burst runs only
	    // when none is disabled.
	    for (int i = 0; i < rockSprites.Length; i++) {
            if (anyRockUnlit) break;
            if (!rockSprites[i].renderer.enabled) anyRockUnlit = true;
        }

        //if they are all lit up, the awaken ritual has started
        if (!anyRockUnlit && !hasAlreadyFinalBurst) {
            MasterAudio.FireCustomEvent("Final light up rock");
            // This makes the burst fire once per scene.
            hasAlreadyFinalBurst = true;
            finalBurstParticles0.Play();
            finalBurstParticles1.Play();
        }
	}
}
