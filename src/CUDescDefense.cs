/*
 * Description for defense units, with no attack, no tiles and a null texture; its LoadSprites
 * override loads nothing.
 */
using UnityEngine;

public class CUDescDefense : CUDesc
{
    public CUDescDefense(short id, int tier, float speed, Vector2 size, int hpMax, int armor) :
        base(id, typeof(CUnitDefense), tier, speed, size, hpMax, armor, null)
    {
    }

    protected override void LoadSprites(string texture)
    {
    }
}
