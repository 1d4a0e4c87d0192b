/*
 * Declares the game's sounds as public static CSound fields, each built from a leading number and
 * an array of one or more path strings, plus one shared internal list. The paths use folder/file
 * form, and the file names may contain spaces, and paths under _Misc, _Items or _Monsters nest one
 * folder deeper. Sounds under plain folder names come first, then the _Misc, _Items and _Monsters
 * groups. The fields are set only by their initialisers, which run in textual order when the class
 * is first used.
 */
using System.Collections.Generic;
using UnityEngine;

public class GSounds
{
    /// <summary>
    /// This list is declared before every CSound field, so it already exists when their
    /// initialisers run. Internal access lets other code in the assembly use it.
    /// </summary>
    internal static List<CSound> m_sounds = new List<CSound>();

    public static CSound jump = new CSound(1f, new string[] { "Jump/1978", "Jump/1978b" });
    public static CSound fall = new CSound(1f, new string[] { "Fall/8263b", "Fall/8263c", "Fall/8264b", "Fall/8264c" });
    public static CSound fall_water = new CSound(1f, new string[] { "FallWater/910b", "FallWater/7530b", "FallWater/7531b", "FallWater/7532b" });
    public static CSound hurt = new CSound(1f, new string[] { "Hurt/1625a", "Hurt/1625b", "Hurt/1625c" });
    public static CSound plasma = new CSound(1f, new string[] { "Plasma/plasma1-3934", "Plasma/plasma2-3934", "Plasma/plasma3-3934" });
    public static CSound shotgun = new CSound(1f, new string[] { "Shotgun/shotgun-3934" });
    public static CSound plasmaSnipe = new CSound(1f, new string[] { "PlasmaSniper/plasmaSnip-3934" });
    /// <summary>
    /// laser has six paths. The comma after the last string is allowed in an array initialiser and
    /// adds no element, as in hound below.
    /// </summary>
    public static CSound laser = new CSound(1f, new string[] { "Laser/190707_laser_1", "Laser/190707_laser_2", "Laser/190707_laser_3", "Laser/190707_laser_4", "Laser/190707_laser_5", "Laser/190707_laser_6", });
    public static CSound firefly = new CSound(1f, new string[] { "Firefly/firefly-11037", "Firefly/firefly2-11038" });
    public static CSound hound = new CSound(1f, new string[] { "Hound/dog 74", });
    public static CSound dweller = new CSound(1f, new string[] { "Dweller/mole-199", "Dweller/mole-204" });
    /// <summary>
    /// This uses the same two paths as dweller, and only the leading number differs, 2 instead of
    /// 1.
    /// </summary>
    public static CSound dwellerBoss = new CSound(2f, new string[] { "Dweller/mole-199", "Dweller/mole-204" });
    public static CSound fish = new CSound(1f, new string[] { "Fish/fish2_21520", "Fish/fish2b_21520" });
    public static CSound defense = new CSound(1f, new string[] { "Defense/defense-PHASER03", "Defense/defense-PHASER04" });
    public static CSound outOfAmmo = new CSound(2f, new string[] { "_Misc/OutOfAmmo/Foley_Tool Box_Small Metal Latch_Closing_Locked_HutchSFX" });

    public static CSound miniaturizor = new CSound(0.4f, new string[] { "_Misc/Miniaturizor/3522" });
    public static CSound rain = new CSound(0.5f, new string[] { "_Misc/Rain/rain_loop_short" });
    public static CSound rocketCinematic = new CSound(3f, new string[] { "_Misc/Rocket/11574_rocket" });
    public static CSound rocketExplosion = new CSound(5f, new string[] { "_Misc/Rocket/explosion" });
    public static CSound jetpack = new CSound(0.7f, new string[] { "_Items/Jetpack/Sound design element rocket booster space shuttle rumble crackle loop_BLASTWAVEFX_28682" });
    /// <summary>
    /// The object initialiser assigns m_loopSpeed after the constructor returns, so it replaces any
    /// value the constructor set. waterfall is the only sound here that sets it.
    /// </summary>
    public static CSound waterfall = new CSound(0.4f, new string[] { "_Misc/Waterfall/Waterfall river run flow loop large rumble_BLASTWAVEFX_31723" }) { m_loopSpeed = .5f};
    public static CSound doorOpen = new CSound(1f, new string[] { "_Items/Door/open - Airy Spaceship Door Open Swish" });
    public static CSound doorClose = new CSound(1f, new string[] { "_Items/Door/close - Airy Spaceship Door Open Soft-1" });
    public static CSound storm = new CSound(1f, new string[] { "_Items/Storm/1-Lightning bolt", "_Items/Storm/2-Lightning bolt" });
    public static CSound rocketFire = new CSound(1f, new string[] { "_Items/Rocket/Rocket launch 01_SFXBible_ss06670" });
    public static CSound rocketHit = new CSound(1f, new string[] { "_Items/Rocket/Grenade explosion_BLASTWAVEFX_31311" });
    public static CSound mine = new CSound(1f, new string[] { "_Items/Mine/Blast laser robotic power down_BLASTWAVEFX_20097" });

    public static CSound ceilingTurret = new CSound(2.5f, new string[] { "_Items/CeilingTurret/Laser Cannon-Blast or Shot-Muffled-Exhale" });
    public static CSound teleport = new CSound(2.5f, new string[] { "_Items/Teleport/SCIENCE FICTION GLASS TRANSISTION 05" });
    public static CSound potions = new CSound(2.5f, new string[] { "_Items/Potions/Gulp_Liquid_Fienup_001 (1)", "_Items/Potions/Sipping sound_AOS01072" });

    /// <summary>
    /// The file name matches one used by storm, but the path differs because it sits under
    /// _Monsters/BirdBomb, not _Items/Storm.
    /// </summary>
    public static CSound birdBomb = new CSound(2.5f, new string[] { "_Monsters/BirdBomb/1-Lightning bolt" });
    public static CSound monsterBat = new CSound(2.5f, new string[] { "_Monsters/Bat/ANIMAL MADAGASCAR HISSING COCKROACH HISS 01", "_Monsters/Bat/Monster element insect hiss scream screech 01_SFXBible_ss00302" });
    public static CSound ant = new CSound(1f, new string[] { "_Monsters/Ant/Allosaurus", "_Monsters/Ant/DinosaurExhale" });
    public static CSound bossCrab = new CSound(2.5f, new string[] { "_Monsters/BossCrab/dinosaur roar 9 short" });
    /// <summary>
    /// The int literal 10 converts implicitly to the first parameter's type, so it acts like the
    /// float literals used in the other calls.
    /// </summary>
    public static CSound bossCrabScream = new CSound(10, new string[] { "_Monsters/BossCrab/dinosaurs ROAR 1" });
    public static CSound bossBird = new CSound(10, new string[] { "_Monsters/BossBird/Monster bird squawk dinosaur creature_BLASTWAVEFX_00145" });
}
