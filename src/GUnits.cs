using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static unit descriptions. The dictionary must stay first: every CUDesc registers itself in it.
/// The trailing digit of a monster name is its tier. Names are the "U" + id texts.
/// </summary>
public class GUnits
{
	/// <summary>
	/// Static initializers run in declaration order, so if this moved below a desc, that desc would
	/// register into a null dictionary.
	/// </summary>
	public static Dictionary<short, CUDesc> m_dicoUDescs = new Dictionary<short, CUDesc>();

	/// <summary>
	/// Row r of the monster sheet at column 0. Each monster uses its own row, 0 to 13, in
	/// declaration order.
	/// </summary>
	static CTilesUnit Tiles(int row) { return new CTilesUnit("units_monsters", 0, row); }
	static CTilesUnit TilesBoss(int row) { return new CTilesUnit("units_bosses", 0, row); }

	//	id, tier, speed, size, hpMax, anims: stand, fight, run, jump, dead
	public static CUDescPlayer player = new CUDescPlayer(1, 1, 5, new Vector2(0.6f, 0.9f), 100,
		new CTile(0, 0), new CTile(2, 0), new CTile(0, 4, 6), new CTile(1, 0), new CTile(3, 0));

	//	id, tier, speed, size, hpMax, armor, attack (range, damage, nb, cooldown, knockbackOwn, knockbackTarget, bullet, sound), tiles, loot
	public static CUDescBird firefly1 = new CUDescBird(10, 1, 3, new Vector2(0.6f, 0.6f), 15, 0,
		new CAttackDesc(4, 4, 1, 1.5f, 0, 2, GBullets.firefly1, GSounds.firefly), Tiles(0),
		CStack.CreateList(GItems.lightGem, 1, 0.3f, GItems.bloodyFlesh1, 1, 0.3f));
	/// <summary>
	/// For monsters the tens digit of the id equals the tier, for example 11 has tier 1 and 42 has
	/// tier 4. Boss ids 70 to 73 do not follow this rule. Loot is given as one group of three
	/// values per item.
	/// </summary>
	public static CUDescGround hound1 = new CUDescGround(11, 1, 4, new Vector2(0.8f, 0.7f), 25, 0,
		new CAttackDesc(1.5f, 6, 1, 1, 0, 5, GBullets.hound1, GSounds.hound), Tiles(1),
		CStack.CreateList(GItems.dogHorn, 1, 0.4f, GItems.bloodyFlesh1, 1, 0.5f));

	/// <summary>
	/// Fish descs spawn only in water, because SpawnMonster passes "uDesc is CUDescFish" as
	/// inWater.
	/// </summary>
	public static CUDescFish fish2 = new CUDescFish(20, 2, 4, new Vector2(0.8f, 0.5f), 30, 0,
		new CAttackDesc(1.5f, 8, 1, 1, 0, 3, GBullets.fish2, GSounds.fish), Tiles(2),
		CStack.CreateList(GItems.fish2Regen, 1, 0.4f, GItems.bloodyFlesh1, 1, 0.5f));
	/// <summary>
	/// A null bullet here means the attack passes no bullet desc, and FireBullet returns null for
	/// an attack without one.
	/// </summary>
	public static CUDescBird bat2 = new CUDescBird(21, 2, 4, new Vector2(0.7f, 0.6f), 30, 1,
		new CAttackDesc(1.3f, 8, 1, 0.8f, 0, 4, null, GSounds.monsterBat), Tiles(3),
		CStack.CreateList(GItems.bat2Sonar, 1, 0.3f, GItems.bloodyFlesh1, 1, 0.6f));
	public static CUDescGround dweller2 = new CUDescGround(22, 2, 3, new Vector2(0.9f, 0.8f), 50, 2,
		new CAttackDesc(1.3f, 10, 1, 1, 0, 5, null, GSounds.dweller), Tiles(4),
		CStack.CreateList(GItems.moleShell, 1, 0.4f, GItems.bloodyFlesh1, 1, 0.6f));

	public static CUDescGround hound3 = new CUDescGround(30, 3, 5, new Vector2(0.9f, 0.8f), 80, 3,
		new CAttackDesc(1.5f, 14, 1, 0.8f, 0, 6, null, GSounds.hound), Tiles(5),
		CStack.CreateList(GItems.dogHorn3, 1, 0.3f, GItems.bloodyFlesh2, 1, 0.5f));
	public static CUDescFish fish3 = new CUDescFish(31, 3, 5, new Vector2(0.9f, 0.5f), 60, 2,
		new CAttackDesc(1.8f, 12, 1, 0.8f, 0, 4, GBullets.fish3, GSounds.fish), Tiles(6),
		CStack.CreateList(GItems.fish3Regen, 1, 0.4f, GItems.bloodyFlesh2, 1, 0.5f));
	public static CUDescBird bat3 = new CUDescBird(32, 3, 5, new Vector2(0.8f, 0.6f), 60, 2,
		new CAttackDesc(5, 10, 1, 1.2f, 0, 3, GBullets.bat3, GSounds.monsterBat), Tiles(7),
		CStack.CreateList(GItems.bat3Sonar, 1, 0.3f, GItems.bloodyFlesh2, 1, 0.5f));
	/// <summary>
	/// Speed may be fractional. This dweller is slower than the tier 3 hound at the same tier.
	/// </summary>
	public static CUDescGround dweller3 = new CUDescGround(33, 3, 3.5f, new Vector2(1, 0.9f), 120, 4,
		new CAttackDesc(1.4f, 18, 1, 1, 0, 6, null, GSounds.dweller), Tiles(8),
		CStack.CreateList(GItems.moleShellBlack, 1, 0.4f, GItems.bloodyFlesh2, 1, 0.6f));

	public static CUDescFish shark4 = new CUDescFish(40, 4, 6, new Vector2(1.6f, 0.7f), 150, 4,
		new CAttackDesc(1.8f, 25, 1, 0.8f, 0, 6, null, GSounds.fish), Tiles(9),
		CStack.CreateList(GItems.sharkSkin, 1, 0.4f, GItems.bloodyFlesh2, 2, 0.7f));
	/// <summary>
	/// This unit takes row 10 through the full CTilesUnit constructor instead of Tiles(10). Rows 9
	/// and 11 belong to its neighbours.
	/// </summary>
	public static CUDescWall antClose4 = new CUDescWall(41, 4, 4, new Vector2(0.9f, 0.6f), 120, 6,
		new CAttackDesc(1.6f, 20, 1, 0.7f, 0, 5, GBullets.antClose4, GSounds.ant),
		new CTilesUnit("units_monsters", 0, 10, 1, 2, 0, 1, 1),
		CStack.CreateList(GItems.antShell, 1, 0.4f, GItems.bloodyFlesh2, 1, 0.7f));
	/// <summary>
	/// The last knockback value, 12, is the strongest among the tier 4 attacks.
	/// </summary>
	public static CUDescBird birdBomb4 = new CUDescBird(42, 4, 5, new Vector2(0.7f, 0.7f), 50, 0,
		new CAttackDesc(1.5f, 20, 1, 1, 0, 12, GBullets.birdBomb4, GSounds.birdBomb), Tiles(11),
		CStack.CreateList(GItems.unstableGemResidue, 1, 0.5f, GItems.bloodyFlesh2, 1, 0.5f));

	public static CUDescGround groundParticle5 = new CUDescGround(50, 5, 5, new Vector2(1, 1), 250, 8,
		new CAttackDesc(1.6f, 35, 1, 0.8f, 0, 8, null, GSounds.ant), Tiles(12),
		CStack.CreateList(GItems.lootParticleGround, 1, 0.4f, GItems.bloodyFlesh3, 1, 0.6f));
	public static CUDescBird birdParticle5 = new CUDescBird(51, 5, 6, new Vector2(1, 0.8f), 200, 6,
		new CAttackDesc(1.6f, 30, 1, 0.8f, 0, 6, null, GSounds.monsterBat), Tiles(13),
		CStack.CreateList(GItems.lootLargeParticleBirds, 1, 0.4f, GItems.bloodyFlesh3, 1, 0.6f));

	//	id, tier, speed, size, hpMax, armor
	public static CUDescDefense defense = new CUDescDefense(60, 1, 0, new Vector2(1, 1), 100, 0);

	//	... loot, zoneHome, zoneDetect, zonePursuit
	public static CUDescBossCrab bossCrab = new CUDescBossCrab(70, 3, 3, new Vector2(3, 2), 3000, 5,
		new CAttackDesc(3, 25, 1, 1.5f, 0, 10, GBullets.bossCrab, GSounds.bossCrab), TilesBoss(0),
		CStack.CreateList(GItems.bossMadCrabSonar, 1, 1, GItems.bossMadCrabMaterial, 1, 1, GItems.bloodyFlesh2, 10, 1),
		new Rect(20, 418, 80, 12), new Rect(0, 405, 140, 35), new Rect(0, 380, 230, 70));
	/// <summary>
	/// The three rects of every boss are nested: home lies inside detect, which lies inside
	/// pursuit. For bossCrab, x 20..100 lies inside 0..140, which lies inside 0..230. Each home
	/// sits in the spawn band of its altitude, for example y 985 here is in the y &gt;= 900 band.
	/// </summary>
	public static CUDescBossBird bossBird = new CUDescBossBird(71, 4, 5, new Vector2(3, 2), 2500, 4,
		new CAttackDesc(12, 12, 1, 3, 0, 4, GBullets.bossBird, GSounds.plasma), TilesBoss(1),
		CStack.CreateList(GItems.masterGem, 1, 1, GItems.lootLargeParticleBirds, 3, 1),
		new Rect(460, 985, 100, 25), new Rect(380, 950, 260, 74), new Rect(280, 900, 460, 124));
	public static CUDescBossDweller bossDweller = new CUDescBossDweller(72, 4, 3, new Vector2(3, 2.5f), 4000, 6,
		new CAttackDesc(10, 20, 1, 2, 0, 6, GBullets.bossDweller, GSounds.dwellerBoss), TilesBoss(2),
		CStack.CreateList(GItems.darkGem, 3, 1, GItems.energyGem, 5, 1),
		new Rect(570, 290, 80, 25), new Rect(520, 270, 180, 70), new Rect(450, 240, 320, 130));
	/// <summary>
	/// Spawned by SpawnBosses at (510, 21), the home centre x with home yMin + 1.
	/// </summary>
	public static CUDescBossBalorg bossBalrog = new CUDescBossBalorg(73, 5, 3, new Vector2(3, 4), 6000, 8,
		new CAttackDesc(14, 30, 1, 2, 0, 10, GBullets.bossBalrog, GSounds.rocketFire), TilesBoss(3),
		CStack.CreateList(GItems.masterGem, 2, 1, GItems.unstableGemResidue, 5, 1),
		new Rect(460, 20, 100, 40), new Rect(390, 17, 240, 90), new Rect(300, 17, 420, 110));
}
