/// <summary>
/// Describes one crafting recipe as an output stack and three input stacks. Unused slots default to
/// a null item with count 0, which CStack treats as empty and so always satisfied. m_groupId is
/// filled in by CRecipesGroup.
/// </summary>
public class CRecipe
{
	public string m_groupId;

	public CStack   m_out;
	public CStack   m_in1;
	public CStack   m_in2;
	public CStack   m_in3;
    public bool     m_isUpgrade;

    public CRecipe(CItem idOut = null, int nbOut = 0, CItem idIn1 = null, int nbIn1 = 0, CItem idIn2 = null, int nbIn2 = 0, CItem idIn3 = null, int nbIn3 = 0, bool isUpgrade = false)
	{
		m_out = new CStack(idOut, nbOut);
		m_in1 = new CStack(idIn1, nbIn1);
		m_in2 = new CStack(idIn2, nbIn2);
        m_in3 = new CStack(idIn3, nbIn3);

        m_isUpgrade = isUpgrade;
	}
}
