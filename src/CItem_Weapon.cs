/*
 * Adds firing weapons that heat up with each shot, and heating stretches the cooldown. For the
 * selected weapon, OnUpdate fires through FireIFP while the left button is held, and cools heating
 * toward zero outside the cooldown. Unselected weapons cool 25 times slower. FireIFP lets non-auto
 * weapons fire only on the press frame. Each shot spawns m_nbAttacks bullets and pushes the player
 * back. For gunStorm it also strikes an area near the cursor and adds water there.
 */
using UnityEngine;

public class CItem_Weapon : CItem
{

	public float m_heatingPerShot;
	public bool m_isAuto;
	public CAttackDesc m_attackDesc;
	public float m_heating;
	
	public float m_lastTimeFired = float.MinValue;
	
	public float m_zf0targetLastTimeHit = float.MinValue;
	public CUnitMonster m_zf0target = null;

	public CItem_Weapon( ushort id, CTile tile, CTile tileIcon, float heatingPerShot, bool isAuto, CAttackDesc attackDesc ) : base( id, tile, tileIcon )
	{
		m_heatingPerShot = heatingPerShot;
		m_isAuto = isAuto;
		m_attackDesc = attackDesc;
		
		m_categoryId = "CITEM_WEAPON";
		m_tileTextureName = "items_weapons";
	}
	
	public bool IsInCooldown()
	{
		// Heating lengthens the cooldown. At heating 1 it is three times m_cooldown, and at the
		// 1.2 cap it is 3.4 times.
		return G.m_simuTime < m_lastTimeFired + m_attackDesc.m_cooldown * ( 1 + 2 * m_heating );
	}

	public float GetFireRate()
	{
		// This gives shots per time unit. For example, heatingPerShot 0.2 with cooldown 0.3 gives
		// 2.
		return( m_heatingPerShot > 0 ? 1f / ( m_heatingPerShot + m_attackDesc.m_cooldown ) : 1f / m_attackDesc.m_cooldown );
	}
	
	protected override string GetAdditionalDesc()
	{
		// The multi-attack text adds the attack count to the damage and the fire rate.
		if( m_attackDesc.m_nbAttacks <= 1 )
			return SLoc.GetText( "WEAPON_ADD_DESC", false, m_attackDesc.m_damage, SMisc.Round( GetFireRate(), 1 ) );
		else
			return SLoc.GetText( "WEAPON_ADD_DESC2", false, m_attackDesc.m_damage, m_attackDesc.m_nbAttacks, SMisc.Round( GetFireRate(), 1 ) );
	}
	
	public override void Reset()
	{
		m_lastTimeFired = float.MinValue;
		m_heating = 0;
		
		m_zf0targetLastTimeHit = float.MinValue;
		m_zf0target = null;
		
		base.Reset();
	}
	
	public override void OnUpdate()
	{
		base.OnUpdate();
		
		if( this == SItems.Inst.GetItemSelected() )
		{
			//Fire
			if( Input.GetMouseButton(0) && SDisplay.Inst.GetFocus() == null && SGame.Cinematic == false )
			{
				G.m_player.MakeSound();
				G.m_player.SetItemUsed( this );
				FireIFP( Input.GetMouseButtonDown(0) );
			}
			
			//Cooldown
			if( !IsInCooldown() )
				m_heating = Mathf.MoveTowards( m_heating, 0, G.m_simuDeltaTime );
		}
		else
		{
			//Long cooldown
			m_heating = Mathf.MoveTowards( m_heating, 0, G.m_simuDeltaTime * 0.04f );
		}
	}
	
	protected void FireIFP( bool justPressed )
	{
		if( !m_isAuto && !justPressed )
			return;
		
		if( m_attackDesc != null && IsInCooldown() && !m_isAuto )
			GSounds.outOfAmmo.Play( G.m_player.Pos );
			
		if( m_attackDesc != null && !IsInCooldown() )
		{
			// Heating is capped at 1.2, which bounds the cooldown stretch in IsInCooldown.
			m_heating = Mathf.Min( 1.2f, m_heating + m_heatingPerShot );
			m_lastTimeFired = G.m_simuTime;
			if( m_attackDesc.m_bulletDesc != null )
				for( int i = 0 ; i < m_attackDesc.m_nbAttacks ; i++ )
					SBullets.Inst.FireBullet( m_attackDesc, G.m_player, G.m_player.PosFire, G.m_mouseWorldPos );
			
			Vector2 v = SMisc.GetVector( G.m_player.GetLookingAngle() + Mathf.PI, m_attackDesc.m_knockbackOwn );
			// Recoil that points downward is cut to a third.
			if( v.y < 0 )
				v.y *= 0.33f;
			G.m_player.Push( v );
			SGame.ShakeCam( G.m_player.GetLookingAngle() + Mathf.PI, m_attackDesc.m_knockbackOwn );
			SMisc.PlaySound( m_attackDesc.m_sound, G.m_player.PosCenter );
			
			if( this == GItems.gunStorm )
			{
				//Attack
				int2 posFinal = new int2( (Vector2) G.m_mouseWorldPosInt + 5 * Random.insideUnitCircle );
				for( int i = 0 ; i < G.m_units.Count ; i++ )
				{
					// The start index rotates every tenth of a time unit, which changes which
					// monster is found first. The first living monster within 5 of the cursor cell
					// becomes the target. Otherwise the strike lands at a random point within 5 of
					// the cursor.
					CUnitMonster cMonster = G.m_units[ ( i + (int) ( G.m_simuTime * 10 ) ) % G.m_units.Count ] as CUnitMonster;
					if( cMonster != null && cMonster.IsAlive() )
					{
						if( ( cMonster.PosCenter - (Vector2) G.m_mouseWorldPosInt ).sqrMagnitude < 25 )
						{
							posFinal = cMonster.PosCell;
							break;
						}
						
					}
				}
				SUnits.DoDamageAOE( (Vector2) posFinal + Vector2.one * 0.5f, 5, m_attackDesc.m_damage, null, m_attackDesc.m_knockbackTarget );
				SItems.AddLightningStrike( (Vector2) posFinal + new Vector2( Random.Range( -8, 8 ), 5 + Random.Range( 0, 12 ) ), (Vector2) posFinal );
				
				//Floor light
				for( int i = -5 ; i < 5 ; i++ )
				{
					for( int j = -5 ; j < 5 ; j++ )
					{
						// Lights each passable cell within radius 5 whose cell two rows higher
						// holds less than 0.3 water.
						if( i * i + j * j < 25 && SWorld.Grid[ posFinal.x + i, posFinal.y + 2 + j ].m_water < 0.3f && SWorld.Grid[ posFinal.x + i, posFinal.y + j ].IsPassable() )
							SWorld.Grid[ posFinal.x + i, posFinal.y + j ].m_light = 255;
					}
				}
				
				//Shake
				SGame.ShakeCam( Random.value * 360, 25 );
			}
		}

		// This runs whenever the first check passes, even during cooldown. It adds water to cells
		// under 0.3 in a radius-5 disc centred 2 rows above the cursor, but only when the cursor
		// row is above GetNoWaterY.
		if( this == GItems.gunStorm && G.m_mouseWorldPosInt.y > SGame.Mode.GetNoWaterY() )
		{
			//Water
			int size = 5;
			for( int i = -size ; i < size ; i++ )
			{
				for( int j = -size ; j < size ; j++ )
				{
					if( i * i + j * j < size * size && SWorld.Grid[ G.m_mouseWorldPosInt.x + i, G.m_mouseWorldPosInt.y + size / 2 + j ].m_water < 0.3f )
						SWorld.Grid[ G.m_mouseWorldPosInt.x + i, G.m_mouseWorldPosInt.y + size / 2 + j ].m_water += 0.015f * G.m_simuDeltaTime;
				}
			}
		}
	}
	
}
