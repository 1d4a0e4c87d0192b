/*
 * Scrollable viewport. Content is parented under the upper-left child returned by GetScrollChild,
 * a dedicated camera renders into a RenderTexture, and OnUpdate draws that texture as a quad over
 * the rect. m_size is the visible area and m_zoneHeight the content height. m_scrollValue is set
 * by dragging the bar or by the wheel, then clamped and copied into the child's m_y.
 */
using System;
using UnityEngine;

[Serializable]
public class CGuiScroll : CGui
{
    public Vector2 m_size;
    public float m_zoneHeight;
    RenderTexture m_renderTexture;
    CGuiBasic m_guiScroll;
    bool m_isScrolling;
    Camera m_camera;
    /// <summary>
    /// Starting at float.MaxValue makes the first clamp move it to the largest offset, the end of
    /// the content.
    /// </summary>
    float m_scrollValue = float.MaxValue;

    public CGuiScroll() { }
    public CGuiScroll(SScreen screen, CGui parent, EAnchor parentAnchor = EAnchor.Center, int x = 0, int y = 0, EAnchor coordsOrigin = EAnchor.Center)
        : base(screen, parent, parentAnchor, x, y, coordsOrigin)
    { }
    public CGui GetScrollChild()
    {
        return m_guiScroll;
    }
    protected override void OnInit()
    {
        // A 2x2 placeholder, replaced on the first update whose required pixel size differs.
        m_renderTexture = new RenderTexture(2, 2, 3);
        m_guiScroll = new CGuiBasic(m_screen, this, EAnchor.UpperLeft, 0, 0, EAnchor.UpperLeft);
        // Create camera there
        m_camera = GameObject.Instantiate(Resources.Load<Camera>("Prefabs/_CameraScroll"));
        m_camera.name = "SCROLL " + m_screen.name;
        // The camera stays inactive until the scroll becomes visible.
        m_camera.gameObject.SetActive(false);
    }
    public override void SetVisible(bool visible, float duration = 0)
    {
        // The camera is toggled only when the requested state differs from the current m_visible.
        if (visible != m_visible)
            m_camera.gameObject.SetActive(visible);
        base.SetVisible(visible, duration);
    }
    protected override void OnUpdate()
    {
        // draw the bar
        if (m_zoneHeight > m_size.y)
        {
            // Bar height is proportional to the visible share: rect height 400, m_size.y 400 and
            // m_zoneHeight 1000 give 380 * 0.4 = 152.
            float height = (m_guiRect.height - 20) * m_size.y / m_zoneHeight;
            // The bar's top moves down with the scroll inside a 10-unit margin; a scroll of 300
            // puts it 10 + 380 * 0.3 = 124 below the top.
            Rect barRect = new Rect(m_guiRect.xMax - 10 - 6, m_guiRect.yMax - 10 - (m_guiRect.height - 20) * m_scrollValue / m_zoneHeight - height, 6, height);
            CMesh<CMeshSprite>.Get(this).DrawGui(barRect, SSingletonMono<SMain>.Inst.m_spriteWhite, GetColorAlphaModified(GColors.Get(GColors.Enum.Blue)));
        }      

        // update surface
        m_camera.gameObject.SetActive(IsVisible());
        int2 renderTextureSize = new int2((int)(m_size.x * G.m_guiToScreen), (int)(m_size.y * G.m_guiToScreen));
        if (renderTextureSize.x != m_renderTexture.width || renderTextureSize.y != m_renderTexture.height)
        {
            // The old texture is released and destroyed before one of the current pixel size is
            // created.
            m_renderTexture.Release(); // https://docs.unity3d.com/ScriptReference/RenderTexture.Release.html
            UnityEngine.Object.Destroy(m_renderTexture);
            m_renderTexture = new RenderTexture(renderTextureSize.x, renderTextureSize.y, 0, RenderTextureFormat.Default);
            m_renderTexture.isPowerOfTwo = false;
            m_renderTexture.wrapMode = TextureWrapMode.Clamp;
            m_renderTexture.filterMode = FilterMode.Point;
            m_renderTexture.Create(); // https://docs.unity3d.com/ScriptReference/RenderTexture.Create.html
        }

        // The bar's hit zone is the rightmost 26 units of the rect.
        bool isOverBar = m_guiRect.Contains(G.m_mouseGuiPos) && G.m_mouseGuiPos.x > m_guiRect.xMax - 20 - 6&& m_visible;
        if (isOverBar || m_isScrolling)
        {
            SSingleton<SDisplay>.Inst.AskForFocus(this, 1);
        }
        bool hasFocus = SSingleton<SDisplay>.Inst.GetFocus() == (CGui)this;
        // Dragging starts only on a press while this widget holds focus, and stops on release or
        // loss of focus.
        if (hasFocus && Input.GetMouseButtonDown(0))
            m_isScrolling = true;
        if (m_isScrolling)
        {
            // Maps the cursor so the visible window centers on it. With the cursor 200 units below
            // the top of a 400-high rect, a 1000 zone and m_size.y 400, the result is 500 - 200 =
            // 300.
            m_scrollValue = (m_guiRect.yMax - G.m_mouseGuiPos.y)/m_guiRect.height*m_zoneHeight - 0.5f*m_size.y;
            if (!Input.GetMouseButton(0) || !hasFocus)
                m_isScrolling = false;
        }
        if (m_guiRect.Contains(G.m_mouseGuiPos))
            m_scrollValue -= (int)(200 * Input.GetAxis("Mouse ScrollWheel"));

        // Clamped between 0 and the hidden height, or held at 0 when the content fits.
        m_scrollValue = Mathf.Clamp(m_scrollValue, 0, (int)Mathf.Max(0, m_zoneHeight - m_size.y));
        m_guiScroll.m_y = (int)m_scrollValue;

        if (m_camera.gameObject.activeInHierarchy)
        {
            m_camera.targetTexture = m_renderTexture;
            m_camera.rect = new Rect(0, 0, 1, 1);
            // Framing uses 100 gui units per world unit: the camera is centered on the rect
            // center, and orthographicSize is half the rect height.
            m_camera.transform.position = new Vector3(m_guiRect.center.x / 100f, m_guiRect.center.y / 100f, -10);
            m_camera.orthographicSize = m_guiRect.height / 100f / 2;
        }

        CMesh<CMeshQuad>.Get(this).DrawGui(m_guiRect, m_renderTexture); // Draw surface
    }
    protected override Vector2 GetGuiSize()
    {
        return m_size;
    }
}
