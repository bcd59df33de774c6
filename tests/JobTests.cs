/*
 * Exercises the game's scripts frame by frame under xUnit. For every test, the LevelTests
 * constructor empties the engine's scene and makes a new bullet template. Each test then builds
 * only the objects it needs with Level's builders, steps frames with Run and checks positions,
 * yaw, played sounds, powerups and the enemy share. At 0.02 s a frame, Run(50) is one second of
 * game time.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The engine's scene is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// What the tests share: an empty scene with a bullet template, and the level's objects built by the example.
public abstract class LevelTests {
	protected GameObject bullet;

	protected LevelTests() {
		// xUnit builds a new test class instance for each test, so this reset gives every test
		// empty objects, routines, contacts and axes, the same random seed, and a clock back at
		// frame 0.
		Host.Clear();
		// Host.Clear dropped the previous template along with everything else, so a new one is
		// built for each test.
		bullet = Level.BulletTemplate();
	}

	protected static void Run(int frames) {
		for(int i = 0; i < frames; i++)
			Host.Frame();
	}

	/// <summary>
	/// Read from 0 to 360, so a ship facing back reads 180 and a small turn the other way reads
	/// just under 360.
	/// </summary>
	protected static float Yaw(Component c) => c.transform.rotation.eulerAngles.y;

	/// <summary>
	/// Level.Player names each clip after its Sounds value, so the clips played are counted by
	/// name.
	/// </summary>
	protected static int Played(Player p, Sounds s) => p.GetComponent<AudioSource>().played.Count(c => c.name == s.ToString());

	/// <summary>
	/// The first GameTracker comes from Level.Camera; a test that calls Fill without a camera gets
	/// a NullReferenceException.
	/// </summary>
	protected static float Fill() => Object.FindObjectOfType<GameTracker>().Percentage();

	protected Player StillPlayer() {
		Player p = Level.Player(new Vector3(0, 0, -6), bullet);
		// The player is built with 0.05 a frame and then stopped, so only turning and firing
		// remain.
		p.maxSpeed = 0;
		return p;
	}

	protected static WormBody[] Chain() {
		WormBody first = Object.FindObjectOfType<WormBody>();
		// Takes the first live segment and the two behind it; with fewer than three segments, a
		// missing follower throws here.
		return new[] { first, first.follower, first.follower.follower };
	}
}

// One test a job of ../shared/JOBS.md.
public class JobTests : LevelTests {

	[Fact]
	public void FliesForwardAndTurnsByTheAxis() {
		Player p = Level.Player(Vector3.zero, bullet);
		// At 0.05 a frame, 10 frames move the player 0.5 along +Z.
		Run(10);
		Assert.Equal(0.5f, p.transform.position.z, 0.001f);
		Input.SetAxis("Horizontal", 1);
		Run(10);
		// The axis read in Update steers from the next physics step on.
		Assert.Equal(27f, Yaw(p), 0.01f);
	}

	[Fact]
	public void BouncesOffAPlainWall() {
		Player p = Level.Player(Vector3.zero, bullet);
		// The wall's near face is at z 1.5, so the unit player box meets it once its centre passes
		// z 1.0, about 20 frames in.
		Level.Box("Wall", new Vector3(0, 0, 2), new Vector3(4, 1, 1));
		Run(100);
		Assert.Equal(180f, Yaw(p), 0.6f);
		Assert.True(p.transform.position.z < 0);
		// Once a stop, not once a frame of it.
		Assert.Equal(1, Played(p, Sounds.Zoopydoop));
	}

	[Fact]
	public void RamDamagesTheShipAndFliesOn() {
		Player p = Level.Player(Vector3.zero, bullet);
		Level.Camera(p.transform, 1);
		Trojan t = Level.Ship<Trojan>("Trojan", new Vector3(0, 0, 2), 0, "Shattering", 0);
		Run(40);
		Assert.False(t.GetComponent<Collider>().enabled);
		Assert.Equal(1, Played(p, Sounds.Ram));
		// 40 frames at 0.05 is exactly 2, so the ram took neither speed nor heading from the
		// player.
		Assert.Equal(2f, p.transform.position.z, 0.001f);
		Assert.Equal(0f, Yaw(p), 0.01f);
	}

	[Fact]
	public void PowerupsLastFiveSecondsButTheGunItsBullets() {
		Player p = StillPlayer();
		Run(1);
		p.GainPowerup(Powerups.Truesight);
		p.GainPowerup(Powerups.Gun);
		// Both powerups are gained at t 0.02. After this run 4.90 s have passed, and after the
		// next 10 frames 5.10 s, which brackets five seconds.
		Run(245);
		Assert.True(p.IsPowerupAvailable(Powerups.Truesight));
		Run(10);
		Assert.False(p.IsPowerupAvailable(Powerups.Truesight));
		Assert.True(p.IsPowerupAvailable(Powerups.Gun));
		// All 10 of the gun's bullets are still there because none was fired.
		Assert.Equal(10, p.GetBullets());
	}

	[Fact]
	public void ShootsABulletThatDamagesTheShipItHits() {
		Player p = Level.Player(Vector3.zero, bullet);
		Level.Camera(p.transform, 1);
		Trojan t = Level.Ship<Trojan>("Trojan", new Vector3(0, 0, 3), 0, "Shattering", 0);
		// Copies of the template are memberwise clones, so bullets fired after this line start
		// with speed 1.
		bullet.GetComponent<Bullet>().speed = 1;
		Run(1);
		p.GainPowerup(Powerups.Gun);
		Input.SetAxis("RightTrigger", 1);
		Run(1);
		Bullet b = Object.FindObjectOfType<Bullet>();
		// One frame with the trigger held fires one bullet, leaving 9 of 10.
		Assert.Equal(9, p.GetBullets());
		Assert.Equal(1, Played(p, Sounds.Shoot));
		float z = b.transform.position.z;
		Run(5);
		Assert.Equal(z + 0.4f, b.transform.position.z, 0.001f);
		Run(20);
		// Unity-style equality makes a destroyed bullet equal to null, although the reference
		// itself is still set.
		Assert.True(b == null);
		Assert.False(t.GetComponent<Collider>().enabled);
	}

	[Fact]
	public void SpammerAimsFiresAndDiesIntoTheGun() {
		Player p = Level.Player(new Vector3(0, 0, -6), bullet);
		Level.Camera(p.transform, 1);
		Spammer s = Level.Spammer(new Vector3(0, 0, 6), bullet);
		Run(1);
		Assert.Equal(180f, Yaw(s), 0.5f);
		Assert.True(Object.FindObjectOfType<Bullet>());
		// Invisible, the player comes from the side unseen and rams it.
		p.GainPowerup(Powerups.Invisible);
		// The spammer's box spans x -0.5 to 0.5, so the player's face at x 2.5 closes the 2-unit
		// gap at 0.05 a frame in 40 frames, within the 45 run.
		p.transform.position = new Vector3(3, 0, 6);
		p.transform.rotation = Quaternion.Euler(new Vector3(0, 270, 0));
		Run(45);
		Assert.Equal(180f, Yaw(s), 0.5f);
		// The camera tracker counted one enemy, so the spammer's death takes the share from 1 to
		// 0.
		Assert.Equal(0f, Fill());
		Assert.True(s.GetComponentInChildren<ParticleSystem>().isPlaying);
		Assert.False(s.GetComponent<Renderer>().enabled);
		Assert.True(p.IsPowerupAvailable(Powerups.Gun));
		Run(12);
		Assert.True(s == null);
	}

	[Fact]
	public void TrojanBlinksAndDiesIntoInvisibility() {
		Player p = StillPlayer();
		Level.Camera(p.transform, 1);
		Trojan t = Level.Ship<Trojan>("Trojan", new Vector3(0, 0, 2), 0, "Shattering", 0);
		Renderer r = t.GetComponent<Renderer>();
		Run(549);
		Assert.True(r.enabled);
		int blinks = 0;
		for(int i = 0; i < 1500; i++) {
			bool was = r.enabled;
			Run(1);
			if(r.enabled != was)
				blinks++;
		}
		Assert.True(blinks >= 2);
		// Pitched 90 degrees about X, the bullet flies along +Z from z 0.5 toward the trojan's
		// face at z 1.5.
		Object.Instantiate(bullet, new Vector3(0, 0, 0.5f), Quaternion.Euler(new Vector3(90, 0, 0)));
		Run(20);
		Assert.Equal(0f, Fill());
		Assert.True(p.IsPowerupAvailable(Powerups.Invisible));
	}

	[Fact]
	public void WormChasesAndDiesFromTheTailUp() {
		Player p = StillPlayer();
		Level.Camera(p.transform, 2);
		WormHead w = Level.Worm(new Vector3(0, 0, 4));
		Run(200);
		WormBody[] chain = Chain();
		Assert.True(chain[2].follower == null);
		Assert.Equal(w.transform, chain[0].leader);
		// 4 units to the south in 200 steps, but for the first, taken before it has turned.
		Assert.Equal(0f, Vector3.Distance(new Vector3(0, 0, 0.04f), w.transform.position), 0.01f);
		Assert.InRange(Vector3.Distance(chain[0].transform.position, w.transform.position), 1.2f, 1.25f);
		// The two half-widths add to 0.9 (0.5 for the player and 0.4 for the segment), so an
		// offset of 0.8 overlaps by 0.1 and counts as a contact on the next step.
		p.transform.position = chain[2].transform.position + new Vector3(0.8f, 0, 0);
		Run(50);
		Assert.True(w == null && chain.All(b => b == null));
		// Two enemies were counted, and one worm, head and segments together, takes the share to 1
		// of 2.
		Assert.Equal(0.5f, Fill());
	}

	[Fact]
	public void SpammersAimAtACloneWhileItLives() {
		Player p = StillPlayer();
		Level.Camera(p.transform, 1);
		Spammer s = Level.Spammer(new Vector3(0, 0, 6), bullet);
		GameObject template = Level.CloneTemplate();
		// These frames let the spammer start and register before the clone appears.
		Run(3);
		PlayerClone c = Object.Instantiate(template, new Vector3(6, 0, 6), Quaternion.identity).GetComponent<PlayerClone>();
		Run(10);
		Assert.Equal(90f, Yaw(s), 2f);
		Assert.NotEqual(0f, Yaw(c));
		// The spammer shoots it once its cooldown has passed, then turns back to the player.
		Run(200);
		Assert.True(c == null);
		Assert.Equal(180f, Yaw(s), 0.5f);
	}

	[Fact]
	public void WallStopsBulletsAndPausesItsShip() {
		StillPlayer();
		PlayerClone g = Level.Ship<PlayerClone>("Guard", new Vector3(-8, 0, 10), 90, "Untagged", 0.02f);
		g.rateOfTurn = 0;
		Level.Box("Firewall", new Vector3(0, 0, 2), new Vector3(2, 1, 1)).AddComponent<Wall>().parent = g;
		Run(1);
		// The 0.2 bullet spans z 1.35 to 1.55 and the firewall starts at 1.5, so they already
		// overlap and touch on the first physics step.
		Bullet b = Object.Instantiate(bullet, new Vector3(0, 0, 1.45f), Quaternion.Euler(new Vector3(90, 0, 0))).GetComponent<Bullet>();
		Run(2);
		Assert.True(b == null);
		float x = g.transform.position.x;
		Run(95);
		// Still in place 95 frames after the hit and moving within 10 more: the guard's pause ends
		// between about 1.9 and 2.1 seconds.
		Assert.Equal(x, g.transform.position.x);
		Run(10);
		Assert.True(g.transform.position.x > x);
	}

	[Fact]
	public void CameraKeepsItsOffsetAndLooksAtTheTarget() {
		GameObject target = new GameObject("Target");
		target.transform.rotation = Quaternion.Euler(new Vector3(0, 90, 0));
		TransformFollower f = Level.Camera(target.transform, 1);
		// A camera with no target; the test expects it to print a warning and stay where it was
		// put.
		TransformFollower lost = Level.Camera(null, 1);
		lost.transform.position = new Vector3(1, 2, 3);
		TextWriter console = Console.Out;
		StringWriter printed = new StringWriter();
		// The console is captured for one frame only and then restored, so the printed warning can
		// be checked without losing later output.
		Console.SetOut(printed);
		Run(1);
		Console.SetOut(console);
		Assert.Equal(0f, Vector3.Distance(new Vector3(-1, 16, 0), f.transform.position), 0.001f);
		Assert.Equal(0f, Vector3.Angle(target.transform.position - f.transform.position, f.transform.forward), 0.1f);
		Assert.Contains("Missing target ref !", printed.ToString());
		Assert.Equal(new Vector3(1, 2, 3), lost.transform.position);
	}

	[Fact]
	public void EnemyBarFollowsDeaths() {
		Level.Camera(new GameObject("Target").transform, 4);
		Image image = Level.Bar();
		Run(1);
		Assert.Equal(1f, image.fillAmount);
		GameTracker tracker = Object.FindObjectOfType<GameTracker>();
		tracker.IncrementEnemies(-1);
		Run(1);
		// Four enemies minus one leaves 3 of 4, or 0.75, on the bar; it reads the tracker during
		// the next frame.
		Assert.Equal(0.75f, image.fillAmount);
		tracker.IncrementEnemies(-3);
		Run(1);
		Assert.Equal(0f, image.fillAmount);
	}
}
