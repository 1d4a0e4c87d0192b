using System.Collections.Generic;

/// <summary>
/// Every member is static, so each group exists once and is reached as GRecipeGroups.recipesMK1 and
/// so on, with no instance needed.
/// </summary>
public class GRecipeGroups
{
    public static CRecipesGroup recipesMK1 = new CRecipesGroup("MK I", new CItem_MachineAutoBuilder[]{
            GItems.autoBuilderMK1,
            GItems.autoBuilderMK2,
            GItems.autoBuilderMK3,
            GItems.autoBuilderMK4,
            GItems.autoBuilderMK5
        }, new CRecipe[]{
            new CRecipe(GItems.potionHp, 1, GItems.flowerBlue, 3, GItems.dogHorn, 1, null, 0),
            new CRecipe(GItems.gunShotgun, 1, GItems.iron, 5, GItems.waterLight, 5, null, 0),
            new CRecipe(GItems.platform, 3, GItems.wood, 1, null, 0, null, 0),
            new CRecipe(GItems.wallWood, 2, GItems.wood, 1, null, 0, null, 0),
            new CRecipe(GItems.turret360, 1, GItems.iron, 5, GItems.lightGem, 1, null, 0),
            new CRecipe(GItems.autoBuilderMK1, 1, GItems.iron, 10, GItems.lightGem, 3, null, 0),
            new CRecipe(GItems.autoBuilderMK2, 1, GItems.autoBuilderMK1, 1, GItems.lightGem, 3, null, 0, true),
            new CRecipe(GItems.iron, 1, GItems.metalScrap, 2, null, 0, null, 0)
         });

    public static CRecipesGroup recipesMK2 = new CRecipesGroup("MK II", new CItem_MachineAutoBuilder[]{GItems.autoBuilderMK2, GItems.autoBuilderMK3, GItems.autoBuilderMK4, GItems.autoBuilderMK5}, new CRecipe[]{
            new CRecipe(GItems.miniaturizorMK2        , 1 , GItems.miniaturizorMK1        , 1 , GItems.lightGem          , 2  , null               , 0, true),
            new CRecipe(GItems.potionHpRegen          , 1 , GItems.flowerBlue             , 3 , GItems.bloodyFlesh1      , 15 , null               , 0),
            new CRecipe(GItems.armorMk1               , 1 , GItems.iron                   , 5 , GItems.moleShell         , 3   , null               , 0),
            new CRecipe(GItems.flashLight             , 1 , GItems.iron                   , 3 , GItems.waterLight        , 4   , null               , 0),
            new CRecipe(GItems.gunMachineGun          , 1 , GItems.iron                   , 15, GItems.coal              , 10 , GItems.lightGem     , 3),
            new CRecipe(GItems.wallConcrete           , 2 , GItems.dirt                   , 1 , GItems.rock              , 1   , null               , 0),
            new CRecipe(GItems.wallIronSupport        , 2 , GItems.iron                   , 1 , null                     , 0  , null               , 0),
            new CRecipe(GItems.backwall               , 3 , GItems.dirt                   , 1 , GItems.rock              , 1  , null               , 0),
            new CRecipe(GItems.turretGatling          , 1 , GItems.iron                   , 8 , GItems.lightGem          , 1  , GItems.bloodyFlesh1 , 3),
            new CRecipe(GItems.turretReparator        , 1 , GItems.iron                   , 8 , GItems.waterCoral        , 3  , GItems.fish2Regen   , 2),
            new CRecipe(GItems.light                  , 2 , GItems.wood                   , 1 , GItems.waterLight        , 1  , null               , 0),
            new CRecipe(GItems.autoBuilderMK3         , 1 , GItems.autoBuilderMK2         , 1 , GItems.fernRed           , 5  , GItems.bloodyFlesh1 , 15, true)

    });
    /// <summary>
    /// This is the largest group, with 25 entries. Several items share the same ingredient list:
    /// generatorWater and waterPump both take 5 iron, 1 copper and 1 gold. wallReinforced and
    /// wallDoor also share ingredients but yield 2 and 1. The final entry turns 10 wood into 1
    /// coal, and coal is also an ingredient in several entries of this group, including gunSnipe,
    /// platformSteel and turretMine.
    /// </summary>
    public static CRecipesGroup recipesMK3 = new CRecipesGroup("MK III", new CItem_MachineAutoBuilder[]{GItems.autoBuilderMK3, GItems.autoBuilderMK4, GItems.autoBuilderMK5}, new CRecipe[]{
            new CRecipe(GItems.miniaturizorMK3       , 1 , GItems.miniaturizorMK2     , 1 , GItems.energyGem        , 3 , GItems.waterCoral     , 5  , true),
            new CRecipe(GItems.potionHpBig           , 3 , GItems.fernRed             , 3 , GItems.dogHorn3         , 1 , null               , 0),
            new CRecipe(GItems.potionCritics         , 1 , GItems.treePine            , 3 , GItems.bloodyFlesh2     , 15, null               , 0),
            new CRecipe(GItems.armorMk2              , 1 , GItems.iron                , 10, GItems.moleShellBlack   , 3 , null               , 0),
            new CRecipe(GItems.effeilGlasses         , 1 , GItems.aluminium           , 3 , GItems.bat2Sonar        , 3 , GItems.bloodyFlesh1   , 10),
            new CRecipe(GItems.waterDetector         , 1 , GItems.aluminium           , 3 , GItems.waterBush        , 10, GItems.bloodyFlesh2   , 10),
            new CRecipe(GItems.metalDetector         , 1 , GItems.iron                , 5 , GItems.gold             , 2 , GItems.bossMadCrabSonar, 1),
            new CRecipe(GItems.gunLaser              , 1 , GItems.aluminium           , 10, GItems.flowerWhite      , 7 , GItems.energyGem      , 5),
            new CRecipe(GItems.gunSnipe              , 1 , GItems.aluminium           , 10, GItems.coal             , 20, GItems.bloodyFlesh1   , 10),
            new CRecipe(GItems.gunRocket             , 1 , GItems.aluminium           , 10, GItems.blackGrass       , 10, GItems.bloodyFlesh2   , 10),
            new CRecipe(GItems.wallReinforced        , 2 , GItems.iron                , 1 , GItems.dirt             , 1 , GItems.rock           , 1),
            new CRecipe(GItems.wallDoor              , 1 , GItems.iron                , 1 , GItems.dirt             , 1 , GItems.rock           , 1),
            new CRecipe(GItems.platformSteel         , 4 , GItems.iron                , 1 , GItems.coal             , 1 , null               , 0),
            new CRecipe(GItems.generatorWater        , 1 , GItems.iron                , 5 , GItems.copper           , 1 , GItems.gold           , 1),
            new CRecipe(GItems.waterPump             , 1 , GItems.iron                , 5 , GItems.copper           , 1 , GItems.gold           , 1),
            new CRecipe(GItems.turretHeavy           , 1 , GItems.aluminium           , 8 , GItems.coal             , 5 , GItems.bloodyFlesh1   , 5),
            new CRecipe(GItems.turretReparatorMK2    , 1 , GItems.aluminium           , 8 , GItems.flowerWhite      , 3 , GItems.fish3Regen     , 2),
            new CRecipe(GItems.turretMine            , 1 , GItems.aluminium           , 3 , GItems.coal             , 8 , GItems.bloodyFlesh2   , 20),
            new CRecipe(GItems.lightSticky           , 3 , GItems.iron                , 1 , GItems.waterLight       , 1 , null               , 0),
            new CRecipe(GItems.electricWire          , 3 , GItems.copper              , 1 , null                    , 0 , null               , 0),
            new CRecipe(GItems.generatorSun          , 1 , GItems.iron                , 2 , GItems.copper           , 1 , GItems.coal           , 5),
            new CRecipe(GItems.lightSun              , 1 , GItems.iron                , 2 , GItems.copper           , 1 , GItems.flowerWhite    , 2),
            new CRecipe(GItems.teleport              , 1 , GItems.iron                , 15, GItems.copper           , 1 , GItems.gold           , 3),
            new CRecipe(GItems.autoBuilderMK4        , 1 , GItems.autoBuilderMK3      , 1 , GItems.rockGaz          , 2 , GItems.fish3Regen     , 5  , true),
            new CRecipe(GItems.coal                  , 1 , GItems.wood                , 10, null                    , 0 , null               , 0)
    });
    /// <summary>
    /// Only autoBuilderMK4 and autoBuilderMK5 are listed. The true flag is not limited to entries
    /// whose ingredient is the previous tier of the same item. flashLightMK2 carries it, but it
    /// takes aluminium and crystalLight, not flashLight. The autoBuilderMK5 entry needs 30 rockGaz,
    /// far more than the 2 needed by the MK4 entry in MK III.
    /// </summary>
    public static CRecipesGroup recipesMK4 = new CRecipesGroup("MK IV", new CItem_MachineAutoBuilder[]{GItems.autoBuilderMK4, GItems.autoBuilderMK5}, new CRecipe[]{
            new CRecipe(GItems.miniaturizorMK4          , 1 , GItems.miniaturizorMK3         , 1 , GItems.blackMushroom       , 5 , GItems.bloodyFlesh2, 10 , true),
            new CRecipe(GItems.flashLightMK2            , 1 , GItems.aluminium               , 1 , GItems.crystalLight        , 5 , null              , 0 , true),
            new CRecipe(GItems.potionArmor              , 1 , GItems.treeWater               , 3 , GItems.deadPlant           , 20, GItems.bloodyFlesh2, 15),
            new CRecipe(GItems.waterBreather            , 1 , GItems.aluminium               , 2 , GItems.sharkSkin           , 2 , GItems.bloodyFlesh2, 10),
            new CRecipe(GItems.jetpack                  , 1 , GItems.aluminium               , 5 , GItems.masterGem           , 1 , null              , 0),
            new CRecipe(GItems.armorMk3                 , 1 , GItems.iron                    , 10, GItems.antShell            , 3 , null              , 0),
            new CRecipe(GItems.invisibilityDevice       , 1 , GItems.aluminium               , 5 , GItems.uranium             , 1 , GItems.bloodyFlesh2, 20),
            new CRecipe(GItems.gunMegaSnipe             , 1 , GItems.aluminium               , 10, GItems.coal                , 30, GItems.bossMadCrabMaterial, 1),
            new CRecipe(GItems.gunZF0                   , 1 , GItems.aluminium               , 10, GItems.bat3Sonar           , 4 , GItems.crystalBlack, 2),
            new CRecipe(GItems.gunLaserGatling          , 1 , GItems.aluminium               , 10, GItems.uranium             , 1 , GItems.darkGem      , 5),
            new CRecipe(GItems.gunStorm                 , 1 , GItems.aluminium               , 10, GItems.skyBush             , 5 , GItems.bloodyFlesh2, 10),
            new CRecipe(GItems.wallComposite            , 3 , GItems.granit                  , 3 , GItems.aluminium           , 1 , GItems.coal          , 1),
            new CRecipe(GItems.wallCompositeSupport     , 4 , GItems.crystal                 , 2 , GItems.aluminium           , 1 , GItems.coal          , 1),
            new CRecipe(GItems.wallCompositeLight       , 3 , GItems.crystal                 , 1 , GItems.rockFlying          , 2 , GItems.coal          , 1),
            new CRecipe(GItems.turretCeiling            , 1 , GItems.aluminium               , 5 , GItems.skyBush             , 5 , GItems.bat3Sonar     , 2),
            new CRecipe(GItems.turretLaser              , 1 , GItems.aluminium               , 5 , GItems.crystalLight        , 6 , GItems.darkGem       , 2),
            new CRecipe(GItems.autoBuilderMK5           , 1 , GItems.autoBuilderMK4          , 1 , GItems.crystalBlack        , 4 , GItems.rockGaz        , 30, true)
    });
    /// <summary>
    /// autoBuilderMK5 is the only machine listed, and there is no auto-builder entry here, so the
    /// auto-builder chain ends in this group. miniaturizorMK5 ends the miniaturizor chain that
    /// began in MK II. reactor is the only other entry in this group that passes true.
    /// </summary>
    public static CRecipesGroup recipesMK5 = new CRecipesGroup("MK V",
        new CItem_MachineAutoBuilder[]
        {
            GItems.autoBuilderMK5
        },
        new CRecipe[]
        {
            new CRecipe(GItems.miniaturizorMK5          , 1 , GItems.miniaturizorMK4     , 1 , GItems.crystalLight        , 10, GItems.uranium        , 5  , true),
            new CRecipe(GItems.potionSpeed              , 1 , GItems.woodGranit          , 10, GItems.bloodyFlesh3        , 5 , null                   , 0),
            new CRecipe(GItems.defenseShield            , 1 , GItems.titanium            , 10, GItems.lightonium          , 10, GItems.sapphire       , 1),
            new CRecipe(GItems.gunParticlesShotgun      , 1 , GItems.titanium            , 10, GItems.lootParticleGround  , 5 , GItems.bushGranit     , 10),
            new CRecipe(GItems.gunParticlesSniper       , 1 , GItems.titanium            , 10, GItems.lootLargeParticleBirds, 5 , GItems.bloodyFlesh3 , 10),
            new CRecipe(GItems.turretParticles          , 1 , GItems.titanium            , 5 , GItems.bushGranit          , 10, GItems.bloodyFlesh3   , 10),
            new CRecipe(GItems.explosive                , 1 , GItems.aluminium           , 5 , GItems.sulfur              , 30, GItems.unstableGemResidue,10),
            new CRecipe(GItems.reactor                  , 1 , GItems.titanium            , 10, GItems.thorium             , 10, GItems.lootLargeParticleBirds, 7 , true),
            new CRecipe(GItems.rocketTop                , 1 , GItems.titanium            , 30, GItems.diamonds            , 1 , GItems.organicRockHeart,3 ),
            new CRecipe(GItems.rocketTank               , 1 , GItems.titanium            , 10, GItems.rockGaz             , 10, GItems.coal, 10),
            new CRecipe(GItems.rocketEngine             , 1 , GItems.titanium            , 30, GItems.thorium             , 5 , GItems.sapphire, 5)
    });

    /// <summary>
    /// The property has no initialiser here, so it reads null until something assigns it. The
    /// internal setter limits assignment to code in the same assembly.
    /// </summary>
    public static List<CRecipesGroup> RecipesGroups { get; internal set; }

    /// <summary>
    /// Because the class declares an explicit static constructor, the runtime does not initialise
    /// its static fields early. The five group initialisers run in textual order, before this empty
    /// body, at the first access to any static member.
    /// </summary>
    static GRecipeGroups() {}	// runs the field initialisers when Init is called

    /// <summary>
    /// The empty body is enough, because the call alone triggers type initialisation. That happens
    /// once, so later calls do nothing more, and the recipesMK fields are already set when the
    /// first call returns.
    /// </summary>
    public static void Init()
    {
        
    }
}
