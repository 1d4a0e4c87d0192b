/*
 * Finishes each frame of drawing on update: it refreshes the mesh pools for the five mesh kinds,
 * resets the shared sorting counter, and hands GUI focus to the winner of the previous frame's
 * requests. It also builds and caches nine-slice splits of sprites.
 */
using System.IO;
using System.Collections.Generic;

using UnityEngine;

public class SDisplay : SSingleton<SDisplay>
{
    public static int m_sortingOrder = 0;
    public static SScreen m_lastScreenDrawn;

    CGui m_focusGuiNextFrame;
    int m_focusGuiPriority;
    CGui m_focusGui;

    Dictionary<Sprite, Sprite[]> m_dicoSpritesSpliced = new Dictionary<Sprite, Sprite[]>();

    public CGui GetFocus()
    {
        return m_focusGui;
    }

    /// <summary>
    /// Focus requests are collected during a frame and applied on the next update; the highest
    /// priority wins, and on a tie the last caller wins. The return value tells whether gui holds
    /// focus now, not whether this request will win.
    /// </summary>
    public bool AskForFocus(CGui gui, int priority = 0)
    {
        if (priority >= m_focusGuiPriority)
        {
            m_focusGuiNextFrame = gui;
            m_focusGuiPriority = priority;
        }
        return m_focusGui == gui;
    }

    protected override void OnInit()
    {
    }

    protected override void OnUpdate()
    {
        SSingletonScreen<SScreenDebug>.Inst.BeginFPS("\tSDisplay");
        UpdateMeshListDico(CMesh<CMeshText>.m_dicoMeshLists);
        UpdateMeshListDico(CMesh<CMeshSprite>.m_dicoMeshLists);
        UpdateMeshListDico(CMesh<CMeshPoly>.m_dicoMeshLists);
        UpdateMeshListDico(CMesh<CMeshQuad>.m_dicoMeshLists);
        UpdateMeshListDico(CMesh<CMeshQuadLit>.m_dicoMeshLists);

        // The counter is reset after the pools update, so the next frame's draws count from 0
        // again.
        m_sortingOrder = 0;
        m_lastScreenDrawn = null;
        m_focusGui = m_focusGuiNextFrame;
        m_focusGuiNextFrame = null;
        // Priority returns to 0 so the new frame's requests compete afresh.
        m_focusGuiPriority = 0;
        SSingletonScreen<SScreenDebug>.Inst.EndFPS("\tSDisplay", -1f);
    }

    public Sprite[] GetSplicedSprite(Sprite sprite, Vector4 borders)
    {
        Sprite[] sprites = null;
        m_dicoSpritesSpliced.TryGetValue(sprite, out sprites);
        // Splits are cached per sprite, so later calls return the first split built for that
        // sprite.
        if (sprites == null)
        {
            sprites = new Sprite[9];
            for (int k = 0; k < 9; k++)
                sprites[k] = Sprite.Create(sprite.texture, GetSplicedRect(sprite.rect, borders, k), Vector2.one * 0.5f);
            m_dicoSpritesSpliced[sprite] = sprites;
        }
        return sprites;
    }

    public Rect GetSplicedRect(Rect rect, Vector4 borders, int k)
    {
        // k runs from 0 to 8, with column k % 3 and row k / 3. borders.x and .z size the first and
        // last columns; .y and .w size the first and last rows. Example: a 100x60 rect at 0,0 with
        // borders (10,5,20,15) and k = 5 gives Rect(80, 5, 20, 40).
        int x = k % 3;
        int y = k / 3;
        return new Rect(
            rect.x + ((x == 0) ? 0f : ((x == 1) ? borders.x : rect.width - borders.z)),
            rect.y + ((y == 0) ? 0f : ((y == 1) ? borders.y : rect.height - borders.w)),
            (x == 0) ? borders.x : ((x == 1) ? rect.width - borders.x - borders.z : borders.z),
            (y == 0) ? borders.y : ((y == 1) ? rect.height - borders.y - borders.w : borders.w));
    }

    void UpdateMeshListDico<T>(Dictionary<string, CMeshesList<T>> dico) where T : CMeshBase, new()
    {
        using (var iter = dico.GetEnumerator())
        {
            while (iter.MoveNext())
                iter.Current.Value.OnUpdate();
        }
    }
}
