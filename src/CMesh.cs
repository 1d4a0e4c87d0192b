/*
 * Hands out pooled mesh objects of type T from named CMeshesList<T> pools that are created on
 * first request and cached in a static dictionary. Static fields of a generic class exist once per
 * closed type, so each T has its own dictionary. World groups hang under the shared "_Meshes"
 * root. All scrolled UI goes to one shared "UiScrolling" list on the Scroll layer, while
 * unscrolled UI gets one list per screen, parented to that screen. Moving to a different screen
 * also pushes the global sorting order forward, so later screens draw above earlier ones.
 */
using System.Collections.Generic;
using UnityEngine;

///////////////////// MESH LISTS
public class CMesh<T> : CMeshBase where T : CMeshBase, new()
{
	public static Dictionary<string, CMeshesList<T>>	m_dicoMeshLists = new Dictionary<string, CMeshesList<T>>();

	/// <summary>
	/// The poly list is keyed "MeshesPoly" and parented to m_trMeshesPoly; the material and sorting
	/// order are passed on to the list and are not part of the key.
	/// </summary>
	public static CMeshPoly GetMeshPoly(Material material, int sortingOrder)
	{
        CMeshesList<T> meshesList = null;
	    m_dicoMeshLists.TryGetValue("MeshesPoly", out meshesList);

		if (meshesList == null)
		{
		    var newMeshesList = new CMeshesList<T>(m_trMeshesPoly, CLayer.World);
            m_dicoMeshLists["MeshesPoly"] = newMeshesList;
            meshesList = newMeshesList;
        }
		return meshesList.GetMeshPoly(material, sortingOrder);

	}

    public static T Get(string groupName)
	{
        CMeshesList<T> meshesList = null;
        m_dicoMeshLists.TryGetValue(groupName, out meshesList);

        if (meshesList == null)
        {
            // An existing child transform of that name under the root is reused before a new one
            // is created.
            var tr = m_trListsRoot.FindChild(groupName);
            if (tr == null)
                tr = SMisc.CreateGameObject(groupName, m_trListsRoot);
            var newMeshesList = new CMeshesList<T>(tr, CLayer.World);
            m_dicoMeshLists[groupName] = newMeshesList;
            meshesList = newMeshesList;
        }

        return meshesList.GetMesh();
	}
	public static T Get(CGui gui)
	{
		return Get(gui.GetScreen(), gui.IsScrolled());
	}
	public static T Get(SScreen screen, bool isScrolled = false)
	{
	    // Only a change of screen bumps the order by 2000, so consecutive requests for the same
	    // screen share one range.
	    if (screen != SDisplay.m_lastScreenDrawn)
	    {
	        SDisplay.m_lastScreenDrawn = screen;
	        SDisplay.m_sortingOrder += 2000;
	    }

	    CMeshesList<T> meshesList = null;
        // Scrolled GUIs share one list whatever their screen.
        var meshesListName = isScrolled ? m_trUiScrollingName : screen.GetName();
	    m_dicoMeshLists.TryGetValue(meshesListName, out meshesList);

	    if (meshesList == null)
	    {
	        if (isScrolled)
	        {
	            var newMeshesList = new CMeshesList<T>(m_trUiScrolling, CLayer.Scroll);
	            m_dicoMeshLists[m_trUiScrollingName] = newMeshesList;
	            meshesList = newMeshesList;
	        }
	        else
	        {
                var newMeshesList = new CMeshesList<T>(screen.transform, CLayer.UI);
	            m_dicoMeshLists[screen.GetName()] = newMeshesList;
	            meshesList = newMeshesList;
	        }
        }

        return meshesList.GetMesh();
	}
}

public class CMeshBase
{
	public  const string	    m_trUiScrollingName = "UiScrolling";
	public GameObject	        m_go;
	public	int			        m_lastFrameDisplayed = -1;

    /// <summary>
    /// Static initializers run in textual order, so the root exists before the two child groups
    /// below are created under it.
    /// </summary>
    public static Transform     m_trListsRoot = new GameObject("_Meshes").transform;
    public static Transform     m_trMeshesPoly = SMisc.CreateGameObject("MeshesPoly", m_trListsRoot);
    public static Transform     m_trUiScrolling = SMisc.CreateGameObject(m_trUiScrollingName, m_trListsRoot);

	public virtual void Init(Transform parent, CLayer layer)
	{
		// The object is named by ToString() and takes the Unity layer looked up from the CLayer's
		// layer name.
		m_go = new GameObject(ToString());
		m_go.transform.parent = parent;
		m_go.layer = LayerMask.NameToLayer(layer.m_layerName);
	}
}
