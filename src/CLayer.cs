/*
 * Named drawing layers with three shared instances: World, UI and Scroll.
 */
using UnityEngine;

public class CLayer
{
	public string m_layerName;

	public CLayer(string layerName)
	{
		m_layerName = layerName;
	}

	public static readonly CLayer World = new CLayer("World");
	public static readonly CLayer UI = new CLayer("UI");
	public static readonly CLayer Scroll = new CLayer("Scroll");
}
