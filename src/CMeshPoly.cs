/*
 * Builds one dynamic mesh per batch from many small polygons. DrawTextureQuad, DrawSurfaceParts
 * and DrawTextureRepeated each append vertices, UVs, light-tinted colours and triangle indices at
 * the cursors m_iVertex and m_iTri, growing the shared arrays first when they would overflow.
 * Update uploads every array to the Mesh, zeroes the indices and rewinds both cursors. The
 * expected order is Init once, then any number of draw calls, then one Update. The arrays never
 * shrink, so index slots past the cursor stay as zero triangles that cover no pixels.
 */
using System;
using UnityEngine;

public class CMeshPoly : CMesh<CMeshPoly>
{
    /// <summary>
    /// Unit-square corners (bottom-left, top-left, top-right, bottom-right) plus the centre that
    /// DrawTextureRepeated uses as its fan hub.
    /// </summary>
    static Vector2[]	m_vertCoords2	= new Vector2[]{Vector2.zero, Vector2.up, Vector2.one, Vector2.right, 0.5f * Vector2.one};

	/// <summary>
	/// Next free vertex slot; every draw grows the arrays before advancing it, so it never passes
	/// m_vertices.Length.
	/// </summary>
	int					m_iVertex;
	/// <summary>
	/// Counts indices, not triangles.
	/// </summary>
	int					m_iTri;

	/// <summary>
	/// Divisor for UVs that map 96 texels to one world unit.
	/// </summary>
	int2				m_textureSize	= int2.zero;
	float[]				tmpAngles		= new float[5];

	Material			m_material;
	Mesh				m_mesh;
	MeshFilter			m_meshFilter;
	MeshRenderer		m_meshRenderer;

	Vector3[]			m_vertices		= new Vector3[0];
	Color[]				m_colors		= new Color[0];
	Vector2[]			m_uvs			= new Vector2[0];
	Vector3[]			m_normals		= new Vector3[0];
	int[]				m_triangles		= new int[0];

    public Material		GetMat()
    { return(m_material); }

	public void Init(Transform parent, CLayer layer, Material material)
    {
		base.Init(parent, layer);

		m_material					= material;
        m_meshRenderer				= m_go.AddComponent<MeshRenderer>();
        m_meshRenderer.sharedMaterial = material;
		m_meshRenderer.receiveShadows		= false;
		m_meshRenderer.shadowCastingMode	= UnityEngine.Rendering.ShadowCastingMode.Off;
        m_meshFilter				= m_go.AddComponent<MeshFilter>();
        m_mesh						= new Mesh();
        m_meshFilter.sharedMesh		= m_mesh;

        // Falls back to 1x1 without a texture so the UV divisions never divide by zero.
        if(material.mainTexture != null)
            m_textureSize			= new int2(material.mainTexture.width, material.mainTexture.height);
        else
            m_textureSize			= int2.one;
    }

    public void DrawTextureQuad(Vector2[] worldPos, Color color, bool lighting = true)
    {
        // Reallocates only when four more vertices would not fit, then adds a 256-slot margin so
        // later calls skip reallocation.
        this.ResizeVerticesIFN(m_iVertex + 4, m_vertices.Length + 256);
        this.ResizeTrianglesIFN(m_iTri + 6, m_triangles.Length + 384);

        // vertices & UVs
        for(int ii = 0; ii < 4; ++ii)
        {
            m_vertices[m_iVertex + ii].x	= worldPos[ii].x;
            m_vertices[m_iVertex + ii].y	= worldPos[ii].y;

            // One texture width spans 1/0.3, about 3.33 world units, whatever the texture's size.
            m_uvs[m_iVertex + ii].x			= worldPos[ii].x * 0.3f;
            m_uvs[m_iVertex + ii].y			= worldPos[ii].y * 0.3f;

			// Darkness makes the vertex darker and more opaque: alpha moves from color.a toward 1
			// as light falls, so color.a 0.5 with light 0.5 gives alpha 0.75.
			float environmentLight			= lighting ? SSingleton<SWorld>.Inst.GetLight(m_vertices[m_iVertex + ii]) : 1.0f;
			m_colors[m_iVertex + ii]		= new Color(color.r * environmentLight, color.g * environmentLight, color.b * environmentLight, Mathf.Lerp(color.a, 1.0f, 1.0f - environmentLight));
		}

		// triangles
        for(int ii = 0; ii < 3; ++ii)
        {
            // (ii + 2) % 4 yields 2, 3, 0, giving triangles (0,1,2) and (2,3,0), so worldPos
            // corners must run in order around the quad.
            m_triangles[m_iTri + ii]		= m_iVertex + ii;
            m_triangles[m_iTri + ii + 3]	= m_iVertex + ((ii + 2) % 4);
        }

		m_iVertex							+= 4;
		m_iTri								+= 6;
    }

    /// <summary>
    /// Draws one tile as a solid body plus a 0.15-wide band along a jagged surface line, built in a
    /// unit cell centred on pos and turned by rot quarter turns. Vertex 0 is the bottom-left
    /// corner, 1 to 5 the surface points, 6 to 13 the band's outer points, and 14 and 15 the extra
    /// corners of types 1 and 2.
    /// </summary>
    public void DrawSurfaceParts(Vector2 pos, int type, int rot, bool isBg, bool flatA = false, bool flatB = false)
    {
		// Types 0, 1 and 2 need 14, 15 and 16 vertices; the 15 shared triangles gain one closing
		// triangle for type 1 and two for type 2.
		int nTris							= 15 + type;
		int nVertices						= 14 + type;
        this.ResizeVerticesIFN(m_iVertex + nVertices, m_vertices.Length + 64 * nVertices);
        this.ResizeTrianglesIFN(m_iTri + nTris * 3, m_triangles.Length + 64 * nTris * 3);

        // flatA and flatB pin an end point to -0.15; rndA and rndB also remove the jitter next to
        // it, but only when isBg is false.
        bool rndA							= flatA && !isBg;
        bool rndB							= flatB && !isBg;
        // The index is built from position and rotation and wrapped with % 1024; the "random * k %
        // limit" terms below turn this one value into several bounded offsets.
        float random						= G.m_randomList[(int)(pos.x + 313.0f * pos.y + 143 * rot) % 1024];

		// vertices, left --> right
		m_vertices[m_iVertex]				= new Vector3(-0.5f, -0.5f);

		if(type == 0)
		{//	[quad]
			m_vertices[m_iVertex + 1]		= new Vector3(-0.5f, flatA ? -0.15f : 0.0f);
			m_vertices[m_iVertex + 2]		= new Vector3(-0.25f, -0.15f + (rndA ? 0.0f : random * 30.0f % 0.2f));
			m_vertices[m_iVertex + 3]		= new Vector3(-0.075f, -0.075f);
			m_vertices[m_iVertex + 4]		= new Vector3(-0.15f + (rndB ? 0.0f : random * 33.0f % 0.2f), -0.25f);
			m_vertices[m_iVertex + 5]		= new Vector3(flatB ? -0.15f : 0.0f, -0.5f);

			m_vertices[m_iVertex + 6]		= m_vertices[m_iVertex + 1] + new Vector3(0.0f, 0.15f);
			m_vertices[m_iVertex + 13]		= m_vertices[m_iVertex + 5] + new Vector3(0.15f, 0.0f);
		}
		else if(type == 1)
		{//	[triangle BL]
			m_vertices[m_iVertex + 1]		= new Vector3(-0.5f, flatA ? -0.15f : 0.0f);
			m_vertices[m_iVertex + 2]		= new Vector3(-0.25f, -0.15f + (rndA ? 0.0f : random * 30.0f % 0.2f));
			m_vertices[m_iVertex + 3]		= new Vector3(0.0f, -0.15f + (rndA && rndB ? 0.0f : random * 31.0f % 0.25f));
			m_vertices[m_iVertex + 4]		= new Vector3(0.25f, -0.15f + (rndB ? 0.0f : random * 32.0f % 0.2f));
			m_vertices[m_iVertex + 5]		= new Vector3(0.5f, flatB ? -0.15f : 0.0f);

			m_vertices[m_iVertex + 6]		= m_vertices[m_iVertex + 1] + new Vector3(0.0f, 0.15f);
			m_vertices[m_iVertex + 13]		= m_vertices[m_iVertex + 5] + new Vector3(0.0f, 0.15f);
			// Bottom-right corner, closed by triangle (0, 5, 14).
			m_vertices[m_iVertex + 14]		= new Vector3(0.5f, -0.5f);
		}
		else
		{//	[triangle TR]
			m_vertices[m_iVertex + 1]		= new Vector3(flatB ? -0.15f : 0.0f, 0.5f);
			m_vertices[m_iVertex + 2]		= new Vector3(random * 33.0f % 0.15f + (rndB ? -0.15f : 0.0f), 0.3f);
			m_vertices[m_iVertex + 3]		= new Vector3(0.1f + random * 31.0f % 0.15f, 0.1f + random * 32.0f % 0.15f);
			m_vertices[m_iVertex + 4]		= new Vector3(0.3f, random * 30.0f % 0.15f + (rndA ? -0.15f : 0.0f));
			m_vertices[m_iVertex + 5]		= new Vector3(0.5f, flatA ? -0.15f : 0.0f);

			m_vertices[m_iVertex + 6]		= m_vertices[m_iVertex + 1] + new Vector3(0.15f, 0.0f);
			m_vertices[m_iVertex + 13]		= m_vertices[m_iVertex + 5] + new Vector3(0.0f, 0.15f);
			m_vertices[m_iVertex + 14]		= new Vector3(0.5f, -0.5f);

			// Top-left corner, closed by triangle (0, 15, 1).
			m_vertices[m_iVertex + 15]		= new Vector3(-0.5f, 0.5f);
		}

		// Direction of each surface segment, from vertex 1+ii to 2+ii.
		for(int ii = 0; ii < 4; ++ii)
		{
			Vector2 diffVec					= m_vertices[m_iVertex + 2 + ii] - m_vertices[m_iVertex + 1 + ii];
			tmpAngles[ii]					= Mathf.Atan2(diffVec.y, diffVec.x);
		}

		for(int ii = 0; ii < 3; ++ii)
		{
			// Because Atan2 returns values in -PI..PI, this exceeds PI exactly when the next
			// segment's angle is smaller. For example, 0.5 then -0.5 gives PI + 1, and that corner
			// gets two outer points instead of one.
			float angleDiff					= Mathf.Abs((tmpAngles[ii] + Mathf.PI) - tmpAngles[ii + 1]);

			if(angleDiff > Mathf.PI)
			{
				// Normals weighted 3:1 toward each segment; the gap between the two points is
				// filled by triangle (2+ii, 7+2ii, 8+2ii).
				float angleA				= tmpAngles[ii] * 0.75f + tmpAngles[ii + 1] * 0.25f + Mathf.PI / 2.0f;
				float angleB				= tmpAngles[ii] * 0.25f + tmpAngles[ii + 1] * 0.75f + Mathf.PI / 2.0f;

				m_vertices[m_iVertex + 7 + ii * 2]	= m_vertices[m_iVertex + 2 + ii] + new Vector3(Mathf.Cos(angleA), Mathf.Sin(angleA)) * 0.15f;
				m_vertices[m_iVertex + 8 + ii * 2]	= m_vertices[m_iVertex + 2 + ii] + new Vector3(Mathf.Cos(angleB), Mathf.Sin(angleB)) * 0.15f;
			}
			else
			{
				// The averaged direction turned by +90 degrees: a flat run with both angles 0 puts
				// the point 0.15 straight up. Both slots share it, so the filler triangle
				// collapses.
				float angle					= (tmpAngles[ii] + tmpAngles[ii + 1]) * 0.5f + Mathf.PI / 2.0f;
				m_vertices[m_iVertex + 7 + ii * 2] = m_vertices[m_iVertex + 8 + ii * 2] = m_vertices[m_iVertex + 2 + ii] + new Vector3(Mathf.Cos(angle), Mathf.Sin(angle)) * 0.15f;
			}
		}

		// worldToLocal, UVs, color
		for(int ii = 0; ii < nVertices; ++ii)
        {
			Vector3 localPos				= m_vertices[m_iVertex + ii];

			// Rot 0 gives (x,y), 1 gives (-y,x), 2 gives (-x,-y), 3 gives (y,-x); local (0.5,-0.5)
			// with rot 1 lands at pos + (0.5,0.5).
			m_vertices[m_iVertex + ii].x	= pos.x + ((rot % 2 == 0 ? localPos.x : localPos.y) * (rot == 1 || rot == 2 ? -1 : 1));
			m_vertices[m_iVertex + ii].y	= pos.y + ((rot % 2 == 0 ? localPos.y : localPos.x) * (rot > 1 ? -1 : 1));

			m_uvs[m_iVertex + ii].x			= m_vertices[m_iVertex + ii].x * 96.0f / m_textureSize.x;
			m_uvs[m_iVertex + ii].y			= m_vertices[m_iVertex + ii].y * 96.0f / m_textureSize.y;

			// Vertices 0 to 5, 14 and 15 sample world light. Band vertices 6 to 13 reuse the
			// colour already written for source vertex ((ii-5)/2)+1, so 7 and 8 read vertex 2,
			// dimmed to 0.75, or 0.65 for background. This works only because the ascending loop
			// writes vertices 1 to 5 first.
			float light						= ii < 6 || ii > 13 ? 
				SSingleton<SWorld>.Inst.GetLight(m_vertices[m_iVertex + ii]) : Mathf.Min(1.0f, m_colors[m_iVertex + ((ii - 5) / 2) + 1].r) * (isBg ? 0.65f : 0.75f);
			m_colors[m_iVertex + ii]		= new Color(light, light, light, 1.0f);
        }

        // triangles
        for(int ii = 0; ii < 4; ++ii)
        {
            // Fan from corner 0 through the surface points forms the body.
            m_triangles[m_iTri + ii * 3]		= m_iVertex;
            m_triangles[m_iTri + ii * 3 + 1]	= m_iVertex + ii + 1;
            m_triangles[m_iTri + ii * 3 + 2]	= m_iVertex + ii + 2;

            // Two triangles per segment join surface points 1+ii and 2+ii to outer points 6+2ii
            // and 7+2ii.
            m_triangles[m_iTri + 12 + ii * 6]	= m_iVertex + ii + 1;
            m_triangles[m_iTri + 12 + ii * 6 + 1] = m_iVertex + 6 + (2 * ii);
            m_triangles[m_iTri + 12 + ii * 6 + 2] = m_iVertex + 7 + (2 * ii);
            m_triangles[m_iTri + 12 + ii * 6 + 3] = m_iVertex + ii + 1;
            m_triangles[m_iTri + 12 + ii * 6 + 4] = m_iVertex + 7 + (2 * ii);
            m_triangles[m_iTri + 12 + ii * 6 + 5] = m_iVertex + ii + 2;
        }

		for(int ii = 0; ii < 3; ++ii)
		{
            // Fills the wedge at each inner surface vertex between its two outer points.
            m_triangles[m_iTri + 36 + ii * 3]	= m_iVertex + ii + 2;
            m_triangles[m_iTri + 36 + ii * 3 + 1] = m_iVertex + 7 + (2 * ii);
            m_triangles[m_iTri + 36 + ii * 3 + 2] = m_iVertex + 8 + (2 * ii);
		}

		if(type == 1 || type == 2)
		{
			m_triangles[m_iTri + 45]			= m_iVertex;
			m_triangles[m_iTri + 45 + 1]		= m_iVertex + 5;
			m_triangles[m_iTri + 45 + 2]		= m_iVertex + 14;
		}

		if(type == 2)
		{
			m_triangles[m_iTri + 48]			= m_iVertex;
			m_triangles[m_iTri + 48 + 1]		= m_iVertex + 15;
			m_triangles[m_iTri + 48 + 2]		= m_iVertex + 1;
		}

		m_iVertex								+= nVertices;
		m_iTri									+= nTris * 3;
    }

    public void DrawTextureRepeated(Vector2 worldPos, Vector2 worldSize, bool alt)
    {
		// Grows by 320 vertex and 768 index slots when five more vertices or twelve more indices
		// would not fit.
		this.ResizeVerticesIFN(m_iVertex + 5, m_vertices.Length + 16 * 20);
		this.ResizeTrianglesIFN(m_iTri + 12, m_triangles.Length + 16 * 48);

        // vertices & UVs
        for(int ii = 0; ii < 5; ++ii)
        {
            // The fifth, centre vertex adds a light sample inside the rect.
            m_vertices[m_iVertex + ii].x	= worldPos.x + m_vertCoords2[ii].x * worldSize.x;
            m_vertices[m_iVertex + ii].y	= worldPos.y + m_vertCoords2[ii].y * worldSize.y;

			m_uvs[m_iVertex + ii].x			= (worldPos.x + m_vertCoords2[ii].x * worldSize.x) * 96.0f / m_textureSize.x;
			m_uvs[m_iVertex + ii].y			= (worldPos.y + m_vertCoords2[ii].y * worldSize.y) * 96.0f / m_textureSize.y;

			float light					= SSingleton<SWorld>.Inst.GetLight(m_vertices[m_iVertex + ii]);
			m_colors[m_iVertex + ii]	= new Color(light, light, light, 1.0f);
		}

		// triangles
        for(int ii = 0; ii < 4; ++ii)
        {
            // Fans around centre index 4, giving (0,1,4), (1,2,4), (2,3,4) and (3,0,4).
            m_triangles[m_iTri + ii * 3]		= m_iVertex + ii;
            m_triangles[m_iTri + ii * 3 + 1]	= m_iVertex + ((ii + 1) % 4);
            m_triangles[m_iTri + ii * 3 + 2]	= m_iVertex + 4;
        }

		m_iVertex								+= 5;
		m_iTri									+= 12;
    }

    public void Update()
    {
        m_mesh.vertices							= m_vertices;
        m_mesh.colors							= m_colors;
        m_mesh.uv								= m_uvs;
        m_mesh.normals							= m_normals;
        m_mesh.triangles						= m_triangles;
        m_mesh.RecalculateBounds();
		// Recomputed from the triangles, so the zero-filled m_normals never reach shading.
		m_mesh.RecalculateNormals();

        // Zeroing turns unused slots into (0,0,0) triangles, so a later batch with fewer draws
        // does not redraw stale geometry.
        for(int ii = 0; ii < m_triangles.Length; ++ii)
            m_triangles[ii]						= 0;
		m_iVertex								= 0;
		m_iTri									= 0;
    }

    void ResizeVerticesIFN(int nMin, int nResized)
    {
        // Resizes all four per-vertex arrays together so their lengths stay equal; Array.Resize
        // keeps existing contents, and callers pass their margin plus the current length, so
        // nResized covers nMin.
        if(m_vertices.Length < nMin)
        {
            Array.Resize(ref m_vertices, nResized);
            Array.Resize(ref m_colors, nResized);
            Array.Resize(ref m_uvs, nResized);
            Array.Resize(ref m_normals, nResized);
        }
    }

    void ResizeTrianglesIFN(int nMin, int nResized)
    {
        if(m_triangles.Length < nMin)
            Array.Resize(ref m_triangles, nResized);
    }
}
