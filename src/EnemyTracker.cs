/*
 * Fills this object's Image each frame with the GameTracker's Percentage, looked up once at Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyTracker : MonoBehaviour {

	private GameTracker tracker;

	private void Start() {
		tracker = FindObjectOfType<GameTracker>();
	}

	private void Update() {
		GetComponent<Image>().fillAmount = tracker.Percentage();
	}

}
