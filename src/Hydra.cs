using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The boss's body: the parent of its snakes. Takes its child snakes in turn from RESTING through
/// ABOUT_TO_ATTACK and ATTACKING back to RESTING.
/// </summary>
public class Hydra : MonoBehaviour {
	public float restDuration = 3f;
	public float aboutToAttackDuration = 1f;
	public float attackDuration = 2f;

	List<Snake> snakes = new List<Snake>();

	IEnumerator Start() {
		foreach (Transform child in transform) {
			Snake snake = child.GetComponent<Snake>();
			if (snake) {
				snakes.Add(snake);
			}
		}
		int i = 0;
		while (snakes.Count > 0) {
			yield return new WaitForSeconds(restDuration);
			i %= snakes.Count;
			Snake snake = snakes[i];
			if (!snake) {
				snakes.RemoveAt(i);
				continue;
			}
			snake.state = SnakeState.ABOUT_TO_ATTACK;
			yield return new WaitForSeconds(aboutToAttackDuration);
			snake.state = SnakeState.ATTACKING;
			yield return new WaitForSeconds(attackDuration);
			snake.state = SnakeState.RESTING;
			i++;
		}
	}
}
