/*
 * Spawns a ring of asteroids as children of this object, choosing a prefab at random for each one.
 * Each asteroid gets a jittered radius and speed, and a tangential starting velocity that matches
 * what Asteroid keeps up afterwards.
 */
using UnityEngine;

public class AsteroidBelt : MonoBehaviour {
	public GameObject asteroidPrefab1;
	public GameObject asteroidPrefab2;
	public GameObject asteroidPrefab3;
	public int numAsteroids;
	public int radius;
	public int thickness;
	public float velocityMagnitude;
	public float velocityVariation;

	private GameObject[] asteroids;

	private void Awake () {
		asteroids = new GameObject[numAsteroids];

		// The asteroids are spread evenly around the ring. For example, 8 asteroids gives 45
		// degrees between neighbours.
		float angleStep = 360f / numAsteroids;
		for (int i = 0; i < numAsteroids; i++) {
			// A radius anywhere within the belt's thickness.
			float r = radius + Random.Range(-thickness / 2f, thickness / 2f);
			// Sin and Cos take radians; angleStep is in degrees.
			float x = Mathf.Sin(i * angleStep * Mathf.Deg2Rad) * r;
			// Using Sin for x and Cos for y puts asteroid 0 at the top, (0, r), with later
			// asteroids following clockwise.
			float y = Mathf.Cos(i * angleStep * Mathf.Deg2Rad) * r;
			// The integer overload of Random.Range excludes its upper bound, so the result is 0, 1
			// or 2. Each prefab therefore has about a one-in-three chance.
			float type = Random.Range(0, 3);
			if (type == 0) {
				asteroids[i] = Instantiate(asteroidPrefab1) as GameObject;
			} else if (type == 1) {
				asteroids[i] = Instantiate(asteroidPrefab2) as GameObject;
			} else {
				asteroids[i] = Instantiate(asteroidPrefab3) as GameObject;
			}
			// Every prefab must carry an Asteroid component, because its orbit radius and target
			// speed are set here.
			Asteroid asteroid = asteroids[i].GetComponent<Asteroid>();
			asteroid.radius = r;
			asteroid.targetVelocityMagnitude = velocityMagnitude + Random.Range(-velocityVariation / 2f, velocityVariation / 2f);
			// The parent is set before localPosition so that (x, y) is measured from the belt's
			// own origin.
			asteroids[i].transform.parent = transform;
			asteroids[i].transform.localPosition = new Vector3(x, y, 0f);
			asteroids[i].rigidbody.angularVelocity = new Vector3(0f, 0f, Random.Range(0f, 2f));
			// This uses the same tangent formula as Asteroid.FixedUpdate, so the first frame
			// already moves along the orbit.
			asteroids[i].rigidbody.velocity = new Vector3(-y, x, 0f).normalized * asteroid.targetVelocityMagnitude;
		}
	}
}
