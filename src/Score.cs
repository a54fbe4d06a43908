/*
 * When a Player or Other Player collider enters, the child GoalSprite's spin speeds up for four
 * seconds as original × (1 + curve(t/4) × 30).
 */
using UnityEngine;

public class Score : MonoBehaviour {
	
	public AnimationCurve speedCurve;
	float originalSpeed;
	float lastScoreTime = 0;
	Spin spin;

	public void Start(){
		spin = transform.FindChild("GoalSprite").GetComponent<Spin>();
		originalSpeed = spin.speed;
	}

	public void FixedUpdate(){
		float timeSinceLastScore = Time.time - lastScoreTime;
		// lastScoreTime 0 means no score yet; e.g. a curve value of 0.5 gives 16 times the
		// original speed.
		if(spin != null && lastScoreTime != 0 && timeSinceLastScore < 4){
			spin.speed = originalSpeed * (1 + speedCurve.Evaluate(timeSinceLastScore/4)*30);
		}
	}
	
	public void OnTriggerEnter(Collider collider)
	{
		if (collider.tag == "Player" || collider.tag == "Other Player") {
			lastScoreTime = Time.time;
		}
	}
}
