/*
 * Holds inspector-set offset and look-ahead values; it has no methods.
 */
using UnityEngine;

public class CameraTarget : MonoBehaviour {

  public float heightOffset = 0;
  public float distanceModifier = 1f;

  public float velocityLookAhead = 0.15f;
  public Vector2 maxLookAhead = new Vector2(3,3);
}
