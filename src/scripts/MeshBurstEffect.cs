/*
 * Builds a burst effect around a particle system prefab loaded as a child and keeps that system in
 * step with the effect's settings. doStart loads the prefab and picks random shapes and colours
 * when randomized or inside a stage. It then assigns the mesh and particle material and applies
 * the stored reusability, energy, emission, size and colour values. Setters store their value
 * first and push it to the particle system only once it exists, so values set earlier are applied
 * in doStart. Detonation and isDetonating both work through the emitter's emit flag, while pause
 * toggles its enabled flag.
 */
using UnityEngine;
using System;
using LiftOff;

public class MeshBurstEffect : BurstEffect {
	private GameObject      particle_system = null;
	private bool            m_ParticleDropoff = false;
	
	/// <summary>
	/// Returns null when there is no particle system or emitter, or when GameManager.useParticles
	/// is off, so callers must check the result.
	/// </summary>
	public ParticleEmitter Emitter
	{ get { if (particle_system != null &&
			    particle_system.particleEmitter != null &&
			    GameManager.useParticles) {
				return particle_system.particleEmitter;
			}
			return null;
	}}
	
	public bool ParticleDropoff
	{ get {
			return m_ParticleDropoff;
		}
		set {
			// Stored even before the particle system exists; doStart passes it on to
			// shapeChargeWithTrails only when no stage is current.
			if (m_ParticleDropoff != value) {
				m_ParticleDropoff = value;
				if (particle_system != null) {
					shapeChargeWithTrails scwTrail = (shapeChargeWithTrails)particle_system.GetComponent(typeof(shapeChargeWithTrails));
					if (scwTrail != null) {
						scwTrail.ParticleDropOff = m_ParticleDropoff;
					}
				}
			}
		}
	}
	
	public override bool Reusable {
		set {
			m_Reusable = value;
			if (particle_system != null) {
				ParticleAnimator pa = (ParticleAnimator)particle_system.gameObject.GetComponent(typeof(ParticleAnimator));
				if (pa != null) {
					// A reusable effect must not autodestruct when its particles run out; a
					// one-shot effect does.
					pa.autodestruct = (value)?false:true;
				}
			}
		}
	}
	
	public override bool RandomRotation {
		set {
			if (m_RandomRotation != value) {
				m_RandomRotation = value;
				if (particle_system != null) {
					shapeChargeWithTrails scwTrail = (shapeChargeWithTrails)particle_system.GetComponent(typeof(shapeChargeWithTrails));
					if (scwTrail != null) {
						// Turning random rotation on calls InitRotation and turning it off calls
						// ResetRotation, only on a change and only once the particle system
						// exists.
						if (m_RandomRotation) {
							scwTrail.InitRotation();
						}
						else {
							scwTrail.ResetRotation();
						}
					}
				}
			}
		}
	}
	
	public override Color[] ColorAnimation {
      	get { return m_ColorAnimation; }
		set {
			// A null array is ignored and the old colours stay.
			if (value != null) {
				m_ColorAnimation = value;
				if (particle_system != null) {
					// Emission is stopped around the colour change and then set back to its prior
					// state, so an idle effect stays idle.
					bool wasDetonating = isDetonating();
					if (wasDetonating) {
						particle_system.particleEmitter.emit = false;
					}
					setAnimationColors(m_ColorAnimation);
					particle_system.particleEmitter.emit = wasDetonating;
				}
			}
		}
	}
	
	public override void SetEnergy(float min, float max) {
		m_MinParticleEnergy = min;
		m_MaxParticleEnergy = max;
		// Values are stored even without an emitter; doStart applies them later only when
		// positive.
		if (particle_system != null && particle_system.particleEmitter != null) {
			particle_system.particleEmitter.minEnergy = m_MinParticleEnergy;
			particle_system.particleEmitter.maxEnergy = m_MaxParticleEnergy;
		}
	}
	
	public override void SetEmission(float min, float max) {
		m_MinParticleEmission = min;
		m_MaxParticleEmission = max;
		if (particle_system != null && particle_system.particleEmitter != null) {
			particle_system.particleEmitter.minEmission = m_MinParticleEmission;
			particle_system.particleEmitter.maxEmission = m_MaxParticleEmission;
		}
	}
	
	public override void SetSize(float min, float max) {
		m_MinParticleSize = min;
		m_MaxParticleSize = max;
		if (particle_system != null && particle_system.particleEmitter != null) {
			particle_system.particleEmitter.minSize = m_MinParticleSize;
			particle_system.particleEmitter.maxSize = m_MaxParticleSize;
		}
	}
	
	public Vector3 GetParticleEmitterRotation() {
		if (particle_system != null) {
			return particle_system.transform.eulerAngles;
		}
		return Vector3.zero;
	}
	
	public void SetParticleEmitterRotation(Vector3 rotation) {
		if (particle_system != null) {
			particle_system.transform.eulerAngles = rotation;
		}
	}
	
	public void SetEmit(bool onoff) {
		if (particle_system != null) {
			particle_system.particleEmitter.emit = onoff;
		}
	}
	
	public override void OnPause(bool pStatus) {
		if (m_Paused != pStatus) {
			if (particle_system != null && particle_system.particleEmitter != null) {
				// The whole block runs only on a change; the emitter is disabled while paused
				// before the base class handles the rest.
				particle_system.particleEmitter.enabled = !pStatus;
			}
			base.OnPause(pStatus);
		}
	}
	
	protected override void doStart() {
		ResourceLoader resourceLoader = new ResourceLoader();
		
		// A null or empty path falls back to the default prefab.
		if (String.IsNullOrEmpty(m_AssetPath)) {
			m_AssetPath = DEFAULT_ASSET_PATH;
		}

		// create game object
		particle_system = (GameObject)resourceLoader.load(m_AssetPath);
		particle_system.gameObject.transform.parent = this.gameObject.transform;
		particle_system.transform.localPosition = Vector3.zero;
		
		// An effect detonated before start begins emitting at once; otherwise it stays silent
		// until doDetonate.
		particle_system.particleEmitter.emit = detonated;
		
		// Inside a stage the mesh, texture and colours are always randomized, replacing any paths
		// set earlier; a null colour pick keeps the current colours.
		if (m_Randomized || GameManager.instance.current_stage != null) {
			m_BurstEffectMeshAssetPath = GameManager.instance.PickRandomBurstEffectShape();
			m_ParticleTextureAssetPath = GameManager.instance.PickRandomParticleShape();
			Color[] c = GameManager.instance.PickRandomAnimationColor();
			if (c != null) m_ColorAnimation = c;
		}
		
		// assign mesh
		UnityEngine.Object s = null;
		// With a mesh path, the loaded MeshFilter is instantiated only to copy its mesh onto the
		// particle object, and the temporary copy is then destroyed. Without a path, the default
		// mesh is used only when the prefab has no MeshFilter of its own.
		if (!String.IsNullOrEmpty(m_BurstEffectMeshAssetPath)) {
			if (RuntimeLoad.AsObject(m_BurstEffectMeshAssetPath, typeof(MeshFilter), out s)) {
				MeshFilter shapeMesh = (MeshFilter)Instantiate(s);
				if (shapeMesh != null) {
					MeshFilter currMeshFilter = (MeshFilter)particle_system.gameObject.GetComponent(typeof(MeshFilter));
					if (currMeshFilter != null) {
						currMeshFilter.mesh = shapeMesh.mesh;
					}
					else {
						MeshFilter meshFilter = particle_system.gameObject.AddComponent<MeshFilter>();
						meshFilter.mesh = shapeMesh.mesh;
					}
				}
				DestroyImmediate(shapeMesh.gameObject);
				shapeMesh = null;
			}
		}
		else {
			MeshFilter currMeshFilter = (MeshFilter)particle_system.gameObject.GetComponent(typeof(MeshFilter));
			if (currMeshFilter == null) {
				if (RuntimeLoad.AsObject(DEFAULT_MESH_ASSET_PATH, typeof(MeshFilter), out s)) {
					MeshFilter shapeMesh = (MeshFilter)Instantiate(s);
					MeshFilter meshFilter = particle_system.gameObject.AddComponent<MeshFilter>();
					meshFilter.mesh = shapeMesh.mesh;
					DestroyImmediate(shapeMesh.gameObject);
					shapeMesh = null;
				}
			}
		}
		
		// material
		if (!String.IsNullOrEmpty(m_ParticleTextureAssetPath)) {
			Texture particleTexture = null;
			if (RuntimeLoad.AsTexture(m_ParticleTextureAssetPath, out particleTexture, false)) {
				Material material = NNAIGUI.CreateMaterial(DEFAULT_SHADER_PATH, particleTexture, 3000);
				if (material != null) {
					ParticleRenderer particleRenderer = (ParticleRenderer)particle_system.gameObject.GetComponent(typeof(ParticleRenderer));
					if (particleRenderer != null) {
						particleRenderer.material = material;
					}
				}
			}
		}
		else {
			Texture dtexture = null;
			if (RuntimeLoad.AsTexture(DEFAULT_TEXTURE_ASSET_PATH, out dtexture, false)) {
				Material material = NNAIGUI.CreateMaterial(DEFAULT_SHADER_PATH, dtexture, 3000);
				if (material != null) {
					ParticleRenderer particleRenderer = (ParticleRenderer)particle_system.gameObject.GetComponent(typeof(ParticleRenderer));
					if (particleRenderer != null) {
						particleRenderer.material = material;
					}
				}
			}
		}
		
		// is reusable
		if (m_Reusable) {
			ParticleAnimator pa = (ParticleAnimator)particle_system.gameObject.GetComponent(typeof(ParticleAnimator));
			if (pa != null) {
				pa.autodestruct = false;
			}
		}
		
		// Zero or negative stored values leave the prefab's own energy, emission and size settings
		// in place.
		if (m_MinParticleEnergy > 0) {
			particle_system.particleEmitter.minEnergy = m_MinParticleEnergy;
		}
		if (m_MaxParticleEnergy > 0) {
			particle_system.particleEmitter.maxEnergy = m_MaxParticleEnergy;
		}
		if (m_MinParticleEmission > 0) {
			particle_system.particleEmitter.minEmission = m_MinParticleEmission;
		}
		if (m_MaxParticleEmission > 0) {
			particle_system.particleEmitter.maxEmission = m_MaxParticleEmission;
		}
		if (m_MinParticleSize > 0) {
			particle_system.particleEmitter.minSize = m_MinParticleSize;
		}
		if (m_MaxParticleSize > 0) {
			particle_system.particleEmitter.maxSize = m_MaxParticleSize;
		}
		
		setAnimationColors(m_ColorAnimation);
		
		// Resources loaded through this loader are released once the setup has copied what it
		// needs.
		resourceLoader.unloadAll();
		resourceLoader = null;
		
		// Outside a stage, the trail component gets the stored rotation and drop-off settings, and
		// the system's local rotation is reset.
		if (GameManager.instance.current_stage == null) {
			shapeChargeWithTrails scwTrail = (shapeChargeWithTrails)particle_system.GetComponent(typeof(shapeChargeWithTrails));
			if (scwTrail != null) {
				if (!m_RandomRotation) {
					scwTrail.ResetRotation();
				}
				scwTrail.ParticleDropOff = m_ParticleDropoff;
			}
		}
		
		if (particle_system != null && GameManager.instance.current_stage == null) {
			particle_system.transform.localRotation = Quaternion.identity;
		}
	}
	
	protected override void doUpdate() {
		if (detonated) {
			// After detonation within a stage, the emitter's enabled flag is reapplied from the
			// pause state every frame.
			if (GameManager.instance.current_stage != null && particle_system != null && particle_system.particleEmitter != null) {
				if (m_Paused) {
					particle_system.particleEmitter.enabled = false;
				}
				else {
					particle_system.particleEmitter.enabled = true;
				}
			}
		}
	}
	
	protected override void doDetonate() {
		if (particle_system != null) {
			particle_system.particleEmitter.emit = true;
		}
	}
	
	public override bool isDetonating() {
		// Detonating means the emitter is currently emitting, so SetEmit(false) also ends it.
		if (particle_system != null && particle_system.particleEmitter.emit) {
			return true;
		}
		return false;
	}
	
	public void setAnimationColors(Color[] animation_colors) {
		// Each missing prerequisite is logged and the call returns without changes.
		if (particle_system == null) {
			Debug.Log("MeshBurstEffect - setAnimationColors() Error! - Particle system is null!");
			return;
		}
		if (animation_colors == null) {
			Debug.Log("MeshBurstEffect - setAnimationColors() Error! - Null animation_colors value!");
			return;
		}
		
		ParticleAnimator pa = (ParticleAnimator)particle_system.gameObject.GetComponent(typeof(ParticleAnimator));
		if (pa == null) {
			Debug.Log("MeshBurstEffect - setAnimationColors() Error! - No particle animator available!");
			return;
		}

		pa.colorAnimation = animation_colors;
	}
}
