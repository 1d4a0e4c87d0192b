/*
 * A monster that can crawl on walls. Drawing picks a rotation and flip from whichever neighbouring
 * cell it touches: floor, ceiling, right wall, left wall or background. Movement adds forces along
 * the path direction, including vertical ones only while the monster is grounded or on walls.
 */
using UnityEngine;

public class CUnitWall : CUnitMonster
{
    public CUnitWall(CUDesc uDesc, Vector2 pos)
    :
    base(uDesc, pos)
    {
    }

    protected override void DrawMonster(Vector2 pos, CTile defaultAnim, float frame, float alpha)
    {
        CUDescWall uDescWall = m_uDescMonster as CUDescWall;

        CTile anim = defaultAnim;
        float angle = 0.0f;
        bool flipX = false;

        if (!m_isWalkingOnWalls)
        {
            flipX = (m_lookingDirection.x < 0);
        }
        else
        {



            // The fractional part of Pos.y gives the height inside the cell; below 0.2 with a
            // solid cell under it, the monster is drawn upright and snapped to the cell centre.
            if ((Pos.y % 1) < 0.2f && !SWorld.Grid[PosCell.x, PosCell.y - 1].IsPassable())
            {
                flipX = (m_lookingDirection.x < 0);
                pos.y = PosCell.y + 0.5f;
            }
            else
            if (((Pos.y % 1) + (uDescWall.m_size.y)) > 0.8f && !SWorld.Grid[PosCell.x, PosCell.y + 1].IsPassable())
            {

                // On a ceiling the sprite turns by PI, so the horizontal flip test is reversed.
                flipX = (m_lookingDirection.x > 0);
                angle = Mathf.PI;
                pos.y = PosCell.y + 0.5f;
            }
            else
            if ((Pos.x % 1) + 0.5f * (uDescWall.m_size.x) > 0.7f && SWorld.Grid[PosCell.x+1, PosCell.y].IsContentBlock())
            {

                // Wall contacts turn the sprite by a quarter or three-quarter turn, so facing
                // comes from the vertical looking direction.
                flipX = (m_lookingDirection.y < 0);
                angle = Mathf.PI / 2;
                pos.x = PosCell.x + 0.5f;
            }
            else
            if ((Pos.x % 1) - 0.5f * (uDescWall.m_size.x) < 0.3f && SWorld.Grid[PosCell.x - 1, PosCell.y].IsContentBlock())
            {

                flipX = (m_lookingDirection.y > 0);
                angle = Mathf.PI*3/2;
                pos.x = PosCell.x + 0.5f;
            }
            else
            if (!SWorld.Grid[PosCell.x,PosCell.y].HasBgSurfaceOrBackwall())
            {
                flipX = (m_lookingDirection.x < 0);
            }
            else 
            {


                // Clinging to the background switches run and fight to their wall variants and
                // turns the sprite toward where it looks.
                if (anim == uDescWall.m_animRun)
                {
                    anim = uDescWall.m_animRunWall;
                }
                else if (anim == uDescWall.m_animFight)
                {
                    anim = uDescWall.m_animFightWall;
                }

                angle = Mathf.Atan2(GetLookingDirection().y, GetLookingDirection().x);
            }


        }

        CMesh<CMeshSprite>.Get("Units").DrawTile(anim, frame, pos, flipX, angle, 1.0f,alpha);
    }

    protected override void UpdateMoveForces()
    {

        base.UpdateMoveForces();

        // Push is 70% unless the monster is aggressive and has a path direction.
        float coefAggressive = m_isAggressive && m_pfDir != Vector2.zero ? 1.0f : 0.7f;


        // Forces apply only below top speed, and vertical push needs ground or a wall, so the
        // monster cannot fly through open air.
        if (m_speed.magnitude < m_uDesc.m_speedMax)
        {
            m_forces.x += m_pfDir.x * 20 * G.m_simuDeltaTime * coefAggressive;
            if (m_onGround || m_isWalkingOnWalls)
            {
                m_forces.y += m_pfDir.y * 20 * G.m_simuDeltaTime * coefAggressive;
            }
        }

        if (m_isInWater && m_pfDir.y < 0 && m_speed.y > -m_uDesc.m_speedMax && m_uDescMonster.m_canDive)
        {
            m_forces.y -= 20 * G.m_simuDeltaTime;
        }
    }
}
