/*
 * Drives a multi-phase boss fight with intermissions between the phases. Start hides every phase's
 * targets and loads a recoloured material; Init sorts the environment node's children into
 * per-phase terrain lists. Each NextPhase advances the phase enum, and ChangePhase enables that
 * phase's targets, tanks and paths, puts earlier turrets to sleep, and starts coroutines that
 * break up terrain or absorb it into the boss. Intermissions play a cutscene and call NextPhase
 * themselves when it ends, while the boss HP callbacks pick the path for the current hit count and
 * advance the phase when HP runs low.
 */
using LiftOff;
using LiftOff.Defs;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(GameStage))]
public class BossEncounter : MonoBehaviour
{

	/// <summary>
	/// Seconds given to each absorbed piece as its DestructTime when it is pulled into the boss.
	/// </summary>
	public const float ENV_ABSORPTION_TIME = 2.0f;

	public BasicTarget[] m_Phase1Targets = null;
	public MotionNavi[] m_Phase1BossNavi = null;
	public MotionNavi[] m_Phase1PathingTanks = null;
	public FortTurret[] m_Phase1Turrets = null;
	public GameObject m_Phase1ChangeExplosives = null;
	
	public BasicTarget[] m_Phase2Targets = null;
	public MotionNavi[] m_Phase2BossNavi = null;
	public MotionNavi[] m_Phase2PathingTanks = null;
	public FortTurret[] m_Phase2Turrets = null;
	public FortTurret m_Phase2AbsorbedTurret = null;
	public GameObject m_Phase2ChangeExplosives = null;
	
	public BasicTarget[] m_Phase3Targets = null;
	public MotionNavi[] m_Phase3BossNavi = null;
	public FortTurret[] m_Phase3Turrets = null;
	
	public BasicTarget[] m_Phase4Targets = null;
	public MotionNavi m_Phase4BossNavi = null;
	
	public GameObject m_EnvironmentNode = null;
	
	public TextAsset[] m_IntermissionCutscenes = null;
	
	private LiftOff.Defs.Phase m_Phase;
	
	public Vector3 m_Phase1LaunchVector = new Vector3(0f, 75f, 0f);
	private List<GameObject> m_Phase1TerrainDestructibles = new List<GameObject>();
	
	public Vector3 m_Phase2LaunchVector = new Vector3(0f, 75f, 0f);
	private List<GameObject> m_Phase2TerrainDestructibles = new List<GameObject>();
	private List<GameObject> m_Phase2TerrainAbsorbables = new List<GameObject>();
	
	/// <summary>
	/// One vector per phase-3 stage; Intermission2 appends m_Phase4LaunchVector to these before
	/// handing the array to the UltimateTank.
	/// </summary>
	public Vector3[] m_Phase3LaunchVectors = new Vector3[] { new Vector3(0f, 100f, 0f), new Vector3(0f, 100f, 0f), new Vector3(120f, 120f, 0f) };
	
	public Vector3 m_Phase4LaunchVector = new Vector3(0f, 100f, 0f);

	private CutScenePlayer m_Cutscene = null;
	private GameObject m_TheBoss = null;
	private MegaTank m_BossMegaTank = null;
	private UltimateTank m_BossUltimaTank = null;
	private Material m_RecoloredMat = null;
	private Shockwave m_TransitionShockwave = null;
	
	private Transform m_BossParent = null;

	public LiftOff.Defs.Phase CurrentPhase
	{
		get { return m_Phase; }
	}
	
	public bool Alive
	{
		get { return m_Phase != LiftOff.Defs.Phase.Defeated; }
	}
	
	public GameObject TheBoss
	{
		get { return m_TheBoss; }
		set { m_TheBoss = value; }
	}
	
	public MegaTank BossMegaTank
	{
		get { return m_BossMegaTank; }
		set { m_BossMegaTank = value; }
	}
	
	public UltimateTank BossUltimaTank
	{
		get { return m_BossUltimaTank; }
		set { m_BossUltimaTank = value; }
	}
	
	public Shockwave TransitionShockwave
	{
		get { return m_TransitionShockwave; }
		set { m_TransitionShockwave = value; }
	}
	
	public Transform BossParent
	{
		get { return m_BossParent; }
		set
		{
			// Only the first non-null assignment sticks and later sets are ignored, so the boss
			// always falls back to the same parent whenever a path slot is empty.
			if (m_BossParent == null)	m_BossParent = value;
		}
	}
	
	private void Start()
	{
		// Toggle OFF all phase-specific references at beginning
		Toggle(m_Phase1Targets, false);
		Toggle(m_Phase2Targets, false);
		Toggle(m_Phase3Targets, false);
		Toggle(m_Phase4Targets, false);

		Toggle(m_Phase1PathingTanks, false);
		Toggle(m_Phase2PathingTanks, false);


		// Loaded once here and applied later to the absorbed pieces in
		// DestroyPiecesAfterAbsorption.
		RuntimeLoad.AsMaterial("Tanks/lo_env_castle_module-CastleTextures-recolored", out m_RecoloredMat, true);
	}

	// Fill up destructible lists with references
	public void Init()
	{
		if (m_EnvironmentNode != null)
		{
			List<Transform> tfToProcess = new List<Transform>();
			foreach (Transform tf in m_EnvironmentNode.transform)
			{
				tfToProcess.Add(tf);
			}
			// Child 0 holds the phase-1 destructibles, child 1 the phase-2 destructibles and child
			// 2 the phase-2 absorbables. The lists are filled only when the node has at most four
			// children, and the indexing needs at least three.
			if (tfToProcess.Count <= 4)
			{
				#region Phase 1 TerrainDestructibles
				foreach (Transform child in tfToProcess[0])
				{
					m_Phase1TerrainDestructibles.Add(child.gameObject);
				}
				#endregion

				#region Phase 2 TerrainDestructibles/Absorbables
				foreach (Transform child in tfToProcess[1])
				{
					m_Phase2TerrainDestructibles.Add(child.gameObject);
				}
				foreach (Transform child in tfToProcess[2])
				{
					m_Phase2TerrainAbsorbables.Add(child.gameObject);
				}
				#endregion
			}
		}
	}

	public void NextPhase()
	{
		// Relies on the enum declaring the phases in play order, so adding one moves to the next
		// stage; ChangePhase then acts on the new value.
		m_Phase = m_Phase + 1;
		ChangePhase(m_Phase);
	}
	
	private void Toggle(Component[] components, bool active)
	{
		if (components != null)
		{
			foreach (Component t in components)
			{
				if (t != null)
				{
					t.gameObject.SetActiveRecursively(active);
				}
			}
		}
	}

	private void Toggle(Component component, bool active)
	{
		if (component != null)	component.gameObject.SetActiveRecursively(active);
	}
	
	// Only should be called by BossEncounter.NextPhase
	private void ChangePhase(LiftOff.Defs.Phase ph)
	{
		// Only P2 and P3 fill these lists and set explosives; in every other phase explosives
		// stays null and no terrain coroutine starts.
		List<GameObject> destructibles = new List<GameObject>();
		List<FortTurret> turrets = new List<FortTurret>();
		ExpiringDetonation[] explosives = null;
		float breakAngle = 0.0f;

		switch (ph)
		{
			#region Phase1
			case LiftOff.Defs.Phase.P1:
				// An empty first path slot means the boss is simply reparented to BossParent
				// instead of following a path.
				if (m_Phase1BossNavi[0] != null)
				{
					m_Phase1BossNavi[0].ActivateFrom(m_TheBoss.transform);
				}
				else
				{
					m_TheBoss.transform.parent = m_BossParent;
				}
				Toggle(m_Phase1Targets, true);
				
				Toggle(m_Phase1PathingTanks, true);
			break;
			#endregion
			#region Phase2
			case LiftOff.Defs.Phase.P2:
				destructibles.AddRange(m_Phase1TerrainDestructibles);
				foreach (FortTurret phase1Turret in m_Phase1Turrets)
				{
					if (phase1Turret != null)
					{
						// Turrets are made dormant now and destroyed later by
						// DestroyPlatformAfterDetonation, together with the falling terrain.
						phase1Turret.Dormant = true;
					}
				}
				turrets.AddRange(m_Phase1Turrets);

				Toggle(m_Phase2PathingTanks, true);

				explosives = m_Phase1ChangeExplosives.GetComponentsInChildren<ExpiringDetonation>();
				breakAngle = 0.0f;
				
				Toggle(m_Phase1BossNavi, false);
			break;
			#endregion
			#region Phase3
			case LiftOff.Defs.Phase.P3:
				destructibles.AddRange(m_Phase2TerrainDestructibles);
				foreach (FortTurret phase2Turret in m_Phase2Turrets)
				{
					if (phase2Turret != null)
					{
						phase2Turret.Dormant = true;
					}
				}
				turrets.AddRange(m_Phase2Turrets);
				
				explosives = m_Phase2ChangeExplosives.GetComponentsInChildren<ExpiringDetonation>();
				// Phase-2 platform pieces break away at -15 degrees, phase-1 pieces at 0.
				breakAngle = -15.0f;
				
				Toggle(m_Phase2BossNavi, false);

			break;
			#endregion
			#region Phase4
			case LiftOff.Defs.Phase.P4:
				
				// re-sizing the capsule collider of the tank before it becomes invunerable
				// *** this may cause the tank to phase into solid objects... ***
				if (m_TheBoss.collider != null)
				{
					CapsuleCollider cc_collider = (m_TheBoss.collider as CapsuleCollider);
					// The radius grows by half, so 2 becomes 3.
					cc_collider.radius *= 1.5f;
				}
				
				Toggle(m_Phase3Targets, false);
				Toggle(m_Phase4Targets, true);
				
				if (m_Phase3Turrets != null)
				{
					foreach (FortTurret phase3Turret in m_Phase3Turrets)
					{
						if (phase3Turret != null)
						{
							phase3Turret.Dormant = true;
						}
					}
				}

				if (m_Phase4BossNavi != null)
				{
					m_Phase4BossNavi.ActivateFrom(m_TheBoss.transform);
					// Both the boss transform and the UltimateTank are pointed at the phase-4
					// path.
					m_BossUltimaTank.Navi = m_Phase4BossNavi;
				}
				else
				{
					m_TheBoss.transform.parent = m_BossParent;
				}
				
				Toggle(m_Phase3BossNavi, false);
			break;
			#endregion
			#region Intermissions
			case LiftOff.Defs.Phase.Intermission1:
			case LiftOff.Defs.Phase.Intermission2:
				if (ph == LiftOff.Defs.Phase.Intermission1)
				{
					m_Cutscene = new GameObject("Cutscene: " + ph.ToString()).AddComponent<CutScenePlayer>();
					GameManager.instance.current_stage.Hud.HideUI();

					// The player is launched by m_Phase1LaunchVector while the HUD is hidden and
					// the first cutscene plays.
					GameManager.instance.current_stage.pc.ApplyUpwardForce(m_Phase1LaunchVector, true);
					StartCoroutine(m_Cutscene.PlayScene(this.m_IntermissionCutscenes[0]));

					if (m_Phase2BossNavi[0] != null)
					{
						m_Phase2BossNavi[0].ActivateFrom(m_TheBoss.transform);
					}
					else
					{
						m_TheBoss.transform.parent = m_BossParent;
					}

					Toggle(m_Phase1Targets, false);
					Toggle(m_Phase2Targets, true);
				}
				else if (ph == LiftOff.Defs.Phase.Intermission2)
				{
					m_Cutscene = new GameObject("Cutscene: " + ph.ToString()).AddComponent<CutScenePlayer>();
					GameManager.instance.current_stage.Hud.HideUI();

					GameManager.instance.current_stage.pc.ApplyUpwardForce(m_Phase2LaunchVector, true);
					StartCoroutine(m_Cutscene.PlayScene(this.m_IntermissionCutscenes[1]));

					// Looked up on demand when it was not assigned; the current HP is then routed
					// through UltimaHPChange.
					if (m_BossUltimaTank == null)
						m_BossUltimaTank = m_TheBoss.GetComponent<UltimateTank>();
					UltimaHPChange(m_BossUltimaTank.HP);
					// The array is one longer than the phase-3 vectors: with three of them it has
					// four entries, the last being m_Phase4LaunchVector.
					Vector3[] launchVectors = new Vector3[m_Phase3LaunchVectors.Length + 1];
					m_Phase3LaunchVectors.CopyTo(launchVectors, 0);
					launchVectors[m_Phase3LaunchVectors.Length] = this.m_Phase4LaunchVector;
					m_BossUltimaTank.launchVectors = launchVectors;

					Toggle(m_Phase2Targets, false);
					Toggle(m_Phase3Targets, true);
				}
				
				// When the cutscene finishes, WaitForCutsceneFinish restores the HUD and advances
				// to the next phase, so intermissions end on their own.
				StartCoroutine(WaitForCutsceneFinish());

			break;
			case LiftOff.Defs.Phase.Intermission3:
				// The third cutscene is optional; without one, WaitForCutsceneFinish finds no
				// cutscene and advances at once, after the phase-3 turrets have been hidden.
				if (m_IntermissionCutscenes.Length > 2)
				{
					m_Cutscene = new GameObject("Cutscene: " + ph.ToString()).AddComponent<CutScenePlayer>();
					GameManager.instance.current_stage.Hud.HideUI();

					StartCoroutine(m_Cutscene.PlayScene(this.m_IntermissionCutscenes[2]));
				}

				foreach (FortTurret phase3Turret in m_Phase3Turrets)
				{
					if (phase3Turret != null)
					{
						phase3Turret.Dormant = true;
						phase3Turret.gameObject.SetActiveRecursively(false);
					}
				}

				StartCoroutine(WaitForCutsceneFinish());
			break;
			#endregion
			#region Post boss death
			case LiftOff.Defs.Phase.Defeated:
				GameManager.instance.current_stage.UpdateObjectives(null);
			break;
			#endregion
		}
		
		if (explosives != null)
		{
			StartCoroutine(DestroyPlatformAfterDetonation(explosives, destructibles, turrets, breakAngle));
			
			// Only the change to P3 also starts absorbing the phase-2 absorbable pieces and turret
			// into the boss.
			if (ph == LiftOff.Defs.Phase.P3)
			{
				StartCoroutine(DestroyPiecesAfterAbsorption(m_Phase2TerrainAbsorbables, m_Phase2AbsorbedTurret));
			}
		}
	}

	public void UltimaHPChange(int hp)
	{
		if (m_Phase <= LiftOff.Defs.Phase.P3)
		{
			// HP below 2 advances the phase; from 2 upward, the HP picks a phase-3 path counted
			// from the end of the array.
			if (hp < 2)
			{
				// Hit 0, transition
				NextPhase();
			}
			else
			{
				// The index is Length + 1 - hp: with three paths, hp 4 picks index 0, hp 3 index 1
				// and hp 2 index 2, so hp must stay between 2 and Length + 1.
				MotionNavi phase3BossNavi = m_Phase3BossNavi[(m_Phase3BossNavi.Length + 1) - hp];
				if (phase3BossNavi != null)
				{
					phase3BossNavi.ActivateFrom(m_TheBoss.transform);
					m_BossUltimaTank.Navi = phase3BossNavi;
				}
				else
				{
					m_TheBoss.transform.parent = m_BossParent;
				}
			}
		}
		else if (m_Phase == LiftOff.Defs.Phase.P4 && hp < 1)
		{
			// The boss is detached from any path parent before the phase after P4 begins.
			m_BossUltimaTank.transform.parent = null;
			NextPhase();
		}
	}

	public void MegaTankHPChange(int hp)
	{
		switch (m_Phase)
		{
			case LiftOff.Defs.Phase.P1:
				// The index is Length - hp: with three paths, hp 3 uses index 0 and hp 1 index 2,
				// so each hit moves the boss to the next path; hp must lie between 1 and Length.
				MotionNavi phase1BossNavi = m_Phase1BossNavi[m_Phase1BossNavi.Length - hp];
				if (phase1BossNavi != null)
				{
					phase1BossNavi.ActivateFrom(m_TheBoss.transform, true);
					m_BossMegaTank.Navi = phase1BossNavi;
				}
				else
				{
					m_TheBoss.transform.parent = m_BossParent;
				}
			break;
			case LiftOff.Defs.Phase.P2:
				MotionNavi phase2BossNavi = m_Phase2BossNavi[m_Phase2BossNavi.Length - hp];
				if (phase2BossNavi != null)
				{
					phase2BossNavi.ActivateFrom(m_TheBoss.transform, true);
					m_BossMegaTank.Navi = phase2BossNavi;
				}
				else
				{
					m_TheBoss.transform.parent = m_BossParent;
				}
			break;
		}
	}
	
	
	private IEnumerator WaitForCutsceneFinish()
	{
		if (m_Cutscene != null)
		{
			// Polls once per frame until the cutscene stops, then destroys its object before the
			// HUD is restored.
			while (m_Cutscene.isPlaying)
			{
				yield return null;
			}
			Destroy(m_Cutscene.gameObject);
			m_Cutscene = null;
		}
		GameManager.instance.current_stage.Hud.ShowUI();
		NextPhase();
		yield return null;
	}

	#region Conditions for phase III - IV transition
	private IEnumerator DestroyPiecesAfterAbsorption(List<GameObject> absorbableEnvironment, FortTurret absorbableTurret)
	{
		List<DestructibleTerrain> dList = new List<DestructibleTerrain>();

		if (absorbableEnvironment != null)
		{
			absorbableEnvironment.ForEach(delegate(GameObject o)
			{
				Renderer[] renderers = o.GetComponentsInChildren<Renderer>();
				if (renderers != null)
				{
					foreach (Renderer r in renderers)
					{
						r.material = m_RecoloredMat;
					}
				}
			});

			absorbableEnvironment.ForEach(delegate(GameObject g)
			{
				DestructibleTerrain dt = g.AddComponent<DestructibleTerrain>();
				dt.Dkt = DestructibleTerrain.DestructType.Absorb;
				dt.DestructTime = ENV_ABSORPTION_TIME;
				dList.Add(dt);
			});
		}

		DestructibleTerrain dTurret = null;
		if (absorbableTurret != null)
		{
			Renderer[] renderers = absorbableTurret.GetComponentsInChildren<Renderer>();
			if (renderers != null)
			{
				foreach (Renderer r in renderers)
				{
					r.material = m_RecoloredMat;
				}
			}

			absorbableTurret.Dormant = true;

			dTurret = (absorbableTurret.gameObject).AddComponent<DestructibleTerrain>();
			dTurret.Dkt = DestructibleTerrain.DestructType.Absorb;
			dTurret.DestructTime = ENV_ABSORPTION_TIME;
			dList.Add(dTurret);
		}

		yield return null;

		dList.ForEach(delegate(DestructibleTerrain dt)
		{
			dt.DoDetonate();
		});

		UltimateTank ultima = m_TheBoss.GetComponent<UltimateTank>();
		// Waits frame by frame for the UltimateTank component to appear on the boss, but only when
		// an absorbed turret was given; then it starts the boss's introduction.
		while (ultima == null && dTurret != null)
		{
			if (ultima == null)
			{
				ultima = m_TheBoss.GetComponent<UltimateTank>();
			}
			yield return null;
		}

		ultima.DoIntroduce();
	}
	#endregion
	#region Conditions for phase II - III transition
	private IEnumerator DestroyPlatformAfterDetonation(ExpiringDetonation[] explosives, List<GameObject> destructibles, List<FortTurret> turrets, float angleBreak)
	{
		bool undetonatedRemaining = true;
		undetonatedRemaining = false;
		while (explosives != null && undetonatedRemaining)
		{
			undetonatedRemaining = false;
			foreach (ExpiringDetonation eDet in explosives)
			{
				if (eDet != null && !eDet.Detonated)
				{
					undetonatedRemaining = true;
					break;
				}
			}
			yield return null;
		}

		// Turrets are destroyed outright, while each terrain piece gets a BreakAndFall component
		// lasting 0.5 seconds at the given break angle.
		turrets.ForEach(delegate(FortTurret ft)
		{
			if (ft != null)
				Destroy(ft.gameObject);
		});

		List<DestructibleTerrain> dList = new List<DestructibleTerrain>();
		destructibles.ForEach(delegate(GameObject g)
		{
			DestructibleTerrain dt = g.AddComponent<DestructibleTerrain>();
			dt.Dkt = DestructibleTerrain.DestructType.BreakAndFall;
			dt.AngleBreakAway = angleBreak;
			dt.DestructTime = 0.5f;
			dList.Add(dt);
		});

		// A frame passes between adding the DestructibleTerrain components and calling DoDetonate
		// on them, the same pattern used in DestroyPiecesAfterAbsorption.
		yield return null;

		dList.ForEach(delegate(DestructibleTerrain dt)
		{
			dt.DoDetonate();
		});
	}
	#endregion

	public void DoDamage()
	{
		// Routes damage to the phase-specific MegaTank part in P1 and P2 and to the UltimateTank
		// in P3; every other phase ignores it.
		switch (m_Phase)
		{
			case LiftOff.Defs.Phase.P1:
				MegaTankPhase1 mt1 = m_TheBoss.GetComponent<MegaTank>().Phase1;
				if (mt1 != null)
				{
					mt1.DoDamage();
				}
			break;
			case LiftOff.Defs.Phase.P2:
				MegaTankPhase2 mt2 = m_TheBoss.GetComponent<MegaTank>().Phase2;
				if (mt2 != null)
				{
					mt2.DoDamage();
				}
			break;
			case LiftOff.Defs.Phase.P3:
				UltimateTank ultima = m_TheBoss.GetComponent<UltimateTank>();
				if (ultima != null)
				{
					ultima.DoDamage();
				}
			break;
		}
	}

}
