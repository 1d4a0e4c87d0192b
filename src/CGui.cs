/*
 * Base for a tree of GUI widgets positioned in gui units. Each node keeps an offset from an anchor
 * point on its parent's rect and turns that offset into a cached Rect. OnUpdateBase walks the tree
 * depth-first from a root: it advances the fade, recomputes the rect, calls the subclass OnUpdate,
 * and only then recurses, so every child reads a parent rect from the same frame. A hidden node
 * skips its whole subtree, while activation and deactivation reach all descendants regardless of
 * visibility. CGuiBasic has zero size, so its rect collapses to the anchored point.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public abstract class CGui
{
    public int m_x; // in gui coordinates
    public int m_y; // in gui coordinates
    public EAnchor m_parentAnchor = EAnchor.Center;
    public EAnchor m_coordsOrigin = EAnchor.Center;

    protected SScreen m_screen;

    protected CGui m_parent;
    protected List<CGui> m_children = new List<CGui>();
    protected Rect m_guiRect; // cached
    protected bool m_visible = true;
    /// <summary>
    /// m_visibleObj is the requested state. m_visible gates updating and drawing, and during a
    /// fade-out it stays true until the alpha reaches 0.
    /// </summary>
    protected bool m_visibleObj = true;
    protected float m_fadeAlpha = 1;
    protected float m_fadeSpeed = 1;

    /// <summary>
    /// Leaves screen and parent unset; until Init runs, CalculateGuiRect treats the node as a
    /// screen root.
    /// </summary>
    public CGui() { }
    public CGui(SScreen screen, CGui parent, EAnchor parentAnchor = EAnchor.Center, int x = 0, int y = 0, EAnchor coordsOrigin = EAnchor.Center)
    {
        m_parentAnchor = parentAnchor;
        m_x = x;
        m_y = y;
        m_coordsOrigin = coordsOrigin;

        // Placement fields are set before Init so that OnInit overrides already see them.
        Init(screen, parent);
    }
    public void ClearChildren()
    {
        m_children.Clear();
    }
    public List<CGui> GetChildren()
    {
        return m_children;
    }
    public SScreen GetScreen()
    {
        return m_screen;
    }
    public bool IsScrolled()
    {
        // Recurses up the ancestor chain and returns true if any ancestor is a CGuiScroll.
        return m_parent != null && (m_parent is CGuiScroll || m_parent.IsScrolled());
    }
    public Rect GetRect()
    {
        return m_guiRect;
    }
    public Vector2 GetCenter()
    {
        return m_guiRect.center;
    }
    public bool IsVisible()
    {
        return m_visible;
    }
    public void SetXY(int x, int y)
    {
        m_x = x;
        m_y = y;
    }
    public void SetGuiPos(Vector2 guiPos)
    {
        // Moves the offset by the gap between the wanted center and the current one, so it works
        // with any anchor but needs m_guiRect from a recent update. For example, center (500,300)
        // and target (520,290) add 20 to m_x and -10 to m_y.
        m_x += (int)(guiPos.x - m_guiRect.center.x);
        m_y += (int)(guiPos.y - m_guiRect.center.y);
        CalculateGuiRect();
    }
    public virtual void SetVisible(bool visible, float duration = 0)
    {
        m_visibleObj = visible;
        // A zero duration sets visibility and alpha at once.
        if (duration == 0)
        {
            m_visible = visible;
            m_fadeAlpha = visible ? 1 : 0;
        }
        else
        {
            // A duration of 0.5 gives speed 2, so OnUpdateBase takes alpha from 1 to 0 in half a
            // second of m_deltaTimeReal. Showing turns m_visible on now so the node updates while
            // fading in; hiding leaves it on until alpha reaches 0.
            m_fadeSpeed = 1f / duration;
            if (!m_visible && visible)
                m_visible = true;
        }
    }
    public void Init(SScreen screen, CGui parent)
    {
        m_screen = screen;
        // Detaching from the previous parent keeps the node in only one child list when Init is
        // called again. The parent must not be null, since Add is called on it.
        if (m_parent != null)
            m_parent.m_children.Remove(this);
        m_parent = parent;
        parent.m_children.Add(this);
        OnInit();
    }
    public void OnActivateBase()
    {
        OnActivate();
        for (int a=0; a<m_children.Count; a++)
            m_children[a].OnActivateBase();
    }
    public void OnDeactivateBase()
    {
        OnDeactivate();
        for (int a=0; a<m_children.Count; a++)
            m_children[a].OnDeactivateBase();
    }
    public void OnUpdateBase()
    {
        // The alpha moves toward its target every frame, even while the node is hidden.
        m_fadeAlpha = Mathf.MoveTowards(m_fadeAlpha, m_visibleObj ? 1 : 0, G.m_deltaTimeReal * m_fadeSpeed);
        if (!m_visibleObj && m_fadeAlpha == 0)
            m_visible = false;

        if (m_visible)
        {
            // The rect is refreshed before OnUpdate and before the children run, because they read
            // this node's m_guiRect.
            CalculateGuiRect();
            OnUpdate();
            for (int a=0; a<m_children.Count; a++)
                m_children[a].OnUpdateBase();
        }
    }
    public void CalculateGuiRect() // guiRect.center = position of the Gui object in Gui coordinates
    {
        if (m_parent == null) // Screen
        {
            // A root node covers the whole screen, converted to gui units.
            m_guiRect = new Rect(0, 0, Screen.width/G.m_guiToScreen, Screen.height/G.m_guiToScreen);
        }        
        else
        {
            // Anchors are decoded as a 3x3 grid with column = value % 3 and row = value / 3. Row 0
            // lands on the parent's top edge because gui y grows upward, hence the (2 - row)
            // terms.
            int dx = (int)m_parentAnchor % 3;
            int dy = (int)m_parentAnchor / 3;
            int cx = (int)m_coordsOrigin % 3;
            int cy = (int)m_coordsOrigin / 3;
            Rect parentRect = m_parent.m_guiRect;
            m_guiRect.size = GetGuiSize();
            // Example: parent rect (0,0,1000,600), both anchors with value 4, size 300x80, m_x 10
            // and m_y 0 give x = 500 + 10 - 150 = 360 and y = 300 - 40 = 260, centering the rect
            // at (510,300).
            m_guiRect.x = parentRect.x + parentRect.width*0.5f*dx + m_x + m_guiRect.width*-0.5f*cx;
            m_guiRect.y = parentRect.y + parentRect.height*0.5f*(2-dy) + m_y + m_guiRect.height*-0.5f*(2-cy);
        }
    }

    protected abstract Vector2 GetGuiSize();
    protected virtual void OnInit() { }
    protected virtual void OnActivate() { }
    protected virtual void OnDeactivate() { }
    protected virtual void OnUpdate() { }
    protected Color GetColorAlphaModified(Color c)
    {
        // The result combines the color's own alpha, this node's fade and the screen's alpha.
        return new Color(c.r, c.g, c.b, c.a * m_fadeAlpha * m_screen.GetAlpha());
    }
    protected Color GetColorAlphaModified(GColors.Enum c)
    {
        Color color = GColors.Get(c);
        return new Color(color.r, color.g, color.b, color.a * m_fadeAlpha * m_screen.GetAlpha());
    }
}

[Serializable]
public class CGuiBasic : CGui
{
    public CGuiBasic() { }
    public CGuiBasic(SScreen screen, CGui parent, EAnchor parentAnchor = EAnchor.Center, int x = 0, int y = 0, EAnchor coordsOrigin = EAnchor.Center)
        : base(screen, parent, parentAnchor, x, y, coordsOrigin)
    { }

    protected override Vector2 GetGuiSize()
    {
        return Vector2.zero;
    }
}
