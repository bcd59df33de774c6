using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Spammer : Ship
{
    private List<GameObject> clones;
    private Player player;
    public GameObject bullet;
    public Transform[] firePoints;
    public float cooldown;
    private float fireTimer;

    // Start is called before the first frame update
    public override void Start()
    {
        base.Start();

        maxSpeed = 0f;
        clones = new List<GameObject>();
        player = FindObjectOfType<Player>();
        fireTimer = cooldown;

        StartCoroutine(StartDelay()); // Register with player 1 frame after start runs
    }

    IEnumerator StartDelay()
    {
        yield return null;
        player.RegisterCloneMonitor(this);
    }

    // Update is called once per frame
    public override void Update()
    {
        fireTimer += Time.deltaTime;

        if (fireTimer > cooldown)
        { // Fire bullet
            RaycastHit hit;
            if (Physics.Raycast(transform.position, transform.forward, out hit))
            { // Line of sight to player
                // The ray stops at the first collider, so anything in between blocks firing.
                if (hit.transform.CompareTag("Player"))
                {
                    Fire();
                }
            }
        }

        Debug.DrawRay(transform.position, transform.forward);
    }

    public override void FixedUpdate()
    {
        GameObject lookTarget = null; // Initial clone to look at
        if (!player.IsPowerupAvailable(Powerups.Invisible)) // Check for invis powerup
            lookTarget = player.gameObject;

        // Followup clone to look at if closer
        if (clones.Count > 0)
        {
            // A clone is chosen only if nearer than the visible player, or the nearest one while the
            // player is invisible.
            float cloneDist = lookTarget != null ? (lookTarget.transform.position - transform.position).sqrMagnitude : float.PositiveInfinity;
            foreach (GameObject g in clones)
            {
                // Squared distance keeps the same ordering without a square root.
                float dist = (g.transform.position - transform.position).sqrMagnitude;
                if (dist < cloneDist)
                {
                    lookTarget = g;
                    cloneDist = dist;
                }
            }
        }

        if (lookTarget != null)
        { // Don't turn if no target
            Vector3 relPos = lookTarget.transform.position -
                transform.position;
            // Flattening height keeps the turret rotating about the vertical axis only.
            relPos = new Vector3(
                relPos.x,
                0,
                relPos.z
            ); // Ignore height difference between objects

            rb.MoveRotation(
                transform.rotation * Quaternion.FromToRotation(
                    transform.forward,
                    relPos
                )
            );
        }
    }

    public override float ChooseDirection()
    {
        return 0f;
    }

    public override void ReceiveDamage()
    {
        FindObjectOfType<GameTracker>().IncrementEnemies(-1);

        GetComponentInChildren<ParticleSystem>().Play(); // Play death anim
        foreach (Renderer mesh in transform.GetComponentsInChildren<Renderer>())
        { // Disable all meshes without particles
            // Renderers on the particle object stay enabled so the death effect remains visible.
            if (mesh.GetComponent<ParticleSystem>() == null)
                mesh.enabled = false;
        }
        GetComponent<Collider>().enabled = false;

        player.GainPowerup(Powerups.Gun);

        StartCoroutine(DeathDelay());
    }

    IEnumerator DeathDelay()
    {
        yield return new WaitForSeconds(0.2f); // Delay to play death anim
        Destroy(gameObject);
    }

    public void Fire()
    { // Fire bullet
        foreach (Transform t in firePoints)
        {
            GameObject g = Instantiate(
                bullet,
                t.position,
                Quaternion.Euler(
                    new Vector3(
                        90,
                        transform.rotation.eulerAngles.y,
                        0
                    )
                )
            );
            // For 0.5 s each bullet cannot collide with this turret; after that it can again.
            Physics.IgnoreCollision(
                g.GetComponent<Collider>(),
                GetComponent<Collider>(),
                true
            ); // Ignore self collision
            StartCoroutine(ResetCollision(g));
        }

        // The timer resets only after firing, so it keeps growing without line of sight and the
        // turret fires at once when the player appears.
        fireTimer = 0f;
    }

    IEnumerator ResetCollision(GameObject g)
    {
        yield return new WaitForSeconds(0.5f);
        Physics.IgnoreCollision(
            g.GetComponent<Collider>(),
            GetComponent<Collider>(),
            false
        ); // Reset collision
    }

    public void RegisterClone(GameObject clone)
    {
        clones.Add(clone);
    }

    public void UnregisterClone(GameObject clone)
    {
        clones.Remove(clone);
    }
}
