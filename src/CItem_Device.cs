/*
 * Adds usable devices to the base item: potions, invisibility, a metal detector, a shield, a
 * jetpack check, and overlays for water and wind. OnUpdate calls OnUse on a left click while the
 * device is selected, or on the heal key for the best HP potion in the bar. Both triggers are
 * gated by m_lastUseTime plus m_cooldown. OnUse either spends a stack unit through UseConsumable,
 * which puts every inventory device of the same group on one shared cooldown, or stamps the start
 * of a timed effect. OnDisplayHud draws the detector pulses from positions that OnUse gathered,
 * and it draws the water and wind overlays.
 */
using UnityEngine;
using System.Collections.Generic;

public class CItem_Device : CItem
{

	public float m_customValue = 0;
	public string m_groupId;
	public bool m_isPassive;
	public bool m_isConsummable;
	/// <summary>
	/// float.MinValue lets the first use pass the cooldown test at once.
	/// </summary>
	public float m_lastUseTime = float.MinValue;
	public float m_cooldown = 0;
	public float m_duration = 0;
	public float m_activeStartTime = float.MinValue;
	/// <summary>
	/// This is the pulse speed in world units per unit of m_simuTime. For the detector,
	/// m_customValue is the radius, so a radius of 20 takes 0.4 to cover.
	/// </summary>
	const float m_detectionSpeed = 50f;
	/// <summary>
	/// Entry 0 is the player's centre at the time of use, and the rest are detected mineral
	/// positions. The list is null until the first detector use.
	/// </summary>
	List<Vector2> m_itemsDetectedPos = null;
	
	//Shield
	public float m_shieldValue;
	public float m_shieldLastHitTime = float.MinValue;
	public float m_shieldLastHitAngle;
	
	public CItem_Device( ushort id, CTile tile, CTile tileIcon, string groupId = null, bool isPassive = false, float customValue = 0 ) : base( id, tile, tileIcon )
	{
		m_groupId = groupId;
		m_isPassive = isPassive;
		m_customValue = customValue;
		
		
		m_categoryId = "CITEM_DEVICE";
		m_tileTextureName = "items_devices";
	}
	
	public override void OnUpdate()
	{
		base.OnUpdate();
		
		if( this == SItems.Inst.GetItemSelected() )
		{
			if( Input.GetMouseButtonDown(0) && SDisplay.Inst.GetFocus() == null )
			{
				if( G.m_simuTime > m_lastUseTime + m_cooldown )
					OnUse();
			}
		}
		
		//Potions
		if( SInputs.heal.IsKeyDown() && this == SItems.Inst.GetBestOfGroupInBar( "PotionHP", true, false ) )
			if( G.m_simuTime > m_lastUseTime + m_cooldown )
				OnUse();
		
		//Shield recover
		if( this == GItems.defenseShield && G.m_simuTime > m_shieldLastHitTime + 0.5f )
			m_shieldValue = Mathf.Min( m_shieldValue + G.m_simuDeltaTime * 0.5f * m_customValue, m_customValue );
	}
	
	public override void Reset()
	{
		m_lastUseTime = float.MinValue;
		base.Reset();
	}
		
	public bool IsDurationItemActive()
	{
		// Only devices with a positive m_duration can ever report active.
		return( m_duration > 0 && G.m_simuTime < m_activeStartTime + m_duration );
	}
	
	public bool IsJetpackWorking( CUnit unit )
	{
		CSurfaceBg cSurface = SWorld.Grid[ (int) unit.Pos.x, (int) unit.Pos.y ].GetBgSurface();
		// Only a jetpack with m_customValue 0 is affected, and only over a background surface with
		// m_preventJetpack. It then fails for the first half of every whole time unit, so it cuts
		// in and out.
		if( m_customValue == 0 && cSurface != null && cSurface.m_preventJetpack && (G.m_simuTime % 1f) < 0.5f )
			return false;
		
		return true;
	}
	
	public override void OnDisplayHud( SScreen screen )
	{
		base.OnDisplayHud( screen );
		
		// The main pulse lasts maxDuration. The whole display runs for twice that so the later
		// echo pulses can finish.
		float maxDuration = m_customValue / m_detectionSpeed;
		float duration = G.m_simuTime - m_lastUseTime;
		
		//Metal detector display
		if( this == GItems.metalDetector && m_itemsDetectedPos != null && duration >= 0 && duration < maxDuration * 2 )
		{
			CAssetSprite cSpriteRadar = SResources.GetSprite( "particles/particles_big", "radar" );
			
			//Main spread
			if( duration < maxDuration )
			{
				Vector2 posGui = SMisc.WorldToGuiPoint( m_itemsDetectedPos[ 0 ] );
				float w = SMisc.WorldToGuiDist( duration * m_detectionSpeed );
				CMesh<CMeshSprite>.Get( screen ).DrawGui( new Rect( posGui.x - w, posGui.y - w, 2 * w, 2 * w ),
					cSpriteRadar.Sprite, new Color( 1f, 1f, 1f, 0.5f * Mathf.Clamp01( ( maxDuration - duration ) / maxDuration ) ), 0 );
			}
			
			//Bing
			for( int i = 1 ; i < m_itemsDetectedPos.Count ; i++ )
			{
				// Each find starts its own pulse when the main wave reaches it, at distance
				// divided by speed. For example, a find 10 away starts 0.2 after use.
				float localStart = ( m_itemsDetectedPos[ i ] - m_itemsDetectedPos[ 0 ] ).magnitude / m_detectionSpeed;
				if( duration >= localStart && duration < localStart + maxDuration )
				{
					// This is true only in the first frame of that pulse, so the sound plays once
					// per find.
					if( duration < localStart + G.m_simuDeltaTime )
						GSounds.ceilingTurret.Play( m_itemsDetectedPos[ i ] );
					
					Vector2 posGui = SMisc.WorldToGuiPoint( m_itemsDetectedPos[ i ] );
					float w = SMisc.WorldToGuiDist( ( duration - localStart ) * m_detectionSpeed );
					// Farther finds are drawn fainter, scaled by 1 - localStart / maxDuration, and
					// each one fades out over its own maxDuration.
					CMesh<CMeshSprite>.Get( screen ).DrawGui( new Rect( posGui.x - w, posGui.y - w, 2 * w, 2 * w ),
						cSpriteRadar.Sprite, new Color( 1f, 1f, 1f, 0.5f * ( 1 - localStart / maxDuration ) * Mathf.Clamp01( ( localStart + maxDuration - duration ) / maxDuration ) ), 0 );
				}
			}
		}
		
		//Invisibility Start Antibug
		if( m_groupId == "Invisibility" && IsDurationItemActive() && m_activeStartTime > -1 && G.m_player.GetLastTimeMadeSound() > m_activeStartTime )
			m_activeStartTime = -1;
		
		CCell mouseCell = G.m_mouseCell;
		
		//Water detector
		if( this == GItems.waterDetector && SItems.Inst.IsItemInBar( this ) )
		{
			if( SWorld.GridRect.Contains( G.m_mouseWorldPos ) && mouseCell.m_water > 0 )
			{
				// Below 1 the water is shown as a percentage, and from 1 upward as a pressure. For
				// example, 1.35 shows Pressure=4.
				string txt = mouseCell.m_water < 1f ? SResources.GetCachedText( "{1}%", (int) ( mouseCell.m_water * 100 ) ) : SResources.GetCachedText( "Pressure={1}", 1 + (int) ( ( mouseCell.m_water - 1f ) * 10f ) );
				CMesh<CMeshText>.Get( "World" ).Draw( txt, (Vector2) G.m_mouseWorldPosInt + new Vector2( 0.5f, 0.2f ), 0.35f, EAnchor.Center, Color.white );
			}
		}
		
		//Wind display
		if( this == GItems.effeilGlasses && SItems.Inst.IsItemInBar( this ) )
		{
			CAssetSprite cSprite = SResources.GetSprite( "particles/particles", "forces_arrow_head" );
			Sprite cSpriteWhite = SSingletonMono<SMain>.Inst.m_spriteWhite;
			
			for( int x = ( int ) G.m_camMin.x ; x < G.m_camMax.x ; x++ )
			{
				for( int y = ( int ) G.m_camMin.y ; y < G.m_camMax.y ; y++ )
				{
					//x
					if( SWorld.Grid[ x, y ].m_forceX != 0 )
					{
						// If either cell on the edge between x-1 and x has no force-adding
						// content, only a small green dot marks the force.
						if( !SWorld.Grid[ x, y ].IsContentAddingForces() || !SWorld.Grid[ x - 1, y ].IsContentAddingForces() )
						{
							CMesh<CMeshSprite>.Get( "World" ).Draw( new Vector2( x, y + 0.5f ), Vector2.one * 0.15f, cSpriteWhite, Color.black );
							CMesh<CMeshSprite>.Get( "World" ).Draw( new Vector2( x, y + 0.5f ), Vector2.one * 0.1f, cSpriteWhite, Color.green );
						}
						else
						{
							float force = SWorld.Grid[ x, y ].m_forceX;
							// The intensity is the force divided by the wall's m_forceResist,
							// taking the larger of the two sides. The colour runs from green to
							// yellow up to 0.5, then from yellow to red up to 1.
							float intensityFactor = Mathf.Max( SWorld.Grid[ x, y ].IsContentAddingForces() ? Mathf.Abs( force ) / ( SWorld.Grid[ x, y ].GetContent() as CItem_Wall ).m_forceResist : 0, SWorld.Grid[ x - 1, y ].IsContentAddingForces() ? Mathf.Abs( force ) / ( SWorld.Grid[ x - 1, y ].GetContent() as CItem_Wall ).m_forceResist : 0 );
							Color color = intensityFactor < 0.5f ? Color.Lerp( Color.green, Color.yellow, intensityFactor * 2f ) : Color.Lerp( Color.yellow, Color.red, intensityFactor * 2f - 1f );
							
							// The bar length is signed force / 8000, so 4000 draws half a cell,
							// and a negative force flips the arrow to 180 degrees.
							float w = force / 8000f;
							CMesh<CMeshSprite>.Get( "World" ).Draw( new Vector2( x + w / 2, y + 0.5f ), new Vector2( w, 0.15f ), cSpriteWhite, Color.black, 0, false );
							CMesh<CMeshSprite>.Get( "World" ).Draw( new Vector2( x + w / 2, y + 0.5f ), new Vector2( Mathf.Max( 0, Mathf.Abs( w ) - 0.05f ), 0.1f ), cSpriteWhite, color, 0, false );
							CMesh<CMeshSprite>.Get( "World" ).Draw( new Vector2( x + w, y + 0.5f ), 1, cSprite.Sprite, color, w < 0 ? 180 : 0, false );
						}
					}
					
					//y
					if( SWorld.Grid[ x, y ].m_forceY != 0 )
					{
						// This repeats the x pass for the edge between y-1 and y, with the arrow
						// at 90 or 270 degrees.
						if( !SWorld.Grid[ x, y ].IsContentAddingForces() || !SWorld.Grid[ x, y - 1 ].IsContentAddingForces() )
						{
							CMesh<CMeshSprite>.Get( "World" ).Draw( new Vector2( x + 0.5f, y ), Vector2.one * 0.15f, cSpriteWhite, Color.black );
							CMesh<CMeshSprite>.Get( "World" ).Draw( new Vector2( x + 0.5f, y ), Vector2.one * 0.1f, cSpriteWhite, Color.green );
						}
						else
						{
							float force = SWorld.Grid[ x, y ].m_forceY;
							float intensityFactor = Mathf.Max( SWorld.Grid[ x, y ].IsContentAddingForces() ? Mathf.Abs( force ) / ( SWorld.Grid[ x, y ].GetContent() as CItem_Wall ).m_forceResist : 0, SWorld.Grid[ x, y - 1 ].IsContentAddingForces() ? Mathf.Abs( force ) / ( SWorld.Grid[ x, y - 1 ].GetContent() as CItem_Wall ).m_forceResist : 0 );
							Color color = intensityFactor < 0.5f ? Color.Lerp( Color.green, Color.yellow, intensityFactor * 2f ) : Color.Lerp( Color.yellow, Color.red, intensityFactor * 2f - 1f );
							
							float h = force / 8000f;
							CMesh<CMeshSprite>.Get( "World" ).Draw( new Vector2( x + 0.5f, y + h / 2 ), new Vector2( 0.15f, h ), cSpriteWhite, Color.black, 0, false );
							CMesh<CMeshSprite>.Get( "World" ).Draw( new Vector2( x + 0.5f, y + h / 2 ), new Vector2( 0.1f, Mathf.Max( 0, Mathf.Abs( h ) - 0.05f ) ), cSpriteWhite, color, 0, false );
							CMesh<CMeshSprite>.Get( "World" ).Draw( new Vector2( x + 0.5f, y + h ), 1, cSprite.Sprite, color, h < 0 ? 270 : 90, false );
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Nothing happens unless the device has a group and a non-empty stack in the inventory.
	/// </summary>
	protected void OnUse()
	{
		CStack ownStack = SItems.Inst.GetStack( this );
		if( m_groupId != null && ownStack != null && ownStack.m_nb > 0 )
		{
			//Potion
			if( m_isConsummable )
			{
				//HP potion
				if( m_groupId == "PotionHP" && G.m_player.GetHp() != G.m_player.GetHpMax() )
				{
					// Here m_customValue is a fraction of max HP, so 0.25 of 200 heals 50. This
					// potion is spent only when the player is below full HP.
					G.m_player.AddHp( (ushort) ( m_customValue * G.m_player.GetHpMax() ) );
					UseConsumable( ownStack, GSounds.potions );
				}
				
				//Other potion
				if( m_groupId == "PotionHPRegen" || m_groupId == "PotionCritics" || m_groupId == "PotionArmor" || m_groupId == "PotionSpeed" )
				{
					UseConsumable( ownStack, GSounds.potions );
				}
			}
			
			//Invisibility
			if( m_groupId == "Invisibility" )
			{
				// Invisibility only stamps its start time and spends no stack unit. It then lasts
				// m_duration, as judged by IsDurationItemActive.
				m_lastUseTime = m_activeStartTime = G.m_simuTime;
			}
			
			//Metal detector
			if( m_groupId == "MetalDetector" )
			{
				m_lastUseTime = m_activeStartTime = G.m_simuTime;
				m_itemsDetectedPos = new List<Vector2>() { G.m_player.PosCenter };
				GSounds.ceilingTurret.Play( G.m_player.Pos );
				
				//Look for matching items
				float sqrR = m_customValue * m_customValue;
				// The square of cells is only a bound; the distance check below keeps finds strictly
				// inside the radius.
				int ceilR = Mathf.CeilToInt( m_customValue );
				// The square covers -ceilR to ceilR - 1 on each axis around the player's cell.
				for( int i = -ceilR ; i < ceilR ; i++ )
				{
					for( int j = -ceilR ; j < ceilR ; j++ )
					{
						int2 pos = G.m_player.PosCell + new int2( i, j );
						if( !SWorld.GridRectM2.Contains( (Vector2) pos ) )
							continue;
						
						CItem_Mineral cMineral = SWorld.Grid[ pos.x, pos.y ].GetContent() as CItem_Mineral;
						if( cMineral != null && cMineral.m_canBeMetalDetected )
						{
							if( ( pos - G.m_player.PosCell ).sqrMagnitude < sqrR )
								m_itemsDetectedPos.Add( new Vector2( pos.x + Random.value, pos.y + Random.value ) );
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Decrements the stack and then restamps every inventory device of the same group. This puts
	/// the whole group on cooldown and starts its duration together.
	/// </summary>
	void UseConsumable( CStack ownStack, CSound sound )
	{
		ownStack.m_nb--;
		sound.Play( G.m_player.Pos );
		
		//update all other items
		for( int i = 0 ; i < G.m_inventoryItems.Count ; i++ )
		{
			CItem_Device cDevice = G.m_inventoryItems[ i ] != null ? G.m_inventoryItems[ i ].m_item as CItem_Device : null;
			if( cDevice != null && cDevice.m_groupId == m_groupId )
				cDevice.m_lastUseTime = cDevice.m_activeStartTime = G.m_simuTime;
		}
	}

}
