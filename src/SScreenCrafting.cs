/*
 * Crafting panel for an auto-builder machine within reach of the player. Each update finds the
 * nearby machine, toggles the panel with the use key, and applies a type filter and an
 * adds-versus-upgrades filter to the machine's recipes. It lays out group headers and recipe rows
 * by reusing pooled GUI objects, and marks inputs the inventory lacks. Clicking a row's output
 * crafts it once, or up to ten times with shift, either adding the product to the inventory or,
 * for a machine upgrade, replacing the machine on the grid. That replacement sets a flag so the
 * next update reopens the panel on the new machine's recipes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SScreenCrafting : SSingletonScreen<SScreenCrafting>
{
    public CGuiPanel m_panelCraft;
    public CGuiScroll m_panelScroll;

    public CGuiText m_titleLeft;
    public CGuiText m_titleRight;

    public Sprite m_spItemLocked;
    
    private bool m_isOpen = false;

    public bool IsOpen()
    {
        return m_isOpen;
    }

    public void Open(bool value)
    {
        m_isOpen = value;
    }

    // One line of the recipe selection screen
    [System.Serializable]
    public class GuiRecipe
    {
        public CGuiBasic m_gui;
        public CGuiItem m_guiOut;
        public CGuiText m_txtEqual;
        public CGuiItem m_guiIn1;
        public CGuiItem m_guiIn2;
        public CGuiItem m_guiIn3;

        public GuiRecipe(SScreen screen, CGui parent, Sprite spItemLocked, int i)
        {
            m_gui = new CGuiBasic(screen, parent, EAnchor.UpperLeft, 20, 0, EAnchor.Center);
            m_guiOut = new CGuiItem(screen, m_gui, EAnchor.Center, 50, 0, EAnchor.Center);
            m_txtEqual = new CGuiText(screen, m_gui, EAnchor.UpperLeft, 102, 0, EAnchor.MiddleLeft, "=", 20, GColors.Enum.Blue);
            m_guiIn1 = new CGuiItem(screen, m_gui, EAnchor.Center, 0, 0, EAnchor.Center);
            m_guiIn1.m_isLocked = true;
            m_guiIn2 = new CGuiItem(screen, m_gui, EAnchor.Center, 0, 0, EAnchor.Center);
            m_guiIn2.m_isLocked = true;
            m_guiIn3 = new CGuiItem(screen, m_gui, EAnchor.Center, 0, 0, EAnchor.Center);
            m_guiIn3.m_isLocked = true;

            // Each slot's extra bitmap is the lock sprite, shown later when an input is missing.
            m_guiOut.m_bmpAdditionnal.m_sprite = spItemLocked;
            m_guiIn1.m_bmpAdditionnal.m_sprite = spItemLocked;
            m_guiIn2.m_bmpAdditionnal.m_sprite = spItemLocked;
            m_guiIn3.m_bmpAdditionnal.m_sprite = spItemLocked;

            // Starts with an empty recipe made of null items.
            SetRecipe(new CRecipe(null, 0, null, 0, null, 0, null, 0, false));
        }

        // Public methods
        public void SetRecipe(CRecipe recipe)
        {
            m_guiOut.SetStack(recipe.m_out);
            m_guiIn1.SetStack(recipe.m_in1);
            m_guiIn2.SetStack(recipe.m_in2);
            m_guiIn3.SetStack(recipe.m_in3);

            // Input backgrounds show only when the slot has a visible item bitmap, so unused input
            // slots stay blank.
            m_guiIn1.m_isBackVisible = m_guiIn1.m_bmpItem.IsVisible();
            m_guiIn2.m_isBackVisible = m_guiIn2.m_bmpItem.IsVisible();
            m_guiIn3.m_isBackVisible = m_guiIn3.m_bmpItem.IsVisible();

            // Inputs are placed 80 apart at x 170, 250 and 330.
            m_guiIn1.m_x = 170;
            m_guiIn2.m_x = m_guiIn1.m_x + 80;
            m_guiIn3.m_x = m_guiIn2.m_x + 80;
        }

    }
    /// <summary>
    /// Set after a machine upgrade; the next OnUpdate treats it like a use-key press.
    /// </summary>
    private bool m_isAutobuilderJustUpdated = false;
    private List<CGuiItem> m_btFilters = new List<CGuiItem>();
    /// <summary>
    /// Parallel to FiltersItems: index 0 is null, meaning no type filter, and each other index
    /// pairs a type with the item whose icon shows on its button.
    /// </summary>
    private static Type[] FiltersTypes = new Type[] { null, typeof(CItem_Device), typeof(CItem_Weapon), typeof(CItem_Wall), typeof(CItem_Defense), typeof(CItem_Machine), typeof(CItem_Mineral) };
    private static CItem[] FiltersItems = new CItem[] { null, GItems.flashLight, GItems.gunShotgun, GItems.wallConcrete, GItems.turretGatling, GItems.autoBuilderMK1, GItems.coal };

    private List<CRecipe> m_recipesOpened;
    private int m_filterIndex = 0;
    /// <summary>
    /// False hides weapons and non-consumable devices the player already owns, leaving only new
    /// additions.
    /// </summary>
    private bool m_filterAdds = false;
    /// <summary>
    /// Pooled rows and headers: they are grown on demand and reused, and surplus ones are hidden
    /// each update.
    /// </summary>
    private List<GuiRecipe> m_guiRecipes = new List<GuiRecipe>();
    private List<CGuiText> m_txtGroups = new List<CGuiText>();

    // Override methods
    protected override void OnInit()
    {
        // Titles
        m_titleLeft.Init(this, m_panelScroll.GetScrollChild());
        m_titleRight.Init(this, m_panelScroll.GetScrollChild());

        // Filters
        for (int i = 0; i < FiltersTypes.Length; i++)
        {
            // Buttons are 80 tall on a 79 step, stacked downward from y -60.
            m_btFilters.Add(new CGuiItem(this, m_panelCraft, EAnchor.UpperLeft, 2, -60 - i * 79, EAnchor.UpperLeft) { m_isBackVisible = true, m_size = 80f });
            m_btFilters[i].SetStack(new CStack(FiltersItems[i], 1), true, false);
            m_btFilters[i].HideTooltip();
        }
        // The "all" filter has no item, so it shows a star glyph instead.
        SetText(m_btFilters[0], "✱", 40);

        // Adding recipe filter
        m_btFilters.Add(new CGuiItem(this, m_panelCraft, EAnchor.LowerLeft, 2, 80, EAnchor.UpperLeft) { m_isBackVisible = true, m_size = 80f });
        SetText(m_btFilters[m_btFilters.Count - 1], "＋", 60);

        for (int i = 0; i < m_btFilters.Count; i++)
        {
            m_btFilters[i].m_backCustomSprite = SSingletonMono<SMain>.Inst.m_spritePanel;
            m_btFilters[i].m_backHLCustomSprite = SSingletonMono<SMain>.Inst.m_spritePanelHL;
        }
    }

    protected override void OnActivate()
    {
        m_panelCraft.SetVisible(false, 0);
        m_isOpen = false;

        for (int i = 0; i < m_txtGroups.Count; i++)
        {
            // Each header's m_str goes through IsModified with an empty string, the same call
            // OnUpdate uses to decide whether to rewrite a header.
            m_txtGroups[i].m_str.IsModified(string.Empty);
        }

        // Set here rather than in OnInit so the localized tooltip follows language changes on
        // reactivation.
        m_btFilters[m_btFilters.Count - 1].m_tooltipCustomName = SLoc.GetText("CRAFT_FILTER_ADD");
        m_btFilters[m_btFilters.Count - 1].m_tooltipCustomDesc = SLoc.GetText("CRAFT_FILTER_ADD_DESC");
    }

    protected override void OnUpdate()
    {
        int2 autoBuilderPos = SSingleton<SItems>.Inst.GetCloseActivableItemPos();
        // No machine in reach, or a cell holding something other than an auto-builder, yields null
        // recipes.
        CItem_MachineAutoBuilder autoBuilder = autoBuilderPos != int2.negative ? SWorld.Grid[autoBuilderPos.x, autoBuilderPos.y].GetContent() as CItem_MachineAutoBuilder : null;
        List<CRecipe> recipes = autoBuilder != null ? autoBuilder.m_recipes : null;

        // Open the selection screen
        if (recipes == null)
        {
            // Walking away from the machine closes the panel.
            m_isOpen = false;
        }
        else if (SInputs.use.IsKeyDown() || m_isAutobuilderJustUpdated)
        {
            // Double use - close the window
            if (!m_isOpen || m_recipesOpened != recipes)
            {
                m_recipesOpened = recipes;
                m_isOpen = true;
                m_panelCraft.m_title = autoBuilder.Name;
            }
            else
            {
                m_isOpen = false;
            }
            m_isAutobuilderJustUpdated = false;
        }

        // Only reached after a machine was found this frame, so autoBuilderPos is a valid grid
        // cell below.
        if (m_isOpen)
        {
            // Update types filters
            for (int i = 0; i < m_btFilters.Count - 1; i++)
            {
                if (m_btFilters[i].IsClicked(true))
                    m_filterIndex = i;
                // Filters act like radio buttons: the clicked index stays selected.
                m_btFilters[i].m_isHL = i == m_filterIndex;
            }

            if (m_btFilters[m_btFilters.Count - 1].IsClicked(true))
                m_filterAdds = !m_filterAdds;
            m_btFilters[m_btFilters.Count - 1].m_isHL = m_filterAdds;

    
            int guiRecipesNb = 0;
            int guiGroupsNb = 0;
            // Vertical cursor for the layout, decreasing as headers and rows are placed.
            int gy = -90;

            string recipeGroupIdPrevious = string.Empty;

            // Recipes
            for (int i = 0; i < m_recipesOpened.Count; i++)
            {
                CRecipe recipe = m_recipesOpened[i];

                CItem itemOut = recipe.m_out.m_item;

                // Type filter
                if (FiltersTypes[m_filterIndex] != null && itemOut.GetType() != FiltersTypes[m_filterIndex] && !itemOut.GetType().IsSubclassOf(FiltersTypes[m_filterIndex]))
                    continue;

                // Adds vs upgrades
                if(!m_filterAdds &&
                    (itemOut is CItem_Weapon || itemOut is CItem_Device && !((CItem_Device)itemOut).m_isConsummable)
                    && SSingleton<SItems>.Inst.GetStack(itemOut) != null && SSingleton<SItems>.Inst.GetStack(itemOut).m_nb >= 0)
                    continue;

                // Recipe group text
                if (recipe.m_groupId != recipeGroupIdPrevious && recipe.m_groupId != m_recipesOpened[0].m_groupId)
                {
                    recipeGroupIdPrevious = recipe.m_groupId;

                    // Create text
                    if (m_txtGroups.Count <= guiGroupsNb)
                        m_txtGroups.Add(new CGuiText(this, m_panelScroll.GetScrollChild(), EAnchor.UpperLeft, 20, 0, EAnchor.UpperLeft, string.Empty, 25, GColors.Enum.Blue) { m_textAlign = TextAlignment.Right });

                    // Set text
                    if (m_txtGroups[guiGroupsNb].m_str.IsModified(recipeGroupIdPrevious))
                        m_txtGroups[guiGroupsNb].SetText(recipeGroupIdPrevious + "  ───────────────");

                    // A header sits 20 above the cursor and takes 50 of height. For example,
                    // starting at -90 a header goes at -70, the following row at -140, and the
                    // next item at -212.
                    m_txtGroups[guiGroupsNb].m_y = gy + 20;
                    guiGroupsNb++;
                    gy -= 50;
                }

                // Create recipe gui if necessary
                if (m_guiRecipes.Count <= guiRecipesNb)
                    m_guiRecipes.Add(new GuiRecipe(this, m_panelScroll.GetScrollChild(), m_spItemLocked, m_guiRecipes.Count));

                GuiRecipe gRecipe = m_guiRecipes[guiRecipesNb];
                gRecipe.SetRecipe(recipe);

                gRecipe.m_gui.m_y = gy;
                guiRecipesNb++;
                gy -= 72;

                // Check if we have the inputs
                bool hasIn1 = false;
                bool hasIn2 = false;
                bool hasIn3 = false;
                // Upgrading the machine in reach counts its first input as present, since that
                // input is the placed machine rather than an inventory item.
                bool isAutoBuilderUpgrade = IsAutoBuilderUpgrade(autoBuilderPos, recipe);
                // Each input counts as present if any inventory stack includes it; an empty
                // inventory leaves all three false.
                for (int j = 0; j < G.m_inventoryItems.Count; j++)
                {
                    hasIn1 |= recipe.m_in1.IsIncludedInStack(G.m_inventoryItems[j]) || isAutoBuilderUpgrade;
                    hasIn2 |= recipe.m_in2.IsIncludedInStack(G.m_inventoryItems[j]);
                    hasIn3 |= recipe.m_in3.IsIncludedInStack(G.m_inventoryItems[j]);
                }

                // Update interface
                gRecipe.m_guiOut.m_isLocked = (!hasIn1 || !hasIn2 || !hasIn3) && !G.m_debug;
                gRecipe.m_guiIn1.m_bmpAdditionnal.SetVisible(!hasIn1);
                gRecipe.m_guiIn2.m_bmpAdditionnal.SetVisible(!hasIn2);
                gRecipe.m_guiIn3.m_bmpAdditionnal.SetVisible(!hasIn3);
                gRecipe.m_guiOut.m_bmpAdditionnal.SetVisible(!(hasIn1 && hasIn2 && hasIn3));

                // Click => Crafting
                if (gRecipe.m_guiOut.IsClicked(true))
                {
                    // Shift asks for ten crafts; each one is checked again inside CraftItem.
                    CraftItem(gRecipe, recipe, SInputs.shift.IsKey() ? 10 : 1, autoBuilderPos);
                }
            }

            // Scroll and position updates
            m_panelScroll.m_zoneHeight = -gy + 5;
            m_panelCraft.m_height = (int)G.m_screenGuiSize.y - 250;
            m_panelScroll.m_size.y = (int)G.m_screenGuiSize.y - 250 - 60;

            // Hide useless gui stuff
            for (int iRecipe = 0; iRecipe < m_guiRecipes.Count; iRecipe++)
            {
                // Pooled rows and headers beyond those used this update are hidden.
                m_guiRecipes[iRecipe].m_gui.SetVisible(iRecipe < guiRecipesNb);
            }
            for (int iGroup = 0; iGroup < m_txtGroups.Count; iGroup++)
            {
                m_txtGroups[iGroup].SetVisible(iGroup < guiGroupsNb);
            }
        }

        m_panelCraft.SetVisible(m_isOpen);
        m_panelScroll.SetVisible(m_isOpen);
    }

    private void CraftItem(GuiRecipe guiRecipe, CRecipe recipe, int nbToCraft, int2 autobuilderPos)
    {
        int nbCrafted = 0;
        // Inputs are checked again on each pass because earlier passes consumed them; passes that
        // fail are simply not counted.
        for (int iCraft = 0; iCraft < nbToCraft; iCraft++)
        {
            bool isAutoBuilderUpgrade = IsAutoBuilderUpgrade(autobuilderPos, recipe);

            // Do we have all inputs?
            bool hasIn1 = false;
            bool hasIn2 = false;
            bool hasIn3 = false;
            for (int i = 0; i < G.m_inventoryItems.Count; i++)
            {
                hasIn1 |= recipe.m_in1.IsIncludedInStack(G.m_inventoryItems[i]) || isAutoBuilderUpgrade;
                hasIn2 |= recipe.m_in2.IsIncludedInStack(G.m_inventoryItems[i]);
                hasIn3 |= recipe.m_in3.IsIncludedInStack(G.m_inventoryItems[i]);
            }

            // Debug mode crafts even without inputs and, below, takes nothing from the inventory.
            if (hasIn1 && hasIn2 && hasIn3 || G.m_debug)
            {
                // Get objects in crafting
                if (!G.m_debug)
                {
                    // For a machine upgrade the first input is the placed machine, so it is not
                    // taken from the inventory.
                    if (!isAutoBuilderUpgrade)
                        SSingleton<SItems>.Inst.RemoveFromInventory(recipe.m_in1.m_item, recipe.m_in1.m_nb, recipe.m_isUpgrade);
                    SSingleton<SItems>.Inst.RemoveFromInventory(recipe.m_in2.m_item, recipe.m_in2.m_nb);
                    SSingleton<SItems>.Inst.RemoveFromInventory(recipe.m_in3.m_item, recipe.m_in3.m_nb);
                }

                // Add crafted objects
                if (!isAutoBuilderUpgrade)
                {
                    SSingleton<SItems>.Inst.AddToInventory(recipe.m_out.m_item, recipe.m_out.m_nb);
                }
                else
                {
                    // Remove current stack from bar
                    SSingleton<SItems>.Inst.RemoveItemFromBar(SSingleton<SItems>.Inst.GetStack(SWorld.Grid[autobuilderPos.x, autobuilderPos.y].GetContent()));

                    SWorld.Grid[autobuilderPos.x, autobuilderPos.y].m_contentId = recipe.m_out.m_item.m_id;

                    // Makes the next OnUpdate run the open/close branch against the recipe list of
                    // the machine now at that cell.
                    m_isAutobuilderJustUpdated = true;
                }

                nbCrafted++;
            }
        }

        // Pop text
        if (nbCrafted > 0)
        {
            // Shows the total produced: 10 successful crafts of a recipe yielding 2 pop "+20" at
            // the output slot.
            SSingletonScreen<SScreenHudWorld>.Inst.AddPopText("+" + nbCrafted * recipe.m_out.m_nb, SMisc.GuiToWorldPoint(guiRecipe.m_guiOut.GetCenter()), SScreenHudWorld.PopTextType.Craft);
        }
    }

    private static bool IsAutoBuilderUpgrade(int2 autoBuilderPos, CRecipe recipe)
    {
        // True only for upgrade recipes producing an auto-builder whose first input is the item
        // currently on the given grid cell.
        return recipe.m_isUpgrade && recipe.m_out.m_item is CItem_MachineAutoBuilder && recipe.m_in1.m_item == SWorld.Grid[autoBuilderPos.x, autoBuilderPos.y].GetContent();
    }

    private void SetText(CGuiItem guiItem, string text, int size)
    {
        // Places the button's extra text at its center, used for glyph labels on buttons without
        // an item icon.
        guiItem.SetTxtAdditionnal(0, 0, 0);
        guiItem.m_txtAdditionnal.SetText(text);
        guiItem.m_txtAdditionnal.m_textSize = size;
    }
}
