/// <summary>
/// Bullet descriptions: player weapons (named after their GItems weapon), turrets (after their
/// GItems defense) and monsters (after their GUnits desc). Sprites come from the
/// "particles/bullets" sheet: bullet, bullet_laser, bullet_rocket, bullet_particles, bullet_monster.
/// </summary>
public class GBullets
{
	//					sprite, speedStart, speedEnd, radius, dispertion, explosionRadius, goThrough, pierceArmor, isPhysical, hasTrail, hasSmoke
	// Player weapons
	public static CBulletDesc gunRifle				= new CBulletDesc("bullet", 40, 35, 0.15f, 0.04f, isPhysical: true);
	/// <summary>
	/// Shotgun pellets lose 15 of their 35 speed by the end value, as gunParticlesShotgun's do, and
	/// have the widest dispersion of the "bullet" sprite entries, 0.5; GItems.gunShotgun fires six
	/// per attack.
	/// </summary>
	public static CBulletDesc gunShotgun			= new CBulletDesc("bullet", 35, 20, 0.15f, 0.5f, isPhysical: true);
	public static CBulletDesc gunMachineGun			= new CBulletDesc("bullet", 45, 40, 0.15f, 0.12f, isPhysical: true);
	/// <summary>
	/// Zero dispersion with equal start and end speeds, as gunMegaSnipe and gunParticlesSniper also
	/// have.
	/// </summary>
	public static CBulletDesc gunSnipe				= new CBulletDesc("bullet", 80, 80, 0.1f, 0, pierceArmor: true, isPhysical: true, hasTrail: true);
	public static CBulletDesc gunLaser				= new CBulletDesc("bullet_laser", 60, 60, 0.15f, 0.02f, goThroughEnnemies: true);
	/// <summary>
	/// Start speed 12 rises to an end speed of 30, the reverse of most entries, and the unnamed 3
	/// is the explosion radius, the largest here; GItems.gunRocket fires it.
	/// </summary>
	public static CBulletDesc rocket				= new CBulletDesc("bullet_rocket", 12, 30, 0.25f, 0.03f, 3, isPhysical: true, hasSmoke: true);
	public static CBulletDesc gunMegaSnipe			= new CBulletDesc("bullet", 100, 100, 0.15f, 0, goThroughEnnemies: true, pierceArmor: true, isPhysical: true, hasTrail: true);
	public static CBulletDesc zf0bullet				= new CBulletDesc("bullet_particles", 20, 30, 0.2f, 0.3f, hasTrail: true);
	public static CBulletDesc gunLaserGatling		= new CBulletDesc("bullet_laser", 60, 60, 0.15f, 0.08f, goThroughEnnemies: true);
	public static CBulletDesc gunParticlesShotgun	= new CBulletDesc("bullet_particles", 40, 25, 0.2f, 0.6f, pierceArmor: true, hasTrail: true);
	/// <summary>
	/// Unnamed trailing values follow the header order: explosion radius 1.5, then
	/// goThroughEnnemies and pierceArmor both true; turretParticles repeats the pattern with radius
	/// 1.
	/// </summary>
	public static CBulletDesc gunParticlesSniper	= new CBulletDesc("bullet_particles", 90, 90, 0.2f, 0, 1.5f, true, true, hasTrail: true);

	// Turrets
	public static CBulletDesc turret360				= new CBulletDesc("bullet", 35, 30, 0.15f, 0.05f, isPhysical: true);
	/// <summary>
	/// Same speeds as gunMachineGun, 45 to 40, with dispersion 0.15 against 0.12.
	/// </summary>
	public static CBulletDesc turretGatling			= new CBulletDesc("bullet", 45, 40, 0.15f, 0.15f, isPhysical: true);
	public static CBulletDesc turretHeavy			= new CBulletDesc("bullet_rocket", 25, 25, 0.25f, 0.02f, 2, isPhysical: true, hasSmoke: true);
	public static CBulletDesc turretLaser			= new CBulletDesc("bullet_laser", 60, 60, 0.15f, 0.02f, goThroughEnnemies: true);
	public static CBulletDesc turretParticles		= new CBulletDesc("bullet_particles", 70, 70, 0.2f, 0.02f, 1, true, true, hasTrail: true);

	// Monsters
	public static CBulletDesc firefly1				= new CBulletDesc("bullet_monster", 8, 6, 0.2f, 0.2f);
	/// <summary>
	/// hound1, birdBomb4 and antClose4 are the monster bullets set physical; firefly1, fish2, fish3
	/// and bat3 are not.
	/// </summary>
	public static CBulletDesc hound1				= new CBulletDesc("bullet_monster", 10, 8, 0.2f, 0.2f, isPhysical: true);
	public static CBulletDesc fish2					= new CBulletDesc("bullet_monster", 10, 8, 0.2f, 0.2f);
	public static CBulletDesc fish3					= new CBulletDesc("bullet_monster", 12, 10, 0.2f, 0.2f);
	public static CBulletDesc bat3					= new CBulletDesc("bullet_monster", 15, 12, 0.2f, 0.15f);
	/// <summary>
	/// The unnamed 1.5 is an explosion radius, making this, with its smoke, the one exploding
	/// bullet among the non-boss monsters.
	/// </summary>
	public static CBulletDesc birdBomb4				= new CBulletDesc("bullet_monster", 10, 10, 0.25f, 0.1f, 1.5f, isPhysical: true, hasSmoke: true);
	public static CBulletDesc antClose4				= new CBulletDesc("bullet_monster", 12, 10, 0.2f, 0.15f, isPhysical: true);

	// Bosses
	public static CBulletDesc bossBalrog			= new CBulletDesc("bullet_monster", 14, 10, 0.35f, 0.1f, 1.5f, hasSmoke: true);
	public static CBulletDesc bossBird				= new CBulletDesc("bullet_monster", 18, 14, 0.25f, 0.05f);
	public static CBulletDesc bossCrab				= new CBulletDesc("bullet_monster", 12, 10, 0.3f, 0.2f, isPhysical: true);
	/// <summary>
	/// The unnamed 1 is an explosion radius; bossBalrog, with 1.5, is the other boss bullet that
	/// has one.
	/// </summary>
	public static CBulletDesc bossDweller			= new CBulletDesc("bullet_monster", 12, 12, 0.3f, 0.1f, 1, isPhysical: true);
}
