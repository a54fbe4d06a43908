/*
 * Turns the object each physics step, always resetting x to 0: by default z grows by speed × 0.25
 * degrees; with spinDiffDirection y grows by that amount and z by two-thirds of it (0.25 and about
 * 0.167 at speed 1).
 */
using UnityEngine;

public class Spin : MonoBehaviour
{
		public float speed = 1.0f;
		public bool spinDiffDirection;

		// Use this for initialization
		void Start ()
		{
		}

		// Update is called once per frame
		void FixedUpdate ()
		{
				if (spinDiffDirection) {
						transform.rotation = Quaternion.Euler (new Vector3 (0, transform.rotation.eulerAngles.y + speed * 0.25f, transform.rotation.eulerAngles.z + speed / 1.5f * 0.25f));
				} else {
						transform.rotation = Quaternion.Euler (new Vector3 (0, 0, transform.rotation.eulerAngles.z + speed * 0.25f));
				}
		}
}
