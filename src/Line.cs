/*
 * Line stores endpoints, colour, thickness and a disabled flag behind an empty update hook.
 * LineBetweenObjects overrides update to copy two transforms' positions and runs it once when
 * constructed.
 */
using UnityEngine;

public class Line {

	public Vector2 start;
	public Vector2 end;
	public Color color;
	public float thickness;
	public bool disabled;
	
	public virtual void update(){
		
	}
}

public class LineBetweenObjects : Line {
	Transform transform1;
	Transform transform2;
	
	public LineBetweenObjects(GameObject object1, GameObject object2){
		transform1 = object1.transform;
		transform2 = object2.transform;
		update();
	}
	
	public override void update(){
		start = transform1.position;
		end = transform2.position;
	}
}
