/*
 * Holds the shared particle groups and two particle mechanisms of its own. Pooled custom particles
 * fly from a start point toward a target and are drawn as sprites. A rain buffer is filled by
 * DrawRain calls during the frame and handed to the scene's Rain particle system. OnUpdate moves
 * and draws the custom particles, updates every group in m_particlesGroups, then flushes and
 * empties the rain buffer, so DrawRain calls made after it go into the next batch. DrawParticles
 * draws the groups of one display layer.
 */
using System.Collections.Generic;
using UnityEngine;

public class SParticles : SSingleton<SParticles>
{
	//========================================================================
	//========================================================================
	public enum Type
	{
		Miniturizor,
		Reparator
	}

	//========================================================================
	//========================================================================
	private class CPartCustom
	{
		/// <summary>
		/// Inactive entries stay in the list and are reused by Emit instead of being removed.
		/// </summary>
		public bool m_active;
		public float m_startTime;
		public Vector2 m_startPos;
		public Vector2 m_pos;
		public Color m_color;
		public float m_speed;
		/// <summary>
		/// Miniturizor particles fly to the player's fire position, and other types fly to
		/// m_paramVector.
		/// </summary>
		public Type m_type;
		public Vector2 m_paramVector;
	}
	
	//========================================================================
	//========================================================================
	internal static List<CParticleGroup>	m_particlesGroups						= new List<CParticleGroup>();
	
	/// <summary>
	/// Shared static groups, each built at class load with a name and a display layer.
	/// </summary>
	public static CParticleGroup			common_Explosion						= new CParticleGroup("common_Explosion", CParticleGroup.Layer.InObjects);
	public static CParticleGroup			common_Smoke							= new CParticleGroup("common_Smoke", CParticleGroup.Layer.InObjects);
	public static CParticleGroup			common_Fire								= new CParticleGroup("common_Fire", CParticleGroup.Layer.InFrontOfWater);
	public static CParticleGroup			common_Fireball							= new CParticleGroup("common_Fireball", CParticleGroup.Layer.InObjects);

	public static CParticleGroup			item_Jetpack							= new CParticleGroup("item_Jetpack", CParticleGroup.Layer.InObjects);
	public static CParticleGroup			item_RocketShip							= new CParticleGroup("item_RocketShip", CParticleGroup.Layer.InObjects);
	
	public static CParticleGroup			monster_ExplosiveFireflies				= new CParticleGroup("monster_ExplosiveFireflies", CParticleGroup.Layer.InObjects);

	public static CParticleGroup			terrain_Clouds							= new CParticleGroup("terrain_Clouds", CParticleGroup.Layer.Front);
	public static CParticleGroup			terrain_CrashedShip						= new CParticleGroup("terrain_CrashedShip", CParticleGroup.Layer.InObjects);
	public static CParticleGroup			terrain_LavaBurst						= new CParticleGroup("terrain_LavaBurst", CParticleGroup.Layer.InBackOfWater);
	public static CParticleGroup			terrain_LavaSmoke						= new CParticleGroup("terrain_LavaSmoke", CParticleGroup.Layer.InFrontOfWater);
	public static CParticleGroup			terrain_LavaWaterBurn					= new CParticleGroup("terrain_LavaWaterBurn", CParticleGroup.Layer.InFrontOfWater);
	public static CParticleGroup			terrain_WaterSmoke						= new CParticleGroup("terrain_WaterSmoke", CParticleGroup.Layer.InFrontOfWater);

	public static CParticleGroup			weapons_Impact							= new CParticleGroup("weapons_Impact", CParticleGroup.Layer.Front);
	public static CParticleGroup			gui_line								= new CParticleGroup("gui_line", CParticleGroup.Layer.Front);
	
	private ParticleSystem					m_particlesRain							= null;
	/// <summary>
	/// Fixed-size rain buffer sized to the system's maxParticles in OnInit. m_nbPartsRain counts
	/// the slots filled since the last flush.
	/// </summary>
	private ParticleSystem.Particle[]		m_particles								= null;
	private int								m_nbPartsRain							= 0;
	private int								m_nbWaterfallParts						= 0;
	private List<CPartCustom>				m_partsCustom							= new List<CPartCustom>();

	/// <summary>
	/// Loaded from Resources when the singleton object is constructed.
	/// </summary>
	public GameObject						m_trailPrefab							= Resources.Load("Prefabs/_ParticlesTrail") as GameObject;

	//========================================================================
	//========================================================================
	public int GetNbRainParts()
	{
		// Read from the particle system itself, not from the buffer that DrawRain is currently
		// filling.
		return m_particlesRain.particleCount;
	}
	
	//========================================================================
	//========================================================================
	public int GetNbWaterfallParts()
	{
		return m_nbWaterfallParts;
	}

	//========================================================================
	//========================================================================
	public void EmitMultiple(int count, Rect origin, float speed, Color color, Type type = 0, Rect paramVector = new Rect())
	{
		// Each particle gets a random start inside origin and a random parameter inside
		// paramVector. For example, origin (0,0,2,1) gives x in [0,2] and y in [0,1].
		for (int i = 0; i < count; ++i)
		{
			Emit(new Vector2(origin.x + Random.value * origin.width, origin.y + Random.value * origin.height),
				speed,
				color,
				type,
				new Vector2(paramVector.x + Random.value * paramVector.width, paramVector.y + Random.value * paramVector.height)
			);
		}
	}
	
	//========================================================================
	//========================================================================
	public void Emit(Vector2 origin, float speed, Color color, Type type = 0, Vector2 paramVector = new Vector2())
	{
		CPartCustom part						= null;
		// The scan keeps the last inactive entry it finds. A new entry is allocated only when all
		// entries are active, so the pool only grows.
		for (int i = 0; i < m_partsCustom.Count; ++i)
		{
			if (!m_partsCustom[i].m_active)
			{
				part							= m_partsCustom[i];
			}
		}
		if (part == null)
		{
			m_partsCustom.Add(part				= new CPartCustom());
		}
		part.m_active							= true;
		part.m_startTime						= Time.time;
		part.m_startPos							= origin;
		part.m_pos								= origin;
		part.m_color							= color;
		part.m_speed							= speed;
		part.m_type								= type;
		part.m_paramVector						= paramVector;
	}

	//========================================================================
	// Custom rain drawing, otherwise when raining inside a closed area (like main ship) rain would always appear above the roof
	//========================================================================
	public void DrawRain(Vector2 p, float radius, Color color)
	{
		// Drops beyond the buffer capacity are ignored for this frame.
		if (m_nbPartsRain >= m_particles.Length)
		{
			return;
		}
		// Drops are stored relative to the player, because OnUpdate moves the rain system to the
		// player's position.
		m_particles[m_nbPartsRain].position		= p - G.m_player.Pos;
		m_particles[m_nbPartsRain].startLifetime= 1;
		m_particles[m_nbPartsRain].lifetime		= 1;
		m_particles[m_nbPartsRain].size			= radius * 0.33f;
		// The light at the drop scales its RGB, while alpha is kept from the given color.
		float light								= SSingleton<SWorld>.Inst.GetLight(p, true);
		m_particles[m_nbPartsRain].color		= new Color(light * color.r, light * color.g, light * color.b, color.a);
		// Each call overwrites the renderer's sorting order, so the last drop drawn in the frame
		// sets it for the whole batch.
		m_particlesRain.GetComponent<Renderer>().sortingOrder = SDisplay.m_sortingOrder; // Draw rain from below when close to a ship thanks to direct sprite linking
		++m_nbPartsRain;
	}

	//========================================================================
	//========================================================================
	internal void DrawParticles(CParticleGroup.Layer displayLayer)
	{
		for (int i = 0; i < m_particlesGroups.Count; ++i)
		{
			if (m_particlesGroups[i].m_displayLayer == displayLayer)
			{
				m_particlesGroups[i].Draw();
			}
		}
	}

	//========================================================================
	//========================================================================
	protected override void OnInit()
	{
		// Requires a scene object named Rain with a ParticleSystem, and activates it.
		m_particlesRain							= GameObject.Find("Rain").GetComponent<ParticleSystem>();
		m_particlesRain.gameObject.SetActive(true);
		m_particles								= new ParticleSystem.Particle[m_particlesRain.maxParticles];
		for (int i = 0; i < m_particles.Length; ++i)
		{
			// startLifetime is preset for every slot, and DrawRain sets it again for each drop.
			m_particles[i].startLifetime		= 1;
		}
	}

	//========================================================================
	//========================================================================
	protected override void OnUpdate()
	{
		for (int i = 0; i < m_partsCustom.Count; ++i)
		{
			CPartCustom part					= m_partsCustom[i];
			if (!part.m_active)
			{
				continue;
			}
			// The Miniturizor target follows the player, so it is read again every frame.
			Vector2 targetPt					= (part.m_type == Type.Miniturizor
				? G.m_player.PosFire
				: part.m_paramVector
				);
			// t is the fraction of the distance still to travel: 1 at the start and 0 on arrival.
			float t								= Mathf.Clamp01((targetPt - part.m_pos).magnitude / (targetPt - part.m_startPos).magnitude);
			// Reparator particles grow from 0.2 to 0.4 as they arrive, while others shrink from
			// 0.4 to 0.2. Halfway, both are 0.3.
			Vector2 scale						= Vector2.one * (part.m_type == Type.Reparator ? 0.4f - 0.2f * t : 0.2f + 0.2f * t);
			// The sprite is drawn at the position before this frame's move.
			CMesh<CMeshSprite>.Get("Particles").Draw(part.m_pos, scale, SResources.m_spParticle.Sprite, part.m_color, 0f, true, false);
			// MoveTowards returns the target exactly once it is within reach, which the equality
			// test below relies on to deactivate the particle.
			part.m_pos							= Vector2.MoveTowards(part.m_pos, targetPt, Time.deltaTime * part.m_speed);
			if (part.m_pos == targetPt)
			{
				part.m_active					= false;
			}
		}
		//---------------------------------------------------
		for (int i = 0; i < m_particlesGroups.Count; ++i)
		{
			m_particlesGroups[i].OnUpdate();
		}
		//---------------------------------------------------
		m_particlesRain.SetParticles(m_particles, m_nbPartsRain);
		m_particlesRain.transform.position	= G.m_player.Pos;
		m_nbPartsRain						= 0;
	}
}
