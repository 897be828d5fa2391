/*
 * Coordinates one finale flower. It gathers the petal targets, positions and aims the two side
 * rockets from the bullseye launch vector, then waits in a coroutine until a petal or the bullseye
 * moves State out of NONE. Petals and the bullseye write State, Score, CollidedPetalTarget and
 * The2XNodes onto this object. UpdateCheck then disables every collider, reports the score to the
 * stage, moves all children onto a new ExpiringFinaleObject carrying the state, and destroys this
 * object.
 */
using UnityEngine;
using LiftOff;
using LiftOff.Defs;
using System.Collections;
using System.Collections.Generic;

public class FinaleTarget : MonoBehaviour
{    
    public const float DETONATION_ANIMATION_SPEED = 1f;
    private const int PETAL_TARGET_COUNT = 4;

    private FinalePetalTarget m_CollidedPetalTarget;
    private int m_Score;
    private FinaleState m_State;
    private Transform[] m_Petal2XToUse;

    public FinaleBullseyeTarget m_Bullseye;
    public Transform[] m_Petals;
    public BasicRocket m_AdjacentLeftRocket;
    private Vector3 m_AdjLeftLaunch;
    public BasicRocket m_AdjacentRightRocket;
    private Vector3 m_AdjRightLaunch;
	private Transform[]	m_2XNodes;

    public FinalePetalTarget[] m_PetalTargets;
	private bool m_Paused;
	
	public FinalePetalTarget CollidedPetalTarget
	{
		get{ return m_CollidedPetalTarget; }
		set{ m_CollidedPetalTarget = value;}
	}
	
	public int Score
	{
		get{ return m_Score; }
		set{ m_Score = value;
			Debug.Log("New score: " + value);
		}
	}
	
	public FinaleState State
	{
		get{ return m_State;}
		set
		{ 
			if( m_State != value )
			{
             	m_State = value;
             }
		
		}
		
	}
	
	public Transform[] Petal2XToUse
	{
		get{ return m_Petal2XToUse; }
		set{ m_Petal2XToUse = value; }
	}
	
	public FinaleBullseyeTarget Bullseye
	{
		get{ return m_Bullseye; }
	}
	
	public BasicRocket AdjacentLeftRocket
	{
		get{ return m_AdjacentLeftRocket; }
	}
	
	public BasicRocket AdjacentRightRocket
	{
		get{ return m_AdjacentRightRocket; }
	}

	public Transform[] The2XNodes
	{
		get{ return m_2XNodes; }
		set{ m_2XNodes = value; }
	}

    public FinalePetalTarget[] petal_targets
    {
        get { return m_PetalTargets; }
    }
	
	public void OnPause(bool pStatus)
    {
        if(m_Paused != pStatus)
        {
            m_Paused = pStatus;
        }
    }

    void Start()
    {
        if (m_Bullseye != null)
        {
            m_Bullseye.ParentFinaleTarget = this;
        }

        // Petal targets are discovered only when none were assigned in the Inspector.
        if (m_PetalTargets == null || m_PetalTargets.Length < 1)
        {
            List<FinalePetalTarget> petalTargetes = new List<FinalePetalTarget>();

            //build all the Petal Targets here.
            foreach (Transform petal in m_Petals)
            {
                // Petals with more than two children are skipped. Within a petal, the first active
                // child is kept and registered if it has a FinalePetalTarget, and every child
                // after it is deactivated. For example, with children inactive A, active B and
                // active C, B is kept, C is deactivated and A is left as it is.
                if (petal.childCount <= 2)
                {
                    bool firstFound = false;

                    foreach (Transform targetInPetal in petal)
                    {
                        if (firstFound)
                        {
                            targetInPetal.gameObject.SetActiveRecursively(false);
                        }
                        else if (targetInPetal.gameObject.active)
                        {
                            FinalePetalTarget fpt = targetInPetal.GetComponent<FinalePetalTarget>();
                            if (fpt != null)
                            {
                                fpt.ParentFinaleTarget = this;
                                petalTargetes.Add(fpt);
                            }

                            firstFound = true;
                        }
                    }
                }
            }

            m_PetalTargets = petalTargetes.ToArray();
        }

        // These lines require both side rockets and the bullseye to be assigned. With a bullseye
        // vector of (0,50,0), the 45 degree turn about Z gives about (-35.4,35.4,0). Scaling X and
        // Z by 0.75 then gives about (-26.5,35.4,0), so the left rocket leans left, and the right
        // rocket mirrors it.
        m_AdjacentLeftRocket.transform.localPosition = new Vector3( -1f, 4, 0 );
        m_AdjacentLeftRocket.launch_vector = Vector3.Scale( Quaternion.Euler( 0f, 0f, 45.0f ) * m_Bullseye.launch_vector, new Vector3( 0.75f, 1f, 0.75f ) );
        
        m_AdjacentRightRocket.transform.localPosition = new Vector3( 1f, 4, 0 );
        m_AdjacentRightRocket.launch_vector = Vector3.Scale( Quaternion.Euler( 0f, 0f, -45.0f ) * m_Bullseye.launch_vector, new Vector3( 0.75f, 1f, 0.75f ) );

        // Started last, so the petal list and rockets are ready before the wait begins.
        StartCoroutine(UpdateCheck());
    }

    /// <summary>
    /// Writes m_State directly without checking the range. Any value other than NONE releases
    /// UpdateCheck on its next frame.
    /// </summary>
    public void ForceState(int state)
    {
        SetState((FinaleState)state);
    }

    private void SetState(FinaleState state)
    {
        m_State = state;
    }
	
	private IEnumerator UpdateCheck()
	{
		// Polls once per frame. The pause flag does not hold this loop.
		while( m_State == FinaleState.NONE )
		{
			yield return null;
		}

        List<Transform> the2xNodes = new List<Transform>();

        //Let us first disable all of our colliders.
        foreach (FinalePetalTarget fpt in m_PetalTargets)
        {
            if ((fpt != null))
            {
                if (fpt.m_ColliderMesh != null)
                {
                    fpt.m_ColliderMesh.enabled = false;
                }
                if ((fpt.FinalePetalTarget2x != null) && (fpt.FinalePetalTarget2x.collider != null))
                {
                    fpt.FinalePetalTarget2x.collider.enabled = false;
                }

                // even though this target may not have been hit, we want some visual indication that the player did very well.
                if (m_State == FinaleState.HIT_BULLSEYE_2X )
                {
                    the2xNodes.AddRange(fpt.ParticleFXNodes);
                }
            }
        }
        if (m_Bullseye != null)
        {
            if (m_Bullseye.collider != null)
            {
                m_Bullseye.collider.enabled = false;
            }
            if (m_Bullseye.m_DirectHit != null && m_Bullseye.m_DirectHit.collider != null)
            {
                m_Bullseye.m_DirectHit.collider.enabled = false;
            }
		}
		
		// let's check to see if this is the last Finale of an objective stage
		bool lastFinaleCondition = false;
		if( GameManager.instance.current_stage != null )
		{
			// The score is reported whether or not a petal was hit. lastFinaleCondition is read
			// here, before UpdateObjectives runs at the end, so it reflects the count that still
			// includes this finale.
			GameManager.instance.current_stage.ModFinales( m_Score );
			
			if( GameManager.instance.current_stage.win_condition == WinCondition.WIN_CONDITION_FINALE )
			{
                lastFinaleCondition = GameManager.instance.current_stage.ObjectiveCount == 1;
            }
        }

        // The new object copies this finale's parent, position, rotation and scale, so it sits
        // exactly where this finale was.
        GameObject expiringFinale = new GameObject("Expiring Finale Target");
        if (transform.parent != null)
        {
            expiringFinale.transform.parent = transform.parent;
        }
        expiringFinale.transform.position = transform.position;
        expiringFinale.transform.rotation = transform.rotation;
        expiringFinale.transform.localScale = transform.localScale;
        ExpiringFinaleObject eFinale = expiringFinale.AddComponent<ExpiringFinaleObject>();
        eFinale.Expiry = ExpiryMode.ANIMATION;
        // A bullseye hit leaves CollidedPetalTarget unset on the expiring object.
        if (m_State == FinaleState.HIT_PETAL || m_State == FinaleState.HIT_PETAL_2X)
        {
            eFinale.CollidedPetalTarget = m_CollidedPetalTarget;
        }

        eFinale.PetalTargets = m_PetalTargets;
        eFinale.Bullseye = m_Bullseye;

        // A 2X bullseye hit uses the gathered effect nodes of every petal. Otherwise the expiring
        // object gets whatever a petal's HitDoubleBonusArea stored, which stays null if no bonus
        // area was hit.
        if (m_State == FinaleState.HIT_BULLSEYE_2X)
        {
            eFinale.The2XNodes = the2xNodes.ToArray();
        }
        else
        {
            eFinale.The2XNodes = m_2XNodes;
        }

        if (eFinale.Bullseye.BullsRocket != null)
        {
            eFinale.Bullseye.BullsRocket.launch_vector = eFinale.Bullseye.launch_vector;
            eFinale.BullsRocket = eFinale.Bullseye.BullsRocket;
        }
        if (m_AdjacentLeftRocket != null)
        {
            // Both side rockets take the bullseye's color material.
            m_AdjacentLeftRocket.SetMaterial(m_Bullseye.ColorMat);
            eFinale.AdjacentLeftRocket = m_AdjacentLeftRocket;
        }
        if (m_AdjacentRightRocket != null)
        {
            m_AdjacentRightRocket.SetMaterial(m_Bullseye.ColorMat);
            eFinale.AdjacentRightRocket = m_AdjacentRightRocket;
        }

        // The children are copied to a list first because reparenting them while enumerating
        // transform would change the collection being iterated.
        List<Transform> allChildren = new List<Transform>();
        foreach (Transform child in transform)
        {
            allChildren.Add(child);
        }
        allChildren.ForEach(tl => { tl.parent = eFinale.transform; });

        eFinale.DetonationType = m_State;

        if (lastFinaleCondition)
        {
            // Only the last remaining objective finale waits before detonating.
            eFinale.WaitForDetonation = true;
        }

        if (GameManager.instance.current_stage != null)
        {
            GameManager.instance.current_stage.SetLastObj(eFinale);
            GameManager.instance.current_stage.pc.StoreLastAscent();

            if (GameManager.instance.current_stage.win_condition == WinCondition.WIN_CONDITION_FINALE)
            {
                GameManager.instance.current_stage.UpdateObjectives(gameObject);
            }
        }
		
        // Everything visible now lives under eFinale, so destroying this object removes only the
        // empty controller.
        Destroy(gameObject);
    }
}
