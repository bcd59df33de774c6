/*
 * Drives one segment of a worm chain. Each segment turns toward its leader, is pulled to within a
 * set distance of it, and then updates its follower, so one call from the head moves the whole
 * chain. Only the tail can be damaged, by the player; other segments stun the chain when a Ship
 * touches them. A destroyed segment passes damage on to its leader, so killing the tail takes the
 * worm apart back to the head.
 */
using System.Collections;
using UnityEngine;

public class WormBody : MonoBehaviour {
    public Transform leader;
    public float distanceToLeader;
    public WormBody follower;
    WormHead head;
    public bool DoUpdate { get; set; }
    bool isTail;

    public virtual void Start() {
        Transform seeker = leader;
        // Follows leader links up the chain until it reaches a transform without a WormBody; the
        // WormHead on that transform receives the stun calls.
        while (seeker.GetComponent<WormBody>() != null) {
            seeker = seeker.GetComponent<WormBody>().leader;
        }
        head = seeker.GetComponent<WormHead>();
        DoUpdate = true;
        // A segment with no follower when Start runs becomes the tail, so follower links have to
        // be set before then.
        if (follower == null) {
            transform.tag = "Shattering";
            isTail = true;
        }
    }
    public virtual void UpdateBodyPart() {
        if (DoUpdate) {
            Vector3 diffVector = leader.position - transform.position;
            // Angle is measured in the XZ plane, from z and x; as a turn about Y it faces the leader.
            float angle = Mathf.Atan2(diffVector.z, diffVector.x) * Mathf.Rad2Deg;
            transform.rotation = Quaternion.AngleAxis(90 - angle, Vector3.up);
            float distance = Vector3.Distance(leader.position, transform.position);
            if (distance > distanceToLeader) {
                // Example: a leader 5 units along +x with distanceToLeader 2 gives angle 0 and a
                // move of (3, 0, 0), which leaves the segment 2 units behind.
                float distToMove = distance - distanceToLeader;
                var xMove = Mathf.Cos(angle * Mathf.Deg2Rad) * distToMove;
                var zMove = Mathf.Sin(angle * Mathf.Deg2Rad) * distToMove;
                transform.position = new Vector3(xMove, 0, zMove) + transform.position;
            }
            if (follower != null) follower.UpdateBodyPart();
        }
    }

    public void OnCollisionEnter(Collision collision) {
        if (isTail) {
            if (collision.collider.CompareTag("Player")) {
                ReceiveDamage();
            }
        } else if (collision.collider.GetComponent<Ship>() != null) {
            DoUpdate = false;
            // DoUpdate has just been set to false, so this call keeps collisions with that ship
            // enabled.
            Physics.IgnoreCollision(collision.collider, GetComponent<Collider>(), DoUpdate);
            head.StunBody(true);
        }
    }
    public void OnCollisionExit(Collision collision) {
        if (collision.collider.GetComponent<Ship>() != null) {
            head.StunBody(false);
            // The collision with that ship stays enabled, even if the stun has already ended.
            Physics.IgnoreCollision(collision.collider, GetComponent<Collider>(), false);
        }
    }

    public void ReceiveDamage() {
        GetComponent<Collider>().enabled = false;
        StartCoroutine(DeathDelay());
    }

    IEnumerator DeathDelay() {
        GetComponentInChildren<ParticleSystem>().Play();
        foreach (Renderer r in transform.GetComponentsInChildren<Renderer>()) {
            if (r.GetComponent<ParticleSystem>() == null) {
                r.enabled = false;
            }
        }
        yield return new WaitForSeconds(.2f);
        // After the delay, damage moves one link toward the head.
        if (leader.GetComponent<WormBody>() != null) {
            leader.GetComponent<WormBody>().ReceiveDamage();
        } else {
            leader.GetComponent<WormHead>().ReceiveDamage();
        }
        Destroy(gameObject);
    }
}
