/*
 * A ship that steers at random and dies on its first damage. It announces itself to the Player at
 * Start and reports its death through NotifyDeath, then hides its non-particle renderers, disables
 * its collider and is destroyed 0.2 s later so the particle effect can play.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerClone : Ship {
	private Player player;

	public override void Start() {
		base.Start();
		player = FindObjectOfType<Player>();
		player.NotifyBirth(gameObject);
	}

	public override void Update() {
		base.Update();
	}

	public override void FixedUpdate() {
		base.FixedUpdate();
	}

	public override float ChooseDirection() {
		// Integer overload, so this yields -10 to 9, which Ship then multiplies by rateOfTurn.
		return Random.Range(-10, 10);
	}

	public override void ReceiveDamage() {
		// Monitors hear of this clone's death at once, so they stop aiming at it during the 0.2 s delay.
		player.NotifyDeath(gameObject);
		GetComponentInChildren<ParticleSystem>().Play();

		foreach(Renderer c in transform.GetComponentsInChildren<Renderer>()) {
			if(c.GetComponent<ParticleSystem>() == null)
				c.enabled = false;
		}
		GetComponent<Collider>().enabled = false;
		StartCoroutine(DeathDelay());
	}

	private IEnumerator DeathDelay() {
		yield return new WaitForSeconds(0.2f);
		Destroy(gameObject);
	}

	public override void OnCollisionEnter(Collision collision) {
		// Touching the player kills this clone.
		if(collision.collider.CompareTag("Player")) {
			ReceiveDamage();
		} else if(collision.collider.gameObject.tag.Equals("Shattering") 
				|| collision.collider.gameObject.tag.Equals("Damaging")) {
			if(collision.collider.GetComponent<Ship>())
				collision.collider.GetComponent<Ship>().ReceiveDamage();
		} else {
			base.OnCollisionEnter(collision);
		}
	}
}
