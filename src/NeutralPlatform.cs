using UnityEngine;

// only used for non-map scenes
// basically, we want the non-player ships that the other
// people can control, but not the host, to go on their own
public class NeutralPlatform : MonoBehaviour {
}
