/*
 * Drives the fox's basic rocket on top of Rocket. Awake names its explosion sound before the base
 * Awake runs. SetMaterial and SetColor reach every renderer under rocket_mesh, inactive ones
 * included. doLaunch shows the mesh, loads one trail under the rocket and, without a rigid launch,
 * times the burst. doDetonate frees a fox riding this rocket, spawns a MeshBurstEffect at its
 * position and moves the burst sound there.
 */
using UnityEngine;

public class BasicRocket : Rocket
{
	private const string EXPLOSION_SOUND = "snd_explosion1";

	private const string TRAIL_PATH = "Rocket Trail";

	public bool horizontal = false;

	public Vector3 launch_vector = Vector3.zero;

	protected override void Awake()
	{
		explosion_sound_string = EXPLOSION_SOUND;

		base.Awake();
	}

	public void SetMaterial(Material mat)
	{
		if (rocket_mesh != null)
		{
			// The true argument also collects renderers on inactive children, so parts hidden now
			// get the material too.
			foreach (Renderer r in rocket_mesh.GetComponentsInChildren<Renderer>(true))
			{
				Util.SetMaterial(r, mat);
			}
		}
	}

	public void SetColor(Color c)
	{
		if (rocket_mesh != null)
		{
			foreach (Renderer r in rocket_mesh.GetComponentsInChildren<Renderer>(true))
			{
				r.material.SetColor("_Color", c);
			}
		}
	}

	public void launch()
	{
		launch(launch_vector);
	}

	protected override void doLaunch(Vector3 lv)
	{
		if (rocket_mesh != null)
		{
			rocket_mesh.SetActiveRecursively(true);
		}

		// Rocket trail (a rocket launched again keeps its trail)
		GameObject pObj = null;
		if (pTrailEffect == null && RuntimeLoad.AsGameObject(TRAIL_PATH, out pObj, true, m_Transform))
		{
			pTrailEffect = pObj.GetComponent<TrailEffect>();
		}

		base.doLaunch(lv);

		// The burst time assumes the rocket rises at lv.y / mass and slows under gravity until it
		// stops: lv.y 20 and mass 2 give 10 / 9.81, about 1.02 s.
		if (!rigid_launching)
		{
			// time to live: the rocket bursts at the top of its flight
			m_ttl = -(lv.y / rigidbody.mass) / Physics.gravity.y;
		}
	}

	protected override void doDetonate(SFX burstSFX)
	{
		// the fox lets go of the rocket before it bursts
		if (m_Transform.parent != null)
		{
			PlayerCharacter pc = m_Transform.parent.GetComponent<PlayerCharacter>();
			if (pc != null && pc.players_rocket == this)
			{
				pc.FoxRideOn(null, false, true);
			}
		}

		GameObject pBurstObject = new GameObject("Rocket Burst");
		pBurstObject.transform.position = m_Transform.position;

		MeshBurstEffect burst = pBurstObject.AddComponent<MeshBurstEffect>();
		burst.detonate();

		if (burstSFX != null)
		{
			burstSFX.transform.position = pBurstObject.transform.position;
		}
	}
}
