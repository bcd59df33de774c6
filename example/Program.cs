/*
 * Builds a small playable level in code and drives it from the console. Level.Build creates the
 * shared bullet template, the player, a camera that carries the enemy tracker, the enemy bar,
 * three enemy ships, a patrolling guard with its firewall, a clone template and the arena walls,
 * and keeps the pieces Status needs in Level's fields. Main steps five frames and spawns a clone
 * from the template. It then reads each input line as a frame count and two axis values, sets the
 * Horizontal and RightTrigger axes, steps that many frames and prints Status. Status lists the
 * player's state, the sounds played since the last report, every ship still alive and the worm's
 * tail, which it reaches by walking the head's private follower chain.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part: the level that a Unity scene would hold, built in code. Boxes are 1 high at y 0.
/// </summary>
public class Level {
	public Player player;
	public Spammer spammer;
	public Trojan trojan;
	public WormHead worm;
	/// <summary>
	/// The clone stays null until SpawnClone runs; Status filters out a null or destroyed ship
	/// rather than failing on it.
	/// </summary>
	public PlayerClone guard, clone;
	public GameObject cloneTemplate;
	public TransformFollower follower;
	public Image bar;

	/// <summary>
	/// A box with no Rigidbody is a fixed obstacle; it only reports contacts with objects that have
	/// a body.
	/// </summary>
	public static GameObject Box(string name, Vector3 position, Vector3 size, string tag = "Untagged") {
		GameObject o = new GameObject(name) { tag = tag };
		o.transform.position = position;
		o.AddComponent<BoxCollider>().size = size;
		return o;
	}

	public static Transform Child(GameObject parent, string name, Vector3 localPosition) {
		Transform t = new GameObject(name).transform;
		t.parent = parent.transform;
		t.localPosition = localPosition;
		return t;
	}

	// The death burst: a child with a particle system and a renderer.
	public static void Burst(GameObject o) {
		GameObject burst = Child(o, o.name + " burst", Vector3.zero).gameObject;
		burst.AddComponent<ParticleSystem>();
		burst.AddComponent<Renderer>();
	}

	// Ships turn about Y only.
	public static T Ship<T>(string name, Vector3 position, float yaw, string tag, float maxSpeed) where T : Ship, new() {
		// Every ship is a unit box centred on its position, so it reaches 0.5 past its centre on
		// each axis.
		GameObject o = Box(name, position, Vector3.one, tag);
		o.transform.rotation = Quaternion.Euler(new Vector3(0, yaw, 0));
		o.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
		o.AddComponent<Renderer>();
		Burst(o);
		// maxSpeed is set here, before the first frame runs the ship's Start.
		T ship = o.AddComponent<T>();
		ship.maxSpeed = maxSpeed;
		return ship;
	}

	public static GameObject BulletTemplate() {
		GameObject b = Box("Bullet", Vector3.zero, Vector3.one * 0.2f, "Damaging");
		b.AddComponent<Rigidbody>();
		b.AddComponent<Bullet>().speed = 4;
		// The player and the spammer share this one template and fire copies of it; being a
		// template, it never moves or collides itself.
		b.template = true;
		return b;
	}

	// Its bullets fly at 4 a second (0.08 a frame), faster than it.
	public static Player Player(Vector3 position, GameObject bullet) {
		Player p = Ship<Player>("Player", position, 0, "Player", 0.05f);
		p.WallTurnRate = 0.2f;
		p.gameObject.AddComponent<AudioSource>();
		// One clip for each name in Sounds, named after it, so Status and the tests can count
		// played clips by name.
		p.sounds = Enum.GetNames(typeof(Sounds)).Select(n => new AudioClip { name = n }).ToArray();
		p.bullet = bullet;
		// At 0.8 ahead, the 0.2 bullet spans 0.7 to 0.9, which is clear of the ship's own box,
		// whose front face is at 0.5.
		p.bulletSpawn = Child(p.gameObject, "Bullet spawn", new Vector3(0, 0, 0.8f));
		return p;
	}

	public static Spammer Spammer(Vector3 position, GameObject bullet) {
		// A maxSpeed of 0 keeps the spammer in place; it only turns and fires.
		Spammer s = Ship<Spammer>("Spammer", position, 0, "Shattering", 0);
		s.bullet = bullet;
		s.cooldown = 2;
		s.firePoints = new[] { Child(s.gameObject, "Fire point", new Vector3(0, 0, 0.8f)) };
		return s;
	}

	public static WormHead Worm(Vector3 position) {
		WormHead w = Ship<WormHead>("Worm", position, 0, "Damaging", 0.02f);
		// The segment is a 0.8 box with no tag and no body; the worm's copies of it are the
		// trailing pieces.
		GameObject segment = Box("Segment", Vector3.zero, Vector3.one * 0.8f);
		segment.AddComponent<Renderer>();
		Burst(segment);
		w.bodyPiece = segment.AddComponent<WormBody>();
		// Each segment keeps 1.2 behind the one it follows; the worm test accepts a spacing of 1.2
		// to 1.25.
		w.bodyPiece.distanceToLeader = 1.2f;
		segment.template = true;
		w.numSegments = 3;
		w.stunDuration = 1;
		return w;
	}

	public static GameObject CloneTemplate() {
		GameObject c = Ship<PlayerClone>("Clone", Vector3.zero, 0, "Player", 0.02f).gameObject;
		c.template = true;
		return c;
	}

	public static TransformFollower Camera(Transform target, int enemies) {
		GameObject c = new GameObject("Main Camera") { tag = "MainCamera" };
		// The count passed here is the denominator of the tracker's share, so it must match the
		// enemies the level holds.
		c.AddComponent<GameTracker>().numEnemies = enemies;
		TransformFollower f = c.AddComponent<TransformFollower>();
		// As Unity's loader sets the private serialized field.
		typeof(TransformFollower).GetField("target", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(f, target);
		return f;
	}

	public static Image Bar() {
		GameObject b = new GameObject("Enemy bar");
		Image image = b.AddComponent<Image>();
		b.AddComponent<EnemyTracker>();
		return image;
	}

	// Plain walls round the arena, whose inside runs from -11 to 11 on X and Z.
	public static void Arena() {
		// Each wall is 1 thick, centred at 11.5, so it spans 11 to 12; a length of 24 covers -12
		// to 12 and closes the corners.
		foreach(int side in new[] { -1, 1 }) {
			Box("Wall", new Vector3(11.5f * side, 0, 0), new Vector3(1, 1, 24));
			Box("Wall", new Vector3(0, 0, 11.5f * side), new Vector3(24, 1, 1));
		}
	}

	public static Level Build() {
		Level l = new Level();
		GameObject bullet = BulletTemplate();
		l.player = Player(new Vector3(0, 0, -6), bullet);
		// The 3 matches the spammer, trojan and worm built below.
		l.follower = Camera(l.player.transform, 3);
		l.bar = Bar();
		l.spammer = Spammer(new Vector3(0, 0, 6), bullet);
		l.trojan = Ship<Trojan>("Trojan", new Vector3(-6, 0, 2), 0, "Shattering", 0);
		l.worm = Worm(new Vector3(8, 0, 8));
		// A guard that patrols the north lane, and a firewall block that pauses it.
		l.guard = Ship<PlayerClone>("Guard", new Vector3(-8, 0, 10), 90, "Untagged", 0.02f);
		l.guard.rateOfTurn = 0;
		l.guard.WallTurnRate = 0.2f;
		// The firewall sits at x 5 to 7, z -4.5 to -3.5; hits on it are reported to the guard set
		// as its parent.
		Box("Firewall", new Vector3(6, 0, -4), new Vector3(2, 1, 1)).AddComponent<Wall>().parent = l.guard;
		l.cloneTemplate = CloneTemplate();
		Arena();
		return l;
	}

	public PlayerClone SpawnClone(Vector3 position) {
		// Instantiate names the copy "Clone(Clone)"; each call overwrites the clone field, so
		// Status only reports the latest clone.
		return clone = GameObject.Instantiate(cloneTemplate, position, Quaternion.identity).GetComponent<PlayerClone>();
	}

	static string Where(Component c) => $"{c.transform.position} {c.transform.rotation.eulerAngles.y:F0}";

	public string Status() {
		// MAX is excluded because it is not a powerup the player can hold.
		string powerups = string.Join(",", Enum.GetValues<Powerups>().Where(p => p != Powerups.MAX && player.IsPowerupAvailable(p)));
		AudioSource audio = player.GetComponent<AudioSource>();
		string sounds = string.Join(", ", audio.played.GroupBy(c => c.name).Select(g => $"{g.Key} x{g.Count()}"));
		// Clearing after reading makes each report list only the sounds played since the previous
		// one.
		audio.played.Clear();
		// The implicit bool conversion drops ships that are null and ships that have been
		// destroyed.
		string alive = string.Join("; ", new Ship[] { spammer, trojan, worm, clone, guard }.Where(s => s)
			.Select(s => $"{s.name} {Where(s)}{(s.GetComponent<Renderer>().enabled ? "" : " hidden")}"));
		WormBody tail = (WormBody)typeof(WormHead).GetField("follower", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(worm);
		int segments = 0;
		// The loop stops on the last body, so segments counts links, not bodies: a chain of three
		// bodies gives 2.
		for(; tail && tail.follower; tail = tail.follower)
			segments++;
		return $"t={Time.time:F2} player {Where(player)} bullets {player.GetBullets()} powerups [{powerups}]"
			+ $" bar {bar.fillAmount:F2} camera {follower.transform.position}\n  alive: {alive}"
			+ (tail ? $"; worm tail {tail.transform.position} after {segments} segments" : "") + $"\n  sounds: {sounds}";
	}
}

public static class Program {
	public static void Main() {
		// Invariant culture makes the float parsing below and the printed numbers use '.' whatever
		// the machine's locale.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Level level = Level.Build();
		// The clone comes a few frames in, once the spammer has registered with the player.
		for(int i = 0; i < 5; i++)
			Host.Frame();
		level.SpawnClone(new Vector3(4, 0, 3));
		Console.WriteLine("Each line: FRAMES HORIZONTAL TRIGGER (frames of 0.02 s; Horizontal -1 to 1 turns; RightTrigger 1 fires).");
		// Input ends at end of stream; a null from ReadLine ends the loop and the program.
		for(string line; (line = Console.ReadLine()) != null; ) {
			string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			// A bad line changes nothing: the axes keep their previous values and no frames run.
			if(w.Length != 3 || !int.TryParse(w[0], out int frames) || !float.TryParse(w[1], out float horizontal)
					|| !float.TryParse(w[2], out float trigger)) {
				Console.WriteLine("usage: FRAMES HORIZONTAL TRIGGER, e.g. 50 -1 0");
				continue;
			}
			// The axes stay set across lines until a later line changes them.
			Input.SetAxis("Horizontal", horizontal);
			Input.SetAxis("RightTrigger", trigger);
			for(int i = 0; i < frames; i++)
				Host.Frame();
			Console.WriteLine(level.Status());
		}
	}
}
