using UnityEngine;

public class GameTracker : MonoBehaviour {

	// Set in the scene: how many enemies the level holds.
	public int numEnemies;
	private int enemiesLeft;

	public void Start() {
		enemiesLeft = numEnemies;
	}

	public void IncrementEnemies(int n) {
		enemiesLeft += n;
	}

	/// <summary>
	/// The share of the level's enemies still alive: 1 at the start, 0 when all are dead.
	/// </summary>
	public float Percentage() {
		return (float)enemiesLeft / numEnemies;
	}

}
