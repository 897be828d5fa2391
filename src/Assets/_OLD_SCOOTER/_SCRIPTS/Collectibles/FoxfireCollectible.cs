/*
 * A spinning foxfire pickup worth 10, 50 or 100 points, whose value picks its sound, mesh and
 * collection effect. doStart maps the score given through SetScore to resource paths, and
 * autoBuild then loads the mesh and effect from those paths. Collection counts the pickup, strips
 * its renderer and collider, plays the effect and hides the mesh. Once the stage completes, each
 * update collects it automatically. AutoKill instead shrinks it away and marks it Expired.
 */
using UnityEngine;
using System.Collections;

public class FoxfireCollectible : Collectible
{
	/// <summary>
	/// Shared by every instance; it counts only collections made while the stage is still running.
	/// </summary>
	public static int foxFireCollectd = 0;
	
	private GameObject foxfire_mesh;
	private Transform foxfire_mesh_transform;
	
	private float rotation_rate;

	private bool m_Expired = false;
	public bool Expired
	{
		get { return m_Expired; }
	}

	protected string mesh_path;
	protected string effect_path;
	
	public void SetScore(int score)
	{
		score_ = score;
	}
	
	protected override void doStart()
	{
		m_Classification = Collectible.Type.FOXFIRE;
		switch(score_)
		{
		case 10:
			collection_sound_path = "snd_foxfire_1pt";
			mesh_path = "Foxfire 1";
			effect_path = "Foxfire 1 Collect";
			break;
		case 50:
			collection_sound_path = "snd_foxfire_5pt";
			mesh_path = "Foxfire 5";
			effect_path = "Foxfire 5 Collect";
			break;
		case 100:
			collection_sound_path = "snd_foxfire_10pt";
			mesh_path = "Foxfire 10";
			effect_path = "Foxfire 10 Collect";
			break;
		// Any other score falls back to the 10-point look and forces score_ to 10.
		default:
			collection_sound_path = "snd_foxfire_1pt";
			mesh_path = "Foxfire 1";
			effect_path = "Foxfire 1 Collect";
			score_ = 10;
			break;
		}

		collection_transform = SoundManager.instance.sound_manager.transform;

		// 1.5 to 2.5 times 60 gives 90 to 150 degrees per second, and a random sign picks the spin
		// direction.
		rotation_rate = UnityEngine.Random.Range(1.5f, 2.5f) * 60f;	//multilpy 60 and get speed in deg/sec
		if (UnityEngine.Random.Range(0, 2) == 1)
			rotation_rate *= -1;
	}

	protected override void autoBuild()
	{
		base.autoBuild();
		
		gameObject.layer = Layer.FoxfireCollectible;

		// The guard lets repeated builds reuse the mesh already parented under this transform.
		if(foxfire_mesh == null)
		{
			foxfire_mesh = Cloner.Load(mesh_path, transform);
			if(foxfire_mesh == null)
				Debug.Log("FoxfireCollectible::autoBuild ERROR - Failed to load Foxfire Mesh from file "+mesh_path+"!");
			foxfire_mesh_transform = foxfire_mesh.transform;
		}

		if(collection_effect == null)
			RuntimeLoad.AsGameObject(effect_path, out collection_effect, false);
	}

	public void AutoKill()
	{
		m_Expired = true;
		StartCoroutine(Destruct());
	}

	private System.Collections.IEnumerator Destruct()
	{
		Transform self = transform;
		float step = 0f;
		// The shrink lasts 1.5 seconds: step climbs by deltaTime/1.5 until it reaches 1, and
		// SmoothStep eases the scale.
		float rate = 1f / 1.5f;
		Vector3 currentScale = transform.localScale;
		while( step < 1f )
		{
			step += Time.deltaTime * rate;
			self.localScale = Vector3.Lerp(currentScale, Vector3.zero, MathS.SmoothStep(0f, 1f, step));
			yield return null;
		}

		Destroy(gameObject);
	}
	protected override void doHandleCollection()
	{
		if (!GameManager.instance.current_stage.stage_complete)
			foxFireCollectd ++;

		MeshRenderer renderer = (MeshRenderer)gameObject.GetComponent(typeof(MeshRenderer));
		if(renderer != null)
		{
			Destroy(renderer);
		}

		if(gameObject.collider != null)
		{
			Destroy(gameObject.collider);
		}

		if(collection_effect != null)
		{
			GameObject effect = (GameObject)Instantiate(collection_effect);
			effect.transform.position = transform.position;
			// Parenting to the player makes the effect follow them rather than stay where the
			// pickup was.
			if(GameManager.instance.current_stage.pc != null)
			{
				effect.transform.parent = GameManager.instance.current_stage.pc.transform;
			}
		}

		foxfire_mesh.SetActiveRecursively(false);
	}
	
	protected override void doUpdate()
	{
		if(foxfire_mesh_transform != null)
		{
			// The same angle about three axes each frame gives a tumbling spin.
			foxfire_mesh_transform.Rotate(Vector3.down, rotation_rate * Time.deltaTime);
			foxfire_mesh_transform.Rotate(Vector3.right, rotation_rate * Time.deltaTime);
			foxfire_mesh_transform.Rotate(Vector3.forward, rotation_rate * Time.deltaTime);
		}
		
		if(GameManager.instance.current_stage.stage_complete)
			handleCollection();
	}

	public override void OnPause( bool pStatus )
	{
		if( m_Paused != pStatus )
		{
			bool status = pStatus;
			// With particles switched off globally, emitters stay disabled even when unpaused;
			// animations still follow the real pause state.
			if (!GameManager.useParticles){ status = true; }

			if (foxfire_mesh != null)
			{
				foreach(ParticleEmitter emitter in foxfire_mesh.GetComponentsInChildren<ParticleEmitter>())
				{
					emitter.enabled = ((status)?false:true);
				}
			}

			if (collection_effect != null)
			{
				foreach(ParticleEmitter emitter in collection_effect.GetComponentsInChildren<ParticleEmitter>())
				{
					emitter.enabled = ((status)?false:true);
				}
			}

			foreach( Animation anim in this.GetComponentsInChildren<Animation>())
			{
				foreach (AnimationState state in anim)
				{
					state.speed = (pStatus)?0:1;
				}
			}
			base.OnPause(pStatus);
		}
	}
}
