/*
 * Base for particle burst components. Start destroys the whole object when particles are turned
 * off; otherwise it runs the subclass doStart, then autoBuild, then optionally scales down child
 * emitter emission. A caller fires the effect through detonate, which hands off to doDetonate and
 * records that it fired. Each Update then asks isDetonating, and once a fired, non-reusable effect
 * has finished, it trashes itself. Pausing and deletion both make Update return early, so
 * subclasses stop receiving doUpdate.
 */
using UnityEngine;

public abstract class BurstEffect : MonoBehaviour
{
	private bool					detonated_			= false;	
	public bool						detonated			
	{
		get { return detonated_; }
	}
	
	// Prefab variables.
	protected bool					m_RandomRotation	= true;
	protected bool					m_Reusable			= false;
	protected string				m_AssetPath 		= string.Empty;
	protected string				m_ParticleTextureAssetPath = string.Empty;
	protected string				m_BurstEffectMeshAssetPath = string.Empty;

	public virtual bool				RandomRotation
	{
		set { m_RandomRotation = value; }
	}

	public virtual bool				Reusable
	{
		set { m_Reusable = value; }
	}

	public string					PrefabPath
	{
		get { return m_AssetPath; }
		set { m_AssetPath = value; }
	}

	public string					ParticleTextureAssetPath
	{
		get { return m_ParticleTextureAssetPath; }
		set { m_ParticleTextureAssetPath = value; }
	}

	public string					BurstEffectMeshAssetPath
	{
		get { return m_BurstEffectMeshAssetPath; }
		set { m_BurstEffectMeshAssetPath = value; }
	}

	public static readonly string	DEFAULT_ASSET_PATH 			= "Default burst";
	public static readonly string	DEFAULT_MESH_ASSET_PATH 	= "Burst Effect Models/fireworks_torusShape";
	public static readonly string	DEFAULT_TEXTURE_ASSET_PATH 	= "Particle Textures/defaultParticle";
	public static readonly string	DEFAULT_SHADER_PATH 		= "Mobile/Particles/Alpha Blended";

	/// <summary>
	/// -1 marks each min/max pair as unset; the base SetEnergy, SetEmission and SetSize do nothing,
	/// so only subclasses that override them change these values.
	/// </summary>
	protected float					m_MinParticleEnergy 		= -1.0f;
	protected float					m_MaxParticleEnergy 		= -1.0f;
	protected float					m_MinParticleEmission 		= -1.0f;
	protected float					m_MaxParticleEmission 		= -1.0f;
	protected float					m_MinParticleSize 			= -1.0f;
	protected float					m_MaxParticleSize 			= -1.0f;

	/// <summary>
	/// Five white colour keys whose alpha rises from 0.04 through 0.71 to 1 and falls back the same
	/// way, giving a symmetric fade in and fade out.
	/// </summary>
	protected Color[]				m_ColorAnimation 			= new Color[] {new Color(  1,   1,   1, 0.04f)
																			   , new Color(  1,   1,   1, 0.71f)
																			   , Color.white
																			   , new Color(  1,   1,   1, 0.71f)
																			   , new Color(  1,   1,   1, 0.04f)};
	public virtual void				SetEnergy( float min, float max )											{ }
	public virtual void				SetEmission( float min, float max )											{ }
	public virtual void				SetSize( float min, float max )												{ }
	public virtual Color[]			ColorAnimation
	{
		get { return m_ColorAnimation; }
		set { m_ColorAnimation = value; }
	}
	protected bool					m_FlaggedForDeletion = false;
	public virtual void				OnPause(bool pStatus)
									{
										m_Paused = pStatus;
									}
	// Runtime "randomize" through generated particles.
	protected bool					m_Randomized = false;
	public bool						Randomized
	{
		get { return m_Randomized; }
		set { m_Randomized = value; }
	}
	protected bool					m_Paused = false;
	protected abstract void			doDetonate();
	public abstract bool			isDetonating();
	protected virtual void			autoBuild()
									{
										gameObject.layer = Layer.Firework;
									}
	protected virtual void			doStart() { }
	/// <summary>
	/// The order is doStart, then autoBuild, then emission scaling, so the scaling also covers any
	/// emitters created in the first two steps.
	/// </summary>
	protected void					Start()
									{
										if ( !GameManager.useParticles )
										{
											Destroy( this.gameObject );
											return;
										}
										
										doStart();
										autoBuild();

										if ( GameManager.lowerParticlesEmissionRate )
										{
											ParticleEmitter[] emitters = GetComponentsInChildren<ParticleEmitter>() as ParticleEmitter[];
											foreach ( ParticleEmitter p in emitters )
											{
												if ( p )
												{
													// The percent is divided by 100 as a float: with
													// explosionEmissionPercent 40, an emitter emitting
													// 10 to 20 becomes 4 to 8.
													p.maxEmission *= GameManager.explosionEmissionPercent / 100f;
													p.minEmission *= GameManager.explosionEmissionPercent / 100f;
												}
											}
										}
									}
	public void						detonate()
									{
										// With particles off, detonate does nothing and detonated
										// stays false, so Update never trashes the effect; Start
										// destroys it instead.
										if ( !GameManager.useParticles ) return;

										doDetonate();
										detonated_ = true;
									}
	protected virtual void			doUpdate() { }
	private void					Update()
									{
										if ( m_FlaggedForDeletion ) return;
										
										if ( m_Paused ) return;
										doUpdate();
										// Reusable effects stay alive after finishing so they can
										// be detonated again; all others destroy themselves on the
										// first frame isDetonating reports false after detonation.
										if ( detonated && !isDetonating() && !m_Reusable )
										{
											Trash();
										}
									}
	public void						Trash()
									{
										// The flag makes repeated calls, from Update or from
										// outside, issue Destroy only once, and it makes Update
										// return early until the object is gone.
										if ( !m_FlaggedForDeletion )
										{
											m_FlaggedForDeletion = true;
											Destroy( this.gameObject );
										}
									}

}
