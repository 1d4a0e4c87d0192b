/*
 * Manages the player's items during play: inventory stacks, the fixed-size items bar whose slots
 * point at those same stacks, the selected stack, world pickups and short-lived lightning strikes.
 * Because stacks are shared by reference, the bar and the selection follow count changes and are
 * found by reference equality. Each simulation step, OnUpdateSimu picks the nearest activable
 * cell, runs miniaturizor digging and repairing on one shared hold timer, and expires pickups and
 * strikes. Save and Load use one fixed field order, and OnInit builds per-item data indexed by
 * item id.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

public class SItems : SSingleton<SItems>
{
	/// <summary>
	/// Stores only the start time; OnUpdateSimu drops a strike once Duration seconds of simulation
	/// time have passed.
	/// </summary>
	public class LigthningStrike
	{
		public const float Duration = 0.5f;

		public float m_simuTime;

		public Vector2 m_startPos;

		public Vector2 m_endPos;

		public bool m_scaleUniform;
	}

	internal const float HEATING_MAX = 1.2f;

	private List<LigthningStrike> m_lightningStrikes = new List<LigthningStrike>();

	/// <summary>
	/// Holds int2.negative when no candidate is in reach. It is recomputed each simulation step
	/// only while the player is alive.
	/// </summary>
	private int2 m_closestActivableItemPos = int2.negative;

	private CItem_PluginData[] m_itemsPluginData;

	/// <summary>
	/// Seconds the current dig or repair action has been held. It starts at float.MinValue, so the
	/// 0.5 s thresholds fail until the first update resets it to 0.
	/// </summary>
	private float m_miniaturizingDuration = float.MinValue;

	public static CItem_PluginData[] ItemsPluginData => SSingleton<SItems>.Inst.m_itemsPluginData;

	public static void AddLightningStrike(Vector2 posStart, Vector2 posEnd, bool scaleUniform = true)
	{
		LigthningStrike strike = new LigthningStrike();
		strike.m_startPos = posStart;
		strike.m_endPos = posEnd;
		strike.m_simuTime = G.m_simuTime;
		strike.m_scaleUniform = scaleUniform;
		SSingleton<SItems>.Inst.m_lightningStrikes.Add(strike);
	}

	public static CStack GetItemInSlot(int slot)
	{
		// Callers pass -1 to mean no slot, as with a saved selection of -1 in Load.
		if (slot < 0)
		{
			return null;
		}
		return G.m_itemsBarStacks[slot];
	}

	public static int GetSlotSelected()
	{
		if (G.m_itemSelected != null)
		{
			// Returns -1 both when nothing is selected and when the selected stack is not in the
			// bar.
			for (int i = 0; i < G.m_itemsBarStacks.Length; i++)
			{
				if (G.m_itemsBarStacks[i] == G.m_itemSelected)
				{
					return i;
				}
			}
		}
		return -1;
	}

	public CItem GetItemSelected()
	{
		if (G.m_itemSelected != null)
		{
			return G.m_itemSelected.m_item;
		}
		return null;
	}

	internal List<LigthningStrike> GetLightningStrikes()
	{
		return m_lightningStrikes;
	}

	public CStack GetStack(CItem item)
	{
		return G.m_inventoryItems.Find((CStack x) => x.m_item == item);
	}

	public CStack GetStack(short itemId)
	{
		return G.m_inventoryItems.Find((CStack x) => x.m_item.m_id == itemId);
	}

	/// <summary>
	/// Reports only the count of the first stack holding the item. Stacks left at zero count still
	/// match and give 0.
	/// </summary>
	public int GetNbItemInInventory(CItem item)
	{
		for (int i = 0; i < G.m_inventoryItems.Count; i++)
		{
			if (G.m_inventoryItems[i] != null && G.m_inventoryItems[i].m_item == item)
			{
				return G.m_inventoryItems[i].m_nb;
			}
		}
		return 0;
	}

	public int2 GetCloseActivableItemPos()
	{
		return m_closestActivableItemPos;
	}

	/// <summary>
	/// Merges into an existing stack when there is one. Only a new stack is inserted, re-sorted by
	/// inventory position and, if allowed, put in the first free bar slot. The auto-builder chain
	/// below runs at most one branch per call.
	/// </summary>
	public CStack AddToInventory(CItem item, int nb = 1, bool selectIt = false, bool addItToBarIFP = true)
	{
		CStack stack = GetStack(item);
		if (stack != null)
		{
			stack.m_nb += nb;
		}
		else
		{
			stack = new CStack(item, nb);
			G.m_inventoryItems.Add(stack);
			G.m_inventoryItems.Sort(InventorySorting);
			if (addItToBarIFP)
			{
				AddItemToBarIFP(stack, selectIt);
			}
		}
		// This runs for existing stacks too; gaining an auto-builder raises the progress level to
		// its tier, and a lower tier coming later keeps the level reached.
		if (stack.m_item == GItems.autoBuilderMK1 && GVars.m_autoBuilderLevelBuilt < 1)
		{
			GVars.m_autoBuilderLevelBuilt = 1;
			SDataSteam.SetStat("progress", 1);
		}
		else if (stack.m_item == GItems.autoBuilderMK2 && GVars.m_autoBuilderLevelBuilt < 2)
		{
			GVars.m_autoBuilderLevelBuilt = 2;
			SDataSteam.SetStat("progress", 2);
		}
		else if (stack.m_item == GItems.autoBuilderMK3 && GVars.m_autoBuilderLevelBuilt < 3)
		{
			GVars.m_autoBuilderLevelBuilt = 3;
			SDataSteam.SetStat("progress", 3);
		}
		else if (stack.m_item == GItems.autoBuilderMK4 && GVars.m_autoBuilderLevelBuilt < 4)
		{
			GVars.m_autoBuilderLevelBuilt = 4;
			SDataSteam.SetStat("progress", 4);
		}
		else if (stack.m_item == GItems.autoBuilderMK5 && GVars.m_autoBuilderLevelBuilt < 5)
		{
			GVars.m_autoBuilderLevelBuilt = 5;
			SDataSteam.SetStat("progress", 5);
		}
		return stack;
	}

	public bool RemoveFromInventory(CItem item, int nb = 1, bool alsoRemoveStack0 = false)
	{
		CStack stack = GetStack(item);
		// Fails without changing anything when the stack is missing or short, so removing 3 from a
		// stack of 2 returns false.
		if (stack == null || stack.m_nb < nb)
		{
			return false;
		}
		stack.m_nb -= nb;
		// Without alsoRemoveStack0, an emptied stack stays in the inventory and bar with a count
		// of 0. With it, the stack is also removed from the bar, so the check below then finds no
		// bar slot and clears the selection.
		if (alsoRemoveStack0 && stack.m_nb == 0)
		{
			RemoveItemFromBar(stack);
			G.m_inventoryItems.Remove(stack);
		}
		if (stack.m_nb <= 0 && G.m_itemSelected == stack && GetSlotSelected() < 0)
		{
			G.m_itemSelected = null;
		}
		return true;
	}

	public bool IsItemInBar(CItem item)
	{
		for (int i = 0; i < G.m_itemsBarStacks.Length; i++)
		{
			if (G.m_itemsBarStacks[i] != null && G.m_itemsBarStacks[i].m_item == item)
			{
				return true;
			}
		}
		return false;
	}

	public int GetItemBarSlot(CStack stack)
	{
		for (int i = 0; i < G.m_itemsBarStacks.Length; i++)
		{
			if (G.m_itemsBarStacks[i] == stack)
			{
				return i;
			}
		}
		return -1;
	}

	public int RemoveItemFromBar(CStack stack)
	{
		for (int i = 0; i < G.m_itemsBarStacks.Length; i++)
		{
			if (G.m_itemsBarStacks[i] == stack)
			{
				G.m_itemsBarStacks[i] = null;
				return i;
			}
		}
		return -1;
	}

	public void SetItemToBar(CStack stack, int slot)
	{
		G.m_itemsBarStacks[slot] = stack;
	}

	/// <summary>
	/// Returns false if the stack is already in the bar or every slot is taken; the selection
	/// changes only when the stack is placed.
	/// </summary>
	public bool AddItemToBarIFP(CStack stack, bool select = false)
	{
		for (int i = 0; i < G.m_itemsBarStacks.Length; i++)
		{
			if (G.m_itemsBarStacks[i] == stack)
			{
				return false;
			}
		}
		for (int j = 0; j < G.m_itemsBarStacks.Length; j++)
		{
			if (G.m_itemsBarStacks[j] == null)
			{
				SetItemToBar(stack, j);
				if (select)
				{
					G.m_itemSelected = stack;
				}
				return true;
			}
		}
		return false;
	}

	public CItem_Device GetBestOfGroupInBar(string group, bool getLowest = false, bool onlyActiveDurationItems = false)
	{
		CItem_Device best = null;
		for (int i = 0; i < G.m_itemsBarStacks.Length; i++)
		{
			CItem_Device device = ((G.m_itemsBarStacks[i] != null) ? (G.m_itemsBarStacks[i].m_item as CItem_Device) : null);
			// Multiplying by -1 flips the comparison for getLowest. The strict > means ties keep
			// the earliest slot: values 3, 5, 5 give the first 5, or 3 when getLowest is set.
			if (device != null && device.m_groupId == group && (best == null || (device.m_customValue - best.m_customValue) * ((!getLowest) ? 1 : (-1)) > 0f) && (!onlyActiveDurationItems || device.IsDurationItemActive()))
			{
				best = device;
			}
		}
		return best;
	}

	public void CreatePickup(CItem item, float nb, Vector2 pos, bool withSpeed = true)
	{
		// The int counter runs while i < nb, so a fractional nb rounds up: 2.5 spawns three
		// pickups. Below 1, one pickup spawns with probability nb, so 0.3 gives a 30% chance.
		if (nb >= 1f)
		{
			for (int i = 0; i < nb; i++)
			{
				G.m_pickups.Add(new CPickup(item, pos, withSpeed));
			}
		}
		else if (Random.value < nb)
		{
			G.m_pickups.Add(new CPickup(item, pos, withSpeed));
		}
	}

	public void ResetAllWeapons()
	{
		for (int i = 0; i < GItems.m_itemsList.Count; i++)
		{
			GItems.m_itemsList[i].Reset();
		}
	}

	public void CleanAll()
	{
		for (int i = 0; i < G.m_pickups.Count; i++)
		{
			if (G.m_pickups[i] != null)
			{
				G.m_pickups[i] = null;
			}
		}
		G.m_pickups.Clear();
		G.m_inventoryItems.Clear();
		for (int j = 0; j < G.m_itemsBarStacks.Length; j++)
		{
			G.m_itemsBarStacks[j] = null;
		}
		for (int k = 0; k < GItems.m_itemsList.Count; k++)
		{
			GItems.m_itemsList[k].Reset();
		}
		m_lightningStrikes.Clear();
	}

	public void ReprocessStrings()
	{
		for (int i = 0; i < GItems.m_itemsList.Count; i++)
		{
			GItems.m_itemsList[i].RefreshStrings(true);
		}
	}

	/// <summary>
	/// Field order is fixed and must match Load: stack count, then id and count per stack, then bar
	/// length and one short id per slot (-1 for empty), then the selected slot, then pickup count
	/// with id, x, y and creation time for each.
	/// </summary>
	public void Save(BinaryWriter w)
	{
		w.Write(G.m_inventoryItems.Count);
		for (int i = 0; i < G.m_inventoryItems.Count; i++)
		{
			w.Write(G.m_inventoryItems[i].m_item.m_id);
			w.Write(G.m_inventoryItems[i].m_nb);
		}
		w.Write(G.m_itemsBarStacks.Length);
		for (int j = 0; j < G.m_itemsBarStacks.Length; j++)
		{
			w.Write((G.m_itemsBarStacks[j] == null) ? ((short)(-1)) : ((short)G.m_itemsBarStacks[j].m_item.m_id));
		}
		w.Write(GetSlotSelected());
		w.Write(G.m_pickups.Count);
		for (int k = 0; k < G.m_pickups.Count; k++)
		{
			w.Write(G.m_pickups[k].m_item.m_id);
			w.Write(G.m_pickups[k].m_pos.x);
			w.Write(G.m_pickups[k].m_pos.y);
			w.Write(G.m_pickups[k].m_creationTime);
		}
	}

	public void Load(BinaryReader r, float version)
	{
		int nbStacks = r.ReadInt32();
		G.m_inventoryItems.Clear();
		for (int i = 0; i < nbStacks; i++)
		{
			short itemId = r.ReadInt16();
			// Item ids 2710 and 2730 are read as 2700 and 2720; ids with no item are skipped while
			// their count is still consumed.
			if (itemId == 2710)
			{
				itemId = 2700;
			}
			if (itemId == 2730)
			{
				itemId = 2720;
			}
			int nb = r.ReadInt32();
			if (GItems.m_itemsById[itemId] != null)
			{
				// Bar placement is skipped here because the bar is restored from the saved slots
				// below. This still raises the auto-builder level.
				AddToInventory(GItems.m_itemsById[itemId], nb, selectIt: false, addItToBarIFP: false);
			}
		}
		int nbSlotsSaved = r.ReadInt32();
		int slot = 0;
		// Saves older than version 0.11 hold 15 bar slots; newer ones are read up to the current
		// bar length. Each slot resolves its id through GetStack, so the inventory must already be
		// loaded.
		while (slot < ((version < 0.11f) ? 15 : G.m_itemsBarStacks.Length))
		{
			short slotItemId = r.ReadInt16();
			SetItemToBar((slot < nbSlotsSaved && slotItemId >= 0) ? GetStack(slotItemId) : null, slot);
			slot++;
		}
		G.m_itemSelected = GetItemInSlot(r.ReadInt32());
		int nbPickups = r.ReadInt32();
		for (int j = 0; j < nbPickups; j++)
		{
			short pickupItemId = r.ReadInt16();
			if (pickupItemId == 2710)
			{
				pickupItemId = 2700;
			}
			if (pickupItemId == 2730)
			{
				pickupItemId = 2720;
			}
			CItem item = GItems.m_itemsById[pickupItemId];
			// C# evaluates arguments left to right, so x is read before y as Save wrote them. The
			// creation time is then set after construction.
			CPickup cPickup = new CPickup(item, new Vector2(r.ReadSingle(), r.ReadSingle()), false);
			G.m_pickups.Add(cPickup);
			cPickup.m_creationTime = r.ReadSingle();
		}
	}

	protected override void OnInit()
	{
		// Each CItem field of GItems gets a localization id made from "I_" and the field name.
		// Items are initialized before GRecipeGroups.
		FieldInfo[] fields = typeof(GItems).GetFields();
		for (int i = 0; i < fields.Length; i++)
		{
			System.Type fieldType = fields[i].FieldType;
			if (fieldType.IsSubclassOf(typeof(CItem)))
			{
				(fields[i].GetValue(this) as CItem).m_locTextId = "I_" + fields[i].Name;
			}
		}
		for (int j = 0; j < GItems.m_itemsList.Count; j++)
		{
			GItems.m_itemsList[j].Init();
		}
		GRecipeGroups.Init();
		// The array is indexed by item id.
		m_itemsPluginData = new CItem_PluginData[GItems.m_itemsById.Count];
		m_itemsPluginData[0] = default(CItem_PluginData);
		for (int k = 0; k < GItems.m_itemsList.Count; k++)
		{
			m_itemsPluginData[GItems.m_itemsList[k].m_id] = default(CItem_PluginData);
			// Every item's entry is reset to default, but only cell items fill the fields below.
			// Booleans are stored as 0 or 1, and weight is nonzero only for walls.
			if (!(GItems.m_itemsList[k] is CItemCell cItemCell))
			{
				continue;
			}
			m_itemsPluginData[cItemCell.m_id].m_weight = ((cItemCell is CItem_Wall) ? ((CItem_Wall)cItemCell).m_weight : 0f);
			m_itemsPluginData[cItemCell.m_id].m_electricValue = cItemCell.m_electricValue;
			m_itemsPluginData[cItemCell.m_id].m_electricOutlet = ((!cItemCell.m_electricityOutletTop) ? 0 : 1);
			m_itemsPluginData[cItemCell.m_id].m_anchor = (int)cItemCell.m_anchor;
			m_itemsPluginData[cItemCell.m_id].m_lightIntensity = cItemCell.m_lightIntensity;
			m_itemsPluginData[cItemCell.m_id].m_isBlock = (cItemCell.IsBlock() ? 1 : 0);
			m_itemsPluginData[cItemCell.m_id].m_isBlockDoor = (cItemCell.IsBlockDoor() ? 1 : 0);
			m_itemsPluginData[cItemCell.m_id].m_isReceivingForces = (cItemCell.IsReceivingForces() ? 1 : 0);
			m_itemsPluginData[cItemCell.m_id].m_isMineral = ((cItemCell is CItem_Mineral) ? 1 : 0);
			m_itemsPluginData[cItemCell.m_id].m_isDirt = ((cItemCell is CItem_MineralDirt) ? 1 : 0);
			m_itemsPluginData[cItemCell.m_id].m_isPlant = ((cItemCell is CItem_Plant) ? 1 : 0);
			m_itemsPluginData[cItemCell.m_id].m_isLavaPlant = ((cItemCell is CItem_Plant && (cItemCell as CItem_Plant).m_conditions.m_isLavaPlant) ? 1 : 0);
		}
	}

	protected override void OnUpdateSimu()
	{
		if (G.m_player.IsAlive())
		{
			m_closestActivableItemPos = int2.negative;
			float bestScore = float.MaxValue;
			// Scans offsets -5 to 4 on both axes, a 10 by 10 window around the player's cell, and
			// skips cells outside the grid.
			for (int i = -5; i < 5; i++)
			{
				for (int j = -5; j < 5; j++)
				{
					int2 cellPos = G.m_player.PosCell + new int2(i, j);
					if (!SWorld.GridRectM2.Contains(new Vector2(cellPos.x, cellPos.y)))
					{
						continue;
					}
					CItemCell content = SWorld.Grid[cellPos.x, cellPos.y].GetContent();
					float sqrMagnitude = ((Vector2)cellPos + 0.5f * Vector2.one - G.m_player.PosCenter).sqrMagnitude;
					float dx = cellPos.x + 0.5f - G.m_player.Pos.x;
					// Adds 1000 when the cell is behind the facing direction, so any reachable
					// cell in front wins. A cell 1.5 units ahead scores 2.25, while the same cell
					// behind scores 1002.25.
					float score = sqrMagnitude + ((!(G.m_player.IsFacingRight() ? (dx > -0.1f) : (dx < 0.1f))) ? 1 : 0) * 1000f;
					if ((content != null && content.m_isActivable) || GVars.m_shipPos == cellPos)
					{
						// The 6.25 limit is 2.5 units squared. The ship cell qualifies even when
						// empty, but activation below needs content.
						if (sqrMagnitude < 6.25f && score < bestScore)
						{
							bestScore = score;
							m_closestActivableItemPos = cellPos;
						}
					}
				}
			}
			CItemCell cellContent = SSingleton<SWorld>.Inst.GetCellContent(m_closestActivableItemPos);
			if (cellContent != null && SInputs.use.IsKeyDown())
			{
				cellContent.Activate(m_closestActivableItemPos);
			}
			for (int k = 0; k < G.m_inventoryItems.Count; k++)
			{
				if (G.m_inventoryItems[k] != null)
				{
					G.m_inventoryItems[k].m_item.OnUpdate();
				}
			}
			// Right-click digging uses the bar's miniaturizor with the highest m_customValue,
			// whether or not it is selected, and reaches only 3 units.
			CItem_Device bestOfGroupInBar = GetBestOfGroupInBar("Miniaturizor");
			int2 mouseWorldPosInt = G.m_mouseWorldPosInt;
			CItemCell mouseContent = G.m_mouseCell.GetContent();
			bool isActionContinuing = false;
			if (SWorld.GridRect.Contains(G.m_mouseWorldPos) && bestOfGroupInBar != null && Input.GetMouseButton(1))
			{
				G.m_player.SetItemUsed(bestOfGroupInBar);
				if (mouseContent != null || G.m_mouseCell.GetBackwall() != null)
				{
					if (((Vector2)mouseWorldPosInt + 0.5f * Vector2.one - G.m_player.PosCenter).magnitude < 3f)
					{
						float customValue = bestOfGroupInBar.m_customValue;
						if (mouseContent != null && mouseContent.m_hpMax > customValue)
						{
							// The cannot-dig warning is added only when no other message is shown,
							// so holding the button does not stack copies.
							if (SSingletonScreen<SScreenMessages>.Inst.GetNbMessages() == 0)
							{
								SSingletonScreen<SScreenMessages>.Inst.AddMessage(SLoc.GetText("MESSAGE_CANNOT_DIG"), SScreenMessages.MessageType.Red, Vector2.up * 200f, 1f, 0.1f, 0.3f);
							}
						}
						else
						{
							Color color = ((mouseContent != null) ? mouseContent.m_mainColor : ((G.m_mouseCell.GetBackwall() != null) ? G.m_mouseCell.GetBackwall().m_mainColor : new Color32(byte.MaxValue, 127, 0, byte.MaxValue)));
							// Counts the 1/50 s boundaries crossed during this step, giving 50
							// particles per second at any step size. A step from 1.00 to 1.05
							// emits 52 - 50 = 2.
							int nbParticles = (int)(GVars.m_simuTimeD * 50.0) - (int)((GVars.m_simuTimeD - (double)G.m_simuDeltaTimeD) * 50.0);
							SSingleton<SParticles>.Inst.EmitMultiple(nbParticles, new Rect(mouseWorldPosInt.x, mouseWorldPosInt.y, 1f, 1f), 10f, color, SParticles.Type.Miniturizor, default(Rect));
							G.m_player.MakeSound();
							GSounds.miniaturizor.PlayLoop(G.m_player.Pos);
							if (mouseContent != null)
							{
								// The damage is m_customValue per second scaled by the step time,
								// and isActionContinuing stays true only while DoDamageToCell returns false.
								isActionContinuing = !SSingleton<SWorld>.Inst.DoDamageToCell(mouseWorldPosInt, (ushort)(customValue * 1f * G.m_simuDeltaTime));
							}
							else if (mouseContent == null && G.m_mouseCell.GetBackwall() == null && G.m_mouseCell.HasFlag(CCell.Flag_HasWireTop | CCell.Flag_HasWireRight) && m_miniaturizingDuration > 0.5f)
							{
								SWorld.Grid[mouseWorldPosInt.x, mouseWorldPosInt.y].SetFlag(CCell.Flag_HasWireRight, flag: false);
								SWorld.Grid[mouseWorldPosInt.x, mouseWorldPosInt.y].SetFlag(CCell.Flag_HasWireTop, flag: false);
								SSingleton<SItems>.Inst.AddToInventory(GItems.electricWire);
							}
							else if (mouseContent == null && G.m_mouseCell.GetBackwall() != null && m_miniaturizingDuration > 0.5f)
							{
								SSingleton<SWorld>.Inst.DestroyCell(mouseWorldPosInt, 2, allowShakeScreen: true);
							}
							else
							{
								// Keeps the timer running for wires and backwalls that have not
								// yet reached their 0.5 s threshold.
								isActionContinuing = true;
							}
						}
					}
				}
			}
			CItem_Device selectedDevice = GetItemSelected() as CItem_Device;
			// Repairing uses the selected item only, and only when it belongs to the Miniaturizor
			// group.
			bestOfGroupInBar = ((selectedDevice != null && selectedDevice.m_groupId == "Miniaturizor") ? selectedDevice : null);
			if (SWorld.GridRect.Contains(G.m_mouseWorldPos) && bestOfGroupInBar != null && Input.GetMouseButton(0))
			{
				G.m_player.SetItemUsed(bestOfGroupInBar);
				if (mouseContent != null && G.m_mouseCell.m_contentHP < mouseContent.m_hpMax && !(mouseContent is CItem_Material) && ((Vector2)mouseWorldPosInt + 0.5f * Vector2.one - G.m_player.PosCenter).magnitude < 3f)
				{
					int nbParticles = (int)(GVars.m_simuTimeD * 20.0) - (int)((GVars.m_simuTimeD - (double)G.m_simuDeltaTimeD) * 20.0);
					SSingleton<SParticles>.Inst.EmitMultiple(nbParticles, new Rect(G.m_player.PosFire.x, G.m_player.PosFire.y, 0f, 0f), 10f, mouseContent.m_mainColor, SParticles.Type.Reparator, new Rect(mouseWorldPosInt.x + 0.2f, mouseWorldPosInt.y + 0.2f, 0.6f, 0.6f));
					// Repair fires in 0.2 s ticks. The timer runs until it exceeds 0.2, one repair
					// is applied, and the timer then resets. With m_customValue 100, each tick
					// restores 100 * 0.6 * 0.2 = 12 HP.
					isActionContinuing = m_miniaturizingDuration <= 0.2f;
					if (!isActionContinuing)
					{
						SSingleton<SWorld>.Inst.RepairCell(mouseWorldPosInt, (ushort)(bestOfGroupInBar.m_customValue * 0.6f * 0.2f));
					}
				}
			}
			// Digging and repairing share one timer, which resets to 0 on any step where neither
			// action continues.
			m_miniaturizingDuration = ((!isActionContinuing) ? 0f : (m_miniaturizingDuration + G.m_simuDeltaTime));
		}
		// Pickups and strikes update even while the player is dead. Dead entries are nulled in the
		// loop and removed afterwards so indices don't shift mid-loop.
		for (int l = 0; l < G.m_pickups.Count; l++)
		{
			bool isAlive = G.m_pickups[l].Update();
			if (!isAlive)
			{
				G.m_pickups[l] = null;
			}
		}
		G.m_pickups.RemoveAll((CPickup x) => x == null);
		for (int m = 0; m < m_lightningStrikes.Count; m++)
		{
			if (G.m_simuTime > m_lightningStrikes[m].m_simuTime + LigthningStrike.Duration)
			{
				m_lightningStrikes[m] = null;
			}
		}
		m_lightningStrikes.RemoveAll((LigthningStrike x) => x == null);
	}

	private int InventorySorting(CStack a, CStack b)
	{
		// Sorts ascending by m_inventoryPos; an item with position 3 comes before one with
		// position 7.
		return a.m_item.m_inventoryPos - b.m_item.m_inventoryPos;
	}
}
