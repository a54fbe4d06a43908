/*
 * Per-level inspector settings: three times with their text forms, a next-level name and a fade-in
 * curve.
 */
using UnityEngine;

public class LevelProperties : MonoBehaviour {

	public float time1;
	public float time2;
	public float time3;
	string loadedLevelName;
	public string nextLevelName;
	public string stringTime1;
	public string stringTime2;
	public string stringTime3;
	
	public AnimationCurve fadeIn;
}
