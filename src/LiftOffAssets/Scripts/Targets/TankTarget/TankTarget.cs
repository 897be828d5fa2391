using UnityEngine;
using LiftOff.Achievements;
using LiftOff.Defs;

[ExecuteInEditMode]
public class TankTarget : Target 
{
	#region constants

		private const	string TANK_MESH_RES_FOLDER		= "Tanks/";
		private const	string TANK_MATERIAL_FOLDER		= "Materials/";
		private const	string SMALL_TANK_FILE_NAME		= "lo_obj_tank_s_binary";
		private const	string MED_TANK_FILE_NAME		= "lo_obj_tank_m_binary";
		private const	string STANDARD_MAT_FILE_NAME	= "lo_obj_tank";
		private const	string DAMAGE_MAT_FILE_NAME		= "lo_obj_tank_damage";

		private const string MOVE_ANIMATION_NAME		= "Move";
		private const string FIRE_ANIMATION_NAME		= "Fire";
		private const string DAMAGED_ANIMATION_NAME		= "Damaged";
		private const string MOVE_DAMAGED_ANIMATION_NAME= "Move Damaged";

		private const float	DEFAULT_SMALL_SPHERE_COLLIDER_RADIUS	= 8f;

		private const	float	DEFAULT_SMALL_ROTATION_SPEED		= 100f; 
		private const	float	DEFAULT_SMALL_TRANSLATION_SPEED		= 30f;
		private const	float	MIN_SMALL_FIRING_DELAY				= 3f;
		private const	float	MAX_SMALL_FIRING_DELAY				= 6f;

		private const float	DEFAULT_MED_SPHERE_COLLIDER_RADIUS		= 17f;
		private const float	DEFAULT_MED_ROTATION_SPEED				= 50f; 
		private const float	DEFAULT_MED_TRANSLATION_SPEED			= 15f;
		private const float	MIN_MED_FIRING_DELAY					= 2f;
		private const float	MAX_MED_FIRING_DELAY					= 5f;
		private const float TANK_FIRING_FORCE						= 100f;
		private const float LAUNCH_FORCE_X = 0f;
		private const float LAUNCH_FORCE_Y = 40f;
		private const float LAUNCH_FORCE_Z = 0f;
		
		private const string	TANK_EXPLOSION_PATH 	= "Tanks/Effects/Tank Explosion";
		private const string	TANK_DAMAGE_PATH		= "Tanks/Effects/Tank Damage";

		private const float SHOCKWAVE_RADIUS_SMALL		= 25f;
		private const float SHOCKWAVE_SPEED_SMALL		= 15f;
		private const float SHOCKWAVE_RADIUS_MEDIUM		= 40f;
		private const float SHOCKWAVE_SPEED_MEDIUM		= 25f;
	#endregion constants
	
	#region members
		private LiftOff.Defs.EnemyBehaviorState m_TankBehaviorState;		//Designates what sort of status the target is in at present.
		private float waiting_duration								= 0;
		private Vector3 ColliderCenter_Small						= new Vector3(1f, 4f, 0f);
		private Vector3 ColliderCenter_Medium						= new Vector3(0f, 8f, 0f);
		private MeshRenderer[] m_MeshRenderers;
		private Material	m_MainMaterial;
		public	TankSize tank_size;

		private int hp = 2; //tanks can take up to two hits before they're destroyed

		private Material	dmg_material;

		private float		m_DamagedEffectTime;

		private GameObject	lastCausedObject = null;

		//Management of vertical gun mount and tank body rotation parts
		private MotionNavi	tank_nav;
		private float dBearing;					//Bearing of the turret
		private float dElevationAngle;			//Elevation of the cannon

		private Vector3 m_AimingPos;
		private float m_TimeToAimingPoint;

		protected bool m_Dormant;

		private Damage m_pDamageEffect;
		#region child transforms
		protected Transform turretTransform;
		protected Transform cannonTransform;
		#endregion child transforms
		
		private MortarShooter m_MortarShooter;
		
		private SFX	sfx_engine;

		private MeshRenderer	m_VisibilityRef;		//Just a renderer we want to check occasionally to see if it is or isn't visible
		private bool m_Visible;							//Whether or not something is currently visible

		private float TankKnockbackForce	= 5f;
		private float ShockWaveRadius		= 5f;
		private float ShockWaveSpeed		= 5f;

		#region ACCESSORS
		public bool Dormant 										//Indicates whether the collider is active yet or not.
		{ 		
			get { return m_Dormant; } 
			set{ m_Dormant = value; }
		}
		#endregion accessors
	
		public bool Visible { get{ return m_Visible; } }
		
		private void DoCheckVisibility()
		{
			// Stopping first keeps a single polling coroutine when both autoBuild and OnEnable
			// start it.
			StopCoroutine("CheckVisibility");
			StartCoroutine("CheckVisibility");
		}
		
		private System.Collections.IEnumerator CheckVisibility()
		{
			while( m_Transform != null )
			{
				// While paused, m_Visible keeps its last value.
				if( m_VisibilityRef != null && !m_Paused)
				{
					m_Visible = m_VisibilityRef.isVisible;
				}
				yield return null;
			}
		}
		
		public override void OnPause( bool pStatus )
		{
			// Animations are frozen or resumed only on an actual change of pause state, and the
			// base class is told after.
			if( m_Paused != pStatus )
			{
				Animation[] anims = GetComponentsInChildren<Animation>();
				for (int i=0; i<anims.Length; i++) 
				{
					Animation anim = anims[i];
					foreach (AnimationState A in anim) {
						A.speed = ( pStatus ? 0 : 1 );
					}
				}
				base.OnPause( pStatus );
			}
		}
	#endregion members
	#region methods
		private void Awake()
		{
			// An inspector-set launch_vector is kept. Only a zero vector gets the default
			// straight-up launch of 40.
			if (launch_vector == Vector3.zero)
			{
				launch_vector = new Vector3(LAUNCH_FORCE_X, LAUNCH_FORCE_Y, LAUNCH_FORCE_Z);
			}
			m_Classification = Target.Type.TANKS;
			score_ = 100;
			gameObject.layer = Layer.Tank;
			m_TankBehaviorState = LiftOff.Defs.EnemyBehaviorState.Waiting;
			// The first shot comes 3 to 6 seconds after spawning.
			waiting_duration = Random.Range(MIN_SMALL_FIRING_DELAY, MAX_SMALL_FIRING_DELAY);
			
			Transform parent = transform.parent;
			if(parent)
			{
				MotionNavi tn = parent.GetComponent<MotionNavi>();
				if(tn != null)
				{
					tank_nav = tn;
				}
			}
		}
		protected override void doStart()
		{
		}

		#region AUTOBUILD
			protected override void autoBuild()
			{	
				destroyMesh();
				
				string meshPath = TANK_MESH_RES_FOLDER;
				float sphereRadius = 0f;
				Vector3 sphereCenter = Vector3.zero;
		
				Transform cannonEndTransform = null;
				
				switch (tank_size)
				{
					case TankSize.SMALL:
						sphereRadius = DEFAULT_SMALL_SPHERE_COLLIDER_RADIUS;
						sphereCenter = ColliderCenter_Small;
						meshPath += SMALL_TANK_FILE_NAME;
						// The small tank has one hit point and loads no damage material, so a
						// single hit destroys it.
						this.hp = 1;
						score_ = 300;
						target_mesh = Cloner.Load(meshPath,transform);
						// These hierarchy paths must match the loaded model. A missing node makes
						// the chained Find calls fail.
						turretTransform = target_mesh.transform.Find("SmallTank/ST_turret");
						cannonTransform = turretTransform.Find("grp_cannon");
						cannonEndTransform = cannonTransform.Find("tank_small_cannon/cannon_end");
			
						GameObject m_VisibilityRefObj = target_mesh.transform.Find("SmallTank/ST_body/tank_small_body").gameObject;
						m_VisibilityRef = (MeshRenderer)m_VisibilityRefObj.GetComponent(typeof(MeshRenderer));
						ShockWaveRadius = SHOCKWAVE_RADIUS_SMALL;
						ShockWaveSpeed = SHOCKWAVE_SPEED_SMALL;
						TankKnockbackForce = 5f;
						
						break;
					case TankSize.MED:
						sphereRadius = DEFAULT_MED_SPHERE_COLLIDER_RADIUS;
						sphereCenter = ColliderCenter_Medium;
						meshPath += MED_TANK_FILE_NAME;
						this.hp = 2;
						score_ = 400;
						target_mesh = Cloner.Load(meshPath,transform);
						ShockWaveRadius = SHOCKWAVE_RADIUS_MEDIUM;
						ShockWaveSpeed = SHOCKWAVE_SPEED_MEDIUM;
						TankKnockbackForce = 10f;
						
						string matName = "Tanks/Materials/" + DAMAGE_MAT_FILE_NAME;
						
						turretTransform = target_mesh.transform.Find("MediumTank/GRP_turret_all");
						cannonTransform = turretTransform.Find("MT_turret_anim/grp_cannon");
						cannonEndTransform = cannonTransform.Find("Barrel_Model_MT/cannon_end");
			
						GameObject m_VisibilityRefObj2 = target_mesh.transform.Find("MediumTank/MT_body_group/MT_body_model").gameObject;
						m_VisibilityRef = (MeshRenderer)m_VisibilityRefObj2.GetComponent(typeof(MeshRenderer));
			
						Transform smokeTransform = target_mesh.transform.Find("MediumTank/MT_body_group/grp_exhaust");
						if (smokeTransform != null)
						{
							ExhaustSmoke smoker = (ExhaustSmoke)smokeTransform.GetComponent(typeof(ExhaustSmoke));
							if (smoker == null)
							{
								smokeTransform.gameObject.AddComponent(typeof(ExhaustSmoke));
							}
						}
						GameObject damage = Cloner.Load(TANK_DAMAGE_PATH, transform);
						m_pDamageEffect = (Damage)damage.GetComponent(typeof(Damage));
						
						//load the damaged materials, we will be using them latter
						if( RuntimeLoad.AsMaterial(matName, out dmg_material, true) )
						{
							dmg_material.SetColor("_AdditionalColor", Color.black);
						}
						
						break;
				}
				target_mesh.transform.localScale *= (float)GameManager.scaleFixFactor;
				if(target_mesh == null)
				{
					Debug.Log("BasicTarget autoBuild() ERROR - Failed to load target_mesh!!!");
				}
				else
				{
					//Load the main material
					string matPath = "Tanks/Materials/lo_object_tank";
					
					RuntimeLoad.AsMaterial(matPath, out m_MainMaterial, true);
					if(m_MainMaterial != null)
					{
						m_MainMaterial.SetColor("_AdditionalColor", Color.black);
					}
					m_MeshRenderers = target_mesh.GetComponentsInChildren<MeshRenderer>();
					if (m_MainMaterial != null)
					{
						foreach (MeshRenderer _mRend in m_MeshRenderers)
						{
							if (_mRend != null)
							{
								Util.SetMaterial(_mRend, m_MainMaterial);
							}
						}
					}
					//seta the sound effect for the tank engine
					sfx_engine = SoundManager.instance.createNewSFX(target_mesh.transform, "snd_tank_engine", true);
					//make sure it doesn't play automatically
					Animation target_anim = (Animation)target_mesh.GetComponent(typeof(Animation));
					target_anim.playAutomatically = false;
				}
				
				// The collider is sized after base.autoBuild, so these radius and center values
				// are the ones left on it.
				base.autoBuild();
				
				if (collider != null)
				{
					SphereCollider sphereCollider = (SphereCollider)collider;
					sphereCollider.radius = sphereRadius;
					sphereCollider.center = sphereCenter;
				}
				// The launch point sits half a radius above the collider center. For the small
				// tank that is 4 + 8/2 = 8. For the medium tank it is 8 + 17/2 = 16.5.
				launch_position_offset = new Vector3(sphereCenter.x, sphereCenter.y + sphereRadius / 2f, sphereCenter.z);
				
				m_MortarShooter = (MortarShooter)cannonEndTransform.GetComponent(typeof(MortarShooter));
				if (m_MortarShooter == null)
				{
					m_MortarShooter = (MortarShooter)cannonEndTransform.gameObject.AddComponent(typeof(MortarShooter));
				}
				DoCheckVisibility();
			}
			
			private void OnEnable()
			{
				DoCheckVisibility();
			}
			
			private void OnTriggerEnter(Collider trigger)
			{
				Debug.Log("Tank entered trigger " + trigger.ToString());
				Shockwave swave = (Shockwave)trigger.gameObject.GetComponent(typeof(Shockwave));
				if (swave != null)
				{
					// Shockwaves deal their own damage amount, and each wave counts once.
					Damage(swave.gameObject, swave.Damage);
				}
			}
			
			protected override void doOnCollisionEnter(Collision collision)
			{
				BasicRocket df_rocket = (BasicRocket)collision.gameObject.GetComponent(typeof(BasicRocket));
				if(df_rocket != null)
				{
					SoundManager.instance.createNewSFX(gameObject.transform, "snd_riccochet", true);		//Make a ricochet sound to let the user know they just shot at something important
					df_rocket.rigid_launching = false;
					// The rocket bounces off along launch_vector. If the player is riding it, the
					// player is detached, moved to tank height plus the launch offset, given input
					// back and launched the same way.
					df_rocket.launch(launch_vector);
					PlayerCharacter dfpc =  GameManager.instance.current_stage.pc;
					if( dfpc != null )
					{
						if( df_rocket == dfpc.players_rocket )
						{
							dfpc.FoxRideOn(null);
							dfpc.players_rocket = null;
							dfpc.transform.position = new Vector3(dfpc.transform.position.x, gameObject.transform.position.y + launch_position_offset.y, dfpc.transform.position.z);
							dfpc.IgnoreInput(false, false);
							dfpc.Launch(launch_vector);
						}
					}
					// Damage is applied before detonate, with the rocket object as the source for
					// the repeat-hit check.
					Damage(df_rocket.gameObject);
					df_rocket.detonate();
				}
				else
				{
					PlayerCharacter pc = collision.gameObject.GetComponent<PlayerCharacter>();
					// A player without a rocket only gets the ricochet sound and deals no damage.
					if (pc && pc.players_rocket == null)
					{
						SoundManager.instance.createNewSFX(gameObject.transform, "snd_riccochet", true);		//Make a ricochet sound to let the user know they just tried to munch shield
					}
				}
			}
			private void Damage(GameObject causedObject)
			{
				Damage(causedObject, 1);
			}
			private void Damage(GameObject causedObject, int damageAmount)
			{
				// A hit from the same object as the previous hit is ignored, so a shockwave that
				// stays in the trigger, or a rocket that touches twice, deals damage only once.
				// Only a different object can damage the tank again.
				if (this.lastCausedObject == causedObject)
					return;
				lastCausedObject = causedObject;
				
				hp -= damageAmount;
				// Clamping to zero lets overkill still reach case 0. For example, hp 1 hit for 3
				// gives -2, which becomes 0. If hp is still 2 or more, no case matches and nothing
				// visible changes.
				hp = Mathf.Max(hp, 0);
				switch(hp)
				{
					case 1:
						// Only the medium tank has the damaged and damaged-move animations.
						if (tank_size == TankSize.MED)
						{
							//make it changes the animation 
							target_mesh.animation.CrossFade(DAMAGED_ANIMATION_NAME);
							target_mesh.animation.CrossFadeQueued(MOVE_DAMAGED_ANIMATION_NAME);
						}
						//change the texture of the material to a damage 
						if (dmg_material != null)
						{
							m_DamagedEffectTime = 1f;
							
							foreach (MeshRenderer _mRend in m_MeshRenderers)
							{
								if ( _mRend != null )
								{
									_mRend.material = dmg_material;
								}
							}
						}
						if( m_pDamageEffect )
						{
							m_pDamageEffect.SetEmissionRate( 1.0f, 2.0f );
						}
						break;
					case 0:
						if (hp == 0)
						{
							// Being destroyed by a shockwave unlocks the friendly misfire
							// achievement.
							Shockwave shockWave = causedObject.GetComponent<Shockwave>();
							if (shockWave != null)
							{
								AchievementsManager.instance.TryUnlockAchievement(ACID.A022_FriendlyMisfire);
							}
							
							BasicRocket df_rocket = causedObject.GetComponent<BasicRocket>();
							if (df_rocket != null)
							{
								GameManager.instance.current_stage.AddRocketTankCollision(df_rocket.ParentInstanceId);
							}
							
							//Destroy tank, largely duplicating code from BasicTarget.destroy because we want to be able to ADD the tank childs to the expiringobject
							//so they'll all be chilled to the same framerate as the expiring object (so tanks don't blow up in "lower framerate time"
							ExpiringTankObject expiringtank = new GameObject("Expiring Tank").AddComponent<ExpiringTankObject>();
							expiringtank.Expiry 		= ExpiryMode.EMITTER;
							//the new explosion will share the same parents as the target, this should be the route
							//dont thikn it is the best way of doing this but it seems to work for now
							if (m_Transform != null && m_Transform.parent != null)
							{
								MotionBase tar_mb = m_Transform.parent.GetComponent<MotionBase>();
								if ( tar_mb != null && tar_mb.TheTransform.parent != null)
								{
									expiringtank.TheTransform.parent = tar_mb.TheTransform.parent;
								}
								else
								{
									
									expiringtank.TheTransform.parent = m_Transform.parent;
								}
							}
							else //assign it to the stage
							{
								expiringtank.TheTransform.parent = null;
							}
							
							expiringtank.transform.position = m_Transform.position;
							
							// The mesh moves under the expiring object so it outlives this
							// GameObject, which is destroyed below.
							target_mesh.transform.parent = expiringtank.transform;			//Move required mesh objects into the expiringtank parent
							expiringtank.TargetMesh = target_mesh;
							
							bool waitForDetonation = false;
							
							GameStage curStage = GameManager.instance.current_stage;
							if (curStage != null)
							{
								if (curStage.win_condition == WinCondition.WIN_CONDITION_ENEMIES)
								{
									curStage.SetLastEnemyObj(expiringtank);
									// When this is the last objective and there is no boss, the
									// explosion waits for detonation so it can be shown at the
									// end-of-game view.
									if (curStage.BossFight == null && curStage.CountObjectives() == 1)
									{
										waitForDetonation = true;
										expiringtank.WaitForDetonation = true;
										switch (this.tank_size)
										{
											case TankSize.SMALL:
												expiringtank.ViewHeight = 48f;
												break;
											case TankSize.MED:
												expiringtank.ViewHeight = 48f;
												break;
										}
									}
								}
								if (curStage.win_condition == WinCondition.WIN_CONDITION_ENEMIES)
								{
									curStage.UpdateObjectives(gameObject); //For enemy won conditions this can update objectives if the creation of the particle effect and sound took more than one update
								}
							}
							
							//Add a particle system to visually show the target exploding
							GameObject tankExplosion = Cloner.Load( TANK_EXPLOSION_PATH, expiringtank.transform );
							if( tankExplosion != null )
							{
								TankExplosion expTank = (TankExplosion)tankExplosion.GetComponent(typeof(TankExplosion));
								expTank.shockwaveRadius = ShockWaveRadius;
								expTank.shockwaveSpeed = ShockWaveSpeed;
								
								if (tank_size == TankSize.SMALL)
								{
									expTank.StartingRadius = DEFAULT_SMALL_SPHERE_COLLIDER_RADIUS;
								}
								else
								{
									expTank.StartingRadius = DEFAULT_MED_SPHERE_COLLIDER_RADIUS;
								}
								
								//stop the engine sound there
								if( sfx_engine )
								{
									sfx_engine.stopSFX();
								}
								expTank.waitForDetonation = waitForDetonation;
								//set the parent
								tankExplosion.transform.parent = expiringtank.transform;
								expiringtank.TankExplosionEffect = expTank;
							}
							
							//if this is in a navi route, add the explosion to the whole tank to the route
							if (m_Transform.parent != null && m_Transform.parent.gameObject.GetComponent(typeof(MotionNavi)) != null)
							{
								expiringtank.transform.parent = m_Transform.parent.parent;
							}
							
							//add gameplay sounds or what ever
							SFX sfx_explosion = SoundManager.instance.createNewSFX(expiringtank.transform, "snd_tank_dies",false);
							expiringtank.ExplosionSFX = sfx_explosion; //Give the expiringtank the explosion sound so the explosion can be played after it's necessary for the mesh to be paused for the end of game camera view.
							
							//turning the damage efect off and handing it to the expiring tank
							if (m_pDamageEffect != null)
							{
								m_pDamageEffect.Done();
								m_pDamageEffect.transform.parent = expiringtank.transform;
							}

							
							// When waiting for detonation, this object is removed directly and the
							// expiring tank handles the blast later.
							if (!waitForDetonation)
							{
								this.detonate(waitForDetonation);
							}
							else
							{
								GameObject.Destroy(gameObject);
							}
						}
						break;
				}
				
			}

			private void fire()
			{
				
				m_MortarShooter.Fire(m_AimingPos, TankKnockbackForce, TANK_FIRING_FORCE);
				target_mesh.animation.CrossFade(FIRE_ANIMATION_NAME);
				switch (tank_size)
				{
				case TankSize.SMALL:
					// The move animation is queued only for tanks on a route. A damaged medium
					// tank uses the damaged move.
					if (tank_nav != null)
					{
						target_mesh.animation.CrossFadeQueued(MOVE_ANIMATION_NAME);
					}
					break;
				case TankSize.MED:
					if (tank_nav != null)
					{
						if (hp == 1)
						{
							target_mesh.animation.CrossFadeQueued(MOVE_DAMAGED_ANIMATION_NAME);
						}
						else
						{
							target_mesh.animation.CrossFadeQueued(MOVE_ANIMATION_NAME);
						}
					}
					break;
				}
				target_mesh.animation.CrossFadeQueued(FIRE_ANIMATION_NAME);	//Begin Firing animation...resets back to normal and maintains current speed.
			}

			private void SetAim()
			{
				// Picks the first of five predicted player positions that a shell at speed 100 can
				// reach in time, taking prediction i as i+1 seconds ahead. A point 250 away needs
				// 2.5 s, so i=2 (3 s) is chosen. If none is reachable, the last one (5 s) is kept.
				// The call must return at least five positions.
				Vector3[] predictions = GameManager.instance.current_stage.pc.GetPredictedPositions(5);
				for (int i = 0; i < 5; i++)
				{
					m_TimeToAimingPoint = i + 1;
					m_AimingPos = predictions[i];
					Vector3 toAimPoint = m_AimingPos - m_Transform.position;
					float tof = toAimPoint.magnitude / 100f;
					if (tof <= m_TimeToAimingPoint)
						break;
				}
			}
			/// <summary>
			/// Aims at the target
			/// </summary>
			/// <returns>true if there is new movement this time</returns>
			private bool AdjustAim()
			{
				Vector3 dirToAim = m_AimingPos - turretTransform.position;
				Vector2 m_LookDir = new Vector2(turretTransform.forward.x, turretTransform.forward.z);
				Vector2 dirToAim2D = new Vector2(dirToAim.x, dirToAim.z);

				float errorFromDir = Vector2.Angle(m_LookDir, dirToAim2D);
				
				//calculate the vector products to know if the angle is positive or negative 
				// x1*y2 - x2*y1 > 0 so the point is in the right
				float crossProd = (m_LookDir.y * dirToAim2D.x) - (m_LookDir.x * dirToAim2D.y);
				if (crossProd > 0)
				{
					dBearing = errorFromDir;
				}
				else
				{
					dBearing = -errorFromDir;
				}
				
				//now check elevation. Do it in an aggregate space
				
				Vector3 cannonDistFromRotationCenter = cannonTransform.position - turretTransform.position;

				// Degrees to radians.
				float rotationAngle = 0.01745329f*dBearing;
				
				// The cannon offset is rotated by the pending bearing, so the elevation is worked
				// out from where the cannon will be once the turret has finished turning.
				cannonDistFromRotationCenter = new Vector3(
					Mathf.Cos(rotationAngle)*cannonDistFromRotationCenter.x + Mathf.Sin(rotationAngle)*cannonDistFromRotationCenter.z,
					cannonDistFromRotationCenter.y,
					-Mathf.Sin(rotationAngle)*cannonDistFromRotationCenter.x + Mathf.Cos(rotationAngle)*cannonDistFromRotationCenter.z
													  );
				
				
				Vector3 virtualTurretPosition = turretTransform.position + cannonDistFromRotationCenter;
				
				Vector3 v2Aim = m_AimingPos - virtualTurretPosition;
				
				Vector2 v2AimDist2D = new Vector2(v2Aim.x, v2Aim.z);
				
				// Radians to degrees, negated because a negative X rotation tips the cannon up.
				// Clamping to zero below means the cannon never points below level.
				float elevationAngle = -57.29578f*Mathf.Atan2(v2Aim.y, v2AimDist2D.magnitude);
				
				if (elevationAngle > 180f)
				{
					elevationAngle -= 360;
				}
				
				if (elevationAngle > 0f)
				{
					elevationAngle = 0;
				}
				
				float currentElevationAngle = cannonTransform.transform.localEulerAngles.x;
				
				// localEulerAngles is in 0..360, so 350 becomes -10 before the difference is taken
				// against the signed target.
				if (currentElevationAngle > 180)
				{
					currentElevationAngle -= 360;
				}
				dElevationAngle = elevationAngle - currentElevationAngle;
				return true;
		
			}
			#endregion AUTOBUILD

			private void Update()
			{
				// m_Visible comes from the visibility coroutine. Tanks that are off screen or
				// dormant neither count down to a shot nor aim.
				if (!m_Visible || m_Dormant) //Don't bother updating if we're not visible...
				{
					return;
				}
				if(GameManager.instance.current_stage != null && GameManager.instance.current_stage.GameActive()	&& !m_Paused)
				{
					if (m_DamagedEffectTime > 0)
					{
						m_DamagedEffectTime -= Time.deltaTime;
						if (m_DamagedEffectTime < 0)
						{
							m_DamagedEffectTime = 0;
						}
						float Damaged = 144f/255f;
						// The damaged tint starts at 1 s and fades from 144/255 grey to black.
						// After 0.5 s each channel is about 0.28.
						float iDamaged = (m_DamagedEffectTime > 1) ? 1 : m_DamagedEffectTime;
						if (dmg_material != null)
						{
							dmg_material.SetColor("_AdditionalColor",new Color(Damaged*iDamaged,Damaged*iDamaged,Damaged*iDamaged));
						}
					}

					switch (m_TankBehaviorState)
					{
						case LiftOff.Defs.EnemyBehaviorState.Waiting:
							//Sit there, twiddle our thumbs...for realz.
							waiting_duration -= Time.deltaTime;
							if (waiting_duration <= 0)
							{
								m_TankBehaviorState = LiftOff.Defs.EnemyBehaviorState.Aiming;
								SetAim();
							}
							break;
						case LiftOff.Defs.EnemyBehaviorState.Aiming:
							//calculate the bearing that needs to be set for the turret to point at the predicted firing location.
							m_TimeToAimingPoint -= Time.deltaTime;
							AdjustAim();
							float dAngle = 0;
							if (dBearing < 0)
							{
								// The turret turns at most 90 degrees per second and never past
								// the target. At 60 fps one step is 1.5 degrees, and a remaining 1
								// degree is taken in one step.
								dAngle = -90 * Time.deltaTime;
								if (dAngle < dBearing)
								{
									dAngle = dBearing;
								}
							}
							else if (dBearing > 0)
							{
								dAngle = 90 * Time.deltaTime;
								if (dAngle > dBearing)
								{
									dAngle = dBearing;
								}
							}
							if (dAngle != 0)
							{
								turretTransform.Rotate(Vector3.up,dAngle);
							}
							//setting cannon elevation - just a rotation around X
							dAngle = 0;
							if (dElevationAngle < 0)
							{
								dAngle = -90 * Time.deltaTime;
								if (dAngle < dElevationAngle)
								{
									dAngle = dElevationAngle;
								}
							}
							else if (dElevationAngle > 0)
							{
								dAngle = 90 * Time.deltaTime;
								if (dAngle > dElevationAngle)
								{
									dAngle = dElevationAngle;
								}
							}
							if (dAngle != 0)
							{
								cannonTransform.Rotate(Vector3.right, dAngle);
							}
							Vector3 dist = m_AimingPos - m_MortarShooter.transform.position;
							// This 100 is the shell speed and must stay equal to TANK_FIRING_FORCE
							// and the divisor in SetAim, or shots will be mistimed.
							float ToF = dist.magnitude/100f; //velocity of 100 is used for fireing the shell
							// The shot is ready when the remaining time to the aim point matches
							// the shell's flight time within 0.05 s. If the shell would arrive too
							// late, aim again. If it would arrive too early, keep waiting while
							// m_TimeToAimingPoint counts down.
							float error = m_TimeToAimingPoint - ToF;
							//Ok, we should have the cannon aimed. There are consequences if we don't either have a faster ToF than is required
							if (error <= -0.05f) //If the predicted firing position is in the past, then we need to update the prediction.
							{
								SetAim();
							}
							else if (error <= 0.05f) //If an accurately timed shot is created, then we're ok to just let fly.
							{
								//we are using turret forward only to see it the things is ok now
								bool CanFire = Vector3.Angle(dist, m_MortarShooter.transform.forward) < 5.0f;
								// The shell leaves along the shooter's forward, so the shot is
								// only fired within 5 degrees of the aim line. Otherwise the tank
								// keeps aiming.
								if (CanFire)
								{
									fire();
									m_TankBehaviorState = LiftOff.Defs.EnemyBehaviorState.Waiting;
									// The next shot waits 3 to 6 seconds, for both sizes.
									waiting_duration = UnityEngine.Random.Range(MIN_SMALL_FIRING_DELAY, MAX_SMALL_FIRING_DELAY);
								}
							}
							break;
					}
				}
			}

	#endregion methods

	public enum TankSize
	{
		SMALL = 0,
		MED = 1,
	}
}
