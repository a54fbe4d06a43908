/*
 * Segment data holder that caches its own Transform in trans when Start runs.
 */
using UnityEngine;

public class SnakeSegment : MonoBehaviour
{
	public bool isHead;
	Snake snake;
	private ConfigurableJoint joint;
	private JointDrive drive;
	public bool wiggleState;
	public float targetRotation;
	
	public Transform trans;

	void Start ()
	{
		trans = transform;
	}
}
