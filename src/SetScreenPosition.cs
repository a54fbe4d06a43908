using UnityEngine;

public class SetScreenPosition : MonoBehaviour {

	public Camera camera;
	public Vector3 relativeToBottomLeft;
	public Vector3 relativeToBottomRight;
	public bool useRight;
	private Vector2 cornerPosition;


	void LateUpdate() {
        
        if (!useRight) {
            // The view's half-height is orthographicSize and its half-width is aspect times that.
            // With size 5 and aspect 1.6, bottom-left is (-8, -5) before the offset.
            cornerPosition.x = -camera.aspect * camera.orthographicSize + relativeToBottomLeft.x;
            cornerPosition.y = -camera.orthographicSize + relativeToBottomLeft.y;
        } else {
            cornerPosition.x = camera.aspect * camera.orthographicSize - relativeToBottomRight.x;
            cornerPosition.y = -camera.orthographicSize + relativeToBottomRight.y;
        }
		// cornerPosition is a Vector2, so z becomes 0. Corners assume the camera sits at the origin.
		transform.position = cornerPosition;
	}
}
