/*
 * Creates and steers the head of a worm enemy. At Start it clones bodyPiece numSegments times into
 * a chain joined by leader and follower links, and turns off collisions between the head and every
 * segment. Each physics step it chases the player in the XZ plane, or uses Ship's own movement
 * when the player is Invisible or for a while after touching the player. It then updates the
 * chain, starting from the first segment. Segments call StunBody to freeze every segment, or to
 * unfreeze them after stunDuration.
 */
using System.Collections;
using UnityEngine;

public class WormHead : Ship {
    public int numSegments = 4;
    Player player;
    public WormBody bodyPiece;
    WormBody follower;
    public bool FollowPlayer { get; set; }
    public float stunDuration;

    public override void Start() {
        base.Start();
        player = FindObjectOfType<Player>();
        FollowPlayer = true;
        WormBody tempSeg = follower;
        for (int i = 0; i < numSegments; ++i) {
            GameObject newBody = Instantiate(bodyPiece.gameObject, transform.position, transform.rotation);
            WormBody body = newBody.GetComponent<WormBody>();
            // The first clone follows the head and each later one follows the previous clone; with
            // numSegments 4 the chain runs head, _b0, _b1, _b2, _b3, and _b3 is the tail.
            if (i == 0) {
                body.leader = transform;
                follower = body;
                tempSeg = body;
            } else {
                body.leader = tempSeg.transform;
                tempSeg.follower = body;
                tempSeg = body;
            }
            newBody.name = name + "_b" + i;
        }
        // Every pair among the head and its segments ignores collisions, so the clones, which all
        // spawn at the same point, do not collide with each other.
        for (WormBody wormBody = follower; wormBody != null; wormBody = wormBody.follower) {
            Physics.IgnoreCollision(GetComponent<Collider>(), wormBody.GetComponent<Collider>());
            for (WormBody w2 = wormBody.follower; w2 != null; w2 = w2.follower) {
                Physics.IgnoreCollision(w2.GetComponent<Collider>(), wormBody.GetComponent<Collider>());
            }
        }
    }
    public override void Update() {
        base.Update();
    }
    public override void FixedUpdate() {
        if (!player.IsPowerupAvailable(Powerups.Invisible) && FollowPlayer) { // Move towards player
            Vector3 moveVector = player.transform.position - transform.position;
            moveVector = new Vector3(moveVector.x, 0, moveVector.z);
            // Combines the current rotation with the world-space turn from forward to the
            // flattened direction to the player, then moves speed units along forward each step,
            // without scaling by Time.deltaTime.
            rb.MoveRotation(transform.rotation * Quaternion.FromToRotation(transform.forward, moveVector));
            rb.MovePosition(transform.position + speed * transform.forward);
        } else {
            base.FixedUpdate();
        }
        if (follower != null) follower.UpdateBodyPart();
    }

    public override void OnCollisionEnter(Collision collision) {
        if (collision.collider.GetComponent<Player>() != null) {
            StartCoroutine(Countdown(collision));
        }
    }
    /// <summary>
    /// Touching the player turns off that collision and the chase for two seconds, then turns both
    /// back on.
    /// </summary>
    IEnumerator Countdown(Collision collision) {
        Debug.Log("Countdown");
        Physics.IgnoreCollision(GetComponent<Collider>(), collision.collider);
        FollowPlayer = false;
        yield return new WaitForSeconds(2);
        FollowPlayer = true;
        Physics.IgnoreCollision(GetComponent<Collider>(), collision.collider, false);
    }

    public override float ChooseDirection() {
        if (doUpdate) {
            float xMove = Random.Range(1, 5);
            // The int overload of Random.Range leaves out the upper bound, so this draws -1 or 0,
            // and Mathf.Sign(0) is 1; the sideways jump is 1 to 4 units.
            float xDir = Mathf.Sign(Random.Range(-1, 1));
            rb.MovePosition(transform.position + new Vector3(xMove * xDir, 0, 0));
        }
        return Random.Range(-10, 10);
    }

    public override void ReceiveDamage() {
        GameObject.FindGameObjectWithTag("MainCamera").GetComponent<GameTracker>().IncrementEnemies(-1);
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
        Destroy(gameObject);
    }

    public void StunBody(bool b) {
        Debug.Log("stunned");
        // Starting a stun (true) freezes the segments at once; ending it (false) lets them move
        // again only after stunDuration. Earlier coroutines are not stopped, so each one applies
        // its own value when it finishes.
        StartCoroutine(StunDelay(!b, (b) ? 0 : stunDuration));
    }

    IEnumerator StunDelay(bool b, float f) {
        yield return new WaitForSeconds(f);
        WormBody tempBody = follower;
        while (tempBody != null) {
            tempBody.DoUpdate = b;
            tempBody = tempBody.follower;
        }
    }
}
