using UnityEngine;

/// <summary>
/// Fires and updates the bullets (G.m_bullets); destroys each bullet's trail when it ends.
/// </summary>
public class SBullets : SSingleton<SBullets>
{
	//================================================================================
	// One call fires one bullet from posFire toward posTarget (only the direction matters)
	//================================================================================
	public CBullet FireBullet(CAttackDesc attackDesc, CUnit attacker, Vector2 posFire, Vector2 posTarget)
	{
		if (attackDesc == null || attackDesc.m_bulletDesc == null)
			return null;
		// The angle is in radians, and only the direction counts. For example, fire at (0,0) and
		// target at (0,2) give π/2 whatever the distance.
		CBullet bullet = new CBullet(attackDesc, attacker, posFire, Mathf.Atan2(posTarget.y - posFire.y, posTarget.x - posFire.x));
		G.m_bullets.Add(bullet);
		return bullet;
	}

	public void CleanAll()
	{
		for (int i = 0; i < G.m_bullets.Count; i++)
		{
			// Trails are destroyed before Clear, because afterwards nothing here still references
			// them.
			DestroyTrail(G.m_bullets[i]);
		}
		G.m_bullets.Clear();
	}

	//================================================================================
	//================================================================================
	protected override void OnUpdateSimu()
	{
		int nbKept = 0;
		for (int i = 0; i < G.m_bullets.Count; i++)
		{
			CBullet bullet = G.m_bullets[i];
			if (bullet != null && bullet.Update())
			{
				// In-place compaction keeps the order in one pass. A dropped bullet loses its
				// trail first.
				G.m_bullets[nbKept++] = bullet;
			}
			else
			{
				DestroyTrail(bullet);
			}
		}
		// Drops the tail. With 5 bullets and 3 kept, this removes 2 starting at index 3.
		G.m_bullets.RemoveRange(nbKept, G.m_bullets.Count - nbKept);
	}

	private static void DestroyTrail(CBullet bullet)
	{
		if (bullet != null && bullet.GetTrail() != null)
		{
			Object.Destroy(bullet.GetTrail().gameObject);
		}
	}
}
