/*
 * Sets up four child hair meshes once local players exist, then scales their shader fade from a
 * stored hair length. On the first Update after Player.localPlayers is set, it chooses segment
 * counts, rebuilds each hair mesh, takes per-renderer material copies and records their starting
 * fade. On low shader levels it also swaps in a vertex shader. setHairLength only stores its value
 * until that setup has run.
 */
using UnityEngine;

public class StickyCircle : MonoBehaviour {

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
	
	bool doOnce = true;
	public float hairLength = -1;
	
	public virtual void Update () {
		if(doOnce && Player.localPlayers != null){
			doOnce = false;
			circleHair1 = transform.FindChild("CircleHair").gameObject;
			circleHair2 = transform.FindChild("CircleHair2").gameObject;
			circleHair3 = transform.FindChild("CircleHair3").gameObject;
			circleHair4 = transform.FindChild("CircleHair4").gameObject;
			int segs = 1;
			int hairSegs = 1;
			
			// Below shader level 30, meshes get 7 segments instead of 1 and all four hairs use
			// CircleHairVertex. Setting the shader on sharedMaterial changes it for every user of
			// that material.
			if(SystemInfo.graphicsShaderLevel < 30){
				segs = 7;
				hairSegs = 7;
				
				circleHair1.renderer.sharedMaterial.shader = Resources.Load("Materials/CircleHairVertex") as Shader;
				circleHair2.renderer.sharedMaterial.shader = Resources.Load("Materials/CircleHairVertex") as Shader;
				circleHair3.renderer.sharedMaterial.shader = Resources.Load("Materials/CircleHairVertex") as Shader;
				circleHair4.renderer.sharedMaterial.shader = Resources.Load("Materials/CircleHairVertex") as Shader;
			}
			
			// Width and height come from the first hair and are applied to all four. The first
			// hair's component type decides which type is used for the other three.
			if(circleHair1.GetComponent<CircleHairQuad>()){
				float width = circleHair1.GetComponent<CircleHairQuad>().width;
				float height = circleHair1.GetComponent<CircleHairQuad>().height;
				circleHair1.GetComponent<CircleHairQuad>().updateMesh(width, height, segs, hairSegs);
				circleHair2.GetComponent<CircleHairQuad>().updateMesh(width, height, segs, hairSegs);
				circleHair3.GetComponent<CircleHairQuad>().updateMesh(width, height, segs, hairSegs);
				circleHair4.GetComponent<CircleHairQuad>().updateMesh(width, height, segs, hairSegs);
			}else{
				float width = circleHair1.GetComponent<CircleHairQuadInstance>().width;
				float height = circleHair1.GetComponent<CircleHairQuadInstance>().height;
				circleHair1.GetComponent<CircleHairQuadInstance>().updateMesh(width, height, segs, hairSegs);
				circleHair2.GetComponent<CircleHairQuadInstance>().updateMesh(width, height, segs, hairSegs);
				circleHair3.GetComponent<CircleHairQuadInstance>().updateMesh(width, height, segs, hairSegs);
				circleHair4.GetComponent<CircleHairQuadInstance>().updateMesh(width, height, segs, hairSegs);
			}
			
			// Copies are taken after the shader change so each copy carries it, and later fade
			// changes affect only this object.
			circleHairMaterial1 = circleHair1.renderer.material;
			circleHairMaterial2 = circleHair2.renderer.material;
			circleHairMaterial3 = circleHair3.renderer.material;
			circleHairMaterial4 = circleHair4.renderer.material;
			originalHairFade1 = circleHairMaterial1.GetFloat("fade");
			originalHairFade2 = circleHairMaterial2.GetFloat("fade");
			originalHairFade3 = circleHairMaterial3.GetFloat("fade");
			originalHairFade4 = circleHairMaterial4.GetFloat("fade");
			// -1 means no length was set. A length given earlier is applied now that the materials
			// exist.
			if(hairLength != -1){
				setHairLength(hairLength);
			}
		}
	}
	
	public void setHairLength(float length){
		hairLength = length;
		if(circleHairMaterial1 == null){
			return;
		}
		// Fade is the original times 2 - 2 × length: length 0.5 keeps the original, 1 gives 0, and
		// 0.25 gives 1.5 times the original.
		circleHairMaterial1.SetFloat("fade", originalHairFade1*(2-(2*hairLength)));
		circleHairMaterial2.SetFloat("fade", originalHairFade2*(2-(2*hairLength)));
		circleHairMaterial3.SetFloat("fade", originalHairFade3*(2-(2*hairLength)));
		circleHairMaterial4.SetFloat("fade", originalHairFade4*(2-(2*hairLength)));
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
}
