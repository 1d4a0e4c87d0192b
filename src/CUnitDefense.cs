/*
 * A stationary defense built on a grid cell whose HP lives in the cell's m_contentHP. The unit
 * reads that HP back each Update and writes it to the cell on each hit. Update keeps m_item in
 * step with the cell content, picks a target, and turns the turret toward it at a capped rate. It
 * then fires in bursts, repairs damaged blocks for negative-damage items, or sweeps or droops when
 * idle or starved of power. Explosive items count down five seconds from OnActivate and blast
 * units and cells, and OnDisplayWorld draws the ceiling-turret shockwave and the explosive
 * countdown from the same m_lastFireTime.
 */
using UnityEngine;

public class CUnitDefense : CUnit
{
    public CUDescDefense m_uDescDefense;
    public CItem_Defense m_item;

    /// <summary>
    /// Shots still to fire in the current burst; 0 means a new burst may start after the cooldown.
    /// </summary>
    protected int m_attacksNbLeft; // When burst attack
    /// <summary>
    /// Current aim in degrees, clamped each Update to the range from GetAngleMin to GetAngleMax.
    /// </summary>
    protected float m_angleDeg;

    /// <summary>
    /// Time spent repairing the current target, carried over between frames and cleared on any
    /// frame without repair.
    /// </summary>
    private float m_timeRepaired;


    public CUnitDefense(CUDesc uDesc, Vector2 pos)
        : base(uDesc, pos)
    {
        m_uDescDefense = uDesc as CUDescDefense;
        // Starting HP comes from the cell the unit is placed on, so a rebuilt unit keeps the
        // cell's damage.
        m_hp = SWorld.Grid[(int)pos.x, (int)pos.y].m_contentHP;
    }

    public float GetAngleRad()
    {
        return m_angleDeg * Mathf.Deg2Rad;
    }

    public override Vector2 PosFire
    {
        // Muzzle: 0.5 up from the position, then 0.4 along the aim angle.
        get { return m_pos + Vector2.up * 0.5f + SMisc.GetVector(m_angleDeg * Mathf.Deg2Rad, 0.4f); }
    }

    public override float GetHpMax()
    {
        // Without an item the current HP stands in as the maximum, giving a full bar.
        return m_item != null ? m_item.m_hpMax : m_hp;
    }

    public float GetAngleMin()
    {
        // Depend on reverse
        return SWorld.Grid[PosCell.x, PosCell.y].HasFlag(CCell.Flag_IsXReversed) ?
            Mathf.Min(180f - m_item.m_angleMinDeg, 180f - m_item.m_angleMaxDeg) :
            m_item.m_angleMinDeg;
    }

    public float GetAngleMax()
    {
        return SWorld.Grid[PosCell.x, PosCell.y].HasFlag(CCell.Flag_IsXReversed) ?
            Mathf.Max(180f - m_item.m_angleMinDeg, 180f - m_item.m_angleMaxDeg) :
            m_item.m_angleMaxDeg;
    }

    protected override void OnHit(CUnit attacker)
    {
        base.OnHit(attacker);

        // Update HP for item bar in CScreenHudWorld
        SWorld.Grid[PosCell.x, PosCell.y].m_contentHP = (ushort)m_hp;
    }

    protected override void OnDeath(CUnit attacker)
    {
        // Removes the cell content and drops two metal scrap pickups before base death handling
        // runs.
        SSingleton<SWorld>.Inst.DestroyCell(PosCell, isRecycle: false);
        SSingleton<SItems>.Inst.CreatePickup(GItems.metalScrap, 2, PosCenter, true);

        base.OnDeath(attacker);
    }

    internal void OnActivate()
    {
        // Init explosive time left if explosive here
        if (m_item == GItems.explosive && m_lastFireTime < 0)
            m_lastFireTime = G.m_simuTime;
    }

    public override bool Update()
    {
        // The cell is the source of HP, so damage or repair applied to the cell shows up here.
        m_hp = SWorld.Grid[PosCell.x, PosCell.y].m_contentHP;
        if (IsAlive())
        {

            // Synchronise m_item with content (for signs, grids)
            CItem_Defense newItem = SWorld.Grid[PosCell.x, PosCell.y].GetContent() as CItem_Defense;
            // An empty or non-defense cell keeps the previous item rather than clearing it.
            if (newItem != null)
                m_item = newItem;

            if (m_item != null)
            {
                // Caps cell HP at the item's maximum, so repairs cannot overfill.
                if (SWorld.Grid[PosCell.x, PosCell.y].m_contentHP > m_item.m_hpMax)
                    SWorld.Grid[PosCell.x, PosCell.y].m_contentHP = m_item.m_hpMax;
            }

            // Simple test : first unit in range
            CAttackDesc attackDesc = m_item.m_attack;
            bool repaired = false;
            // Low battery applies only to items that draw power (negative m_electricValue) when
            // the cell's electricity value is a multiple of 16.
            bool lowBat = (m_item.m_electricValue < 0 && SWorld.Grid[PosCell.x, PosCell.y].m_electricity % 16 == 0);
           
            // Negative damage marks a repairer, which targets damaged blocks; otherwise it targets
            // monsters. Both return Vector2.zero when nothing qualifies.
            Vector2 posTarget = attackDesc.m_damage < 0 ? GetDefenseTargetPos() : GetUnitTargetPos();
            if (posTarget != Vector2.zero && !lowBat)
            {
                Vector2 posBase = m_pos + Vector2.up * 0.5f; // Oeil
                Vector2 diff = posTarget - posBase;

                //Turret looking toward target
                SMisc.DrawArrow(posBase, posTarget, Color.red, 0, 0, 0.3f);
                float angle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
                // Turns toward the target at up to 600 degrees per second, taking the shorter way
                // around.
                m_angleDeg = Mathf.MoveTowardsAngle(m_angleDeg, angle, 600 * G.m_simuDeltaTime);

                if (attackDesc != null && attackDesc.m_damage > 0 &&
                    diff.magnitude < m_item.m_attack.m_range)
                {
                        // A burst starts after m_cooldown minus 0.1 for each extra shot, then
                        // shots follow 0.1 apart. With cooldown 2 and 3 shots, bursts start 2
                        // seconds apart.
                        if ((m_attacksNbLeft == 0 && G.m_simuTime > m_lastFireTime + (attackDesc.m_cooldown - (attackDesc.m_nbAttacks - 1) * 0.1f)) ||
                        (m_attacksNbLeft > 0 && G.m_simuTime > m_lastFireTime + 0.1f))
                    {
                        if (SMiscCols.CheckCol_SegmentGround(PosFire, posTarget, true) == Vector2.zero)
                        {
                            // Starting a burst loads m_nbAttacks and spends one; with 3 the count
                            // goes 2, 1, 0.
                            m_attacksNbLeft = (m_attacksNbLeft == 0 ? attackDesc.m_nbAttacks : m_attacksNbLeft) - 1;
                            m_lastFireTime = G.m_simuTime;

                            SMisc.PlaySound(attackDesc.m_sound, PosCenter);

                            if (attackDesc.m_bulletDesc != null)
                                SSingleton<SBullets>.Inst.FireBullet(attackDesc, this, PosFire, PosFire + SMisc.GetVector(m_angleDeg * Mathf.Deg2Rad, 0.5f));

                            if (m_item == GItems.turretMine)
                            {
                                // The mine blasts everything in range, then kills itself by
                                // dealing its full HP to itself.
                                SUnits.DoDamageAOE(posBase, m_item.m_attack.m_range, m_item.m_attack.m_damage, null, 0, false, true, true, float.MinValue, float.MaxValue, false);
                                Damage(m_hp, this, false);
                            }
                            if (m_item == GItems.turretCeiling)
                            {
                                // The ceiling turret hits only within its item's unmirrored angle
                                // arc, instead of spawning a bullet.
                                SUnits.DoDamageAOE(posBase, m_item.m_attack.m_range, m_item.m_attack.m_damage, null, 0, false, true, false, m_item.m_angleMinDeg, m_item.m_angleMaxDeg, true);
                            }
                        }
                    }
                }

                Debug.DrawLine(posBase, posTarget);

                // Repair target if in range
                if (attackDesc.m_damage < 0 && diff.magnitude <= m_item.m_attack.m_range + 0.01f)
                {
                    repaired = true;

                    // Animate repair
                    int emitCount = ((int)(GVars.m_simuTimeD * 20) - (int)((GVars.m_simuTimeD - G.m_simuDeltaTimeD) * 20));
                    SSingleton<SParticles>.Inst.EmitMultiple(emitCount, new Rect(PosFire.x, PosFire.y, 0, 0), 10, m_item.m_mainColor,
                        SParticles.Type.Reparator, new Rect(posTarget.x + 0.2f, posTarget.y + 0.2f, 0.6f, 0.6f));

                    m_timeRepaired += G.m_simuDeltaTime;
                    if (m_timeRepaired > m_item.m_attack.m_cooldown)
                    {
                        // Subtracting keeps the leftover time, so repairs land once per cooldown
                        // even when frames straddle the boundary.
                        m_timeRepaired -= m_item.m_attack.m_cooldown;
                        float dmgRepairOnBlock = -attackDesc.m_damage;
                        // Repairs by the magnitude of the negative damage, e.g. 5 HP per cycle for
                        // m_damage -5.
                        SSingleton<SWorld>.Inst.RepairCell(new int2(posTarget), (ushort)dmgRepairOnBlock);
                        SSingletonScreen<SScreenHudWorld>.Inst.AddPopText("+" + dmgRepairOnBlock, posTarget + new Vector2(0.5f, 1),
                            SScreenHudWorld.PopTextType.Bonus);
                    }
                }

            }
            else if (!lowBat)
            {
                // Idle sweep: the sign of the cosine sets the turn direction and its size sets the
                // speed, up to 60 degrees per second, reversing about every 10.5 seconds.
                float sweep = Mathf.Cos(G.m_simuTime * 0.3f);

                m_angleDeg = Mathf.MoveTowardsAngle(m_angleDeg, sweep < 0 ? m_angleDeg - 1 : m_angleDeg + 1, G.m_simuDeltaTime * 60 * Mathf.Abs(sweep));
            }

            // If low battery, lower the turret
            else
            {
                // Droops toward -60 degrees, then the clamp below keeps it inside the allowed arc.
                m_angleDeg = Mathf.MoveTowardsAngle(m_angleDeg, -60, G.m_simuDeltaTime * 60);
            }
            m_angleDeg = Mathf.Clamp(m_angleDeg, GetAngleMin(), GetAngleMax());

            // Reset damage repair
            if (!repaired)
                m_timeRepaired = 0;



            // Countdown next explosion
            if (m_item == GItems.explosive && m_lastFireTime > 0 && G.m_simuTime > m_lastFireTime + 5)
            {
                CAttackDesc desc = m_item.m_attack;
                Vector2 pos = m_pos + int2.up * 0.4f;

                // Destroy turret
                SSingleton<SWorld>.Inst.DestroyCell(PosCell);

                // Damage units
                SUnits.DoDamageAOE(pos, desc.m_range, desc.m_damage, null, desc.m_knockbackTarget);

                // Damage obstacles
                SWorld.DoDamageAOE(pos, (int)desc.m_range, desc.m_damage, true);

                // Particles
                SParticles.common_Explosion.EmitNb(pos, 20, false, 10, 0.4f);

                // Sound
                desc.m_sound.Play(pos);

                // Control Room
                if (new Rect(800, 0, 100, 190).Contains(pos))
                {
                    // An explosion inside this fixed world rectangle records the current lava
                    // pressure and time as an eruption start.
                    GVars.m_eruptionStartPressure = SGame.LavaPressure;
                    GVars.m_eruptionTime = G.m_simuTime;
                }

            }

        }
        else
            return false;




        return base.Update();
    }

    public override void OnDisplayWorld()
    {
        // Ceiling down turret shockwave
        if (m_item == GItems.turretCeiling && m_lastFireTime >= 0 && G.m_simuTime < m_lastFireTime + 0.5f)
        {
            float radius = m_item.m_attack.m_range;

            float waveDuration = 0.2f;
            float waveLingering = 0.25f;
            float dt = G.m_simuTime - m_lastFireTime;

            Sprite wave = SResources.GetSprite("particles/particles", "turretCeiling").Sprite;

            if (dt > 0 && dt < waveLingering)
                CMesh<CMeshSprite>.Get("TEST").Draw(m_pos + Vector2.up * 0.8f, 1.05f * radius * (dt / waveDuration), wave, 
                    new Color(0.6f, 0, 1, Mathf.Clamp01(2f - 2f * (dt / waveLingering))), 0, true);

            dt -= 0.1f;
            if (dt > 0 && dt < waveLingering)
                CMesh<CMeshSprite>.Get("TEST").Draw(m_pos + Vector2.up * 0.8f, 1.05f * radius * (dt / waveDuration), wave,
                    new Color(0.6f, 0, 1, Mathf.Clamp01(2f - 2f * (dt / waveLingering))), 0, true);

            dt -= 0.1f;
            if (dt > 0 && dt < waveLingering)
                CMesh<CMeshSprite>.Get("TEST").Draw(m_pos + Vector2.up * 0.8f, 1.05f * radius * (dt / waveDuration), wave,
                    new Color(0.6f, 0, 1, Mathf.Clamp01(2f - 2f * (dt / waveLingering))), 0, true);
        }

        // Timer for explosive
        if (m_item == GItems.explosive && m_lastFireTime > 0 && G.m_simuTime > m_lastFireTime)
            CMesh<CMeshText>.Get("ITEMS").Draw(Mathf.CeilToInt(m_lastFireTime + 5 - G.m_simuTime).ToString(), m_pos + Vector2.up * 0.4f,
                0.3f, EAnchor.Center, Color.red);
    }

    private Vector2 GetUnitTargetPos()
    {
        // Among circle area, return closest (prefer front pos ?)
        Vector2 posTarget = Vector2.zero;
        float minNote = float.MaxValue;

        float radMin = GetAngleMin() * Mathf.Deg2Rad;
        float radMax = GetAngleMax() * Mathf.Deg2Rad;
        // Distances and angles use the cell center, not PosFire.
        Vector2 posBase = (Vector2)PosCell + Vector2.one * 0.5f;

        for (int i = 0; i < G.m_units.Count; i++)
        {
            CUnitMonster unitM = G.m_units[i] as CUnitMonster;
            if (unitM == null || !unitM.IsAlive())
                continue;

            // A candidate must be within detection range, inside the aim arc, and visible along a
            // segment with no ground in between.
            if ((unitM.PosCenter - posBase).sqrMagnitude < m_item.m_rangeDetection * m_item.m_rangeDetection &&
                SMisc.IsRectInCircleArc(unitM.GetRectCol(), posBase, radMin, radMax) &&
                SMiscCols.CheckCol_SegmentGround(posBase, unitM.PosCenter, true) == Vector2.zero)
            {
                // Cost fonction : distance weight + angle weight
                Vector2 diff = unitM.PosCenter - posBase;
                // Lower is better: distance over detection range plus 0.7 × angle off aim over
                // 180. At detection 10, a unit 5 away and 90° off scores 0.5 + 0.35 = 0.85.
                float note = diff.magnitude / m_item.m_rangeDetection + 0.7f * (Mathf.Abs(Mathf.DeltaAngle(m_angleDeg, Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg)) / 180f);
                // Any in-attack-range score is at most 1.7, so the +2 makes units beyond attack
                // range lose to any unit in range.
                if (diff.sqrMagnitude > m_item.m_attack.m_range * m_item.m_attack.m_range)
                    note += 2;


                if (note < minNote)
                {
                    minNote = note;
                    posTarget = unitM.PosCenter;
                }
            }
        }
        return posTarget;
    }

    private Vector2 GetDefenseTargetPos()
    {
        // Among circle area, return closest (prefer front pos ?)
        Vector2 posTarget = Vector2.zero;
        float minNote = float.MaxValue;

        // Scans a square of ±floor(detection range) cells, then keeps those within the circle.
        int over = Mathf.FloorToInt(m_item.m_rangeDetection);
        for (int x = PosCell.x - over; x <= PosCell.x + over; x++)
            for (int y = PosCell.y - over; y <= PosCell.y + over; y++)
            {
                CItemCell item = SWorld.Grid[x, y].GetContent();
                Vector2 diff = new Vector2(x, y) - (Vector2)PosCell;

                if (diff.sqrMagnitude <= m_item.m_rangeDetection * m_item.m_rangeDetection &&
                    item != null && (item is CItem_Defense || item is CItem_Machine || item is CItem_Wall))
                {
                    // Cost fonction : distance weight + angle weight
                    if (x != PosCell.x || y != PosCell.y)
                    {
                        // Favors the most damaged block and the smallest turn: HP ratio plus the
                        // same angle term, with +2 beyond attack range.
                        float note = (float)SWorld.Grid[x, y].m_contentHP / item.m_hpMax
                            + 0.7f * (Mathf.Abs(Mathf.DeltaAngle(m_angleDeg, Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg)) / 180f);

                        if (diff.sqrMagnitude > m_item.m_attack.m_range * m_item.m_attack.m_range)
                            note += 2;

                        float ratio = (float)SWorld.Grid[x, y].m_contentHP / item.m_hpMax;

                        // Full-HP blocks never qualify, so the repairer goes idle once everything
                        // is repaired.
                        if (note < minNote && ratio < 1)
                        {
                            minNote = note;
                            // Returns the cell center, which Update aims at and converts back to
                            // the cell to repair.
                            posTarget = new Vector2(x + 0.5f, y + 0.5f);
                        }
                    }
                }
            }

        return posTarget;
    }

    public override bool CanMove()
    {
        // Turrets are fixed to their cell.
        return false;
    }
}
