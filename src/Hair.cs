using UnityEngine;

[ExecuteInEditMode]
public class Hair : MonoBehaviour {
	
	bool isFirst = true;
	
	static float lastDataSendTime;

	static bool doStaticInit = true;
	static Material hairMaterial1, hairMaterial2, hairMaterial3, hairMaterial4;
	static bool hasHairMaterial = false;
	
	void  Start (){
		
		isFirst = true;
		BoxCollider parentBoxCollider = transform.parent.GetComponent<BoxCollider>();
		Quad parentQuad = transform.parent.GetComponent<Quad>();
		// Half of the parent Quad's buffer is added to the collider size.
		float width = parentBoxCollider.size.x + parentQuad.bufferWidth/2;
		float height = parentBoxCollider.size.y + parentQuad.bufferHeight/2;
		//just moved this, need to base height on the height of the collider
		
		if(GetComponent<CornerQuad>().width != width || GetComponent<CornerQuad>().transform.localPosition.y != height/2){
			GetComponent<CornerQuad>().width = width;
			
		}
		
	}
	
	
	//when using the editor, these don't all get run, which is sort of confusing
	void LateUpdate(){

				if(!Application.isPlaying){

					Quad parent = transform.parent.GetComponent<Quad>();
					BoxCollider parentBoxCollider = transform.parent.GetComponent("BoxCollider") as BoxCollider;
					
					float width = parentBoxCollider.size.x + parent.bufferWidth/2;
					float height = parentBoxCollider.size.y + parent.bufferHeight/2;
					//just moved this, need to base height on the height of the collider

					if(GetComponent<CornerQuad>().width != width || GetComponent<CornerQuad>().transform.localPosition.y != height/2){
						GetComponent<CornerQuad>().width = width;
						// The corner quad is anchored at the parent's top-left corner. The same z
						// is kept.
						GetComponent<CornerQuad>().transform.localPosition = new Vector3(-width/2, height/2, transform.localPosition.z);
						// The mesh is rebuilt only in edit mode and only when the size or position
						// has changed.
						GetComponent<CornerQuad>().updateMesh();
					}
					
				}
		
	}
	

}
