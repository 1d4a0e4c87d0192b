/*
 * Keeps a per-frame pool of meshes under one parent transform and layer. Meshes are handed out and
 * stamped with the current frame number. OnUpdate shows only the meshes stamped this frame, then
 * rewinds the pool so the same objects are reused in order on the next frame.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class CMeshesList<T> where T : CMeshBase, new()
{
    public Transform m_transform;
    public CLayer m_layer;
    public int m_nbMeshesDrawn;
    public List<T> m_meshes;

    public CMeshesList(Transform listTransform, CLayer layer)
    {
        m_meshes = new List<T>();
        m_transform = listTransform;
        // A null layer falls back to the world layer.
        m_layer = (layer != null) ? layer : CLayer.World;
    }

    /// <summary>
    /// Poly meshes are matched by material rather than by draw count, so one mesh is shared per
    /// material and m_nbMeshesDrawn is left untouched.
    /// </summary>
    public CMeshPoly GetMeshPoly(Material mat, int sortingOrder)
    {
        CMeshPoly meshPoly;
        for (int k = 0; k < m_meshes.Count; k++)
        {
            meshPoly = m_meshes[k] as CMeshPoly;
            if (meshPoly != null && meshPoly.GetMat() == mat)
            {
                meshPoly.m_lastFrameDisplayed = Time.frameCount;
                meshPoly.m_go.GetComponent<Renderer>().sortingOrder = sortingOrder;
                return meshPoly;
            }
        }
        m_meshes.Add((meshPoly = new CMeshPoly()) as T);
        meshPoly.Init(m_transform, m_layer, mat);
        meshPoly.m_go.GetComponent<Renderer>().sortingOrder = sortingOrder;
        meshPoly.m_lastFrameDisplayed = Time.frameCount;
        return meshPoly;
    }

    public T GetMesh()
    {
        T mesh = null;
        // The pool grows only when this frame has already used every existing mesh.
        if (m_nbMeshesDrawn >= m_meshes.Count)
        {
            m_meshes.Add(mesh = new T());
            mesh.Init(m_transform, m_layer);
        }
        else
            mesh = m_meshes[m_nbMeshesDrawn];

        mesh.m_lastFrameDisplayed = Time.frameCount;
        m_nbMeshesDrawn++;
        return mesh;
    }

    public void OnUpdate()
    {
        int nbMeshes = m_meshes.Count;
        for (int k = 0; k < nbMeshes; k++)
        {
            if (m_meshes[k] is CMeshPoly)
                (m_meshes[k] as CMeshPoly).Update();
            else if(m_meshes[k] is CMeshQuadLit)
                (m_meshes[k] as CMeshQuadLit).Update();
            // Meshes not requested this frame are hidden, not destroyed, so they can be reused
            // later.
            m_meshes[k].m_go.SetActive(m_meshes[k].m_lastFrameDisplayed == Time.frameCount);
        }
        m_nbMeshesDrawn = 0;
    }
}
