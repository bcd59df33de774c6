/// <summary>
/// Identifier sets; Player sizes its powerup arrays by Powerups.MAX and indexes sound clips by
/// Sounds.
/// </summary>
public enum EnemyTypes {
	Bug, Worm, Spammer, Ransomware, Keylogger, Trojan, Spyware, LogicBomb
}

public enum Powerups {
	Truesight, Invisible, Gun, Tunnel, BugAttractor, AdBlocker, Firewall, Decryptor, MAX
}

public enum Sounds {
	Ram, Shoot, HitWall, Zoopydoop
}
