using UnityEngine;

public class storyTextFade : MonoBehaviour
{

		public Color colorStart = Color.white;
		public Color colorEnd = Color.black;
		float duration = 1.0f;

		// Use this for initialization
		void Start ()
		{
	
		}
	
		// Update is called once per frame
		void Update ()
		{
		
				// A full fade and back takes 2 seconds. renderer.material gives this object its
				// own material copy.
				float t = Mathf.PingPong (Time.time, duration) / duration;
				renderer.material.color = Color.Lerp (colorStart, colorEnd, t);
		}
}
