/*
 * Makes an enemy ship blink in and out of view for random spans while the player lacks Truesight,
 * and when hit it removes itself and gives the player the Invisible powerup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Trojan : Ship {
    /// <summary>
    /// Seconds left before the next visibility flip.
    /// </summary>
    float timer;
    const float MAX_TIMER = 11;
    Player player;

    public override void Start() {
        timer = MAX_TIMER;
        player = FindObjectOfType<Player>();
    }

    public override void Update() {
        if (timer > 0 && !player.IsPowerupAvailable(Powerups.Truesight)) {
            timer -= Time.deltaTime;
        } else if (!player.IsPowerupAvailable(Powerups.Truesight)) {
            // When the wait runs out, a new one between 0 and 11 seconds is drawn and the renderer
            // flips, so hidden and shown phases have random lengths.
            timer = Random.Range(0, MAX_TIMER);
            if (GetComponent<Renderer>().enabled) {
                GetComponent<Renderer>().enabled = false;
            } else {
                GetComponent<Renderer>().enabled = true;
            }
        } else {
            // While Truesight is active the ship is always drawn and the timer does not move, so
            // blinking resumes with the time that was left.
            GetComponent<Renderer>().enabled = true;
        }
    }

    /// <summary>
    /// These empty overrides switch off the movement, steering and collision handling inherited
    /// from Ship.
    /// </summary>
    public override void FixedUpdate() {}
    public override float ChooseDirection() { return 0; }
    public override void OnCollisionEnter(Collision collision) {}

    public override void ReceiveDamage() {
        GameObject.FindGameObjectWithTag("MainCamera").GetComponent<GameTracker>().IncrementEnemies(-1);
        GetComponentInChildren<ParticleSystem>().Play();
        // Renderers on particle objects stay on, so the burst started above stays visible while
        // the rest of the ship disappears.
        foreach (Renderer r in transform.GetComponentsInChildren<Renderer>()) {
            if (r.GetComponent<ParticleSystem>() == null) {
                r.enabled = false;
            }
        }
        GetComponent<Collider>().enabled = false;
        player.GainPowerup(Powerups.Invisible);
        StartCoroutine(DeathDelay());
    }
    IEnumerator DeathDelay() {
        // The 0.2 second delay lets the burst play before the object is destroyed.
        yield return new WaitForSeconds(0.2f);
        Destroy(gameObject);
    }
}
