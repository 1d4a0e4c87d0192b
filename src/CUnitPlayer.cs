/*
 * Drives the player unit each frame by turning key input and cursor position into movement forces,
 * then calling the base Update and playing landing or splash sounds by comparing ground and water
 * flags with copies saved before that call. Items found in the bar change armor, top speed, jump
 * strength, jetpack thrust and HP regeneration. Without a jetpack, the up key runs a three-stage
 * jump; with one, holding up spends energy that refills on ground or in water. Damage is ignored
 * in debug mode or in the first two seconds after game start.
 */
using System.Linq;
using UnityEngine;

public  class CUnitPlayer : CUnit
{
	private int m_jumpMode;
    private CItem m_lastItemHold;
    private float m_lastItemHoldTime;
    private bool m_onGroundLastFrame;
    private bool m_isInWaterLastFrame;
    private bool m_isJetpackOn;

    private float m_jumpStartTime = -1.0f;
    private bool m_isFacingRight = true;

    private float m_strenght = 1.0f;


    public override Vector2 PosFire
    {
        get
        {
            // Fire origin is half the unit height above m_pos, then 0.45 units along the looking
            // angle; for a height of 1 that is 0.5 up plus the aim offset.
            return m_pos + Vector2.up * 0.5f * m_uDesc.m_size.y + SMisc.GetVector(m_lookingAngleRad, 0.45f);
        }
    }


    public CUnitPlayer(CUDesc uDesc, Vector2 pos)
    :
    base(uDesc, pos)
    {
    }

    public bool IsFacingRight()
    {
        return m_isFacingRight;
    }

    float m_lastTimeMadeSound = float.MinValue;

    public CItem GetItemHold()
    {
        // The item set by SetItemUsed is reported only for one second after the call; after that
        // this returns null.
        return G.m_simuTime < m_lastItemHoldTime + 1.0f ? m_lastItemHold : null;
    }

    float m_jetpackEnergy = 1.0f;


  
    public bool IsJetpackOn()
    {
        return m_isJetpackOn;
    }

    public override float GetArmor()
    {

        CItem_Device armor = SSingleton<SItems>.Inst.GetBestOfGroupInBar("Armor");

        CItem_Device potionArmor = SSingleton<SItems>.Inst.GetBestOfGroupInBar("PotionArmor", false, true);

        // Each missing item adds 0, so with no armor items the result is the base armor from the
        // unit description.
        return m_uDesc.m_armor  + (armor != null ? armor.m_customValue : 0) + (potionArmor != null ? potionArmor.m_customValue : 0);
    }
    public float GetFatigue()
    {
        return m_strenght;
    }

    public float GetJetpackEnergy()
    {
        return m_jetpackEnergy;
    }
    internal void SetJetpack(float value)
    {
        m_jetpackEnergy = value;
    }

    float m_lastTimeRegen = float.MinValue;
    


    public float GetCriticsRate()
    {
        // Base 5% rate, rising to 0.35 while the critics potion is active.
        return 0.05f + (GItems.potionCritics.IsDurationItemActive() ? 0.3f : 0);
    } 

    public float GetLastTimeMadeSound()
    {
        return m_lastTimeMadeSound;
    }

    public void MakeSound()
    {
        m_lastTimeMadeSound = G.m_simuTime;
    }

    public bool IsInvisible()
    {
        CItem_Device itemDevice = SSingleton<SItems>.Inst.GetBestOfGroupInBar("Invisibility");
        // Both must hold: an item of the group is in the bar and its duration is running.
        return itemDevice != null && itemDevice.IsDurationItemActive();
    }


    public void SetItemUsed(CItem itemMiniat)
    {
        m_lastItemHold = itemMiniat;
        m_lastItemHoldTime = G.m_simuTime;
    }       
            

    public override bool CanMove()
	{
        return !SGame.Cinematic;
	}

	public override float GetHpMax()
	{
		// Difficulty is floored at 0 so that a negative value still indexes the first multiplier.
		return m_uDesc.m_hpMax * G.m_playerHpMult[Mathf.Max(0, GVars.m_difficulty)];
	}

	public override void Damage(float damage, CUnit attacker = null, bool showDamage = false)
	{
        // No damage at all in debug mode or during the first 2 seconds after game start.
        if (G.m_debug || G.m_simuTime < SGame.GameStartTime + 2.0f)
            return;

		base.Damage(damage, attacker, showDamage);
	}

	public override bool Update()
	{

        // Regeneration runs at most once per second while the potion lasts.
        if (IsAlive() && GItems.potionHpRegen.IsDurationItemActive() && G.m_simuTime > m_lastTimeRegen + 1.0f)
        {
            m_lastTimeRegen = G.m_simuTime;

			// Per tick it gives hpMax * customValue / duration, capped by the missing HP and
			// rounded; with 100 max HP, customValue 0.5 and duration 10 that is 5, but only 3 if 3
			// HP are missing.
			int hpToRegen = Mathf.RoundToInt(Mathf.Min(GetHpMax() - m_hp, GetHpMax() * GItems.potionHpRegen.m_customValue / GItems.potionHpRegen.m_duration));

            if (hpToRegen > 0)
            {
                SSingletonScreen<SScreenHudWorld>.Inst.AddPopText("+" + hpToRegen, Pos, SScreenHudWorld.PopTextType.Bonus);
                m_hp += hpToRegen;
            }
        }
        // Saved before base.Update so the checks at the end can see the frame on which the unit
        // lands or enters water.
        m_isInWaterLastFrame = m_isInWater;
        m_onGroundLastFrame = m_onGround;
        
        if (IsAlive() && !G.m_isPaused)
        {                 
            m_lookingDirection = G.m_mouseWorldPos - G.m_player.PosCenter;
            m_lookingAngleRad = Mathf.Atan2(m_lookingDirection.y, m_lookingDirection.x);

            CItem_Device jetpack = SSingleton<SItems>.Inst.GetBestOfGroupInBar("Jetpack");
                
          
            // Cleared each frame; it is set only while jetpack thrust is held below.
            m_isJetpackOn = false;


            CItem_Device potionSpeed = SSingleton<SItems>.Inst.GetBestOfGroupInBar("PotionSpeed", false, true);


            // Facing follows horizontal speed above 0.2, otherwise the cursor side; the key
            // handling below can override it.
            m_isFacingRight = (Mathf.Abs(m_speed.x) > 0.2f ? m_speed : m_lookingDirection).x >= 0;
                
            // MOVES
            if (SInputs.left.IsKey())
            {
                m_forces.x -= 100.0f * G.m_simuDeltaTime;
                m_isFacingRight = false;
            }
            else if (SInputs.right.IsKey())
            {
                m_forces.x += 100.0f * G.m_simuDeltaTime;
                m_isFacingRight = true;
            }


            // The limit is headroom: top speed times jetpack and potion multipliers, minus the
            // current horizontal speed, floored at 0. With top speed 4, no items and speed.x 3,
            // the force is clamped to ±1. A jetpack with customValue 0 gives 0.5 on ground or in
            // water and 1.5 in the air.
            float speedMax = Mathf.Max(0, m_uDesc.m_speedMax * (jetpack != null && jetpack.m_customValue == 0.0f ? ((m_onGround || m_isInWater) ? 0.5f : 1.5f) : 1.0f) * (potionSpeed != null ? potionSpeed.m_customValue : 1.0f) - Mathf.Abs(m_speed.x));

            m_forces.x = Mathf.Clamp(m_forces.x, -speedMax, speedMax);

            if (jetpack != null)
            {
                if (SInputs.up.IsKey() && !m_isUnderWater
                   &&  m_jetpackEnergy > 0
                    )
                {
                    // Thrust is applied only when the jetpack reports it works, but the on flag
                    // and the sound follow the key regardless.
                    if (jetpack.IsJetpackWorking(this))
                    {
                        m_forces.y += 85 * G.m_simuDeltaTime;
                    }
                    m_isJetpackOn = true;


                    if (jetpack.m_customValue == 0)
                    {
                        // Only a jetpack with customValue 0 drains, at 0.19 per second, so a full
                        // tank lasts about 5.3 seconds.
                        m_jetpackEnergy = Mathf.MoveTowards(m_jetpackEnergy, 0, 0.19f * G.m_simuDeltaTime);
                    }
                    GSounds.jetpack.PlayLoop(G.m_player.Pos, 0.5f);
                }
                else if (m_onGround || m_isInWater)
                {
                    // Refills at 0.5 per second when not thrusting, so an empty tank is full again
                    // after 2 seconds.
                    m_jetpackEnergy = Mathf.MoveTowards(m_jetpackEnergy, 1, 0.5f * G.m_simuDeltaTime);
                }
            }
            else
            {
                // Mode 0 starts a jump from the ground or the water surface; modes 1 and 2 add
                // boosts by themselves 0.1 s and 0.2 s after the start. Releasing up resets the
                // mode to 0, which cuts off the later boosts, so holding up longer gives a higher
                // jump.
                if (((m_onGround || (m_isInWater&&!m_isUnderWater)) && m_jumpMode == 0 && SInputs.up.IsKey() && !SGame.Cinematic)
                         ||
                    (!m_isUnderWater && m_jumpMode == 1 && G.m_simuTime - m_jumpStartTime > 0.1f)
                    ||
                    (!m_isUnderWater && m_jumpMode == 2 && G.m_simuTime - m_jumpStartTime > 0.2f)
                )
                {
                    if (m_jumpMode == 0)
                    {                   
                        GSounds.jump.Play(Pos, 0.5f);                   
                        m_jumpStartTime = G.m_simuTime;
                        m_jumpMode++;

                        m_forces.y += 15 * (potionSpeed != null ? potionSpeed.m_customValue : 1.0f);
                        // Vertical speed is zeroed so the first impulse does not depend on earlier
                        // falling or rising speed.
                        m_speed.y = 0;
                    }
                    else if (m_jumpMode == 1)
                    {
                        m_forces.y += 7;
                        m_jumpMode++;
                    }
                    else if (m_jumpMode == 2)
                    {
                        m_forces.y += 7;
                        m_jumpMode++;
                    }
                }

                if (SInputs.up.IsKeyUp())
                {

                    m_jumpMode =0;
                }
            }

            if (m_isInWater && SInputs.down.IsKey())
            {
                m_forces.y -= 50.0f * G.m_simuDeltaTime;
            }
            // A jetpack with customValue 0 also pulls the unit down in water at 20 per second.
            if (m_isInWater && jetpack != null && jetpack.m_customValue == 0.0f)
            {
                m_forces.y -= 20.0f * G.m_simuDeltaTime;
            }


            if (m_isUnderWater && SInputs.up.IsKey())
            {
                m_forces.y += 20.0f * G.m_simuDeltaTime;
            }






        }

        bool ret =  base.Update();

        // When the unit lands and enters water in the same frame, only the landing sound plays.
        if (m_onGround && !m_onGroundLastFrame)
        {
            GSounds.fall.Play(Pos, 1.0f);
        }
        else if (m_isInWater && !m_isInWaterLastFrame)
        {
            GSounds.fall_water.Play(Pos, 0.7f);
        }
        

        return ret;
	}

	protected override void OnHit(CUnit attacker)
	{
        GSounds.hurt.Play(Pos, 1.0f);
		base.OnHit(attacker);
	}


	protected override void OnDeath(CUnit attacker)
	{
        // Weapons are reset before the game-over message is shown and the base death handling
        // runs.
        SSingleton<SItems>.Inst.ResetAllWeapons();
        
		SSingletonScreen<SScreenMessages>.Inst.AddMessage(SLoc.GetText("MESSAGE_GAME_OVER"), SScreenMessages.MessageType.Normal, Vector2.up*300, 5.0f, 0.1f, 0.3f);

		
        base.OnDeath(attacker);
	}
}
