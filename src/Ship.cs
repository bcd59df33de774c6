/*
 * Base for ships that move forward by a fixed step each physics update and steer by a per-frame
 * direction from ChooseDirection. Any collision a subclass passes here stops the ship, ignores
 * that collider, and starts a coroutine that turns it toward the forward vector mirrored off the
 * contact surface, restoring speed and collisions when done. doUpdate gates movement throughout.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public abstract class Ship : MonoBehaviour {
	protected Rigidbody rb;
	protected bool doUpdate;
	private Collider col;
	protected float speed;

	public float maxSpeed = 0.3f;

	public float rateOfTurn = 3f;

	private float turnAmount;
	private Vector3 turnConstraints;

	public float WallTurnRate = 0.02f;

	public virtual void Start() {
		doUpdate = true;
		rb = GetComponent<Rigidbody>();
		col = GetComponent<Collider>();
		RigidbodyConstraints constraints = rb.constraints;
		// Holds 1 for each rotation axis the Rigidbody leaves free; with only Y free this is
		// (0,1,0).
		turnConstraints = new Vector3(
					(constraints & RigidbodyConstraints.FreezeRotationX).Equals(RigidbodyConstraints.FreezeRotationX) ? 0 : 1,
					(constraints & RigidbodyConstraints.FreezeRotationY).Equals(RigidbodyConstraints.FreezeRotationY) ? 0 : 1,
					(constraints & RigidbodyConstraints.FreezeRotationZ).Equals(RigidbodyConstraints.FreezeRotationZ) ? 0 : 1);
		speed = maxSpeed;
	}

	public virtual void Update() {
		turnAmount = ChooseDirection();
	}

	public virtual void FixedUpdate() {
		if(!doUpdate)
			return;
		// It's possible to turn further by using localrotation or transforms. So just use rigibody "half rotation" to 
		//		limit turning to the forces it can exert (somewhat)
		rb.MoveRotation(Quaternion.AngleAxis(
				transform.rotation.eulerAngles.y + turnAmount * rateOfTurn, turnConstraints));
		// Not scaled by time: at maxSpeed 0.3 the ship moves 0.3 units per physics step.
		rb.MovePosition(transform.position + speed * transform.forward);
	}

	public virtual void OnCollisionEnter(Collision collision) {
		speed = 0;
		rb.angularVelocity = Vector3.zero;
		rb.velocity = Vector3.zero;
		rb.ResetInertiaTensor();
		doUpdate = false;

		// Stop any interactions, either this being rammed or causing another rammed...
		Physics.IgnoreCollision(col, collision.collider, true);

		Vector3 newRotation = Vector3.Reflect(transform.forward, collision.contacts[0].normal);

		// Y is dropped so the turn stays horizontal.
		StartCoroutine(Rot(new Vector3(newRotation.x, 0, newRotation.z), collision.collider));
	}


	public abstract float ChooseDirection();
	public abstract void ReceiveDamage();

	private IEnumerator Rot(Vector3 v, Collider c) {

		// The goal is fixed once from the reflected direction.
		Quaternion rotGoal = transform.rotation * Quaternion.FromToRotation(transform.forward, v);

		while(Mathf.Abs(Vector3.Angle(transform.forward, v)) > 0.5) {

			// Moves 2% of the remaining angle per frame at the default rate, ending within 0.5
			// degrees.
			transform.rotation = Quaternion.Lerp(
										transform.rotation,
										rotGoal, 
										WallTurnRate);
			yield return null;
		}

		rb.angularVelocity = Vector3.zero;
		rb.velocity = Vector3.zero;
		rb.ResetInertiaTensor();
		speed = maxSpeed;
		doUpdate = true;
		if(col != null && c != null)
			Physics.IgnoreCollision(col, c, false);
	}

	public void SetUpdate(bool b) {
		doUpdate = b;
	}
}
