/*
 * Draws one textured quad per instance by moving and scaling a fixed unit mesh instead of
 * rewriting vertices. Init builds that mesh once and gives the renderer its own material, so each
 * draw swaps only that material's texture. Draw, DrawGui and DrawTile then place the GameObject
 * and take the next value of the shared SDisplay.m_sortingOrder counter, so a later draw sorts
 * above an earlier one.
 */
using UnityEngine;

public class CMeshQuad : CMesh<CMeshQuad>
{
    static Vector2[]	m_vertCoords		= new Vector2[]{new Vector2(-0.5f, -0.5f), new Vector2(-0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, -0.5f)};
	Mesh				m_mesh;
	MeshFilter			m_meshFilter;
	MeshRenderer		m_meshRenderer;

    public override void Init(Transform parent, CLayer layer)
    {
		base.Init(parent, layer);

        m_meshRenderer				= m_go.AddComponent<MeshRenderer>();
		m_meshRenderer.receiveShadows		= false;
		m_meshRenderer.shadowCastingMode	= UnityEngine.Rendering.ShadowCastingMode.Off;

        m_meshFilter				= m_go.AddComponent<MeshFilter>();
        m_mesh						= new Mesh();
        m_meshFilter.sharedMesh		= m_mesh;

		m_meshRenderer.sharedMaterial = new Material(Shader.Find("Custom/SpriteTransparentVColor"));

		// mesh
		Vector3[] _vertices			= new Vector3[4];
        Vector2[] _uvs				= new Vector2[4];
        Vector3[] _normals			= new Vector3[4];
		Color[] _colors				= new Color[4];

        for(int ii = 0; ii < 4; ++ii)
        {
			_vertices[ii]			= m_vertCoords[ii];
			// Each UV is its corner shifted by int2.one * 0.5f.
			_uvs[ii]				= m_vertCoords[ii] + int2.one * 0.5f;
			_colors[ii]				= Color.white;
        }

        int[] _triangles			= new int[6];

        for(int ii = 0; ii < 3; ++ii)
        {
            _triangles[ii]			= ii;
			// (ii + 2) % 4 gives 2, 3, 0, making triangles (0,1,2) and (2,3,0).
			_triangles[ii + 3]		= (ii + 2) % 4;
        }

        m_mesh.vertices				= _vertices;
        m_mesh.uv					= _uvs;
        m_mesh.normals				= _normals;
        m_mesh.colors				= _colors;
        m_mesh.triangles			= _triangles;
        m_mesh.RecalculateBounds();
    }

	public CMeshQuad DrawGui(Rect guiRect, Texture texture)
    {
        // Pixels to world units at 100 per unit: Rect(100, 200, 50, 40) becomes centre (1.25, 2.2)
        // and size (0.5, 0.4).
        guiRect						= new Rect(guiRect.x * 0.01f, guiRect.y * 0.01f, guiRect.width * 0.01f, guiRect.height * 0.01f);

        return Draw(guiRect.center, guiRect.size, texture);
    }

    public CMeshQuad Draw(Vector3 posCenter, Vector2 size, Texture texture)
    {
		// Returns null without touching the renderer or transform.
		if(texture == null)
			return null;

		m_meshRenderer.sortingOrder = SDisplay.m_sortingOrder++;
		m_meshRenderer.sharedMaterial.mainTexture = texture;
        m_go.transform.position		= posCenter;
        m_go.transform.localScale	= new Vector3(size.x, size.y, 1.0f);

		return this;
    }

	public CMeshQuad DrawTile(CTile tile, float frame, Vector3 posCenter, bool inverseX = false, float angleRad = 0, float scale = 1)
	{
        // Frame is truncated, then wrapped: frame 7.6 with 4 images shows image 3.
        int imageIndex              = (int)frame % tile.m_nbImages;
        Sprite sprite               = tile.m_sprites[imageIndex].Sprite;
		float angleDeg				= angleRad * Mathf.Rad2Deg;

		m_meshRenderer.sortingOrder = SDisplay.m_sortingOrder++;
		m_meshRenderer.sharedMaterial.mainTexture = sprite.texture;
        m_go.transform.position		= posCenter;
        m_go.transform.localScale	= Vector2.one;
		// A negative x scale mirrors the quad; the same 100/96 factor is applied on both axes.
		m_go.transform.localScale	= new Vector3(scale * (inverseX ? -1 : 1) * 100.0f / 96.0f, scale * 100.0f / 96.0f, 1.0f);
		m_go.transform.localRotation = angleDeg == 0 ? Quaternion.identity : Quaternion.Euler(0, 0, angleDeg);

		return this;
	}
}
