/*
 * Nine screen anchor positions, where CenterLeft shares MiddleLeft's value, plus a flat record of
 * item plugin values stored as ints and one float weight.
 */
using UnityEngine;

public enum EAnchor
{
    UpperLeft, UpperCenter, UpperRight, MiddleLeft, Center, MiddleRight, LowerLeft, LowerCenter, LowerRight,
    CenterLeft = MiddleLeft


}


public struct CItem_PluginData
{
   
    public float m_weight;
    public int m_electricValue;
    public int m_electricOutlet;
    public int m_anchor;
    public int m_lightIntensity;
    public int m_isBlock;
    public int m_isBlockDoor;
    public int m_isReceivingForces;
    public int m_isMineral;
    public int m_isDirt;
    public int m_isPlant;
	public int m_isLavaPlant;

}
