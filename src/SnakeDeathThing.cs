using UnityEngine;

public class SnakeDeathThing : MonoBehaviour {

	Snake snake;
	Hydra hydra;
	Color c;
	// Use this for initialization
	void Start () {
		// Expects this object two levels under a Snake, whose parent has a Hydra.
		snake = transform.parent.parent.gameObject.GetComponent<Snake>();
		hydra = snake.transform.parent.GetComponent<Hydra>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
