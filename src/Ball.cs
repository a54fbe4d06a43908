/*
 * A plain snapshot of a GameObject's position, velocity, color and scaled radius. The snapshot is
 * refreshed by update(), which marks the Ball disabled once its transform is gone.
 */
using UnityEngine;

public class Ball {
    public GameObject ob;
    private Transform transform;
    private Rigidbody rigidbody;
    private Material material;
    public Vector3 position;
    public Vector3 velocity;
    public Color color;
    public float radius;
    public bool disabled;
	public bool shouldUpdateColor = true;

    private bool hasMaterial;
    private bool hasRigidbody;
    
    public Ball(GameObject o, float r) {
        ob = o;
        transform = ob.transform;
        // The radius is scaled by the x scale only. For example, r 0.5 on an object scaled by 2
        // gives 1.
        radius = r * transform.localScale.x;
        if (ob.renderer) {
            material = ob.renderer.material;
            color = material.GetColor("_Color");
        }
        rigidbody = ob.rigidbody;
        // This runs before hasMaterial and hasRigidbody are set. So the first call records only
        // the position, and velocity stays zero until the next update().
        update();
        shouldUpdateColor = true;
        
        if (material) {
            hasMaterial = true;
        }
        if (rigidbody) {
            hasRigidbody = true;
        }
    }

    public void update() {
        // Unity's null comparison also holds after the object has been destroyed, which stops
        // further reads.
        if (transform == null) {
            disabled = true;
            return;
        } else {
			position = transform.position;
        }
        if (hasMaterial) {
            color = material.GetColor("_Color");
        }
        if (hasRigidbody) {
            velocity = rigidbody.velocity;
        }
    }
}
