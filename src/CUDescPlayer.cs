/*
 * Player unit description, with the fixed texture "units_player", armor 0, and extra head, jetpack
 * and arm tiles. Arm tiles are built for each body animation and stored in a back dictionary and a
 * front dictionary keyed by that animation. GetAnimArm reads them back.
 */
using UnityEngine;
using System.Collections.Generic;

public class CUDescPlayer : CUDesc
{
    /// <summary>
    /// Field initializers run before the base constructor, so these tiles and both dictionaries
    /// already exist when the base calls the LoadSprites override.
    /// </summary>
    public CTile m_tileHead = new CTile(1, 3, 1, 128, 128);

    Dictionary<CTile, CTile> m_dicoAnimsBackArms = new Dictionary<CTile, CTile>();
    Dictionary<CTile, CTile> m_dicoAnimsFrontArms = new Dictionary<CTile, CTile>();

    public CTile m_tileJetpack = new CTile(3, 3, 1, 128, 128);


    public CUDescPlayer(short id, int tier, float speed, Vector2 size, int hpMax, CTile animStand, CTile animFight, CTile animRun, CTile animJump, CTile animDead) :
        base(id, typeof(CUnitPlayer), tier, speed, size, hpMax, 0, "units_player", animStand, animRun, animJump, animFight, animDead)
    {
        m_regenSpeed = 0.005f;
    }

    public CTile GetAnimArm(CTile anim, bool isBack)
    {
        CTile res = null;
        (isBack ? m_dicoAnimsBackArms : m_dicoAnimsFrontArms).TryGetValue(anim, out res);
        return res;
    }

    protected override void LoadSprites(string texture)
    {
        base.LoadSprites(texture);
        LoadTileSprites(m_tileHead, texture);
        LoadTileSprites(m_tileJetpack, texture);
        // Each of these four animations must be non-null, because it is dereferenced and used as a
        // dictionary key.
        LoadArmSprites(m_animStand, texture);
        LoadArmSprites(m_animRun, texture);
        LoadArmSprites(m_animJump, texture);
        LoadArmSprites(m_animFight, texture);
    }

    void LoadArmSprites(CTile animNormal, string texture)
    {
        // Back arms use tile row y + 2 and front arms use y + 1, with the same x and frame count.
        // For example, a body tile at (2, 5) gives back (2, 7) and front (2, 6).
        m_dicoAnimsBackArms[animNormal] = new CTile(animNormal.m_tileIndex.x, animNormal.m_tileIndex.y + 2, animNormal.m_nbImages, animNormal.m_tileSize.y, 128);
        m_dicoAnimsFrontArms[animNormal] = new CTile(animNormal.m_tileIndex.x, animNormal.m_tileIndex.y + 1, animNormal.m_nbImages, animNormal.m_tileSize.y, 128);
        LoadTileSprites(m_dicoAnimsBackArms[animNormal], texture);
        LoadTileSprites(m_dicoAnimsFrontArms[animNormal], texture);
    }
}
