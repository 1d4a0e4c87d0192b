/*
 * Draws text through a pooled TextMesh game object, and measures text by setting it and reading
 * the renderer bounds. Init attaches the TextMesh and copies the shared font and its material.
 * Draw then restyles and positions the object each time it is called, taking a fresh sorting order
 * from the shared counter in SDisplay. DrawGui and the two measuring methods work in GUI units,
 * 100 per world unit. The measuring methods move the object far away and deactivate it afterwards,
 * so a measurement leaves nothing on screen.
 */
using UnityEngine;

public class CMeshText : CMesh<CMeshText>
{
    public MeshRenderer m_meshRenderer;
    public TextMesh m_textMesh;

    public override void Init(Transform parent, CLayer layer)
    {
        base.Init(parent, layer);
        m_textMesh = m_go.AddComponent<TextMesh>();
        m_textMesh.font = SMain.Inst.m_font;
        m_textMesh.anchor = TextAnchor.MiddleCenter;
        m_textMesh.alignment = TextAlignment.Center;
        m_textMesh.lineSpacing = 1f;
        m_meshRenderer = m_go.GetComponent<MeshRenderer>();
        // The font's own material is used so the glyph texture matches the font assigned just
        // above.
        m_meshRenderer.sharedMaterial = SMain.Inst.m_font.material;
        m_meshRenderer.sortingLayerName = layer.m_layerName;
    }

    public CMeshText DrawGui(string text, Vector2 guiPos, float size = 20, EAnchor anchor = EAnchor.Center, Color color = new Color(), FontStyle style = FontStyle.Normal, TextAlignment textAlign = TextAlignment.Center, bool richText = false)
    {
        // GUI positions and sizes are scaled by 0.01 into world units, so a GUI size of 20 becomes
        // a world size of 0.2.
        return Draw(text, guiPos * 0.01f, size * 0.01f, anchor, color, style, textAlign, richText);
    }

    public CMeshText Draw(string text, Vector2 pos, float size = 1f, EAnchor center = EAnchor.Center, Color color = new Color(), FontStyle type = FontStyle.Normal, TextAlignment align = TextAlignment.Center, bool richText = false)
    {
        // Null or empty text draws nothing (the mesh is not shown this frame) and returns null,
        // so callers must check before chaining.
        if (text == null || text == string.Empty)
        {
            m_lastFrameDisplayed = -1;
            return null;
        }
        // Each draw takes the next value of the shared counter, so text drawn later in a frame
        // sorts on top of earlier text; SDisplay resets the counter to 0 on every update.
        m_meshRenderer.sortingOrder = SDisplay.m_sortingOrder++ + 500;
        m_textMesh.text = text;
        // A world size of 1 gives a character size of 0.15625.
        m_textMesh.characterSize = size * 0.15625f;
        m_textMesh.color = color;
        m_textMesh.anchor = (TextAnchor)center;
        m_textMesh.fontStyle = type;
        m_textMesh.alignment = align;
        m_textMesh.richText = richText;
        m_go.transform.position = pos;
        return this;
    }

    public string WordWrapGuiText(float maxWidth, out float height, string text, float size = 20, EAnchor anchor = EAnchor.Center, FontStyle style = FontStyle.Normal, TextAlignment textAlign = TextAlignment.Center)
    {
        height = 0f;
        m_textMesh.text = text;
        m_textMesh.characterSize = size * 0.15625f * 0.01f;
        m_textMesh.anchor = (TextAnchor)anchor;
        m_textMesh.fontStyle = style;
        m_textMesh.alignment = textAlign;

        string textWordWrapped = string.Empty;
        // Widths are compared in GUI units (bounds times 100), and text that already fits within
        // maxWidth is returned unchanged.
        if (m_meshRenderer.bounds.size.x * 100f <= maxWidth)
            textWordWrapped = text;
        else
        {
            // Each pass takes one chunk from indexLeft up to, but not including, the next space or
            // character with a code above 10000, so every chunk after the first carries its own
            // leading space.
            int indexLeft = 0, indexRight;
            while (indexLeft < text.Length)
            {
                indexRight = indexLeft;
                while (++indexRight < text.Length)
                {
                    char character = text[indexRight];
                    if (character == ' ' || character > 10000)
                        break;
                }
                string textAdd = text.Substring(indexLeft, ((indexRight < 0) ? text.Length : indexRight) - indexLeft);
                m_textMesh.text = textWordWrapped + textAdd;

                // If the current line plus the chunk still fits, the chunk is kept on that line;
                // otherwise a newline is inserted and the chunk's leading spaces are trimmed.
                // Example: if "ab cd" is too wide once " cd" is added, the result is "ab\ncd".
                if (m_meshRenderer.bounds.size.x * 100f <= maxWidth)
                    textWordWrapped = m_textMesh.text;
                else
                {
                    string textCached = (textWordWrapped == string.Empty ? string.Empty : textWordWrapped + '\n') + textAdd.TrimStart();
                    m_textMesh.text = textCached;
                    textWordWrapped = textCached;
                }
                textWordWrapped = m_textMesh.text;
                indexLeft += textAdd.Length;
            }
        }

        // Height is read while the final wrapped text is still set, before the object is hidden.
        height = m_meshRenderer.bounds.size.y * 100f;
        m_go.transform.position = -int2.one * 1000;
        m_go.SetActive(false);
        return textWordWrapped;
    }

    public int GetTextSizeModified(Vector2 guiSize, string text, float size = 20, EAnchor anchor = EAnchor.Center, FontStyle style = FontStyle.Normal, TextAlignment textAlign = TextAlignment.Center)
    {
        m_textMesh.text = text;
        m_textMesh.characterSize = size * 0.15625f * 0.01f;
        m_textMesh.anchor = (TextAnchor)anchor;
        m_textMesh.fontStyle = style;
        m_textMesh.alignment = textAlign;
        // Size shrinks by 2 until both dimensions fit or size is 5 or less; starting from 20 with
        // nothing fitting, it goes 18, 16 down to 6, then 4, and returns 4, so the result can fall
        // below 5.
        while (size > 5f && (m_meshRenderer.bounds.size.x * 100f > guiSize.x || m_meshRenderer.bounds.size.y * 100f > guiSize.y))
        {
            size -= 2f;
            m_textMesh.characterSize = size * 0.15625f * 0.01f;
        }
        m_go.transform.position = -int2.one * 1000;
        m_go.SetActive(false);
        return (int)size;
    }
}
