using UnityEngine;

/// <summary>
/// Description of a projectile (the damage and range are on the CAttackDesc that fires it).
/// Speeds in cells per second, angles in radians.
/// </summary>
public class CBulletDesc
{
	public CAssetSprite		m_sprite;
	public float			m_speedStart;
	public float			m_speedEnd;
	public float			m_dispertionAngleRad;
	public float			m_radius;
	public float			m_explosionRadius;		// 0 = no explosion
	public bool				m_goThroughEnnemies;
	public bool				m_pierceArmor;
	public bool				m_isPhysical;			// physical hits are not absorbed by the player's shield
	public bool				m_hasTrail;
	public bool				m_hasSmoke;

	public CBulletDesc(string spriteName, float speedStart, float speedEnd, float radius,
		float dispertionAngleRad = 0, float explosionRadius = 0, bool goThroughEnnemies = false,
		bool pierceArmor = false, bool isPhysical = false, bool hasTrail = false, bool hasSmoke = false)
	{
		m_sprite				= SResources.GetSprite("particles/bullets", spriteName);
		m_speedStart			= speedStart;
		m_speedEnd				= speedEnd;
		m_radius				= radius;
		m_dispertionAngleRad	= dispertionAngleRad;
		m_explosionRadius		= explosionRadius;
		m_goThroughEnnemies		= goThroughEnnemies;
		m_pierceArmor			= pierceArmor;
		m_isPhysical			= isPhysical;
		m_hasTrail				= hasTrail;
		m_hasSmoke				= hasSmoke;
	}
}
