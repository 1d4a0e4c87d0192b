/*
 * Draws one sprite quad whose four corners are lit separately. Init builds a fixed unit quad.
 * DrawTile and Draw move, scale and rotate the GameObject, point the material at the sprite's
 * texture, and rewrite m_uvs and m_colors with the sprite's atlas rectangle and per-corner world
 * light. Those arrays reach the mesh only in Update, so Update must follow each draw.
 */
using UnityEngine;

public class CMeshQuadLit : CMesh<CMeshQuadLit>
{
    static Vector2[]	m_vertCoords		= new Vector2[]{new Vector2(-0.5f, -0.5f), new Vector2(-0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, -0.5f)};
    /// <summary>
    /// Same corner order as m_vertCoords; scaled into a sprite's texture rectangle at draw time.
    /// </summary>
    static Vector2[]	m_uvCoords			= new Vector2[]{Vector2.zero, Vector2.up, Vector2.one, Vector2.right};
    Color[]				m_colors			= new Color[4];
    Vector2[]			m_uvs				= new Vector2[4];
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

		// A material per instance, so setting mainTexture changes only this quad.
		m_meshRenderer.sharedMaterial = new Material(Shader.Find("Custom/SpriteTransparentVColor"));

		// mesh
		Vector3[] _vertices			= new Vector3[4];
        Vector3[] _normals			= new Vector3[4];

        for(int ii = 0; ii < 4; ++ii)
        {
			_vertices[ii]			= m_vertCoords[ii];
			m_uvs[ii]				= m_uvCoords[ii];
			m_colors[ii]			= Color.white;
        }

        int[] _triangles			= new int[6];
        for(int ii = 0; ii < 3; ++ii)
        {
            _triangles[ii]			= ii;
			_triangles[ii + 3]		= (ii + 2) % 4;
        }

        m_mesh.vertices				= _vertices;
        m_mesh.uv					= m_uvs;
        m_mesh.normals				= _normals;
        m_mesh.colors				= m_colors;
        m_mesh.triangles 			= _triangles;
        m_mesh.RecalculateBounds();
    }

	public CMeshQuadLit DrawTile(CTile tile, float frame, Vector3 posCenter, bool inverseX = false, float angleRad = 0, float scale = 1)
	{
        int imageIndex              = (int)frame % tile.m_nbImages;
        Sprite sprite               = tile.m_sprites[imageIndex].Sprite;
		float angleDeg				= angleRad * Mathf.Rad2Deg;

		m_meshRenderer.sortingOrder = SDisplay.m_sortingOrder++;
		m_meshRenderer.sharedMaterial.mainTexture = sprite.texture;
        m_go.transform.position		= posCenter;
		// Pixel size at 96 per world unit; a negative x scale mirrors it.
		m_go.transform.localScale	= new Vector3(scale * (inverseX ? -1 : 1) * (tile.m_tileSize.x / 96.0f), scale * tile.m_tileSize.y / 96.0f, 1.0f);
		m_go.transform.localRotation = angleDeg == 0 ? Quaternion.identity : Quaternion.Euler(0, 0, angleDeg);

		// UV
		bool isLighted				= true;
		float environmentLight		= 0.0f;

		for(int ii = 0; ii < 4; ++ii)
		{
			// A textureRect of (64, 0, 32, 32) in a 128-wide texture gives u from 0.5 to 0.75.
			m_uvs[ii].x				= (sprite.textureRect.x + (m_uvCoords[ii].x * sprite.textureRect.width)) / sprite.texture.width;
			m_uvs[ii].y				= (sprite.textureRect.y + (m_uvCoords[ii].y * sprite.textureRect.height)) / sprite.texture.height;

			// color
			Vector2 relativePos		= m_vertCoords[inverseX ? 3 - ii : ii];

			if(angleRad != 0)
			{
				float cosAlpha		= Mathf.Cos(angleRad);
				float sinAlpha		= Mathf.Sin(angleRad);
				// The same rotation as the transform, so light is sampled where the corner ends
				// up.
				relativePos			= new Vector2((relativePos.x * cosAlpha) - (relativePos.y * sinAlpha), (relativePos.x * sinAlpha) + (relativePos.y * cosAlpha));
			}

			// Offsets stay at half a unit whatever scale or tile size is.
			environmentLight		= isLighted ? SSingleton<SWorld>.Inst.GetLight((Vector2)posCenter + relativePos) : 1.0f;
			m_colors[ii]			= new Color(environmentLight, environmentLight, environmentLight, 1.0f);
		}

		return this;
	}

	/// <summary>
	/// Uses the given sortingOrder and leaves the shared counter alone, shifts the position by the
	/// sprite's bounds centre times 100/96, and puts alpha on every corner.
	/// </summary>
	public CMeshQuadLit Draw(int sortingOrder, Vector3 posCenter, float scale, Sprite sp, float alpha, float angleDeg = 0, bool isLighted = true, bool inverseX = false, float forceLightX = -1)
    {
        if(sp == null)
            return null;

		m_meshRenderer.sortingOrder = sortingOrder;
		m_meshRenderer.sharedMaterial.mainTexture = sp.texture;
        m_go.transform.position		= posCenter + new Vector3(sp.bounds.center.x, sp.bounds.center.y) * 100.0f / 96.0f;
        m_go.transform.localScale	= new Vector3(scale * (inverseX ? -1 : 1) * sp.textureRect.width / 96.0f, scale * sp.textureRect.height / 96.0f, 1.0f);
		m_go.transform.localRotation = angleDeg == 0 ? Quaternion.identity : Quaternion.Euler(0, 0, angleDeg);

		for(int ii = 0; ii < 4; ++ii)
		{
			// UV
			Vector2 worldPos		= new Vector2(posCenter.x, posCenter.y) + m_vertCoords[ii];
			m_uvs[ii].x				= (sp.textureRect.x + (m_uvCoords[ii].x * sp.textureRect.width)) / sp.texture.width;
			m_uvs[ii].y				= (sp.textureRect.y + (m_uvCoords[ii].y * sp.textureRect.height)) / sp.texture.height;

			// color
			if(forceLightX > 0)
				worldPos.x			= forceLightX;

			float environmentLight	= isLighted ? SSingleton<SWorld>.Inst.GetLight(worldPos) : 1.0f;
			m_colors[ii]			= new Color(environmentLight, environmentLight, environmentLight, alpha);
		}

		return this;
	}

    public void Update()
    {
        m_mesh.colors				= m_colors;
        m_mesh.uv					= m_uvs;
    }
}
