/*
 * Runs the finale flower's detonation once the kind of hit is known. The owner passes in the
 * rockets, petals, bullseye and detonation kind through the properties. Start, or a later
 * DoDetonate call, then starts the Detonate coroutine. The coroutine launches the side rockets
 * and, for doubled hits, shows the 2X nodes. A bullseye hit then opens the petals in a cascade,
 * while a petal hit detonates every petal except the struck one. It waits frame by frame until
 * every petal slot and the bullseye compare null, and then destroys this object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LiftOff;
using LiftOff.Defs;

public class ExpiringFinaleObject : ExpiringObject {
	
	private FinaleState m_DetonationType;
	protected BasicRocket m_BullsRocket;
	protected BasicRocket m_AdjacentLeftRocket;
	protected BasicRocket m_AdjacentRightRocket;
	protected Transform[] m_The2XNodes;
	protected float m_ViewHeight;
	protected bool m_WaitForDetonation;
	protected FinalePetalTarget[] m_PetalTargets;
	protected FinalePetalTarget m_CollidedPetalTarget;
	protected bool[] m_ActivePetalFlags;
	protected FinaleBullseyeTarget m_Bullseye;
	private bool m_PetalsToDetonate = true;
	
	public FinaleState DetonationType {
		get {
			return m_DetonationType;
		}
		set {
			// NONE and repeats of the current value are ignored, so a set hit kind can be replaced
			// by another real kind but never cleared.
			if (value != FinaleState.NONE && m_DetonationType != value)
				m_DetonationType = value;
		}
	}
	
	public BasicRocket BullsRocket {
		get {
			return m_BullsRocket;
		}
		set {	
			// Unparenting keeps the rocket alive when Detonate destroys this object, because Unity
			// destroys children along with their parent. The same applies to both adjacent
			// rockets.
			if (value != null)
				value.transform.parent = null;
			m_BullsRocket = value;
		}
	}
	
	public BasicRocket AdjacentLeftRocket {
		get {
			return m_AdjacentLeftRocket;
		}
		set {	
			if (value != null)
				value.transform.parent = null;
			m_AdjacentLeftRocket = value;
		}
	}
	
	public BasicRocket AdjacentRightRocket {
		get {
			return m_AdjacentRightRocket;
		}
		set {	
			if (value != null)
				value.transform.parent = null;
			m_AdjacentRightRocket = value;
		}
	}
	
	public Transform[] The2XNodes {
		get {
			return m_The2XNodes;
		}
		set {
			m_The2XNodes = value;
		}
	}
	
	public float ViewHeight {
		get {
			return m_ViewHeight;
		}
		set {
			m_ViewHeight = value;
		}
	}
	
	public bool WaitForDetonation {
		get {
			return m_WaitForDetonation;
		}
		set {
			m_WaitForDetonation = value;
		}
	}
	
	public FinalePetalTarget[] PetalTargets {
		get {
			return m_PetalTargets;
		}
		set {
			m_PetalTargets = value;
			// Petals, unlike rockets, are parented under this object, so they are destroyed with
			// it. Null slots are skipped but stay in the array.
			if (m_PetalTargets != null) {
				for (int i = 0; i < m_PetalTargets.Length; ++i) {
					if (m_PetalTargets[i] != null) {
						m_PetalTargets[i].transform.parent = transform;
					}
				}
			}
		}
	}
	
	public FinalePetalTarget CollidedPetalTarget {
		get {
			return m_CollidedPetalTarget;
		}
		set {
			m_CollidedPetalTarget = value;
		}
	}
	
	public bool[] ActivePetalFlags {
		get {
			return m_ActivePetalFlags;
		}
		set {
			m_ActivePetalFlags = value;
		}
	}
	
	public FinaleBullseyeTarget Bullseye {
		get {
			return m_Bullseye;
		}
		set {
			m_Bullseye = value;
			if (m_Bullseye != null) {
				m_Bullseye.transform.parent = transform;
			}
		}
	}
	
	public bool PetalsToDetonate {
		get {
			return m_PetalsToDetonate;
		}
	}
	/// <summary>
	/// The owner must call this when WaitForDetonation was set before Start. It also unpauses the
	/// object so the effects of the coroutine run.
	/// </summary>
	public void DoDetonate() {
		m_WaitForDetonation = false;
		StartCoroutine(Detonate());
		OnPause(false);
	}
	
	private IEnumerator Detonate() {
		if (m_AdjacentLeftRocket != null) {
			m_AdjacentLeftRocket.gameObject.AddComponent<ExpiringObject>().Expiry = ExpiryMode.EMITTER;
			m_AdjacentLeftRocket.OnPause(false);
			m_AdjacentLeftRocket.launch();
		}
		
		if (m_AdjacentRightRocket != null) {
			m_AdjacentRightRocket.gameObject.AddComponent<ExpiringObject>().Expiry = ExpiryMode.EMITTER;
			m_AdjacentRightRocket.OnPause(false);
			m_AdjacentRightRocket.launch();
		}
		
		// The 2X nodes are switched on only for the doubled hit kinds. A NONE type skips both
		// branches below and only waits on the bullseye.
		if (m_DetonationType == FinaleState.HIT_BULLSEYE_2X ||
			m_DetonationType == FinaleState.HIT_PETAL_2X) {
			if (m_The2XNodes != null) {
				foreach (Transform bonusT in m_The2XNodes) {
					if (bonusT != null) {
						bonusT.gameObject.SetActiveRecursively(true);
					}
				}
			}
		}
		
		if (m_DetonationType == FinaleState.HIT_BULLSEYE ||
			m_DetonationType == FinaleState.HIT_BULLSEYE_2X) {
			SoundManager.instance.createNewSFX(m_Transform, "snd_finale_flower", true);
			if (m_Bullseye != null) {
				m_Bullseye.DetachOnDetonation = false;
				m_Bullseye.DestroyOnDetonation = true;
				m_Bullseye.detonate();
			}
			
			// Each non-null petal gets a delay 0.25 s longer than the one before it. For example,
			// slots [A, null, B] give A a delay of 0 and B a delay of 0.25.
			float duration = 0.0f;
			for (int i = 0; i < m_PetalTargets.Length; ++i) {
				if (m_PetalTargets[i] != null) {
					m_PetalTargets[i].ProcessDirectHit(duration);
					duration += 0.25f;
				}
			}
			
			bool foundActivePetal = false;
			// Loops once per frame until every slot compares null, which in Unity includes
			// destroyed petals. PetalsToDetonate becomes false only after that.
			do {
				foundActivePetal = false;
				for (int i = 0; i < m_PetalTargets.Length && !foundActivePetal; ++i) {
					if (m_PetalTargets[i] != null) {
						foundActivePetal = true;
					}
				}
				yield return null;
			} while(foundActivePetal);
			
			m_PetalsToDetonate = false;
		}
		else if (m_DetonationType == FinaleState.HIT_PETAL ||
				 m_DetonationType == FinaleState.HIT_PETAL_2X) {
			if (m_BullsRocket != null) {
				m_BullsRocket.gameObject.AddComponent<ExpiringObject>().Expiry = ExpiryMode.EMITTER;
				m_BullsRocket.OnPause(false);
				m_BullsRocket.launch();
			}
			
			SoundManager.instance.createNewSFX(m_Transform, "snd_finale_flower", true);
			for (int i = 0; i < m_PetalTargets.Length; ++i) {
				if (m_PetalTargets[i] != null) {
					// The petal the player struck only flaps, and every other petal detonates at
					// once.
					if (m_CollidedPetalTarget != null &&
						m_CollidedPetalTarget == m_PetalTargets[i]) {
						m_CollidedPetalTarget.CallFlap();
					}
					else {
						m_PetalTargets[i].detonate();
					}
				}
			}
			m_PetalsToDetonate = false;
			
			if (m_Bullseye != null) {
				m_Bullseye.DetachOnDetonation = false;
				m_Bullseye.DestroyOnDetonation = true;
				m_Bullseye.detonate();
			}
			
			bool foundActivePetal = false;
			do {
				foundActivePetal = false;
				for (int i = 0; i < m_PetalTargets.Length && !foundActivePetal; ++i) {
					if (m_PetalTargets[i] != null) {
						foundActivePetal = true;
					}
				}
				yield return null;
			} while(foundActivePetal);
		}
		
		// Also waits for the bullseye to be gone before this object, and any children it still
		// has, is destroyed.
		while (m_Bullseye != null) {
			yield return null;
		}
		
		Destroy(gameObject);
	}
	
	protected override void Start() {
		base.Start();
		if (!m_WaitForDetonation) {
			DoDetonate();
		}
	}
	
	/// <summary>
	/// Left empty, so the base expiry countdown never runs and only the Detonate coroutine destroys
	/// this object.
	/// </summary>
	protected override void Update() {
	}
	
	protected override void OnDestroy() {
	}
}
