/*
 * Drives a snake of rigidbodies linked by ConfigurableJoints from the head downward. Start walks
 * the chain once through connectedBody and caches joints, segments and bodies in matching order.
 * configureSegments writes each joint's limit, target rotation and drive spring from the current
 * state, and FixedUpdate reruns it whenever state differs from oldState. A static list of
 * hydra-owned snakes lets resetAllSnakes return every one to RESTING, and an optional coroutine
 * wiggles resting segments.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Snake : MonoBehaviour {

	// "public" and "local" to the MultiHydra; namely positions and velocity and rotation
	public SnakeState state;
	public SnakeState oldState; // copied locally

	// instance
	public float targetRotation0;
	public float targetRotation1;
	public float targetRotation2;
	public float rotationLimit;
	public float limitDropOff;
	public float rotationDropOff0;
	public float rotationDropOff1;
	public float rotationDropOff2;
	public float spring;
	public float motorForce0;
	public float motorForce1;
	public float motorForce2;
	public float motorForceDropOff0 = 1f;
	public float motorForceDropOff1 = 1f;
	public float motorForceDropOff2 = 1f;
	public bool isLeft;
	public bool wiggleWhileResting;
	public bool isMulti;

	// evil zone of doom (omg an actual body of water)
	public GameObject deathThing;

	// parts
	public GameObject head;

	List<SnakeSegment> segments = new List<SnakeSegment>();
	List<ConfigurableJoint> joints = new List<ConfigurableJoint>();
	List<Rigidbody> rigidbodies = new List<Rigidbody>();
	
	// cache values
	Vector3 up;
	Vector3 zero = Vector3.zero;
	Transform trans;

	static List<Snake> allSnakes = new List<Snake>();

	void Awake() {
		// Only snakes under a Hydra join the static list used by resetAllSnakes; each leaves it when
		// destroyed.
		if(transform.parent.GetComponent<Hydra>()) {
			allSnakes.Add(this);
		}
	}

	void OnDestroy() {
		allSnakes.Remove(this);
	}
	
	// Use this for initialization
	void Start () {
		trans = transform;

		up = transform.up;
		
		// The walk stops at the first body without a ConfigurableJoint, so index i in all three
		// lists is the same segment, head first.
		Rigidbody rb = head.rigidbody;
		while(rb != null) {
			ConfigurableJoint joint = rb.GetComponent<ConfigurableJoint>();
			if(joint == null) {
				break;
			}

			joints.Add(joint);
			segments.Add(joint.GetComponent<SnakeSegment>());
			rigidbodies.Add(joint.rigidbody);
			rb = joint.connectedBody;
		}
		configureSegments();

		if(wiggleWhileResting) {
			StartCoroutine(wiggle());
		}
	}
	
	public IEnumerator wiggle() {
		// Runs until a GameController exists and reports game over; with no controller it keeps
		// looping.
		while(!GameController.instance || !GameController.instance.gameOver) {
			int segmentCount = segments.Count;
			for(int i = 0; i < segmentCount; i++) {
				SnakeSegment segment = segments[i];
				ConfigurableJoint joint = joints[i];

				// Outside RESTING the segment is skipped but the wait still happens, so the wiggle
				// keeps its pace.
				if(state == SnakeState.RESTING) {
					if(segment.wiggleState) {
						joint.targetRotation = Quaternion.Euler(0, 0, segment.targetRotation);
					} else {
						joint.targetRotation = Quaternion.Euler(0, 0, -segment.targetRotation);
					}
					segment.wiggleState = !segment.wiggleState;
				}
				// rotates one at a time, which looks nice
				yield return new WaitForSeconds(Random.Range(0.1f, 0.5f));
			}
			yield return new WaitForSeconds(Random.Range(0.1f, 0.5f));
		}
	}
	
	void FixedUpdate () {
		// oldState is updated after configuring, so one change of state reconfigures on the next
		// physics step only.
		if(state != oldState) {
			configureSegments();
			oldState = state;
		}
		if(!wiggleWhileResting && isMulti) {
			Vector3 headPos = trans.position;
			for(int j = segments.Count, i = 0; i < j; i++) {
				// Segments that cross the line along up through this transform have their velocity
				// zeroed each step.
				if(isLeft != isPointLeft(up, segments[i].trans.position, headPos)) { // opposite side, kill it
					rigidbodies[i].velocity = zero;
				}
			}
		}
	}

	public void configureSegments() {
		if(!head) {
			return;
		}

		// Local copies let the drop-off compound down the chain without touching the fields; e.g.
		// limit 30 with limitDropOff 0.5 gives 30, 15, 7.5.
		float rotationLimit = this.rotationLimit;
		
		float targetRotation = targetRotation0;
		float motorForce = motorForce0;
		if(state == SnakeState.ABOUT_TO_ATTACK) {
			targetRotation = targetRotation1;
			motorForce = motorForce1;
		}
		if(state == SnakeState.ATTACKING) {
			targetRotation = targetRotation2;
			motorForce = motorForce2;
		}
		
		for(int j = segments.Count, i = 0; i < j; i++) {
			SnakeSegment segment = segments[i];
			ConfigurableJoint joint = joints[i];

			SoftJointLimit sjl = joint.angularZLimit;
			sjl.limit = rotationLimit;
			sjl.spring = spring;
			joint.angularZLimit = sjl;
			rotationLimit *= limitDropOff;

			joint.targetRotation = Quaternion.AngleAxis(targetRotation, Vector3.forward);
			segment.targetRotation = targetRotation; // we use the target rotation to set the angle of the mesh

			JointDrive drive = joint.angularYZDrive;
			drive.positionSpring = motorForce;
			joint.angularYZDrive = drive;

			// Target rotation and motor force shrink by the current state's drop-off before the
			// next segment.
			if(state == SnakeState.RESTING) { // bad idea to compare against actual enums
				targetRotation *= rotationDropOff0;
				motorForce *= motorForceDropOff0;
			} else if(state == SnakeState.ABOUT_TO_ATTACK) {
				targetRotation *= rotationDropOff1;
				motorForce *= motorForceDropOff1;
			} else if(state == SnakeState.ATTACKING) {
				targetRotation *= rotationDropOff2;
				motorForce *= motorForceDropOff2;
			}

			
		}
	}
	
	public static void resetAllSnakes() {
		if(allSnakes != null && allSnakes.Count > 0) {
			foreach(Snake snake in allSnakes) {
				snake.state = SnakeState.RESTING;
				snake.configureSegments();
			}
		}
	}

	/// <summary>
	/// Sign of the 2D cross product of v and p1 - p2; e.g. v (0,1) and difference (-1,0) give 1, so
	/// left. Lengths scale the value but never its sign.
	/// </summary>
	public bool isPointLeft(Vector2 v, Vector2 p1, Vector2 p2) { // actually accounts for lines of different magnitudes, neat!
		return (v.x * (p1.y - p2.y) - v.y * (p1.x - p2.x)) > 0f;
	}
}
