using UnityEngine;

public class DeactivateSnake : MonoBehaviour {
	public Snake[] snakes;

	/// <summary>
	/// Any collider leaving switches every snake off, since no tag is checked.
	/// </summary>
	void OnTriggerExit(Collider collider){
		for (int i = 0; i < snakes.Length; i++){
			snakes[i].gameObject.SetActive(false);
		}
	}

	void OnTriggerEnter(Collider collider){
		for (int i = 0; i < snakes.Length; i++){
			Snake snake = snakes[i];
			bool wasOff = !snake.gameObject.activeSelf;
			snake.gameObject.SetActive(true);
			snake.configureSegments();
			// Switching the snake off stopped its wiggle; only then is it started again, on the snake.
			if(snake.wiggleWhileResting && wasOff){
				snake.StartCoroutine(snake.wiggle());
			}
		}
	}
	
}
