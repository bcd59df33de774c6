/*
 * Passes collisions on a wall piece to its parent Ship: a bullet that hits it takes damage, and
 * the parent stops updating on any contact and starts again two seconds after a contact ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Wall : MonoBehaviour {
    public Ship parent;
    public void FixedUpdate() {}

    public void OnCollisionEnter(Collision collision) {
        if (collision.collider.GetComponent<Bullet>() != null)
            collision.collider.GetComponent<Bullet>().ReceiveDamage();
        parent.SetUpdate(false);
    }
    public void OnCollisionExit(Collision collision) {
        StartCoroutine(Wait());
    }
    IEnumerator Wait() {
        yield return new WaitForSeconds(2);
        parent.SetUpdate(true);
    }
}
