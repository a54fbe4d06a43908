/*
 * After delay seconds, slides the top bar up and the bottom bar down from where they stand at that
 * moment, by speed units per second, until each has moved 10 units.
 */
using UnityEngine;
using System.Collections;

public class WidescreenBars : MonoBehaviour {

    public GameObject top;
    public GameObject bottom;
    public float delay = 5f;
    public float speed = 1f;
    
	// Use this for initialization
	void Start () {
        StartCoroutine(waitThenAnimate());
    }
    
    IEnumerator waitThenAnimate() {
        yield return new WaitForSeconds(delay);
        float displacement = 0f;

	    float topStartY = top.transform.localPosition.y;
	    float bottomStartY = bottom.transform.localPosition.y;

        // With speed 1 this takes about ten seconds; the last step can pass 10 by up to one
        // frame's movement.
        while (displacement < 10) {
            displacement += Time.deltaTime * speed;
            Vector3 pos = top.transform.localPosition;
            pos.y = topStartY + displacement;
            top.transform.localPosition = pos;
            pos = bottom.transform.localPosition;
            pos.y = bottomStartY - displacement;
            bottom.transform.localPosition = pos;



            yield return new WaitForEndOfFrame();
        }
    }
	
	// Update is called once per frame
	void Update () {
	}
    
}
