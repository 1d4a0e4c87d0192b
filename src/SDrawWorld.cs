/*
 * Draws the part of the cell world near the camera each frame. OnUpdate computes a cell range
 * around the camera, clamped so that neighbour lookups stay inside the grid. It then calls the
 * drawing steps in a fixed back-to-front order: backgrounds, background surfaces and backwalls,
 * wire tiles, cell objects, the end rocket, pickups, units, bullets, water, lightning, then
 * foreground surfaces and content, front particles, wire overlays and lightning halos. The global
 * SDisplay.m_sortingOrder counter is shared: DrawCellsTiles, DrawWater and DrawProjectiles advance
 * it, so the call order in OnUpdate decides which layer covers which.
 */
using System.Collections.Generic;
using UnityEngine;

public class SDrawWorld : SSingleton<SDrawWorld> {

	/// <summary>
	/// Four reused water-quad corners, overwritten for every water cell in DrawWater just before
	/// each DrawTextureQuad call: bottom-left, top-left at the left level, top-right at the right
	/// level, and bottom-right.
	/// </summary>
	Vector2[]	m_waterPosTemp = new Vector2[4];

	protected override void OnUpdate() {
		SScreenDebug.Inst.BeginFPS("\tSDrawWorld");

		// Visible cell range: one cell of margin below and left, two above and right, kept one cell
		// inside the grid, because the per-cell loops read neighbours at i-1 and j-1 from
		// boundsMin and at i+1 and j+1 up to boundsMax, which they stop before.
		int2		boundsMin = new int2(Mathf.Max(1, Mathf.FloorToInt(G.m_camMin.x) - 1), Mathf.Max(1, Mathf.FloorToInt(G.m_camMin.y) - 1));
		// Example: camera x from 0.3 to 20.7 on a grid 21 wide gives min x Max(1, 0-1)=1 and max x
		// Min(20, 20+2)=20. Loops then run i=1..19, so i+1 reaches at most 20, the last valid
		// column.
		int2		boundsMax = new int2(Mathf.Min(G.m_gs.x - 1, Mathf.FloorToInt(G.m_camMax.x) + 2), Mathf.Min(G.m_gs.y - 1, Mathf.FloorToInt(G.m_camMax.y) + 2));
		
		// Backgrounds are queued first, so every later draw in this method lands over them.
		CBackground.DrawBackgrounds(boundsMin, boundsMax);

		// Loose rectangle ten cells wider than the cell range on every side, used only for the
		// ship and cloud checks. Example: boundsMin (5,5) and boundsMax (30,20) give a Rect from
		// (-5,-5) of size 45 by 35.
		Rect	realBounds = new Rect(boundsMin.x - 10, boundsMin.y - 10, boundsMax.x - boundsMin.x + 20, boundsMax.y - boundsMin.y + 20);

		// Crashed ship
		if (realBounds.Contains(GVars.m_shipPos)) {
			// Drawn at scale 1 and angle 0, and the ship particle emitter is fed at the same point
			// each frame.
			CMesh<CMeshSprite>.Get("World").Draw(
				GVars.m_shipPos,
				1,
				SResources.m_spCrashedShip.Sprite,
				Color.white,
				0);
			SParticles.terrain_CrashedShip.EmitAuto(GVars.m_shipPos, 0);
		}

		// Cloud emitter sits at the cloud centre x and the current mode's rain height. Its 200 by
		// 60 rectangle decides whether it is close enough to emit.
		Vector2	cloudsCenter = new Vector2(SGame.GetCloudCenter(), SGame.Mode.GetRainY());
		Rect	cloudRect = new Rect(cloudsCenter.x - 100, cloudsCenter.y - 30, 200, 60);
		if (realBounds.Overlaps(cloudRect)) {
			SParticles.terrain_Clouds.EmitAuto(cloudsCenter, 0);
		}
		// Background pass: background surfaces and then backwalls. The foreground pass at the call
		// below the lightning runs after units and water.
		DrawCellsTiles(boundsMin, boundsMax, true);
		// isWireFrontUI false draws only the wire tiles, before the cell objects that sit on them.
		DrawElectricity(boundsMin, boundsMax, false);
		DrawCellsContentObjects(boundsMin, boundsMax);

		DrawEndCinematic();

		DrawPickups(boundsMin, boundsMax);
		DrawUnits();
		DrawProjectiles(boundsMin, boundsMax);
		DrawWater(boundsMin, boundsMax);

		// Bolts are drawn after water and before foreground terrain. The halos are drawn at the
		// very end of the frame.
		List<SItems.LigthningStrike>	lightningStrikes = SItems.Inst.GetLightningStrikes();
		for (int i=0 ; i<lightningStrikes.Count ; i++) {
			Sprite		s = SResources.GetSprite("particles/particles", "lightning1").Sprite;
			Vector2		vect = lightningStrikes[i].m_startPos - lightningStrikes[i].m_endPos;
			// Alpha falls linearly from 1 to 0 over 0.5 s of simulation time after the strike.
			// Example: 0.25 s later alpha is 0.5; past 0.5 s it is negative.
			Color		col = new Color(1, 1, 1, 1 - 1 * (G.m_simuTime - lightningStrikes[i].m_simuTime) / 0.5f);
			// Height scale stretches the sprite to the strike length. Example: a strike 11 units
			// long with a 220-pixel-high texture gives scaleY 11.
			float		scaleY = vect.magnitude * s.textureRect.height / 220;
			// Uniform strikes keep the sprite's aspect ratio, scaling width by the same factor as
			// height. Other strikes keep a fixed width of 2.
			Vector2		scale = new Vector2(lightningStrikes[i].m_scaleUniform ? scaleY * s.rect.width / s.rect.height : 2, scaleY);
			// Anchored at the end point and rotated along the end-to-start vector minus 90
			// degrees. The X flip depends only on the end position, so a given strike keeps the
			// same flip every frame.
			CMesh<CMeshSprite>.Get("Storm").Draw(
				lightningStrikes[i].m_endPos,
				scale,
				s,
				col,
				Mathf.Atan2(vect.y, vect.x) * Mathf.Rad2Deg - 90,
				inverseX: lightningStrikes[i].m_endPos.x * 1000 % 2 == 0);
		}

		// Foreground pass: content surfaces, grass, fire and foreground cell content, drawn over
		// units, bullets and water.
		DrawCellsTiles(boundsMin, boundsMax, false);

		SSingleton<SParticles>.Inst.DrawParticles(CParticleGroup.Layer.Front);

		// The wire overlay with charge labels is drawn only while the wire item is selected, and
		// after terrain and front particles.
		if (SItems.Inst.GetItemSelected() is CItem_MachineWire) {
			DrawElectricity(boundsMin, boundsMax, true);
		}

		// Flash lasts 0.1 s: alpha is 0.5 - 5t, so it is 0.5 at the strike, 0.25 at 0.05 s and 0
		// at 0.1 s. The 20-unit halo is centred on the bolt's midpoint.
		for (int i=0 ; i<lightningStrikes.Count ; i++) {
			if (G.m_simuTime - lightningStrikes[i].m_simuTime < 0.1f) {
				CMesh<CMeshSprite>.Get("Storm").Draw(
					(lightningStrikes[i].m_startPos + lightningStrikes[i].m_endPos) / 2,
					Vector2.one * 20,
					SResources.m_spHalo.Sprite,
					new Color(1, 1, 1, 0.5f - 5 * (G.m_simuTime - lightningStrikes[i].m_simuTime)));
			}
		}

		// The label must match the one passed to BeginFPS.
		SScreenDebug.Inst.EndFPS("\tSDrawWorld");
	}

	// ---- Characters ----

	void DrawUnits()
	{
		// -- Draw body parts --

		for (int i=0 ; i<G.m_units.Count ; i++) {
			// First pass: every unit gets its OnDisplayWorld call, and defenses are drawn here,
			// before any unit body in the second pass.
			CUnit		unit = G.m_units[i];
			unit.OnDisplayWorld();

			// Draw position is the unit position raised half a cell; the second pass uses the same
			// offset.
			Vector2		unitPos = new Vector2(unit.Pos.x, unit.Pos.y + 0.5f);

			// Draw defenses
			if (unit is CUnitDefense) {
				DrawSpecificDefenses(unitPos, unit as CUnitDefense);
			}
		}

		// -- Draw units --

		for (int i=0 ; i<G.m_units.Count ; i++) {
			// Second pass picks an animation per unit and draws players and monsters. Unit types
			// that are neither draw nothing here.
			CUnit			unit = G.m_units[i];
			CUDesc			unitDesc = unit.UDesc;

			Vector2			unitPos = new Vector2(unit.Pos.x, unit.Pos.y + 0.5f);

			// Base animation is the stand animation, or the run animation when the description has
			// no stand animation.
			CTile			anim = unitDesc.m_animStand != null ? unitDesc.m_animStand : unitDesc.m_animRun;
			// Priority order: dead, then fired within the last 0.2 s, then vertical speed while
			// out of water (jump), then moving, in water, or a bird off the ground (run). A state
			// whose animation is null keeps the base. Example: a living unit that fired 0.1 s ago
			// while jumping uses the fight animation.
			if (!unit.IsAlive() && unitDesc.m_animDead != null) {
				anim = unitDesc.m_animDead;
			}
			else if (G.m_simuTime < unit.GetLastFireTime() + 0.2f && unitDesc.m_animFight != null) {
				anim = unitDesc.m_animFight;
			}
			else if (unit.GetSpeed().y != 0 && !unit.IsInWater()&& unitDesc.m_animJump != null) {
				anim = unitDesc.m_animJump;
			}
			else if (unit.GetSpeed().x != 0 || unit.IsInWater() || (unit is CUnitBird && !unit.IsOnGround())) {
				if (unitDesc.m_animRun != null) {
					anim = unitDesc.m_animRun;
				}
			}

			// Ten images per second of real time, shifted by ten seconds times the unit's random
			// value. Example: a rand of 0.3 adds 30 frames, so units with different values animate
			// out of phase.
			float	animFrame = 10 * (Time.time + 10 * unit.GetRand());

			if (unit is CUnitPlayer) {
				DrawSpecificPlayer(unitPos, anim, animFrame);
			}
			else if (unit is CUnitMonster) {
				(unit as CUnitMonster).Draw(unitPos, anim, animFrame);
			}
		}
	}

	/// <summary>
	/// Reads all state from G.m_player; only the position, animation and frame come from the
	/// caller. Parts are drawn in this order: back arm, body, jetpack, InObjects particles, held
	/// device or weapon, head, front arm, then the shield.
	/// </summary>
	void		DrawSpecificPlayer(Vector2 pos, CTile anim, float frame) {
		// Nothing is drawn while a cinematic hides the player, nor for 0.2 s of every 0.4 s while
		// IsInvisible is true, which blinks the sprite.
		if (SGame.Cinematic && SGame.CinematicPlayerHidden || G.m_player.IsInvisible() && Time.time % 0.4f < 0.2f) {
			return;
		}

		// Facing drives the body and jetpack flip, while the look direction drives the head and
		// arms when an item is held.
		bool		isFacingRight = G.m_player.IsFacingRight();

		// A dead player is drawn as a single body tile with none of the separate parts.
		if (!G.m_player.IsAlive()) {
			CMesh<CMeshSprite>.Get("Units").DrawTile(anim, frame, pos, !isFacingRight);
			return;
		}
		CUDescPlayer	unitDescPlayer = G.m_player.UDesc as CUDescPlayer;
		CItem			itemInHand = G.m_player.GetItemHold();
		CItem_Device	jetpack = SItems.Inst.GetBestOfGroupInBar("Jetpack", false, false);

		// True when the look direction points right or straight up or down (x = 0).
		bool			flipItem = G.m_player.GetLookingDirection().x >= 0;
		bool			flipHead = itemInHand != null ? flipItem : isFacingRight;
		// The head tilts by half the look angle when an item is held, or when looking to the side
		// the body faces; otherwise it stays level. The arms tilt by the full angle only when an
		// item is held.
		float			angleHead = itemInHand != null || flipItem == isFacingRight ? G.m_player.GetLookingAngleRelative() / 2 : 0;
		float			angleArms = itemInHand != null ? G.m_player.GetLookingAngleRelative() : 0;

		Vector2			bodyOffset = Vector2.zero;

		// Body offset if run
		if (anim == G.m_player.UDesc.m_animRun) {
			// Run bob: interpolates between the per-image head offsets on either side of the
			// current frame. Example: frame 3.7 on an 8-image run reads offsets 3 and 4 with t =
			// 0.2; the modulo wraps past the last image.
			bodyOffset = Vector2.up * Mathf.Lerp(
				G.m_tilePlayerHeadYOffsetRun[((int)(frame - 0.5f)) % anim.m_nbImages],
				G.m_tilePlayerHeadYOffsetRun[((int)(frame + 0.5f)) % anim.m_nbImages],
				(frame - 0.5f) % 1);
		}

		// Item offset when in hand
		Vector2	itemOffset = itemInHand != null ? 0.8f * bodyOffset : Vector2.zero;

		// Arms
		CTile		armsAnim = unitDescPlayer.GetAnimArm(anim, true);
		// The true argument selects the back arm. Holding an item forces the fight pose, whatever
		// the body animation is.
		if (itemInHand != null) {
			armsAnim = unitDescPlayer.GetAnimArm(unitDescPlayer.m_animFight, true);
		}
		else if (jetpack != null && anim == unitDescPlayer.m_animJump) {
			// Trick: if jumping with jetpack, don't display the hands up
			if (G.m_player.GetSpeed().y > 0) {
				armsAnim = unitDescPlayer.GetAnimArm(unitDescPlayer.m_animStand, true);
			}
		}
		// Back arm, drawn before the body. The front arm is drawn only after the head.
		CMesh<CMeshSprite>.Get("Units").DrawTile(
			armsAnim,
			frame,
			pos + itemOffset,
			!flipHead,
			angle: angleArms,
			scale: 1f, scaleY: 1f);

		// Body
		if (G.m_player.IsInWater()) {
			// Swimming tilts the body by 0.7, with the sign set by facing.
			CMesh<CMeshSprite>.Get("Units").DrawTile(
				anim,
				frame,
				pos,
				!isFacingRight,
				angle: isFacingRight ? -0.7f : 0.7f,
				scale: 1f, scaleY: 1f);
		}
		else {
			CMesh<CMeshSprite>.Get("Units").DrawTile(
				anim,
				frame,
				pos,
				!isFacingRight,
				angle: 0f,
				scale: 1f, scaleY: 1f);
		}

		// Jetpack
		if (jetpack != null) {
			// The jetpack follows half of the run bob.
			CMesh<CMeshSprite>.Get("Units").DrawTile(
				unitDescPlayer.m_tileJetpack,
				frame,
				pos + bodyOffset / 2,
				!isFacingRight,
				angle: 0f,
				scale: 1f, scaleY: 1f);

			// Exhaust appears only while the jetpack is on and working. It is emitted 0.3 behind
			// the player, on the side opposite the facing, and 0.3 below.
			if (G.m_player.IsJetpackOn() && jetpack.IsJetpackWorking(G.m_player)) {
				SParticles.item_Jetpack.EmitAuto(pos + new Vector2(isFacingRight ? -0.3f : 0.3f, -0.3f), -G.m_player.GetSpeed().x * 2);
			}
		}

		// Particles on body if front of item
		SSingleton<SParticles>.Inst.DrawParticles(CParticleGroup.Layer.InObjects);

		// Item
		if (itemInHand != null) {
			// Only devices and weapons are drawn in hand; any other held item shows just the arm
			// pose.
			if (itemInHand is CItem_Device || itemInHand is CItem_Weapon) {
				CMesh<CMeshSprite>.Get("Items").DrawTile(
					itemInHand.m_tile,
					0,
					pos + itemOffset,
					!flipHead,
					angle: angleArms,
					scale: 1f, scaleY: 1f);
			}
		}

		// Head
		CMesh<CMeshSprite>.Get("Units").DrawTile(
			unitDescPlayer.m_tileHead,
			0,
			pos + bodyOffset + Vector2.up * 0.1f,
			!flipHead,
			angle: angleHead,
			scale: 1f, scaleY: 1f);

		// Arms
		armsAnim = unitDescPlayer.GetAnimArm(anim, false);
		// Front arm, using the same pose rules as the back arm but with false selecting the front
		// set.
		if (itemInHand != null) {
			armsAnim = unitDescPlayer.GetAnimArm(unitDescPlayer.m_animFight, false);
		}
		else if (jetpack != null && anim == unitDescPlayer.m_animJump) {
			// Trick: if jumping with jetpack, don't display the hands up
			if (G.m_player.GetSpeed().y > 0) {
				armsAnim = unitDescPlayer.GetAnimArm(unitDescPlayer.m_animStand, false);
			}
		}
		CMesh<CMeshSprite>.Get("Units").DrawTile(
			armsAnim,
			frame,
			pos + itemOffset,
			!flipHead,
			angle: angleArms,
			scale: 1f, scaleY: 1f);

		// Shield opacity is the charge ratio. Example: m_shieldValue 30 of m_customValue 60 draws
		// at alpha 0.5.
		CItem_Device	shieldItem = SItems.Inst.GetBestOfGroupInBar("Shield", false, false);
		if (shieldItem != null) {
			CMesh<CMeshSprite>.Get("Units").Draw(
				G.m_player.PosCenter,
				1,
				SResources.GetSprite("particles/particles", "shield").Sprite,
				new Color(1, 1, 1, shieldItem.m_shieldValue / shieldItem.m_customValue),
				0);

			// The impact overlay fades from 1 to 0 over 0.5 s and is rotated to the angle of the
			// last hit.
			float	impactTime = G.m_simuTime - shieldItem.m_shieldLastHitTime;
			if (impactTime < 0.5f) {
				CMesh<CMeshSprite>.Get("Units").Draw(
					G.m_player.PosCenter,
					1,
					SResources.GetSprite("particles/particles", "shield_impact").Sprite,
					new Color(1, 1, 1, 1 - 2 * impactTime),
					shieldItem.m_shieldLastHitAngle);
			}
		}
	}

	/// <summary>
	/// Defenses without a unit tile draw nothing.
	/// </summary>
	void		DrawSpecificDefenses(Vector2 pos, CUnitDefense def) {
		CItem_Defense	itemDef = def.m_item;

		if (itemDef.m_tileUnit != null) {
			// Recoil: fireFactor is 1 at the shot and 0 after 0.1 s, pulling the sprite back along
			// its aim by up to 0.1. Example: 0.05 s after firing it is 0.05 back.
			float			fireFactor = Mathf.Clamp01(1 - 10 * (G.m_simuTime - def.GetLastFireTime()));
			// The cell's reversed flag mirrors the sprite and adds PI to its angle so it still
			// points along the aim.
			bool			drawReversed = SWorld.Grid[def.PosCell.x, def.PosCell.y].HasFlag(CCell.Flag_IsXReversed);
			CMesh<CMeshSprite>.Get("Units").DrawTile(
				itemDef.m_tileUnit,
				0,
				pos - SMisc.GetVector(def.GetAngleRad(), 0.1f * fireFactor),
				drawReversed,
				angle: def.GetAngleRad() + (drawReversed ? Mathf.PI : 0),
				scale: 1f, scaleY: 1f);
		}
	}

	// ---- Pickups ----

	void	DrawPickups(int2 gMin, int2 gMax) {
		// Pickup slots can be null and are skipped. The range check includes gMax itself, unlike
		// the cell loops, which stop before it.
		for (int i=0 ; i<G.m_pickups.Count ; i++) {
			if (G.m_pickups[i] == null) {
				continue;
			}
			Vector2		pos = G.m_pickups[i].m_pos;
			if (pos.x < gMin.x || pos.x > gMax.x || pos.y < gMin.y || pos.y > gMax.y) {
				continue;
			}

			CItem		pickupItem = G.m_pickups[i].m_item;
			// The icon tile is used unless the item asks for its full tile.
			CMesh<CMeshSprite>.Get("Items").DrawTile(
				pickupItem.m_pickupDrawTileInsteadOfTileIcon ? pickupItem.m_tile : pickupItem.m_tileIcon,
				0,
				G.m_pickups[i].m_pos,
				false,
				angle: 0,
				scale: 0.5f, scaleY: 1f);
		}
	}

	// ---- Cells ----

	void	DrawCellsContentObjects(int2 gMin, int2 gMax) {
		// Draws every cell content that is not a foreground item; foreground items are drawn in
		// the foreground DrawCellsTiles pass. Cells are visited column by column, top row first
		// within each column.
		CCell[,]	grid = SWorld.Grid;

		for (int i=gMin.x ; i<gMax.x ; i++) {
			for (int j=gMax.y-1 ; j>=gMin.y ; j--) {
				CItemCell	itemCell = grid[i, j].GetContent();
				if (itemCell == null || itemCell.IsDrawnOnForeground()) {
					continue;
				}

				Vector2		pos = new Vector2(i + 0.5f, j + 0.5f);
				if (itemCell.m_tile == null) {
					// A missing tile only logs an error and that cell is skipped.
					Debug.LogError("Tile for " + "ItemMaterial" + " " + itemCell.m_id + " " + itemCell.Name + " is null\n");
				}
				else if (itemCell is CItem_Plant) {
					// Special trees logic (ability to use them in platforms)
					CTile		anim = itemCell.m_tile;

					if (itemCell is CItem_Tree) {
						// Find tree aspect
						CItem_Tree		itemTree = itemCell as CItem_Tree;
						// Tree stacks: index 0 when no same tree is above (top), 3 when none is
						// below (bottom), and otherwise 1 or 2 alternating by (i*i+j)%2. Example:
						// i=3, j=5 gives 14%2=0, so index 1. A lone tree cell falls through to the
						// plant drawing below.
						bool	upIsTree = grid[i, j + 1].GetContent() == itemTree;
						bool	downIsTree = grid[i, j - 1].GetContent() == itemTree;
						if (upIsTree || downIsTree) {
							int		tileIndex =
									!upIsTree 	? 0 :
									!downIsTree 	? 3 :
									1 + (i * i + j) % 2;

							CTile[]		tiles = grid[i, j].HasDeadPlant() ? itemTree.m_tilesDead : itemTree.m_tilesAlive;
							// Middle pieces fall back 1 to 2 to 3 when a set lacks that piece.
							if (tileIndex == 1 && tiles[tileIndex] == null) {
								tileIndex = 2;
							}
							if (tileIndex == 2 && tiles[tileIndex] == null) {
								tileIndex = 3;
							}

							// Tree pieces are drawn one and one-sixth cells above the cell bottom,
							// with a per-cell random flip that stays fixed for that cell.
							CMesh<CMeshQuadLit>.Get("Items").DrawTile(
								tiles[tileIndex],
								0,
								new Vector2(i + 0.5f, j + 1 + 2.0f / 12),
								SMisc.GetRandomBool(i, j),
								0,
								1);
							continue;
						}
					}

					CItem_Plant	itemPlant = itemCell as CItem_Plant;
					// A dead plant uses its dead tile only if one exists; otherwise the live
					// animation is kept.
					if (itemPlant != null && grid[i, j].HasDeadPlant() && itemPlant.m_tileDead != null) {
						anim = itemPlant.m_tileDead;
					}

					// Plants animate with the frame count as their frame index.
					CMesh<CMeshQuadLit>.Get("Items").DrawTile(
						anim,
						Time.frameCount,
						pos,
						SMisc.GetRandomBool(i, j),
						0,
						1);
				}
				else {
					CTile	tile = itemCell.m_tile;
					float	angle = 0;
					// Big anchors apply only with no background surface behind. Both sides
					// anchorable picks extra tile 2, right only picks 0, left only picks 1, and
					// neither keeps the default tile.
					if (itemCell.m_anchor == CItemCell.Anchor.LeftRightBack_Big && !grid[i, j].HasBgSurface()) {
						if (grid[i - 1, j].IsContentAnchorableByBig() == CItemCell.Anchorable.Everywhere && grid[i + 1, j].IsContentAnchorableByBig() == CItemCell.Anchorable.Everywhere) {
							tile = itemCell.m_tilesAdditionalAnchors[2];
						}
						else if (grid[i + 1, j].IsContentAnchorableByBig() == CItemCell.Anchorable.Everywhere) {
							tile = itemCell.m_tilesAdditionalAnchors[0];
						}
						else if (grid[i - 1, j].IsContentAnchorableByBig() == CItemCell.Anchorable.Everywhere) {
							tile = itemCell.m_tilesAdditionalAnchors[1];
						}
					}
					else if (itemCell.m_anchor == CItemCell.Anchor.Everywhere_Small || itemCell.m_anchor == CItemCell.Anchor.Everyside_Small) {
						// Small anchors turn toward the first support found in this order: below
						// (any anchorable kind), above, right, left, giving angles 0, PI, PI/2 and
						// 3PI/2. With none, an Everywhere_Small item in front of a background
						// surface uses extra tile 0.
						if (grid[i, j - 1].IsContentAnchorableBySmall() != CItemCell.Anchorable.No) {
							angle = 0;
						}
						else if (grid[i, j + 1].IsContentAnchorableBySmall() == CItemCell.Anchorable.Everywhere) {
							angle = Mathf.PI;
						}
						else if (grid[i + 1, j].IsContentAnchorableBySmall() == CItemCell.Anchorable.Everywhere) {
							angle = Mathf.PI / 2;
						}
						else if (grid[i - 1, j].IsContentAnchorableBySmall() == CItemCell.Anchorable.Everywhere) {
							angle = 3 * Mathf.PI / 2;
						}
						else if (grid[i, j].HasBgSurface() && itemCell.m_anchor == CItemCell.Anchor.Everywhere_Small) {
							tile = itemCell.m_tilesAdditionalAnchors[0];
						}
					}

					// Consumers (negative electric value) switch to their alternative tile when
					// m_electricity % 16 is not zero.
					if (itemCell is CItem_Machine && itemCell.m_electricValue < 0 && grid[i, j].m_electricity % 16 != 0) {
						tile = ((itemCell as CItem_Machine).m_tileAlternative);
					}
					CMesh<CMeshQuadLit>.Get("Items").DrawTile(
						tile,
						0,
						new Vector2(i + 0.5f, j + 0.5f),
						grid[i, j].HasFlag(CCell.Flag_IsXReversed),
						angle,
						1f);

					// Draw electric lights if IFN
					DrawElectricLightIFN(grid, i, j, itemCell, Vector2.zero);
				}
			}
		}
	}

	/// <summary>
	/// The rocket is drawn only during the first 25 s of the end cinematic and while its position
	/// is below the top row. It is built as a top piece, five tanks one cell apart below it, and an
	/// engine at -5.5, plus exhaust six units down.
	/// </summary>
	void	DrawEndCinematic() {
		float		cinematicTime = SGame.GetCinematicEndTime();
		if (SGame.Cinematic && cinematicTime > 0 && cinematicTime < 25f) {
			if (SGame.CinematicEndRocketPos.y < G.m_gs.y - 1) {
				CMesh<CMeshSprite>.Get("Items").DrawTile(
					GItems.rocketTop.m_tile,
					0,
					SGame.CinematicEndRocketPos + new Vector2(0.5f, 0.5f),
					false,
					angle: 0,
					scale: 1f, scaleY: 1f);
				for (int i=1 ; i<6 ; i++) {
					CMesh<CMeshSprite>.Get("Items").DrawTile(
						GItems.rocketTank.m_tile,
						0,
						SGame.CinematicEndRocketPos + new Vector2(0.5f, 0.5f - i),
						false,
						angle: 0,
						scale: 1f, scaleY: 1f);
				}
				CMesh<CMeshSprite>.Get("Items").DrawTile(
					GItems.rocketEngine.m_tile,
					0,
					SGame.CinematicEndRocketPos + new Vector2(0.5f, -5.5f),
					false,
					angle: 0,
					scale: 1f, scaleY: 1f);

				SParticles.item_RocketShip.EmitAuto(
					SGame.CinematicEndRocketPos - int2.up * 6f,
					0);
			}
		}
	}

	/// <summary>
	/// Each iteration looks at the 2x2 block formed by cell (i,j) and its up, up-right and right
	/// neighbours, and draws surface pieces around their shared corner at (i+1,j+1). The piece kind
	/// (second DrawSurfaceParts argument) is 0 for a lone corner, 1 for two neighbouring cells
	/// sharing a surface, and 2 for three of four. The third argument, 0 to 3, names the cell it
	/// belongs to in the order s, sR, sUpR, sUp. isBg selects background surfaces or content
	/// surfaces.
	/// </summary>
	void	DrawCellsTiles(int2 gMin, int2 gMax, bool isBg = false) {
		CCell[,]		grid = SWorld.Grid;
		Vector2			pos;

		// - Draw surfaces -

		for (int i=gMin.x; i<gMax.x; i++) {
			for (int j=gMax.y-1; j>=gMin.y; j--) {
				CSurface	s		= isBg ? grid[i,j].GetBgSurface() : grid[i,j].GetContentSurface();
				CSurface	sUp		= isBg ? grid[i,j+1].GetBgSurface() : grid[i,j+1].GetContentSurface();
				CSurface	sUpR	= isBg ? grid[i+1,j+1].GetBgSurface() : grid[i+1,j+1].GetContentSurface();
				CSurface	sR		= isBg ? grid[i+1,j].GetBgSurface() : grid[i+1,j].GetContentSurface();

				// Background pass: the block is skipped when each of its cells is covered by a
				// content surface or has no background surface.
				if (isBg
					&& (grid[i,j].GetContentSurface() != null || s == null)
					&& (grid[i,j+1].GetContentSurface() != null || sUp == null)
					&& (grid[i+1,j+1].GetContentSurface() != null || sUpR == null)
					&& (grid[i+1,j].GetContentSurface() != null || sR == null)) {
					continue;
				}
				
				pos			= new Vector2(i+1, j+1);

				// Case 5
				if (SSingleton<SWorld>.Inst.GetLight(new Vector3(i, j), true) == 0 && s != null && sUp != null && sUpR != null && sR != null) {
					s = sUp = sUpR = sR;
				}

				// Case 1
				if (s != null && sUp == s && sUpR == s && sR == s) {
					// A plain filled block gets one repeated texture, mirrored on a checkerboard
					// pattern.
					bool	mirror = (i + j) % 2 == 0;
					CMesh<CMeshPoly>.GetMeshPoly(s.m_surfaceMat.Material, SDisplay.m_sortingOrder + s.m_sortingOrder).DrawTextureRepeated(new Vector2(i + 0.5f, j + 0.5f), int2.one, mirror);
					continue;
				}

				int			srtOrder = SDisplay.m_sortingOrder;

				// A lone corner is drawn for each surface whose two side neighbours in the block
				// differ from it. A diagonal pair therefore becomes two lone corners.
				if (s != null && sUp != s && sR != s) {
					CMesh<CMeshPoly>.GetMeshPoly(s.m_surfaceMat.Material, srtOrder + s.m_sortingOrder).DrawSurfaceParts(pos, 0, 0, isBg, sUp == null, false);
				}
				if (sR != null && s != sR && sUpR != sR) {
					CMesh<CMeshPoly>.GetMeshPoly(sR.m_surfaceMat.Material, srtOrder + sR.m_sortingOrder).DrawSurfaceParts(pos, 0, 1, isBg, false, sUpR == null);
				}
				if (sUpR != null && sUp != sUpR && sR != sUpR) {
					CMesh<CMeshPoly>.GetMeshPoly(sUpR.m_surfaceMat.Material, srtOrder + sUpR.m_sortingOrder).DrawSurfaceParts(pos, 0, 2, isBg, false, false);
				}
				if (sUp != null && s != sUp && sUpR != sUp) {
					CMesh<CMeshPoly>.GetMeshPoly(sUp.m_surfaceMat.Material, srtOrder + sUp.m_sortingOrder).DrawSurfaceParts(pos, 0, 3, isBg, false, false);
				}

				// Case 3
				if (s != null && sR == s && sUp != s && sUpR != s) {
					// Example: s=A, sR=A, sUp=B, sUpR=null draws an A edge piece here (kind 1,
					// index 0) and a lone B corner above (kind 0, index 3).
					CMesh<CMeshPoly>.GetMeshPoly(s.m_surfaceMat.Material, srtOrder + s.m_sortingOrder).DrawSurfaceParts(pos, 1, 0, isBg, sUp == null, sUpR == null);
				}
				if (sR != null && sUpR == sR && sUp != sR && s != sR) {
					CMesh<CMeshPoly>.GetMeshPoly(sR.m_surfaceMat.Material, srtOrder + sR.m_sortingOrder).DrawSurfaceParts(pos, 1, 1, isBg, false, false);
				}
				if (sUpR != null && sUp == sUpR && sUpR != s && sR != sUpR) {
					CMesh<CMeshPoly>.GetMeshPoly(sUpR.m_surfaceMat.Material, srtOrder + sUpR.m_sortingOrder).DrawSurfaceParts(pos, 1, 2, isBg, false, false);
				}
				if (s != null && sUp == s && sR != s && sUpR != s) {
					CMesh<CMeshPoly>.GetMeshPoly(s.m_surfaceMat.Material, srtOrder + s.m_sortingOrder).DrawSurfaceParts(pos, 1, 3, isBg, false, false);
				}

				// Case 12
				if (s != null && sR == s && sUp == s && sUpR != s) {
					// Three of the four cells share a surface; the odd cell, if it has a surface,
					// gets its own lone corner from the earlier checks.
					CMesh<CMeshPoly>.GetMeshPoly(s.m_surfaceMat.Material, srtOrder + s.m_sortingOrder).DrawSurfaceParts(pos, 2, 0, isBg, sUpR == null, false);
				}
				if (sR != null && sUpR == sR && s == sR && sUp != sR) {
					CMesh<CMeshPoly>.GetMeshPoly(sR.m_surfaceMat.Material, srtOrder + sR.m_sortingOrder).DrawSurfaceParts(pos, 2, 1, isBg, false, sUp == null);
				}
				if (sUpR != null && sUp == sUpR && sR == sUpR && s != sUpR) {
					CMesh<CMeshPoly>.GetMeshPoly(sUpR.m_surfaceMat.Material, srtOrder + sUpR.m_sortingOrder).DrawSurfaceParts(pos, 2, 2, isBg, false, false);
				}
				if (s != null && sUp == s && sUpR == s && sR != s) {
					CMesh<CMeshPoly>.GetMeshPoly(s.m_surfaceMat.Material, srtOrder + s.m_sortingOrder).DrawSurfaceParts(pos, 2, 3, isBg, false, false);
				}
			}
		}
		// Everything after the surfaces sorts 1000 higher. Together with the final increment, each
		// call raises the global order by 2000.
		SDisplay.m_sortingOrder += 1000;

		// - Draw grass, cables and cell content -

		int			srtOrderGrass = SDisplay.m_sortingOrder + 500;
		// The foreground pass adds fire, grass and foreground content; the background pass adds
		// only backwalls.
		if (!isBg) {
			for (int i=gMin.x; i<gMax.x; i++) {
				for (int j=gMax.y-1; j>=gMin.y; j--) {
					// Dark cells buried inside solid content on all four block corners are skipped
					// entirely.
					if (SSingleton<SWorld>.Inst.GetLight(new Vector3(i, j), true) == 0 && grid[i,j].GetContentSurface() != null && grid[i, j + 1].GetContentSurface() != null && grid[i + 1, j + 1].GetContentSurface() != null && grid[i + 1, j].GetContentSurface() != null) {
						continue;
					}

					if (grid[i, j].HasFlag(CCell.Flag_IsBurning)) {
						// Burning cells emit fire at a random point in the cell, raised by 0.25
						// for minerals.
						SParticles.common_Fire.EmitAtFrequency(new Vector2(i + Random.value, j + Random.value + (grid[i, j].GetContent() is CItem_Mineral ? 0.25f : 0)), 15, false, 0, 0, 0, 0);
					}

					// Grass
					CSurface	s2 = grid[i, j].GetContentSurface();
					// Grass tops are drawn only on a surface with no content surface in the cell
					// above.
					if (s2 != null && grid[i, j + 1].GetContentSurface() == null) {
						bool		hasGrass = grid[i, j].HasGrass();
						CSurface	s2_1 = hasGrass ? s2.m_surfaceGrass : s2;
						CSurface	s2_1_wet = s2.m_surfaceGrassWet;
						int			orderGrass = srtOrderGrass + s2_1.m_sortingOrder;
						// Wet overlay alpha grows with the slowed water above, capped at 0.8.
						// Example: m_waterSlowed 0.075 gives 0.4, and 0.15 or more gives 0.8.
						float		alpha = 0.8f * Mathf.Min(SWorld.GetCellLocal(i, j + 1).m_waterSlowed, 0.15f) / 0.15f;
						// The alternative top sprite, if present, is chosen per cell by a random
						// value that stays fixed for that cell.
						Sprite		sp = s2_1.m_spTopAlt != null && SMisc.GetRandomBool(i, j) ? s2_1.m_spTopAlt : s2_1.SpTop;

						CMesh<CMeshQuadLit>.Get("World").Draw(orderGrass, new Vector3(i+0.5f, j+0.5f), 1, sp, 1);
						if (grid[i, j + 1].IsWaterS() && hasGrass) {
							Sprite		sp2 = (sp == s2_1.m_spTopAlt) ? s2_1_wet.m_spTopAlt : s2_1_wet.SpTop;
							CMesh<CMeshQuadLit>.Get("World").Draw(orderGrass + 1, new Vector3(i+0.5f, j+0.5f), 1, sp2, alpha);
						}

						// Right
						if (grid[i+1, j].GetContentSurface() != s2 || grid[i+1, j].HasGrass() != hasGrass || grid[i+1, j+1].GetContentSurface() != null) {
							// An end cap is drawn where the right neighbour has a different
							// surface or grass state, or is covered above. The left side below
							// follows the same rule.
							CMesh<CMeshQuadLit>.Get("World").Draw(orderGrass, new Vector3(i+1, j+0.5f), 1, s2_1.m_spTopR, 1, 0, true, false, i + 1);
							if (grid[i, j + 1].IsWaterS() && hasGrass) {
								CMesh<CMeshQuadLit>.Get("World").Draw(orderGrass + 1, new Vector3(i+1, j+0.5f), 1, s2_1_wet.m_spTopR, alpha, 0, true, false, i + 1);
							}
						}

						// Left
						if (grid[i-1, j].GetContentSurface() != s2 || grid[i-1, j].HasGrass() != hasGrass || grid[i-1, j+1].GetContentSurface() != null) {
							CMesh<CMeshQuadLit>.Get("World").Draw(orderGrass, new Vector3(i+0, j+0.5f), 1, s2_1.m_spTopL, 1, 0, true, false, i + 0);
							if (grid[i, j + 1].IsWaterS() && hasGrass) {
								CMesh<CMeshQuadLit>.Get("World").Draw(orderGrass + 1, new Vector3(i+0, j+0.5f), 1, s2_1_wet.m_spTopL, alpha, 0, true, false, i + 0);
							}
						}
					}

					// Cell content
					CItemCell	itemCell = grid[i, j].GetContent();
					if (itemCell != null && itemCell.IsDrawnOnForeground()) {
						float		dmgFactor = 0;
						Vector2		dmgRandom = Vector2.zero;
						// Walls under force crack between 60% and 100% of their resistance.
						// Example: resist 10 and a maximum force of 8 give (8-6)/4 = 0.5. From 0.5
						// upward the tile also jitters randomly by up to factor/20.
						if (itemCell.IsReceivingForces() && itemCell is CItem_Wall) {
							float		resist = (itemCell as CItem_Wall).m_forceResist;
							dmgFactor = Mathf.Clamp01((SSingleton<SWorld>.Inst.GetForceMaxInCell(i, j) - 0.6f * resist) / (0.4f * resist));
							dmgRandom = dmgFactor < 0.5f ? Vector2.zero : UnityEngine.Random.insideUnitCircle * Mathf.Max(0, dmgFactor / 20f);
						}

						if (itemCell.m_tile != null) {
							CItem_Mineral	item = itemCell as CItem_Mineral;
							// Minerals get a random rotation that stays fixed for the cell, read
							// from G.m_randomList, unless they display in the same direction. They
							// are also mirrored by a fixed per-cell random flip.
							float		angle = item == null || item.m_isDisplayInSameDirection ? 0 : 2 * Mathf.PI * G.m_randomList[(i + 210 * j) % 1024];
							bool		flipped = grid[i, j].HasFlag(CCell.Flag_IsXReversed) || itemCell is CItem_Mineral && SMisc.GetRandomBool(i, j);
							CMesh<CMeshQuadLit>.Get("Items").DrawTile(
								itemCell.m_tile,
								0,
								new Vector2(i + 0.5f, j + 0.5f) + dmgRandom,
								flipped,
								angle,
								1f);
						}

						// Draw electric lights if IFN
						DrawElectricLightIFN(grid, i, j, itemCell, dmgRandom);

						// The closed-door overlay is drawn on the door wall whenever the cell's
						// CustomData0 flag is not set.
						if (itemCell == GItems.wallDoor && !grid[i,j].HasFlag(CCell.Flag_CustomData0)) {
							CMesh<CMeshSprite>.Get("Items").DrawTile(
								(itemCell as CItem_Wall).m_tileDoorClosed,
								0,
								new Vector2(i + 0.5f, j + 0.5f) + dmgRandom,
								false,
								angle: 0,
								scale: 1f, scaleY: 1f);
						}

						// Draw HP-based damages
						float		hpDmgFactor = 1 - Mathf.Clamp01(grid[i, j].m_contentHP / (0.9f * itemCell.m_hpMax - 8));
						// HP damage: 1 - hp/(0.9*hpMax - 8), clamped. Example: hpMax 100 gives a
						// threshold of 82, so 41 HP gives 0.5 and 82 or more gives 0. Crack
						// sprites are drawn 200 orders higher and the counter is restored right
						// after, using the larger of the two damage factors as alpha.
						if (grid[i, j].IsContentBlock() && hpDmgFactor > 0) {
							SDisplay.m_sortingOrder += 200;
							float	degree = G.m_randomList[(i + 313 * j) % 1024];
							CMesh<CMeshSprite>.Get("World").Draw(
								new Vector2(i + 0.5f, j + 0.5f) + dmgRandom,
								1f,
								SResources.m_spCrackDamage.Sprite,
								new Color(1, 1, 1, Mathf.Max(hpDmgFactor, dmgFactor)),
								degree * 360,
								true,
								false);
							SDisplay.m_sortingOrder -= 200;
						}

						// Draw cracks
						if (grid[i, j].IsContentBlock() && dmgFactor > 0) {
							SDisplay.m_sortingOrder += 200;
							float	degree = G.m_randomList[(i + 313 * j) % 1024];
							CMesh<CMeshSprite>.Get("World").Draw(
								new Vector2(i + 0.5f, j + 0.5f) + dmgRandom,
								1f,
								SResources.m_spCrack.Sprite,
								new Color(1, 1, 1, Mathf.Max(hpDmgFactor, dmgFactor)),
								degree * 360,
								true,
								false);
							SDisplay.m_sortingOrder -= 200;
						}
					}
				}
			}
		}
		else {
			// Backwalls
			for (int i=gMin.x; i<gMax.x; i++) {
				for (int j=gMax.y-1; j>=gMin.y; j--) {
					// Backwalls are drawn in the background pass after the background surfaces.
					CItem_Wall	itemWall = grid[i, j].GetBackwall();
					if (itemWall != null && itemWall.m_tile != null) {
						CMesh<CMeshQuadLit>.Get("World").DrawTile(
							itemWall.m_tile,
							0,
							new Vector2(i + 0.5f, j + 0.5f),
							false,
							0,
							1f);
					}
				}
			}
		}

		// Draw surfaces over sprites
		SDisplay.m_sortingOrder += 1000;
	}

	/// <summary>
	/// Only producers (positive electric value) show LEDs: one per unit of m_electricity % 16,
	/// spaced 0.145 leftward from x+0.9. Example: 3 gives LEDs at i+0.9, i+0.755 and i+0.61. The
	/// offset is returned unchanged.
	/// </summary>
	static Vector2	DrawElectricLightIFN(CCell[,] grid, int i, int j, CItemCell itemCell, Vector2 offset) {
		if (itemCell.m_electricValue > 0) {
			for (int k=(grid[i, j].m_electricity % 16) - 1 ; k >= 0 ; k--) {
				CMesh<CMeshSprite>.Get("Items").Draw(
					new Vector2(i + 0.9f - 0.145f * k, j + 0.12f) + offset,
					1,
					SResources.m_spElectricityLed.Sprite,
					Color.white,
					0);
			}
		}
		return offset;
	}

	// ---- Particles, adrenaline and projectiles ----

	void		DrawProjectiles(int2 gMin, int2 gMax) {
		// Bullets fade only over the last 20% of their range. Example: at 90% of range alpha is
		// 0.5, and at full range it is 0.
		for (int i=0 ; i<G.m_bullets.Count ; i++) {
			CBullet		bullet = G.m_bullets[i];
			
			if (bullet == null || bullet.m_pos.x < gMin.x || bullet.m_pos.x > gMax.x || bullet.m_pos.y < gMin.y || bullet.m_pos.y > gMax.y) {
				continue;
			}

			float		fade = Mathf.Clamp01(5f - 5f * bullet.m_distDone / bullet.m_attackDesc.m_range);
			CMeshSprite	mesh = CMesh<CMeshSprite>.Get("Particles");

			mesh.Draw(
				bullet.m_pos,
				1,
				bullet.m_desc.m_sprite.Sprite,
				new Color(1, 1, 1, fade),
				bullet.m_angle * Mathf.Rad2Deg);
			if (bullet.GetTrail() != null) {
				// Each trail takes the next sorting order, so later bullets' trails sort above
				// earlier ones.
				bullet.GetTrail().sortingOrder = SDisplay.m_sortingOrder++;
			}
		}
	}

	void DrawWater(int2 gMin, int2 gMax) {
		// Particles behind water are drawn before the water meshes and particles in front after
		// them. Water and lava take two consecutive sorting orders.
		SSingleton<SParticles>.Inst.DrawParticles(CParticleGroup.Layer.InBackOfWater);

		int			simpleRainCount = 0;
		int			waterfallCount = 0;
		Vector2		waterfallPosAverage = Vector2.zero;
		CMeshPoly 	meshWater = CMesh<CMeshPoly>.GetMeshPoly(SResources.m_matWater.Material, SDisplay.m_sortingOrder++);
		CMeshPoly 	meshLava = CMesh<CMeshPoly>.GetMeshPoly(SResources.m_matLava.Material, SDisplay.m_sortingOrder++);

		for (int i=gMin.x; i<gMax.x; i++) {
			for (int j=gMax.y-1; j>=gMin.y; j--) {
				// Uses neighbours at i±1 and j±1; the clamped range in OnUpdate keeps them inside
				// the grid.
				CCell	cell = SWorld.Grid[i,j],		cellDown = SWorld.Grid[i,j-1],		cellLeft = SWorld.Grid[i-1,j],		cellRight = SWorld.Grid[i+1,j],		cellUp = SWorld.Grid[i,j+1];
				float	f = Mathf.Clamp01(cell.m_water),	fl = Mathf.Clamp01(cellLeft.m_water),		fr = Mathf.Clamp01(cellRight.m_water);

				// Debug water
				if (G.m_debug && G.m_debugWater && f > 0.001f) {
					if (G.m_debug && G.m_debugWater) {
						CMesh<CMeshText>.Get("WaterDebug").Draw(
							string.Format(cell.m_water < 10f ? "{0:0.000}" : "{0:0}", cell.m_water),
							new Vector2(i + 0.9f, j + 0.5f),
							0.35f,
							center: EAnchor.MiddleRight,
							type: FontStyle.Normal,
							align: TextAlignment.Center,
							color: Color.black);
					}
				}

				// Cells with 0.001 water or less, or not passable, draw nothing beyond the debug
				// text.
				if (f <= 0.001f || !cell.IsPassable()) {
					continue;
				}

				// Streams
				if (cell.HasFlag(CCell.Flag_StreamLFast)) {
					// Debug.DrawLine shows only in the editor, not in game.
					Debug.DrawLine(new Vector2(i + 0.5f, j + 0.5f), new Vector2(i + 0.5f - 0.7f, j + 0.5f), Color.magenta);
				}
				if (cell.HasFlag(CCell.Flag_StreamRFast)) {
					Debug.DrawLine(new Vector2(i + 0.5f, j + 0.5f), new Vector2(i + 0.5f + 0.7f, j + 0.5f), Color.magenta);
				}

				if (cell.HasFlag(CCell.Flag_WaterFall)) {
					// - Waterfall -

					// Rain at the beginning
					float	count = Mathf.Min((f - 0.0025f) * 500, 5);
					bool	dirt 	= cellUp.m_water > 0.01f && cellUp.GetContent() is CItem_MineralDirt;
					// A fall fed only from the left (dry above, water below) bends its drops
					// toward the left edge; right mirrors this.
					bool	left	= fl > 0.005f && (fr < 0.001f || cellRight.IsContentBlock()) && cellUp.m_water < 0.001f && cellDown.m_water > 0.005f;
					bool	right	= fr > 0.005f && (fl < 0.001f || cellLeft.IsContentBlock()) && cellUp.m_water < 0.001f && cellDown.m_water > 0.005f;
					for (int k=0; k<count; k++) {
						float		width = Mathf.Min(2f, (1 + 2 * f));
						Color		col = Color.Lerp(GColors.m_colorWater, GColors.m_colorWaterFall, f * 10);
						if (cell.IsLava()) {
							col = GColors.m_colorLavaLight;
						}
						for (int m=0; m<(dirt ? 3 : 2); m++) {
							// jj advances ten rows per second, scrolling the random drop pattern
							// downward.
							int		jj = j + m + (int)(10 * Time.time);
							Vector2	rainPos = new Vector2(
								i + G.m_randomList[(3 * i + 27 * jj + 2 * k) % G.m_randomList.Length],
								j + m - G.m_randomList[(243 * i + 13 * jj + 3 * k) % G.m_randomList.Length] - 10 * Time.time % 1);
							// Drops are kept within the cell (or two cells with dirt above) and
							// above the water level of the cell below.
							if (rainPos.y < j + (dirt ? 1 : 0) && rainPos.y >= j - 1 && (!cellDown.IsWaterS() || rainPos.y > j - 1 + Mathf.Max(0, cellDown.m_water - 1 / 5f))) {
								if (left) {
									// Sine curve pulls x toward the left edge near the top of the
									// cell and leaves it unchanged one cell down.
									rainPos.x = i + (rainPos.x - i) * Mathf.Sin(Mathf.PI / 2 * (j - rainPos.y));
								}
								if (right) {
									rainPos.x = i + 1 - (i + 1 - rainPos.x) * Mathf.Sin(Mathf.PI / 2 * (j - rainPos.y));
								}
								SSingleton<SParticles>.Inst.DrawRain(rainPos, width, col);
							}
						}
					}

					// Particles
					if (SWorld.Grid[i,j-1].IsWaterS() && f > 0.03f && !cell.IsLava()) {
						// Spray strength grows with the column of water above: 0.3, 1, 2 or 3.
						float		factor =
									!SWorld.Grid[i,j+1].IsWaterF() 	? 0.3f :
									!SWorld.Grid[i,j+2].IsWaterF() 	? 1 :
									!SWorld.Grid[i,j+3].IsWaterF() 	? 2 :
									3;
						SParticles.terrain_WaterSmoke.EmitAtFrequency(
							new Vector2(i + Random.value, j - 1 + Mathf.Min(1, f)),
							Mathf.Min(20, f * 70 * factor),
							true,
							5 + 5 * factor,
							0.4f,
							20,
							160);
						// Counted cells and their summed positions feed the waterfall sound below.
						waterfallCount++;
						waterfallPosAverage += new Vector2(i, j);
					}
					else if (SWorld.Grid[i,j-1].IsWaterF() && f > 0.1f && cellDown.IsPassable() && cellDown.m_water > 0.1f && !cell.IsLava()) {
						SParticles.terrain_WaterSmoke.EmitAtFrequency(
							new Vector2(i + Random.value, j + Random.value),
							Mathf.Min(10, f * 15),
							true,
							10f,
							0.4f,
							20,
							160);
						waterfallCount++;
						waterfallPosAverage += new Vector2(i, j);
					}
					else {
						// Falls with no splash count toward the rain sound.
						simpleRainCount++;
					}
					// Water next to lava, in either direction, steams.
					for (int k=0 ; k<4 ; k++) {
						int2	dir = SMisc.Dirs0to3[k];
						if (SWorld.Grid[i + dir.x, j + dir.y].m_water > 0.05f && SWorld.Grid[i + dir.x, j + dir.y].IsLava() != cell.IsLava() && SWorld.Grid[i + dir.x, j + dir.y].IsPassable()) {
							SParticles.terrain_LavaWaterBurn.EmitAtFrequency(
								new Vector2(i + Random.value, j + Random.value - 0.5f),
								3f,
								true,
								3f,
								0.4f,
								20,
								160);
						}
					}
				}
				else {
					// - Water plane -

					if (f > 0.8f && cellUp.IsWaterS()) {
						f = 1;
					}
					// Example: f = 0.5 with an empty, passable left cell, a dry cell above and a
					// passable cell below gives fll = 0. The quad then slopes from 0 to 0.5. Sides
					// that are not open edges are raised to at least f.
					float		fll	= f;		// Final left level
					float		flr	= f;

					if (cellLeft.IsPassable()) {
						fll =
							fl > 0.8f && SWorld.Grid[i-1,j+1].IsWaterS()
							? 1 : fl;
					}
					if (cellRight.IsPassable()) {
						flr =
							fr > 0.8f && SWorld.Grid[i+1,j+1].IsWaterS()
							? 1 : fr;
					}
					fll =
						!cellLeft.IsWaterS() && !cellUp.IsWaterS() && cellLeft.IsPassable()
						? Mathf.Min(cellDown.IsPassable() ? 0 : 0.15f, fll)
						: Mathf.Max(f, fll);
					flr =
						!cellRight.IsWaterS() && !cellUp.IsWaterS() && cellRight.IsPassable()
						? Mathf.Min(cellDown.IsPassable() ? 0 : 0.15f, flr)
						: Mathf.Max(f, flr);

					// The quad spans the full cell width, from the bottom to the two side levels.
					m_waterPosTemp[0] = new Vector2(i, j);
					m_waterPosTemp[1] = new Vector2(i, j + fll);
					m_waterPosTemp[2] = new Vector2(i + 1, j + flr);
					m_waterPosTemp[3] = new Vector2(i + 1, j);

					if (cell.IsLava()) {
						// Lava is drawn at alpha 0.7 and water with the water colour.
						meshLava.DrawTextureQuad(m_waterPosTemp, new Color(1, 1, 1, 0.7f), true);
					}
					else {
						meshWater.DrawTextureQuad(m_waterPosTemp, GColors.m_colorWater, true);
					}

					// A lava surface with open, nearly dry space above smokes and sometimes
					// bursts, at about 0.3 bursts per second of real time.
					if (SWorld.Grid[i,j+1].IsPassable() && SWorld.Grid[i,j+1].m_water < 0.1f && cell.IsLava()) {
						SParticles.terrain_LavaSmoke.EmitAtFrequency(new Vector2(i + Random.value, j + f), 1f, true, 10, 0.4f, 20, 160);
						if (Random.value < 0.3f * G.m_deltaTimeReal) {
							SParticles.terrain_LavaBurst.EmitNb(new Vector2(i + Random.value, j + f), 25, false, Random.Range(1.5f, 5f), 0.1f, 0, 180);
						}
					}
					for (int k=0 ; k<4 ; k++) {
						int2	dir = SMisc.Dirs0to3[k];
						if (SWorld.Grid[i + dir.x, j + dir.y].m_water > 0.05f && SWorld.Grid[i + dir.x, j + dir.y].IsLava() != cell.IsLava() && SWorld.Grid[i + dir.x, j + dir.y].IsPassable()) {
							SParticles.terrain_LavaWaterBurn.EmitAtFrequency(new Vector2(i + Random.value, j + Random.value - 0.5f), 3f, true, 3f, 0.4f, 20, 160);
						}
					}
				}
			}
		}

		// The average position is used only when more than five waterfall cells were counted.
		waterfallPosAverage /= waterfallCount;
		// Squared diagonal of the view. Example: a 32 by 18 view gives 1348, so distClose is 67.4
		// and distFar is 404.4.
		int		distMax = (int)(G.m_camMax - G.m_camMin).sqrMagnitude;
		float	distClose = 0.05f * distMax;
		float	distFar = 0.3f * distMax;

		if (waterfallCount > 5) {
			// Example: distClose 67.4 gives 67.4/30, which clamps to 1.
			float	factorWaterfall = Mathf.Clamp01(distClose / 30);
			GSounds.waterfall.PlayLoop(waterfallPosAverage, factorWaterfall);
		}

		// Example: with distFar 404.4, rain plays once more than 121.3 cells count, at volume
		// count/404.4.
		if (simpleRainCount > 0.3f * distFar) {
			GSounds.rain.PlayLoop(G.m_player.Pos, Mathf.Clamp01(simpleRainCount / distFar));
		}

		SSingleton<SParticles>.Inst.DrawParticles(CParticleGroup.Layer.InFrontOfWater);
	}

	/// <summary>
	/// isWireFrontUI false draws wire tiles. True draws the overlay: machine charge boxes, coloured
	/// wire strips, and a label for the wire cell nearest the mouse.
	/// </summary>
	void		DrawElectricity(int2 gMin, int2 gMax, bool isWireFrontUI) {
		int2	nearWireCellPos = int2.negative;
		float	nearWireDist = float.MaxValue;

		for (int i=gMin.x; i<gMax.x; i++) {
			for (int j=gMax.y-1; j>=gMin.y; j--) {
				CCell	cell = SWorld.Grid[i,j];

				if (isWireFrontUI) {
					// Draw item electricity charge
					DrawItemElectric(i, j - 1);

					// Draw wires
					int		electricitySign = cell.m_electricity / 16;
					if (cell.HasFlag(CCell.Flag_HasWireRight)) {
						CMesh<CMeshSprite>.Get("Electricity").Draw(
							new Vector2(i + 0.95f, j + 0.45f),
							new Vector2(0.05f, 1),
							SSingletonMono<SMain>.Inst.m_spriteWhite,
							GColors.m_colorElectricty[electricitySign > 0 ? 1 : 0]);
					}
					if (cell.HasFlag(CCell.Flag_HasWireTop)) {
						CMesh<CMeshSprite>.Get("Electricity").Draw(
							new Vector2(i + 0.45f, j + 0.95f),
							new Vector2(1, 0.05f),
							SSingletonMono<SMain>.Inst.m_spriteWhite,
							GColors.m_colorElectricty[electricitySign > 0 ? 1 : 0]);
					}

					// Get nearest hovered cell
					if (cell.HasFlag(CCell.Flag_HasWireRight) || cell.HasFlag(CCell.Flag_HasWireTop)) {
						// Only wire cells whose content has an electric value of 0 can become the
						// hovered cell, chosen by the smallest squared distance to the mouse.
						if (SItems.ItemsPluginData[(int)cell.m_contentId].m_electricValue == 0) {
							float		dist = (new Vector2(i + 0.5f, j + 0.5f) - G.m_mouseWorldPos).sqrMagnitude;
							if (dist < nearWireDist) {
								nearWireCellPos = new int2(i, j);
								nearWireDist = dist;
							}
						}
					}
				}
				else {
					if (cell.HasFlag(CCell.Flag_HasWireRight)) {
						CMesh<CMeshSprite>.Get("Electricity").DrawTile(
							GItems.electricWire.m_tile,
							0,
							new Vector2(i + 0.5f, j + 0.5f),
							false,
							angle: 0,
							scale: 1f, scaleY: 1f);
					}
					if (cell.HasFlag(CCell.Flag_HasWireTop)) {
						CMesh<CMeshSprite>.Get("Electricity").DrawTile(
							GItems.electricWire.m_tileAlternative,
							0,
							new Vector2(i + 0.5f, j + 0.5f),
							false,
							angle: 0,
							scale: 1f, scaleY: 1f);
					}
				}
			}
		}

		// Draw nearest hovered cell number
		if (nearWireCellPos != int2.negative) {
			// The label uses both parts of m_electricity: / 16 for the upper line and % 16 for the
			// lower one. Each line gains a trailing mark at 15.
			CCell	cell = SWorld.Grid[nearWireCellPos.x, nearWireCellPos.y];
			int		sign = cell.m_electricity / 16;
			int		value = cell.m_electricity % 16;
			CMesh<CMeshSprite>.Get("Electricity").Draw(
				new Vector2(nearWireCellPos.x + 0.68f, nearWireCellPos.y + 0.58f),
				new Vector2(0.5f, 0.7f),
				SSingletonMono<SMain>.Inst.m_spriteWhite,
				new Color(1f, 1f, 1f, 0.5f),
				0);

			CMesh<CMeshText>.Get("Electricty").Draw(
				SResources.GetCachedText(sign < 15 ? "+{1}" : "+{1}!", sign, 0),
				new Vector2(nearWireCellPos.x + 0.68f, nearWireCellPos.y + 0.75f),
				0.33f, 
				center: EAnchor.Center,
				type: FontStyle.Normal,
				align: TextAlignment.Center,
				color: GColors.m_colorElectricty[sign > 0 ? 1 : 0]);
			CMesh<CMeshText>.Get("Electricty").Draw(
				SResources.GetCachedText(value < 15 ? "-{1}" : "-{1}!", value, 0),
				new Vector2(nearWireCellPos.x + 0.68f, nearWireCellPos.y + 0.41f),
				0.33f,
				center: EAnchor.Center,
				type: FontStyle.Normal,
				align: TextAlignment.Center,
				color: GColors.m_colorElectricty[sign > 0 ? 1 : 0]);
		}
	}

	void	DrawItemElectric(int i, int j) {
		CCell		cell = SWorld.Grid[i,j];
		CItem_PluginData	descPlugin = SItems.ItemsPluginData[(int)cell.m_contentId];
		// Drawn only for cells whose content has a nonzero electric value.
		if (descPlugin.m_electricValue != 0) {
			int				value = cell.m_electricity % 16;
			// The outlet marker sits at the right edge of the cell, at the item's outlet height.
			Vector2			pos = new Vector2(i + 0.95f, j - 0.05f + descPlugin.m_electricOutlet);

			CMesh<CMeshSprite>.Get("Electricity").Draw(
				pos,
				new Vector2(0.2f, 0.2f),
				SSingletonMono<SMain>.Inst.m_spriteWhite,
				Color.black);
			CMesh<CMeshSprite>.Get("Electricity").Draw(
				pos,
				new Vector2(0.15f, 0.15f),
				SSingletonMono<SMain>.Inst.m_spriteWhite,
				GColors.m_colorElectricty[value > 0 ? 1 : 0]);

			CMesh<CMeshSprite>.Get("Electricity").Draw(
				new Vector2(i + 0.5f, j + 0.7f),
				new Vector2(0.7f, 0.35f),
				SSingletonMono<SMain>.Inst.m_spriteWhite,
				new Color(1f, 1f, 1f, 0.5f),
				0);
			// Producers show + and consumers show -, each as the current value over the item's
			// magnitude. Example: value 2 on a consumer of -5 reads as 2 of 5.
			if (descPlugin.m_electricValue > 0) {
				CMesh<CMeshText>.Get("Electricty").Draw(
					SResources.GetCachedText("+{1}/{2}", value, descPlugin.m_electricValue),
					new Vector2(i + 0.5f, j + 0.7f),
					0.35f,
					center: EAnchor.Center,
					type: FontStyle.Normal,
					align: TextAlignment.Center,
					color: GColors.m_colorElectricty[value > 0 ? 1 : 0]);
			}
			if (descPlugin.m_electricValue < 0) {
				CMesh<CMeshText>.Get("Electricty").Draw(
					SResources.GetCachedText("-{1}/{2}", value, -descPlugin.m_electricValue),
					new Vector2(i + 0.5f, j + 0.7f),
					0.35f,
					center: EAnchor.Center,
					type: FontStyle.Normal,
					align: TextAlignment.Center,
					color: GColors.m_colorElectricty[value > 0 ? 1 : 0]);
			}
		}
	}
}
