/*
 * Implements the finale flower's centre target. autoBuild turns the launch vector into a colour
 * rank and a score. A player collision records the hit on the parent FinaleTarget, hands the
 * bullseye rocket to the player and launches both along launch_vector. doDetonate launches the
 * rocket if the player never took it, then lets the bullseye mesh play its detonation animation on
 * its own before it is destroyed. HitDoubleBonusArea enters the same collision handling with a
 * doubled score.
 */
using UnityEngine;
using System;
using LiftOff.Defs;
using LiftOff;

public class FinaleBullseyeTarget : Target {
	
	private const string BULLSEYE_MESH = "finale_Bulls";
	private const string DETONATION_ANIMATION_NAME = "Take 001";
	
	private FinaleTarget m_ParentFinaleTarget = null;
	public GameObject m_BullseyeMesh = null;
	public FinaleDirectHit m_DirectHit = null;
	public BasicRocket m_BullsRocket = null;
	
	private ColorRank bullseye_color;
	
	private bool m_HitBullsEye = false;
	public Material m_ColorMat;
	public Material m_RocketMat;
	
	private Renderer[] m_BullsRenderers;
	
	public FinaleTarget ParentFinaleTarget {
		get {
			return m_ParentFinaleTarget;
		}
		set {
			m_ParentFinaleTarget = value;
		}
	}
	
	public BasicRocket BullsRocket {
		get {
			return m_BullsRocket;
		}
	}
	
	public bool HitBullsEye {
		get {
			return m_HitBullsEye;
		}
	}
	
	/// <summary>
	/// Only an actual change of pause state is passed on to the base.
	/// </summary>
	public override void OnPause(bool pStatus) {
		if (m_Paused != pStatus) {
			base.OnPause(pStatus);
		}
	}
	
	public Material ColorMat {
		get {
			return m_ColorMat;
		}
	}
	
	public Material RocketMat {
		get {
			return m_RocketMat;
		}
	}
	
	protected override void doStart() {
		m_Classification = Type.FLOWEROCKETS;
		gameObject.layer = Layer.FinaleTarget;
		
		// The player is lifted by this offset when the bullseye is hit.
		launch_position_offset = new Vector3(0,4,0);
		
		score_ = 0;
		
		RuntimeLoad.AsMaterial("bullsRocketMaterial", out m_RocketMat, true);
	}
	
	void applyColor() {
		// Loads the rank's colour material for the bullseye renderers and tints the rocket
		// material loaded in doStart with the same rank colour.
		string colorMatPath = GetColorMaterialPathByRank(bullseye_color);
		RuntimeLoad.AsMaterial(colorMatPath, out m_ColorMat, true);
		if (m_ColorMat == null) {
			Debug.Log("FinalePetalTarget applyPetalColor() ERROR! - Failed to load color material at path:  " + colorMatPath);
		}
		
		// The renderers are collected once and reused on later calls.
		if (m_BullsRenderers == null && m_BullseyeMesh != null) {
			m_BullsRenderers = m_BullseyeMesh.GetComponentsInChildren<Renderer>();
		}
		
		if (m_BullsRenderers != null) {
			foreach (MeshRenderer rend in m_BullsRenderers) {
				if (rend != null) {
					Util.SetMaterial(rend, m_ColorMat);
				}
			}
		}
		
		if (m_RocketMat != null) {
			m_RocketMat.SetColor("_Color", GetColorValueByRank(bullseye_color));
		}
	}
	
	protected override void autoBuild() {
		if (target_mesh == null)	// just for visible confirmation
			target_mesh = m_BullseyeMesh;
		
		// The score follows the rank, from 100 for CHARCOAL to 500 for WHITE. An unknown rank
		// leaves score_ unchanged and logs an error.
		bullseye_color = GetColorRanking(launch_vector);
		switch (bullseye_color) {
		case ColorRank.CHARCOAL:
			score_ = 100;
			break;
		case ColorRank.RED:
			score_ = 200;
			break;
		case ColorRank.BLUE:
			score_ = 300;
			break;
		case ColorRank.YELLOW:
			score_ = 400;
			break;
		case ColorRank.WHITE:
			score_ = 500;
			break;
		default:
			Debug.Log("FinalePetalTarget doOnCollisionEnter() ERROR! - Invaid bullseye color: " + 
				bullseye_color + " is currently assigned!");
			break;
		}
	}
	
	//=================================================================
	protected override void doOnCollisionEnter(Collision collision) {
		// Both colliders are removed first, so neither this target nor the direct-hit area can
		// collide again.
		if (gameObject.collider != null) {
			Destroy (gameObject.collider);
		}
		if (m_DirectHit != null && m_DirectHit.collider != null) {
			Destroy (m_DirectHit.collider);
		}
		
		PlayerCharacter p = (PlayerCharacter)collision.gameObject.GetComponent(typeof(PlayerCharacter));
		if (p != null) {
			// Only a NONE state is replaced, so a HIT_BULLSEYE_2X state set by HitDoubleBonusArea
			// is kept.
			if (m_ParentFinaleTarget != null &&
				m_ParentFinaleTarget.State == FinaleState.NONE) {
				m_ParentFinaleTarget.State = FinaleState.HIT_BULLSEYE;
			}
			
			// Update HUD State
			if (GameManager.instance.current_stage != null &&
				GameManager.instance.current_stage.Hud != null) {
				if (PlayerData.instance.DiveOnPressOnly) {
					GameManager.instance.current_stage.Hud.WaitForRelease = true;
				}
				GameManager.instance.current_stage.Hud.StartDiveCooldown();
			}
			
			AchievementsManager.instance.TryUnlockAchievement(LiftOff.Achievements.ACID.A010_UltimateBullseye);
			
			if (m_ParentFinaleTarget != null) {
				m_ParentFinaleTarget.Score = score_;
			}
			SoundManager.instance.createNewSFX("snd_land", true); 
			p.TheTransform.Translate(launch_position_offset);
			
			if (m_BullsRocket != null) {
				// Unparenting before the scale is reset makes the world scale 1. Unity keeps that
				// world scale when the rocket is then parented to the player.
				m_BullsRocket.transform.parent = null;
				m_BullsRocket.transform.localScale = Vector3.one;
				m_BullsRocket.transform.parent = p.TheTransform;
				m_BullsRocket.horizontal = false;
				m_BullsRocket.transform.localPosition = PlayerCharacter.VerticalRocketOffset;
				p.HorizontalRocket = false;
				
				// This Foxrider child carries the rising sound and is passed to the player through
				// FoxRideOn.
				GameObject foxride = new GameObject("Foxrider");
				foxride.transform.parent = m_BullsRocket.transform;
				foxride.transform.localPosition = PlayerCharacter.FoxriderFinaleRocketOffset;
				foxride.transform.localRotation = Quaternion.Euler(new Vector3(90,0,0));
				foxride.transform.localScale = Vector3.one;
				SoundManager.instance.createNewSFX(foxride.transform, "snd_rising", true);
				p.FoxRideOn(foxride);
				
				// For any launch direction other than straight up, the player is moved to the
				// target's position before the offset is applied.
				if (launch_vector.normalized != Vector3.up) {
					p.transform.position = gameObject.transform.position;
					p.transform.Translate(launch_position_offset);
				}
				p.players_rocket = m_BullsRocket;

				// Start the game
				GameManager.instance.current_stage.pc.IgnoreInput(false, false);
				// Copy rocket mass. Play with this to get good height changes while riding up section 2
				m_BullsRocket.rigidbody.mass = p.rigidbody.mass;
				
				m_BullsRocket.gameObject.AddComponent<ExpiringObject>().Expiry = LiftOff.Defs.ExpiryMode.EMITTER;
				
				m_BullsRocket.SetMaterial(m_RocketMat);
				m_BullsRocket.launch(launch_vector);
				p.Launch(launch_vector);
				// Clearing the field stops doDetonate from launching the rocket the player is now
				// riding.
				m_BullsRocket = null;
			}
			
			m_HitBullsEye = true;
			if (GameManager.instance.current_stage != null) {
				GameManager.instance.current_stage.last_force_applied = launch_vector;
				GameManager.instance.current_stage.LastForceByHorizontalRocket = false;
			}
		}
	}
	
	//=================================================================
	protected override void doDetonate() {
		// The rocket is still here only if the player never collected it. In that case it flies
		// off alone in the rank colour.
		if (m_BullsRocket != null) {
			m_BullsRocket.transform.parent = null;
			
			m_BullsRocket.gameObject.AddComponent<ExpiringObject>().Expiry = LiftOff.Defs.ExpiryMode.EMITTER;
			
			m_BullsRocket.SetColor(GetColorValueByRank(bullseye_color));
			m_BullsRocket.launch(launch_vector);
		}
		
		SoundManager.instance.createNewSFX("snd_land", true);
		target_mesh.animation.CrossFade(DETONATION_ANIMATION_NAME);
		target_mesh.animation[DETONATION_ANIMATION_NAME].speed = 1;
		// Detaching lets the mesh outlive this target while its animation plays.
		target_mesh.transform.parent = null;
		
		// This effectively destroys the object, after the animation
		target_mesh.gameObject.AddComponent<ExpiringObject>().Expiry = LiftOff.Defs.ExpiryMode.ANIMATION;
		target_mesh = null;
		
		if (m_DirectHit) {
			m_DirectHit.detonate();
		}
		
		base.doDetonate ();
	}
	
	public void HitDoubleBonusArea(Collision collision) {
		if (m_ParentFinaleTarget != null &&
			m_ParentFinaleTarget.State == FinaleState.NONE) {
			m_ParentFinaleTarget.State = FinaleState.HIT_BULLSEYE_2X;
		}
		m_HitBullsEye = true;
		// The score is doubled before the shared handler copies score_ to the parent. For example,
		// a WHITE rank passes 1000 instead of 500.
		score_ *= 2;
		doOnCollisionEnter(collision);
	}
}
