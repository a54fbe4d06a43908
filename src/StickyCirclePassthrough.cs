/*
 * Sets up a touchable circle once the first local player exists, then drives its hair fade and eye
 * animation. On the metaball path it needs shader level 30 or above, and neither
 * GameController.instance nor the first player can be flagged useShitRenderer. That path registers
 * a Ball and the Quad child with the player's metaballRenderer. Otherwise it hides the Quad and
 * swaps in vertex materials. A touch by a player or hook wakes the circle, either directly or
 * through its NodeCluster, and waking starts a blink loop.
 */
using UnityEngine;
using System.Collections;

public class StickyCirclePassthrough : MonoBehaviour {

	/// <summary>
	/// Set only on the metaball path, taken from the first local player.
	/// </summary>
	MetaballRenderer metaballRenderer;
	Ball ball;
	public Material metaballTexture;
	public Material plainTexture;
	
	Material circleHairMaterial1;
	Material circleHairMaterial2;
	Material circleHairMaterial3;
	Material circleHairMaterial4;
	GameObject circleHair1;
	GameObject circleHair2;
	GameObject circleHair3;
	GameObject circleHair4;
	
	float originalHairFade1;
	float originalHairFade2;
	float originalHairFade3;
	float originalHairFade4;
	
	/// <summary>
	/// When set, touches are passed to cluster.wakeUp instead of this object's own wakeUp.
	/// </summary>
	public NodeCluster cluster;
	
	public SpriteRenderer leftEyeRenderer;
	public SpriteRenderer rightEyeRenderer;
	public Sprite sleepingEye;
	public Sprite awakeEye;
	public Sprite beingTouchedEyes;
	public ParticleSystem sleepParticles;	
	/// <summary>
	/// Set by wakeUp and never cleared in this class. It blocks repeat wake-ups and keeps
	/// doBlinking looping.
	/// </summary>
	bool awake;
	
	/// <summary>
	/// -1 means no length yet. A length set before setup is applied at the end of setup.
	/// </summary>
	public float hairLength = -1;
	
	bool doOnce = true;
	void Update ()
	{
		// Setup runs once, on the first frame where the first local player exists.
		if(doOnce && Player.localPlayers != null && Player.localPlayers[0] != null){
			doOnce = false;
			circleHair1 = transform.FindChild("PassthroughCircleHair").gameObject;
			circleHair2 = transform.FindChild("PassthroughCircleHair2").gameObject;
			circleHair3 = transform.FindChild("PassthroughCircleHair3").gameObject;
			circleHair4 = transform.FindChild("PassthroughCircleHair4").gameObject;
			
			if(SystemInfo.graphicsShaderLevel >= 30 && (!GameController.instance || !GameController.instance.useShitRenderer) && Player.localPlayers[0] && !Player.localPlayers[0].useShitRenderer){
				metaballRenderer = Player.localPlayers[0].metaballRenderer;
				
				// The cast requires the collider to be a SphereCollider. The ball is 10% larger
				// than it, so radius 2 gives 2.2.
				ball = new Ball(this.gameObject, ((SphereCollider)collider).radius * 1.1f);
				metaballRenderer.addBall(ball);
				metaballRenderer.addQuad(transform.FindChild("Quad").gameObject);
				transform.FindChild("Quad").gameObject.SetActive(true);
				
				if(transform.FindChild("PassthroughCircleHair").GetComponent<CircleHairQuad>()){
					// Both paths build 5.2 by 5.2 hair meshes, with 1 segment here and 7 on the
					// other path. The first hair's component type decides the type used for all
					// four.
					transform.FindChild("PassthroughCircleHair").GetComponent<CircleHairQuad>().updateMesh(5.2f, 5.2f, 1, 1);
					transform.FindChild("PassthroughCircleHair2").GetComponent<CircleHairQuad>().updateMesh(5.2f, 5.2f, 1, 1);
					transform.FindChild("PassthroughCircleHair3").GetComponent<CircleHairQuad>().updateMesh(5.2f, 5.2f, 1, 1);
					transform.FindChild("PassthroughCircleHair4").GetComponent<CircleHairQuad>().updateMesh(5.2f, 5.2f, 1, 1);
				}else{
					transform.FindChild("PassthroughCircleHair").GetComponent<CircleHairQuadInstance>().updateMesh(5.2f, 5.2f, 1, 1);
					transform.FindChild("PassthroughCircleHair2").GetComponent<CircleHairQuadInstance>().updateMesh(5.2f, 5.2f, 1, 1);
					transform.FindChild("PassthroughCircleHair3").GetComponent<CircleHairQuadInstance>().updateMesh(5.2f, 5.2f, 1, 1);
					transform.FindChild("PassthroughCircleHair4").GetComponent<CircleHairQuadInstance>().updateMesh(5.2f, 5.2f, 1, 1);
				}
				
				// The two paths place TextureCircle at different local depths: z 40 here and z -1
				// on the other path.
				transform.FindChild("TextureCircle").transform.localPosition = new Vector3(0,0,40);
			}else{
				transform.FindChild("Quad").gameObject.SetActive(false);
				
				if(transform.FindChild("PassthroughCircleHair").GetComponent<CircleHairQuad>()){
					transform.FindChild("PassthroughCircleHair").GetComponent<CircleHairQuad>().updateMesh(5.2f, 5.2f, 7, 7);
					transform.FindChild("PassthroughCircleHair2").GetComponent<CircleHairQuad>().updateMesh(5.2f, 5.2f, 7, 7);
					transform.FindChild("PassthroughCircleHair3").GetComponent<CircleHairQuad>().updateMesh(5.2f, 5.2f, 7, 7);
					transform.FindChild("PassthroughCircleHair4").GetComponent<CircleHairQuad>().updateMesh(5.2f, 5.2f, 7, 7);
				}else{
					transform.FindChild("PassthroughCircleHair").GetComponent<CircleHairQuadInstance>().updateMesh(5.2f, 5.2f, 7, 7);
					transform.FindChild("PassthroughCircleHair2").GetComponent<CircleHairQuadInstance>().updateMesh(5.2f, 5.2f, 7, 7);
					transform.FindChild("PassthroughCircleHair3").GetComponent<CircleHairQuadInstance>().updateMesh(5.2f, 5.2f, 7, 7);
					transform.FindChild("PassthroughCircleHair4").GetComponent<CircleHairQuadInstance>().updateMesh(5.2f, 5.2f, 7, 7);
				}
				
				// If the first hair's material is named CircleHair, all four get the short vertex
				// set; otherwise they get the long set. Each hair gets its own numbered material.
				if(transform.FindChild("PassthroughCircleHair").renderer.sharedMaterial.name == "CircleHair"){
					transform.FindChild("PassthroughCircleHair").renderer.sharedMaterial = Resources.Load("Materials/CircleHairVertex") as Material;
					transform.FindChild("PassthroughCircleHair2").renderer.sharedMaterial = Resources.Load("Materials/CircleHairVertex2") as Material;
					transform.FindChild("PassthroughCircleHair3").renderer.sharedMaterial = Resources.Load("Materials/CircleHairVertex3") as Material;
					transform.FindChild("PassthroughCircleHair4").renderer.sharedMaterial = Resources.Load("Materials/CircleHairVertex4") as Material;
				}else{
					transform.FindChild("PassthroughCircleHair").renderer.sharedMaterial = Resources.Load("Materials/CircleHairLongVertex") as Material;
					transform.FindChild("PassthroughCircleHair2").renderer.sharedMaterial = Resources.Load("Materials/CircleHairLongVertex2") as Material;
					transform.FindChild("PassthroughCircleHair3").renderer.sharedMaterial = Resources.Load("Materials/CircleHairLongVertex3") as Material;
					transform.FindChild("PassthroughCircleHair4").renderer.sharedMaterial = Resources.Load("Materials/CircleHairLongVertex4") as Material;
				}
				
				transform.FindChild("TextureCircle").transform.localPosition = new Vector3(0,0,-1);
			}

			// Copies are taken after any material swap, so they copy the chosen material and fade
			// changes stay on this object.
			circleHairMaterial1 = circleHair1.renderer.material;
			circleHairMaterial2 = circleHair2.renderer.material;
			circleHairMaterial3 = circleHair3.renderer.material;
			circleHairMaterial4 = circleHair4.renderer.material;
			originalHairFade1 = circleHairMaterial1.GetFloat("fade");
			originalHairFade2 = circleHairMaterial2.GetFloat("fade");
			originalHairFade3 = circleHairMaterial3.GetFloat("fade");
			originalHairFade4 = circleHairMaterial4.GetFloat("fade");
			if(hairLength != -1){
				setHairLength(hairLength);
			}
		}
	}

	void OnTriggerEnter(Collider collider){
		// Only the four player and hook tags react. The right eye is assumed present whenever the
		// left one is.
		if(collider.tag == "Player" || collider.tag == "Hook" || collider.tag == "Other Player" || collider.tag == "Other Hook"){
			if(leftEyeRenderer){
				leftEyeRenderer.sprite = beingTouchedEyes;
				rightEyeRenderer.sprite = beingTouchedEyes;
			}
			if(cluster){
				cluster.wakeUp(this);
			}else{
				StartCoroutine(wakeUp(0));
			}
		}
	}
	
	/// <summary>
	/// As a coroutine, each exit sets both eyes to the awake sprite 0.3 s later, which lets
	/// doBlinking change them again.
	/// </summary>
	IEnumerator OnTriggerExit(Collider collider){
		yield return new WaitForSeconds(.3f);
		
		if(leftEyeRenderer){
			leftEyeRenderer.sprite = awakeEye;
			rightEyeRenderer.sprite = awakeEye;
		}
	}
	public void setHairLength(float length){
		hairLength = length;
		if(circleHairMaterial1 == null){
			return;
		}
		// Fade is the original times 4 - 4 × length: length 0.75 keeps the original, 1 gives 0,
		// and 0.5 doubles it.
		circleHairMaterial1.SetFloat("fade", originalHairFade1*(4-(4*hairLength)));
		circleHairMaterial2.SetFloat("fade", originalHairFade2*(4-(4*hairLength)));
		circleHairMaterial3.SetFloat("fade", originalHairFade3*(4-(4*hairLength)));
		circleHairMaterial4.SetFloat("fade", originalHairFade4*(4-(4*hairLength)));
		// Length 0 or less hides all four hairs. The first hair's active state stands for all
		// four.
		if(length <= 0 && circleHair1.activeSelf){
			circleHair1.SetActive(false);
			circleHair2.SetActive(false);
			circleHair3.SetActive(false);
			circleHair4.SetActive(false);
		}else if(length > 0 && !circleHair1.activeSelf){
			circleHair1.SetActive(true);
			circleHair2.SetActive(true);
			circleHair3.SetActive(true);
			circleHair4.SetActive(true);
		}
	}
	
	/// <summary>
	/// ball is set only when setup took the metaball path; otherwise there is no ball to hide.
	/// </summary>
	public void goAway(){
		if(ball != null) ball.disabled = true;
	}
	
	/// <summary>
	/// Eyes stay open for a random 1.5 to 2.5 s, then closed for 0.3 s, repeating while awake.
	/// Neither step replaces the touched sprite.
	/// </summary>
	public IEnumerator doBlinking(){
		while(awake){
			if(leftEyeRenderer && leftEyeRenderer.sprite != beingTouchedEyes){
				leftEyeRenderer.sprite = awakeEye;
				rightEyeRenderer.sprite = awakeEye;
			}
			yield return new WaitForSeconds(Random.Range(1.5f, 2.5f));
			if(leftEyeRenderer && leftEyeRenderer.sprite != beingTouchedEyes){
				leftEyeRenderer.sprite = sleepingEye;
				rightEyeRenderer.sprite = sleepingEye;
			}
			yield return new WaitForSeconds(.3f);
		}
	}
	
	/// <summary>
	/// awake is set before the delay, so a second call during the wait exits at once and only one
	/// blink loop starts.
	/// </summary>
	public IEnumerator wakeUp(float delay){
		if(awake){
			yield break;
		}
		awake = true;
		if(sleepParticles){
			sleepParticles.enableEmission = false; 
		}
		yield return new WaitForSeconds(delay);
		StartCoroutine(doBlinking());
	}
}
