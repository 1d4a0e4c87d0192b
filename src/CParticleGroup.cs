/*
 * Wraps a scene object holding particle systems and an optional line renderer as one effect.
 * Emitting switches the effect on, and it switches off again once it goes quiet. The constructor
 * finds the object, caches its components, registers the group in SParticles and deactivates it.
 * Each Emit or DrawLine call activates the object and stamps the frame. OnUpdate stops emission
 * once a frame passes without such a call and deactivates the object when no particles remain,
 * while Draw assigns sorting orders from the global counter.
 */
using UnityEngine;

public class CParticleGroup
{
	public enum Layer
	{
		InObjects,
		InBackOfWater,
		InFrontOfWater,
		Front
	}

	public Transform		        m_transform;
	public ParticleSystem[]	        m_particlesSystems;
	public LineRenderer		        m_lineRenderer;
	public Layer			        m_displayLayer;
	/// <summary>
	/// Starting at int.MinValue keeps a group that never emitted from looking recent in OnUpdate.
	/// </summary>
	public int				        m_lastFrameEmit = int.MinValue;

	internal CParticleGroup(string goName, Layer displayLayer = Layer.InObjects)
	{
        GameObject go = GameObject.Find(goName);
        if (go == null)
            Debug.LogError("Particle gameobject '" + goName + "' not found\n");

        m_transform = go.transform;
		m_displayLayer = displayLayer;
		m_particlesSystems = m_transform.GetComponentsInChildren<ParticleSystem>() as ParticleSystem[];
		m_lineRenderer = m_transform.GetComponentInChildren<LineRenderer>();

		SParticles.m_particlesGroups.Add(this);
		m_transform.gameObject.SetActive(false);
	}

	public void EmitAtFrequency(Vector2 pos, double frequency, bool isLighted = true, 
	                      			float speed = 0, float variability = 0.4f, float angleMin = 0, float angleMax = 360)
	{
        // Emits the number of whole periods crossed during the last step: floor(t*f + x) now minus
        // the same at the previous step, with x shifting the phase per position. Example: f 10, t
        // 1.10, step 0.02, x 0 gives 11 - 10 = 1 particle.
        EmitNb(pos,
               (int)(GVars.m_simuTimeD * frequency + pos.x) - (int)((GVars.m_simuTimeD - G.m_simuDeltaTimeD) * frequency + pos.x),
               isLighted, speed, variability, angleMin, angleMax);
	}

	public void EmitNb(Vector2 pos, int nb, bool isLighted = true, 
	                   float speed = 0, float variability = 0.4f, float angleMin = 0, float angleMax = 360)
	{
	    m_transform.gameObject.SetActive(true);
	    m_transform.position = pos;
		m_lastFrameEmit = Time.frameCount;

		for (int group = 0; group < m_particlesSystems.Length; group++)
			for (int i = 0; i < nb; i++)
			{
				ParticleSystem.Particle p = new ParticleSystem.Particle()
											{
												position = pos,
												size = m_particlesSystems[group].startSize,
												rotation = Random.Range(angleMin, angleMax),
											};
	            
	            // Lit particles stay white but take the world light at their position as alpha.
	            p.color = (Color32)(isLighted ? new Color(1, 1, 1, SSingleton<SWorld>.Inst.GetLight(pos)) : Color.white);
	            // Lifetime, and speed below, are scaled randomly between the variability fraction
	            // and the full value.
	            p.startLifetime = p.lifetime = m_particlesSystems[group].startLifetime * Random.Range(variability, 1);

	            // SPEED AND ANGLE
	            float angle = ((nb < 5) ? Random.Range(angleMin, angleMax) : Mathf.Lerp(angleMin, angleMax, i / (nb - 1.0f))) * Mathf.Deg2Rad;
				p.velocity = SMisc.GetVector(angle, Random.Range(speed * variability, speed));

				m_particlesSystems[group].Emit(p);
			}
	}

	public void EmitAuto(Vector2 pos, float angle = 0)
	{
	    m_transform.gameObject.SetActive(true);
	    m_transform.position = pos;
	    m_transform.eulerAngles = new Vector3(0, 0, angle);
		m_lastFrameEmit = Time.frameCount;

		for (int group = 0; group < m_particlesSystems.Length; group++)
			m_particlesSystems[group].enableEmission = true;
	}

	public void DrawLine(int nbPoints)
	{
	    m_transform.gameObject.SetActive(true);
		m_lineRenderer.SetVertexCount(nbPoints);
		m_lastFrameEmit = Time.frameCount;
	}

	internal void Draw()
	{
        if (m_lineRenderer != null)
            m_lineRenderer.sortingOrder = SDisplay.m_sortingOrder;

		for (int group = 0; group < m_particlesSystems.Length; group++)
            m_particlesSystems[group].GetComponent<Renderer>().sortingOrder = SDisplay.m_sortingOrder++;
	}

	internal void OnUpdate()
	{
		// A gap of more than one frame since the last emit call ends emission, so callers must
		// emit every frame to keep an effect running.
		if(m_transform.gameObject.activeInHierarchy && Time.frameCount > m_lastFrameEmit + 1)
		{
			int particleCount = 0;

			for (int group = 0; group < m_particlesSystems.Length; group++)
			{
				m_particlesSystems[group].enableEmission = false;
				particleCount += m_particlesSystems[group].particleCount;
			}

			// The object is deactivated only once every system's live particles have died out.
			if(particleCount == 0)
				m_transform.gameObject.SetActive(false);
		}
	}
}
