using UnityEngine;

public class Bullet : MonoBehaviour {

	// Units per second.
	public float speed;

	/// <summary>
	/// The bullet is spawned pitched 90 degrees about X, so its up is the firing direction.
	/// </summary>
	public void FixedUpdate() {
		transform.position += transform.up * speed * Time.deltaTime;
	}

	public void OnCollisionEnter(Collision collision) {
		if(collision.collider.GetComponent<Ship>())
			collision.collider.GetComponent<Ship>().ReceiveDamage();
		ReceiveDamage();
	}

	public void SetSpeed(float s) {
		speed = s;
	}

	public void ReceiveDamage() {
		Destroy(gameObject);
	}

}
