public class CCellLocal
{
    public int m_pfCount; // has this cell been used to compute the path
    public float m_pfG; // cost of taking the shortest path to this node
    /// <summary>
    /// Cell this one was reached from; following these back rebuilds the path.
    /// </summary>
    public int2 m_pfParentCellPos;
    public bool m_pfClosed; // is this node in the closed list (cells fully processed)
    public float m_waterSlowed; // time when water slowed this cell
}
