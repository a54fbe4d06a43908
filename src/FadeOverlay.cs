/*
 * Keeps a four-vertex cover mesh black, or fully transparent when reversed, until an object tagged
 * as a player enters the trigger. The first such entry hands the listed ground pieces to physics
 * and starts a coroutine that fades the cover's vertex alpha in two stages, one step per frame.
 */
using UnityEngine;
using System.Collections;

public class FadeOverlay : MonoBehaviour {
	public float fadeSpeed = 0.04f;
	public Rigidbody[] groundPieces;
	public MeshFilter cover;
	public bool reverseFade = false;
	private bool alreadyDone = false;
	/// <summary>
	/// Holds one colour per cover vertex; indices 1 and 3 fade first, then 0 and 2.
	/// </summary>
	private Color[] colors = new Color[4];


	void Start () {
		for (int i = 0; i < 4; i++){
			if(reverseFade){
				colors[i] = new Color(0,0,0,0);
			}else{
				colors[i] = Color.black;
			}

		}
		cover.mesh.colors = colors;
	}
	
	void OnTriggerEnter(Collider collider){
		if(collider.tag != "Player" && collider.tag != "Other Player"){return;}
		if(!alreadyDone){
			alreadyDone = true;
			for (int j = 0; j < groundPieces.Length; j++){
				groundPieces[j].isKinematic = false;
				groundPieces[j].WakeUp();
			}
			StartCoroutine(fadeCover());
		}
	}

	IEnumerator fadeCover(){
		int reverseInt = -1;
		int limit = 0;
		if(reverseFade){
			reverseInt = 1;
			limit = 1;
		}
		// Each pass moves alpha by fadeSpeed toward limit and clamps at it, so the loop ends
		// exactly on the limit; going from 1 to 0 at 0.04 takes 25 frames.
		while(!(colors[1].a == limit && colors[3].a == limit)){
			if(reverseFade){
				colors[1].a = Mathf.Min(colors[1].a + fadeSpeed * reverseInt, limit);
				colors[3].a = Mathf.Min(colors[3].a + fadeSpeed * reverseInt, limit);
			}else{
				colors[1].a = Mathf.Max(colors[1].a + fadeSpeed * reverseInt, limit);
				colors[3].a = Mathf.Max(colors[3].a + fadeSpeed * reverseInt, limit);
			}
			cover.mesh.colors = colors;
			yield return new WaitForEndOfFrame();
		}

		while(!(colors[1].a == limit && colors[2].a == limit)){
			if(reverseFade){
				colors[0].a = Mathf.Min(colors[0].a + fadeSpeed * reverseInt, limit);
				colors[2].a = Mathf.Min(colors[2].a + fadeSpeed * reverseInt, limit);
			}else{
				colors[0].a = Mathf.Max(colors[0].a + fadeSpeed * reverseInt, limit);
				colors[2].a = Mathf.Max(colors[2].a + fadeSpeed * reverseInt, limit);
			}
			cover.mesh.colors = colors;
			yield return new WaitForEndOfFrame();
		}

	}
}
