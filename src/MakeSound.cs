/*
 * Holds tone settings: frequency, gain, their distance scales, a distance power and a wave type.
 */
using UnityEngine;

public class MakeSound : MonoBehaviour {
	
	public const int SINE = 0;
	public const int SQUARE = 1;
	public const int SAWTOOTH = 2;
	public const int WHITE_NOISE = 3;
	public const int TRIANGLE = 4;
	
	public float frequency;
	public float gain;
	public float gainDistanceScale;
	public float frequencyDistanceScale;
	public float distancePower;
	
	/// <summary>
	/// Set to one of the constants 0–4 above.
	/// </summary>
	public int waveType;
	
}
