/*
 * Each test builds a small level, steps the game a set number of frames with Run and checks one
 * gameplay rule through state it can see: sounds played, renderer and collider flags, positions
 * and follow or update flags.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The rules and branches that the jobs rest on.
public class RuleTests : LevelTests {

	[Fact]
	public void GunFiresOncePerPressAndEndsWithItsTenthBullet() {
		Player p = StillPlayer();
		Run(1);
		Input.SetAxis("RightTrigger", 1);
		Run(3);
		// Holding the trigger without the gun plays no shot.
		Assert.Equal(0, Played(p, Sounds.Shoot));
		p.GainPowerup(Powerups.Gun);
		Run(3);
		// The held trigger fires once when the gun arrives, leaving nine bullets.
		Assert.Equal(9, p.GetBullets());
		// Nine of these presses fire the remaining bullets, ten shots with the first, and the last
		// press finds no gun.
		for(int i = 0; i < 10; i++) {
			Input.SetAxis("RightTrigger", 0);
			Run(1);
			Input.SetAxis("RightTrigger", 1);
			Run(1);
		}
		Assert.Equal(10, Played(p, Sounds.Shoot));
		Assert.False(p.IsPowerupAvailable(Powerups.Gun));
	}

	[Fact]
	public void TrojanStaysShownUnderTruesight() {
		Player p = StillPlayer();
		Renderer r = Level.Ship<Trojan>("Trojan", new Vector3(0, 0, 2), 0, "Shattering", 0).GetComponent<Renderer>();
		Run(555);
		Assert.False(r.enabled);
		// Truesight, renewed before it runs out, for 32 s: the hidden trojan is shown at once and stays shown.
		for(int i = 0; i < 1600; i++) {
			if(i % 200 == 0)
				p.GainPowerup(Powerups.Truesight);
			Run(1);
			Assert.True(r.enabled);
		}
	}

	[Fact]
	public void SpammerHoldsFireWithoutLineOfSight() {
		StillPlayer();
		Spammer s = Level.Spammer(new Vector3(0, 0, 6), bullet);
		Level.Box("Block", Vector3.zero, new Vector3(3, 1, 1));
		Run(5);
		// The spammer turns toward the player (yaw 180 from z = 6), but the box leaves no Bullet
		// spawned.
		Assert.Equal(180f, Yaw(s), 0.5f);
		Assert.True(Object.FindObjectOfType<Bullet>() == null);
	}

	[Fact]
	public void WormChasesNoInvisiblePlayer() {
		Player p = StillPlayer();
		Run(1);
		p.GainPowerup(Powerups.Invisible);
		WormHead w = Level.Worm(new Vector3(0, 0, 4));
		// With no turning it keeps its heading, so z past 4.9 shows it moved away.
		w.rateOfTurn = 0;
		Run(50);
		Assert.True(w.transform.position.z > 4.9f);
	}

	[Fact]
	public void WormPassesThroughThePlayerForTwoSeconds() {
		StillPlayer();
		WormHead w = Level.Worm(new Vector3(0, 0, -4.5f));
		Run(30);
		Assert.False(w.FollowPlayer);
		Run(90);
		Assert.False(w.FollowPlayer);
		// FollowPlayer is still false 120 frames after contact and true by 130.
		Run(10);
		Assert.True(w.FollowPlayer);
	}

	[Fact]
	public void SegmentHitStunsTheBodyUntilStunDurationAfterTheContact() {
		Player p = StillPlayer();
		Level.Worm(new Vector3(0, 0, 4));
		Run(200);
		WormBody[] chain = Chain();
		p.transform.position = chain[0].transform.position + new Vector3(0.8f, 0, 0);
		Run(2);
		Assert.True(chain.All(b => !b.DoUpdate));
		// Contact was at the earlier step; the body is still stunned 45 frames later and moving
		// again by 55.
		p.transform.position = new Vector3(20, 0, 0);
		Run(45);
		Assert.True(chain.All(b => !b.DoUpdate));
		Run(10);
		Assert.True(chain.All(b => b.DoUpdate));
	}

	[Fact]
	public void CloneDamagesTheShatteringShipItHits() {
		Player p = StillPlayer();
		Level.Camera(p.transform, 1);
		Trojan t = Level.Ship<Trojan>("Trojan", new Vector3(5, 0, 0), 0, "Shattering", 0);
		PlayerClone c = Object.Instantiate(Level.CloneTemplate(), new Vector3(5, 0, -1.5f), Quaternion.identity).GetComponent<PlayerClone>();
		// The clone starts 1.5 below the trojan and cannot turn.
		c.rateOfTurn = 0;
		Run(40);
		Assert.False(t.GetComponent<Collider>().enabled);
		Assert.True(c.GetComponent<Collider>().enabled);
	}
}
