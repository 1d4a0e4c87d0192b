/*
 * Runs the inventory screen: the stock panel, the items bar, drag and drop, and placing items in
 * the world. Each OnUpdate toggles the panel, then runs UpdateStock, UpdateBar, UpdateDrag and
 * TryPlaceSelectedItem in that order. UpdateStock lays out the non-empty inventory stacks under
 * category titles, reusing pooled GUI objects. UpdateBar turns number keys, the scroll wheel and
 * the last-selection key into G.m_itemSelected. One shared m_guiDrag serves as both the drag ghost
 * and the placement preview. Wires have their own press-and-drag mode that toggles a flag on each
 * grid cell.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Inventory. Stock is organized by categories.
/// The player can drag stock items to put them in the items bar, or place them in the world.
/// </summary>
public class SScreenInventory : SSingletonScreen<SScreenInventory>
{
	/// <summary>
	/// Where the current drag started. TryStartDrag is only tried while this is No, and UpdateDrag
	/// resets it to No on mouse release.
	/// </summary>
	private enum Drag
	{
		No,
		FromStock,
		FromBar
	}

	// Gui properties
	private const int nbCols = 10;

	// Gui object displayed while draging items
	private CGuiItem m_guiDrag = null;

	private bool m_isOpen = false;
	/// <summary>
	/// Copied from SScreenHud.m_hideUI each update. It hides the bar and the open button, removes
	/// bar highlights and skips the heating overlay.
	/// </summary>
	private bool m_inventoryHidden = false;

	// Stock
	private List<CGuiText> m_txtTypes = new List<CGuiText>();
	private List<CGuiItem> m_guiStockItems = new List<CGuiItem>();
	public CGuiPanel m_panelStock;
	public CGuiScroll m_stockScroll;

	// Items bar
	public CGuiBasic m_guiItemsBar;
	private List<CGuiItem> m_guiBarItems = new List<CGuiItem>();
	public CGuiButton m_btOpenInventory;

	// Drag and drop on bar or over world
	private Drag m_drag = Drag.No;
	private Vector2 m_dragStartMousePos = Vector2.zero;
	private CGuiItem m_dragGuiSource = null;
	/// <summary>
	/// Real time of the last press that started a drag. A new press within 0.2 s of it counts as a
	/// double-click.
	/// </summary>
	private float m_dragStartTime = 0;
	/// <summary>
	/// Restored by the lastSelection key. UpdateBar only overwrites it when the selection actually
	/// changes, so that key flips between two items.
	/// </summary>
	private CStack m_itemsBarSelectedPrevious = null;

	// Wire placement
	public Sprite m_spWeaponClip;
	public Sprite m_spWeaponClipLarge;
	public Sprite m_spItemCooldown;
	/// <summary>
	/// m_wirePlacing is true while the button stays held after a press on a wire cell.
	/// m_wireIsAdded fixes whether that stroke adds or removes wires. m_wireDir picks the wire
	/// flag: 0 uses Flag_HasWireRight, 1 the next bit.
	/// </summary>
	private bool m_wirePlacing = false;
	private bool m_wireIsAdded = false;
	private int m_wireDir = 0;

	public bool IsOpen()
	{
		return m_isOpen;
	}

	public void Open(bool value)
	{
		m_isOpen = value;
	}

	protected override void OnInit()
	{
		// Slot centres sit 72 units apart, starting at x = 44. The first nine slots get keys 1 to
		// 9 and the tenth gets 0. Any further slots get no shortcut.
		for (int i = 0; i < G.m_itemsBarNb; i++)
		{
			CGuiItem b = new CGuiItem(this, m_guiItemsBar, EAnchor.LowerLeft, 44 + 72 * i, 44, EAnchor.Center);
			b.m_bmpAdditionnal.m_sprite = m_spItemCooldown;
			m_guiBarItems.Add(b);
			if (i < 9)
			{
				b.SetShortcut(i + 1);
			}
			if (i == 9)
			{
				b.SetShortcut(0);
			}
		}

		// The ghost has no background, count or tooltip, and is drawn at 0.66 alpha.
		// TryPlaceItemOnCell turns it opaque while previewing a placement.
		m_guiDrag = new CGuiItem(this, m_guiRoot, EAnchor.Center, 0, 0, EAnchor.Center);
		m_guiDrag.m_isBackVisible = false;
		m_guiDrag.m_txtNb.SetVisible(false);
		m_guiDrag.HideTooltip();
		m_guiDrag.m_bmpItem.m_color = new Color(1f, 1f, 1f, 0.66f);
	}

	protected override void OnActivate()
	{
		// Init state
		m_panelStock.SetVisible(false);
		m_isOpen = false;

		// Force cached strings to be regenerated
		for (int i = 0; i < m_txtTypes.Count; i++)
		{
			m_txtTypes[i].m_str.IsModified(string.Empty);
		}
	}

	protected override void OnUpdate()
	{
		if (SInputs.inventory.IsKeyDown() || m_btOpenInventory.IsClicked())
		{
			// The key and the button both flip the state, so pressing both in one frame leaves it
			// unchanged.
			m_isOpen = !m_isOpen;
		}

		// Close the inventory if save screen is active
		if (SScreenSave.Inst.IsActive())
		{
			m_isOpen = false;
		}
		m_inventoryHidden = SScreenHud.m_hideUI;

		// The order matters. UpdateDrag runs after UpdateBar so its drop-target highlights
		// override the bar's own m_isHL. TryPlaceSelectedItem returns early while a drag is still
		// active.
		UpdateStock();
		UpdateBar();
		UpdateDrag();
		TryPlaceSelectedItem();


		m_guiItemsBar.SetVisible(!m_inventoryHidden);
		m_btOpenInventory.SetVisible(!m_inventoryHidden);
	}

	protected override void OnPostUpdate()
	{
		//	Draw weapon heating
		if (!m_inventoryHidden)
		{
			for (int i = 0; i < G.m_itemsBarNb; i++)
			{
				CStack stack = G.m_itemsBarStacks[i];
				CItem_Weapon weapon = stack == null ? null : stack.m_item as CItem_Weapon;
				if ((weapon != null) && (weapon.m_heating > 0))
				{
					Rect r = m_guiBarItems[i].GetRect();
					// Heating is divided by 1.2 and clamped. For example, a heating of 0.6 fills
					// half the slot height in translucent red, and 1.2 or more fills all of it.
					float f = Mathf.Clamp01(weapon.m_heating / 1.2f);
					float borderSize = 0;
					r = new Rect(r.x + borderSize, r.y + borderSize, r.width - 2 * borderSize, (r.height - 2 * borderSize) * f);
					CMesh<CMeshSprite>.Get(this, false).DrawGui(
							r,
							G.m_main.m_spriteWhite,
							new Color(1, 0, 0, 0.5f));
				}
			}
		}
	}

	private void UpdateStock()
	{
		// Roots
		m_panelStock.m_isHL = false;
		m_panelStock.SetVisible(m_isOpen);
		m_stockScroll.SetVisible(m_isOpen);
		if (!m_isOpen)
		{
			return;
		}

		// Hide all then update
		foreach (CGuiText text in m_txtTypes)
		{
			text.SetVisible(false);
		}
		foreach (CGuiItem guiItem in m_guiStockItems)
		{
			guiItem.SetVisible(false);
		}

		// Init
		int indexText1 = 0;
		int indexGuiItem = 0;
		// Trace for the first category: its title goes at y = 70 - 82 = -12, and currentY drops to
		// 20. The first row then drops it to -52, so the items sit at y = -92.
		int currentY = 70;
		string currentCatetgory = null;
		int nbInCategory = 0;
		foreach (CStack stack in G.m_inventoryItems)
		{
			// Empty stacks take no slot and no title. Stacks of one category need to be adjacent
			// in G.m_inventoryItems, or that category gets a second title.
			if (stack.m_nb == 0)
			{
				continue;
			}

			CItem item = stack.m_item;

			// Draw category text if category has changed
			if (item.m_categoryId != currentCatetgory)
			{
				currentCatetgory = item.m_categoryId;
				nbInCategory = 0;

				// Create if needed
				if (m_txtTypes.Count <= indexText1)
				{
					m_txtTypes.Add(new CGuiText(this, m_stockScroll.GetScrollChild(), EAnchor.UpperLeft, 8, 0, EAnchor.UpperLeft, string.Empty, 34, GColors.Enum.Blue));
				}
				// Forward string if changed
				if (m_txtTypes[indexText1].m_str.IsModified(item.m_categoryId))
				{
					m_txtTypes[indexText1].m_str.Set(SLoc.GetText(item.m_categoryId), ":");
				}
				// Title sits 82 units above the current row position.
				m_txtTypes[indexText1].m_y = currentY - 82;
				m_txtTypes[indexText1].SetVisible(true);
				indexText1++;
				currentY -= 50;
			}

			// Starts a new row on the first item of every category and after every ten items. For
			// example, the eleventh item drops currentY by another 72.
			if (nbInCategory % nbCols == 0)
			{
				currentY -= 72;
			}

			// Create if needed
			if (m_guiStockItems.Count <= indexGuiItem)
			{
				m_guiStockItems.Add(new CGuiItem(this, m_stockScroll.GetScrollChild(), EAnchor.UpperLeft, 0, 0, EAnchor.Center));
				m_guiStockItems[indexGuiItem].m_bmpAdditionnal.m_sprite = m_spItemCooldown;
			}
			CGuiItem gui = m_guiStockItems[indexGuiItem];
			gui.SetStack(stack, true, true);
			// Columns 0 to 9 map to x = 42 to 690.
			gui.SetXY(42 + 72 * (nbInCategory % nbCols), currentY - 40);
			gui.SetVisible(true);
			int barSlot = SSingleton<SItems>.Inst.GetItemBarSlot(stack);
			// The first ten bar slots show their number key (0 for the tenth); other slots show no
			// shortcut.
			gui.SetShortcut(barSlot >= 0 && barSlot <= 9 ? (barSlot + 1) % 10 : -1);
			gui.m_isHL = (stack == G.m_itemSelected);
			UpdateGuiItemCooldown(gui);

			indexGuiItem++;
			nbInCategory++;
		}

		// The scroll viewport is 60 units shorter than the panel. The zone height covers the
		// lowest row; a single row (currentY = -52) gives 142.
		m_panelStock.m_height = (int)G.m_screenGuiSize.y - 184;
		m_stockScroll.m_size.y = (int)G.m_screenGuiSize.y - 184 - 60;
		m_stockScroll.m_zoneHeight = -currentY + 90;
	}

	private void UpdateBar()
	{
		// Handle events
		CStack itemSelectedPrevious = G.m_itemSelected;
		// All keys are checked in turn, so if several are pressed in one frame the highest listed
		// slot wins.
		if (SInputs.item1.IsKeyDown())
		{
			G.m_itemSelected = SItems.GetItemInSlot(0);
		}
		if (SInputs.item2.IsKeyDown())
		{
			G.m_itemSelected = SItems.GetItemInSlot(1);
		}
		if (SInputs.item3.IsKeyDown())
		{
			G.m_itemSelected = SItems.GetItemInSlot(2);
		}
		if (SInputs.item4.IsKeyDown())
		{
			G.m_itemSelected = SItems.GetItemInSlot(3);
		}
		if (SInputs.item5.IsKeyDown())
		{
			G.m_itemSelected = SItems.GetItemInSlot(4);
		}
		if (SInputs.item6.IsKeyDown())
		{
			G.m_itemSelected = SItems.GetItemInSlot(5);
		}
		if (SInputs.item7.IsKeyDown())
		{
			G.m_itemSelected = SItems.GetItemInSlot(6);
		}
		if (SInputs.item8.IsKeyDown())
		{
			G.m_itemSelected = SItems.GetItemInSlot(7);
		}
		if (SInputs.item9.IsKeyDown())
		{
			G.m_itemSelected = SItems.GetItemInSlot(8);
		}
		if (SInputs.item0.IsKeyDown())
		{
			G.m_itemSelected = SItems.GetItemInSlot(9);
		}
		// The wheel axis is scaled by 100 and truncated, so a movement under 0.01 is ignored.
		int rot = (int)(100f * Input.GetAxis("Mouse ScrollWheel"));
		if (!m_isOpen && !SScreenCrafting.Inst.IsOpen() && rot != 0)
		{
			int indexS = SItems.GetSlotSelected();
			CStack nextSelected = null;
			for (int i = 1; i < m_guiBarItems.Count && nextSelected == null; i++)
			{
				// Scrolling up walks toward lower slot indices and scrolling down toward higher
				// ones, wrapping around. The first non-empty slot is taken; if every other slot is
				// empty, the selection becomes null.
				nextSelected = SItems.GetItemInSlot(SMisc.Modulo(indexS + (rot > 0 ? -i : i), m_guiBarItems.Count));
			}
			G.m_itemSelected = nextSelected;
		}
		if (SInputs.lastSelection.IsKeyDown())
		{
			G.m_itemSelected = m_itemsBarSelectedPrevious;
		}
		if (G.m_itemSelected != itemSelectedPrevious)
		{
			m_itemsBarSelectedPrevious = itemSelectedPrevious;
		}

		// Update items gui
		for (int i = 0; i < m_guiBarItems.Count; i++)
		{
			CStack stack = G.m_itemsBarStacks[i];
			m_guiBarItems[i].SetStack(stack, true, true);
			m_guiBarItems[i].m_isHL = stack != null && stack == G.m_itemSelected && !m_inventoryHidden;
			UpdateGuiItemCooldown(m_guiBarItems[i]);
		}
	}

	private void UpdateDrag()
	{
		m_guiDrag.m_bmpItem.m_scale = G.m_itemsGuiScale;
		m_guiDrag.m_isHL = false;
		if (m_drag == Drag.No)
		{
			m_guiDrag.m_stack = null;

			if (m_isOpen)
			{
				// A hit in the stock is checked first and blocks the bar check in the same frame.
				TryStartDrag(m_guiStockItems, Drag.FromStock);
			}
			if (m_drag == Drag.No)
			{
				TryStartDrag(m_guiBarItems, Drag.FromBar);
			}
		}
		else
		{
			// Pretend I am on screen
			SSingleton<SDisplay>.Inst.AskForFocus(m_guiDrag, 0);

			// Move one it's selected
			Vector2 p = m_dragGuiSource.GetCenter() + G.m_mouseGuiPos - m_dragStartMousePos;
			m_guiDrag.SetGuiPos(p);

			// Try add to bar at release
			TryReleaseDragOnBar();

			// Try remove from bar at release
			if (m_drag == Drag.FromBar)
			{
				TryReleaseDragOnStock();
			}

			// Try place
			TryReleaseDragOnWorld();
		}

		// Stop drag when mouse is up
		if (Input.GetMouseButtonUp(0))
		{
			// This runs after the release handlers, so they see the drag source on the release
			// frame.
			m_drag = Drag.No;
		}

		// Only visible during drag
		m_guiDrag.SetVisible(m_drag != Drag.No);
	}

	private void TryPlaceSelectedItem()
	{
		if (m_drag != Drag.No)
		{
			return;
		}
		if (this.m_isOpen && m_panelStock.GetRect().Contains(G.m_mouseGuiPos))
		{
			return;
		}
		// With no drag in progress, the selected item is previewed under the mouse and painted
		// while the button is held. Hovering over the open stock panel suppresses this.
		TryPlaceItemOnCell(G.m_itemSelected, new int2(G.m_mouseWorldPos), false);
	}

	/// <summary>
	/// Merely hovering over a filled, visible item shows the ghost over it. A press then either
	/// starts a drag or, if it comes soon after the last drag start, acts as a double-click.
	/// </summary>
	private void TryStartDrag(List<CGuiItem> sourceItems, Drag dragSource)
	{
		if (dragSource == Drag.FromStock)
		{
			if (!m_stockScroll.GetRect().Contains(G.m_mouseGuiPos))
			{
				return;
			}
		}

		foreach (CGuiItem guiItem in sourceItems)
		{
			if ((guiItem.m_stack != null) && guiItem.IsVisible())
			{
				if (guiItem.GetRect().Contains(G.m_mouseGuiPos))
				{
					m_dragGuiSource = guiItem;
					m_guiDrag.SetStack(guiItem.m_stack, true, true);
					m_guiDrag.m_txtNb.SetVisible(false);
					m_guiDrag.SetGuiPos(guiItem.GetCenter());
					m_guiDrag.SetVisible(true);
					if (Input.GetMouseButtonDown(0))
					{
						// A press from the bar leaves nothing selected, while a press from the
						// stock selects the pressed stack.
						m_itemsBarSelectedPrevious = G.m_itemSelected;
						G.m_itemSelected = null;
						if (dragSource == Drag.FromStock)
						{
							G.m_itemSelected = m_guiDrag.m_stack;
						}

						// Double-click : add item or remove it
						if (G.m_timeReal - m_dragStartTime < 0.2f)
						{
							SSingleton<SItems>.Inst.RemoveItemFromBar(m_guiDrag.m_stack);
							if (dragSource == Drag.FromStock)
							{
								SSingleton<SItems>.Inst.AddItemToBarIFP(m_guiDrag.m_stack, true);
							}
						}
						else
						{
							// Click : start drag
							m_dragStartMousePos = G.m_mouseGuiPos;
							m_drag = dragSource;
							m_dragStartTime = G.m_timeReal;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// A slot accepts the ghost when their centres are less than 40 units apart on both axes.
	/// </summary>
	private void TryReleaseDragOnBar()
	{
		for (int i = 0; i < m_guiBarItems.Count; i++)
		{
			Vector2 d = m_guiBarItems[i].GetCenter() - m_guiDrag.GetCenter();
			if (Mathf.Abs(d.x) < 40 && Mathf.Abs(d.y) < 40)
			{
				m_guiBarItems[i].m_isHL = true;
				if (Input.GetMouseButtonUp(0))
				{
					// Swap items
					int swapDst = SSingleton<SItems>.Inst.RemoveItemFromBar(m_guiDrag.m_stack);
					if (m_drag == Drag.FromBar && swapDst >= 0)
					{
						SSingleton<SItems>.Inst.SetItemToBar(G.m_itemsBarStacks[i], swapDst);
					}
					SSingleton<SItems>.Inst.SetItemToBar(m_guiDrag.m_stack, i);
					G.m_itemSelected = m_guiDrag.m_stack;
				}
			}
		}
	}	

	private void TryReleaseDragOnStock()
	{
		if (m_isOpen)
		{
			if (m_panelStock.GetRect().Contains(m_guiDrag.GetCenter()))
			{
				m_panelStock.m_isHL = true;
				if (Input.GetMouseButtonUp(0))
				{
					// Dropping a bar item on the open stock panel only takes it off the bar; its
					// inventory count is untouched.
					SSingleton<SItems>.Inst.RemoveItemFromBar(m_guiDrag.m_stack);
				}
			}
		}
	}

	private void TryReleaseDragOnWorld()
	{
		Vector2 vWorld = SMisc.GuiToWorldPoint(m_guiDrag.GetCenter());
		TryPlaceItemOnCell(m_guiDrag.m_stack, new int2(vWorld), true);
	}	

	/// <summary>
	/// When dragging, placement happens on mouse release. Otherwise it repeats every frame the
	/// button is held, which lets the player paint several cells.
	/// </summary>
	private void TryPlaceItemOnCell(CStack stack, int2 p, bool fromDragging)
	{
		// Check if any item to place
		if (stack == null)
		{
			return;
		}

		// Only items in stock (wires are counted separately)
		if (stack.m_nb == 0 && !(stack.m_item is CItem_MachineWire))
		{
			return;
		}

		// Only near the player
		Vector2 dPlayer = p + Vector2.one * 0.5f - G.m_player.PosCenter;
		if (dPlayer.magnitude > G.m_distPlaceItem)
		{
			return;
		}

		// Only placable items
		CItemCell itemCell = stack.m_item as CItemCell;
		if (itemCell == null || itemCell.m_anchor == CItemCell.Anchor.NotPlacable)
		{
			return;
		}

		CItem_Wall wall = itemCell as CItem_Wall;
		bool backwall = wall != null && wall.m_type == CItem_Wall.Type.Backwall;

		// Scale gui item according to grid size on screen
		float size = 1.3333333f * Screen.height / (2 * G.m_cameraWorld.orthographicSize);
		float sizeGui = size / G.m_guiToScreen;
		m_guiDrag.m_bmpItem.m_scale = sizeGui / 128f;
		m_guiDrag.m_bmpItem.m_color = Color.white;
		// The preview is shown before the anchoring test, so it follows the mouse even over cells
		// where it cannot be placed.
		if (!fromDragging)
		{
			// Display item,
			m_guiDrag.SetStack(stack, true, true);
			m_guiDrag.SetVisible(true);
			m_guiDrag.SetGuiPos(G.m_mouseGuiPos);
		}

		// Item type can be placed at that location
		if (!itemCell.CanItemBeAncheredAt(p, true))
		{
			return;
		}

		// Wire => drag
		if (itemCell is CItem_MachineWire)
		{
			TryPlaceItemOnCell_Wire(stack, p);
			return;
		}

		// Block : make sure no unit occupies that cell
		if ((itemCell.IsBlock()) && SUnits.Inst.IsUnitInCell(p))
		{
			return;
		}

		// Item can be anchored at that location : show
		Vector2 v = SMisc.WorldToGuiPoint(p + Vector2.one * 0.5f);
		m_guiDrag.SetGuiPos(v);
		m_guiDrag.m_isHL = true;

		// Show item range
		if (itemCell is CItem_Defense)
		{
			(itemCell as CItem_Defense).DisplayRangeLine(p);
		}

		// Try place on click
		if (SWorld.Grid[p.x, p.y].GetContent() != itemCell)
		{
			if ((fromDragging && Input.GetMouseButtonUp(0))
			|| (!fromDragging && Input.GetMouseButton(0)))
			{
				// One unit is taken from the inventory before the world is changed. If that fails,
				// the world is left alone and the inventory contents are logged.
				bool removedFromInventory = SSingleton<SItems>.Inst.RemoveFromInventory(itemCell, 1);
				if (removedFromInventory)
				{
					CItem_Wall existingWall = SWorld.Grid[p.x, p.y].GetContent() as CItem_Wall;
					if (existingWall != null && existingWall.IsReceivingForces() && wall.IsReceivingForces())
					{
						// If both the old and new walls report receiving forces, ReplaceWall runs
						// first; SetContent is still called afterwards.
						SWorld.Inst.ReplaceWall(p, existingWall, wall);
					}
					SWorld.Inst.SetContent(p, itemCell, backwall);
				}
				else
				{
					string names = string.Empty;
					for (int i = 0; i < G.m_inventoryItems.Count; i++)
					{
						names += G.m_inventoryItems[i].m_item.Name + "(" + G.m_inventoryItems[i].m_nb + "), ";
					}
					Debug.LogWarning(Time.frameCount + " Trying to place an item '" + itemCell.Name + "' not present in inventory " + names);
				}
			}
		}
	}

	// Wire is a special item because we can drag multiple items that change nb depending on present items
	private void TryPlaceItemOnCell_Wire(CStack stack, int2 p)
	{
		// Preconditions
		CItem_MachineWire wireItem = stack.m_item as CItem_MachineWire;
		Vector2 pStart = G.m_mouseWorldPos;
		Vector2 pEnd = G.m_mouseWorldPos + Vector2.one * 0.1f; // Hack to make it work
		Vector2 dStart = pEnd - (p + new Vector2(0.5f, 0.5f));
		// dStart is the pointer's offset from the centre of p. tooNear is true only when that
		// offset exceeds 0.25 on both axes. For example, (0.4, 0.3) gives 0.1 and 0.2, both under
		// 0.25, so tooNear is true.
		bool tooNear = 0.5f - Mathf.Abs(dStart.y) < 0.25f && 0.5f - Mathf.Abs(dStart.x) < 0.25f;
		p = new int2((int)(pEnd.x), (int)(pEnd.y));
		// When the fractional parts add up to less than 1, p moves down one cell (minus int2.up)
		// if frac x is larger, otherwise left. For example, pEnd (3.6, 7.2) gives 0.8, and since
		// 0.6 > 0.2, p becomes (3, 6).
		if (pEnd.x % 1 + pEnd.y % 1 < 1)
		{
			p += pEnd.x % 1 > pEnd.y % 1 ? -int2.up : -int2.right;
		}

		// Update wire "push direction"
		m_wireDir = (pStart.y - p.y > pStart.x - p.x) ? 1 : 0;

		bool alreadyHasWire = SWorld.Grid[p.x, p.y].HasFlag(CCell.Flag_HasWireRight << m_wireDir);
		bool canPlace = wireItem.CanWireBePlacedAt(p, m_wireDir);

		// Can be placed
		if (!canPlace || tooNear)
		{
			m_guiDrag.SetVisible(false);
		}
		else
		{
			Vector2 v = SMisc.WorldToGuiPoint(p + Vector2.one * 0.5f);
			m_guiDrag.SetGuiPos(v);
			m_guiDrag.m_bmpItem.m_tile = (m_wireDir == 0) ? wireItem.m_tile : wireItem.m_tileAlternative;
			m_guiDrag.m_txtNb.SetVisible(stack.m_nb == 0);

			// Already exists : show it
			if (((m_wirePlacing && !m_wireIsAdded) || (!m_wirePlacing && alreadyHasWire)))
			{
				m_guiDrag.m_bmpItem.m_color = Color.black;
			}
		}

		// End of wire drag
		if (m_wirePlacing && !Input.GetMouseButton(0))
		{
			m_wirePlacing = false;
		}

		// Try place
		if (!m_wirePlacing && Input.GetMouseButtonDown(0))
		{
			m_wirePlacing = true;
			m_wireIsAdded = !SWorld.Grid[p.x, p.y].HasFlag(CCell.Flag_HasWireRight << m_wireDir);
		}
		else if (m_wirePlacing && Input.GetMouseButton(0))
		{
			if (!tooNear && canPlace)
			{
				// Adding needs stock. Each cell changed moves the stack count by one in the
				// opposite direction, so wire count is conserved while painting.
				if ((m_wireIsAdded && !alreadyHasWire && stack.m_nb > 0)
					|| (!m_wireIsAdded && alreadyHasWire))
				{
					stack.m_nb += alreadyHasWire ? 1 : -1;
					SWorld.Grid[p.x, p.y].SetFlag(CCell.Flag_HasWireRight << m_wireDir, !alreadyHasWire);
				}
			}
		}
	}

	private void UpdateGuiItemCooldown(CGuiItem guiItem)
	{
		CItem_Device deviceItem = guiItem.m_stack != null ? guiItem.m_stack.m_item as CItem_Device : null;
		// A slot is locked when it has no stack, during any drag, or while a device is cooling
		// down.
		guiItem.m_isLocked = (guiItem.m_stack == null) || (m_drag != Drag.No) || (deviceItem != null && G.m_simuTime < deviceItem.m_lastUseTime + deviceItem.m_cooldown);

		// Cooldown clip
		guiItem.m_bmpAdditionnal.SetVisible(deviceItem != null && G.m_simuTime < deviceItem.m_lastUseTime + deviceItem.m_cooldown);
		// Shows the remaining seconds rounded up. For example, last use at 10, cooldown 5 and time
		// 12.3 give 3. Items that are not devices pass -1.
		guiItem.SetTxtAdditionnal(deviceItem != null ? Mathf.CeilToInt(deviceItem.m_lastUseTime + deviceItem.m_cooldown - G.m_simuTime) : -1, 0, 20);
	}
}
