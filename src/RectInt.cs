/// <summary>
/// Integer rectangle of the game. Its 3-argument form is (x range from xMinMax.x to xMinMax.y,
/// yMin, height), as the organic zone is built at CModeSolo.GetOrganicRect.
/// </summary>
public struct RectInt
{
	public int x;
	public int y;
	public int width;
	public int height;

	public RectInt(int2 xMinMax, int yMin, int height)
	{
		x				= xMinMax.x;
		y				= yMin;
		width			= xMinMax.y - xMinMax.x;
		this.height		= height;
	}

	public int yMax		{ get { return y + height; } }
	public int2 center	{ get { return new int2(x + width / 2, y + height / 2); } }
	public int2 size	{ get { return new int2(width, height); } }
}
