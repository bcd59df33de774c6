/*
 * Drives the player's ship from input and tracks its timed powerups. Update counts down each
 * active powerup except Gun, which instead lasts until its bullets are spent; GainPowerup switches
 * one on. Rams against Shattering or Player objects damage the other ship without stopping this
 * one, while other hits fall through to Ship's stop-and-turn handling. Spammer monitors registered
 * here are told of each clone's birth and death.
 */
using System.Collections.Generic;
using UnityEngine;

public class Player : Ship {

	public Transform bulletSpawn;
	public GameObject bullet;

	public AudioClip[] sounds;
	
	/// <summary>
	/// Indexed by Powerups value and sized by Powerups.MAX in Start, alongside the matching life
	/// timers.
	/// </summary>
	protected bool[] bPowerups;
	protected float[] fPowerupsLife;
	protected int bullets;

	private const float POWERUP_MAX_LIFE = 5.0f;
	private const int MAX_BULLETS = 10;
	private bool hasShot;
	private bool wasStopped;

	private List<Spammer> monitors;
	
	public override void Start() {
		base.Start();
		bPowerups = new bool[(int)Powerups.MAX];
		fPowerupsLife = new float[(int)Powerups.MAX];
		monitors = new List<Spammer>();
	}


	public override void Update() {
		base.Update();

		// Speed is zero only between a collision and the end of the wall turn, so this sound
		// plays once, on the first frame of that turn.
		if(speed == 0 && !wasStopped) {
			GetComponent<AudioSource>().PlayOneShot(sounds[(int)Sounds.Zoopydoop]);
		}
		wasStopped = speed == 0;

		if(bPowerups[(int)Powerups.Gun]) {
			if(bullets <= 0)
				bPowerups[(int)Powerups.Gun] = false;
			else if(Input.GetAxis("RightTrigger") > 0 && !hasShot) {
				ShootBullet();
			} else if(Input.GetAxis("RightTrigger") <= 0 && hasShot) {
				hasShot = false;
			}
		}

		for(int i = 0; i < (int) Powerups.MAX; i++) {
			if(i == (int) Powerups.Gun)
				continue;

			if(bPowerups[i]) {
				// A powerup gained with 5 s of life is switched off on the first frame after its
				// life reaches zero or below.
				if(fPowerupsLife[i] > 0)
					fPowerupsLife[i] -= Time.deltaTime;
				else {
					fPowerupsLife[i] = 0;
					bPowerups[i] = false;
				}
			}
		}

	}

	public override void FixedUpdate() {
		base.FixedUpdate();
	}

	public override void OnCollisionEnter(Collision collision) {
		// Rams skip the base stop-and-turn handling, so the player keeps moving through them.
		if(collision.collider.gameObject.tag.Equals("Shattering") || collision.collider.gameObject.tag.Equals("Player")) {
			rb.ResetInertiaTensor();


			if(collision.collider.GetComponent<Ship>())
				collision.collider.GetComponent<Ship>().ReceiveDamage();
			GetComponent<AudioSource>().PlayOneShot(sounds[(int)Sounds.Ram]);
		} else if(collision.collider.gameObject.tag.Equals("Damaging")) {
			base.OnCollisionEnter(collision);
		} else {
			base.OnCollisionEnter(collision);
		}
	}

	public override float ChooseDirection() {
		return Input.GetAxis("Horizontal");
	}

	public override void ReceiveDamage() {
	}

	public int GetBullets() {
		return bullets;
	}

	public bool IsPowerupAvailable(Powerups p) {
		return bPowerups[(int)p];
	}

	public void GainPowerup(Powerups p) {
		bPowerups[(int)p] = true;
		fPowerupsLife[(int)p] = POWERUP_MAX_LIFE;

		if(p == Powerups.Gun)
			bullets = MAX_BULLETS;
	}

	public void ShootBullet() {

		GetComponent<AudioSource>().PlayOneShot(sounds[(int)Sounds.Shoot]);

		// The bullet faces the ship's current yaw, tipped 90 degrees about the X axis.
		GameObject b = Instantiate(bullet, 
							bulletSpawn.position, 
							Quaternion.Euler(new Vector3(90, transform.rotation.eulerAngles.y, 0)));
		
		b.GetComponent<Bullet>().SetSpeed(4);
		bullets--;

		hasShot = true;

		if(bullets <= 0)
			bPowerups[(int)Powerups.Gun] = false;
	}


	public void RegisterCloneMonitor(Spammer monitor) {
		monitors.Add(monitor);
	}

	/// <summary>
	/// Called by each clone at its Start; forwards the clone to every registered Spammer.
	/// </summary>
	public void NotifyBirth(GameObject clone) {
		foreach(Spammer s in monitors)
			s.RegisterClone(clone);
	}

	public void NotifyDeath(GameObject clone) {
		foreach(Spammer s in monitors)
			s.UnregisterClone(clone);
	}

}
