/*
 * Spawns a ring of foxfire pickups, fans them outward, spins the ring, and removes it when all are
 * gone or time runs out. spawn creates and records the children. Each Update counts destroyed
 * pickups, which feeds a QuickDraw achievement and destroys the spawner once all are gone. It then
 * runs the translation phase until children reach their radius, and the rotation phase after that.
 * After ten seconds of rotation, destroyFoxfire shrinks the survivors, and a coroutine destroys
 * the spawner once none remain.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FoxfireSpawn : MonoBehaviour
{
	private const float AVG_ROT_TIME = 1.60774f;	//due to damping in translation, ave # rotation to completion is 1.60774f
	
	private int foxfire_count = 0;
	
	/// <summary>
	/// Entries stay after a pickup is destroyed; the key then compares equal to null, which is how
	/// collected pickups are counted.
	/// </summary>
	private Dictionary<FoxfireCollectible, Transform> foxfire_list = new Dictionary<FoxfireCollectible, Transform>();
	
	private bool translation_mode = true;
	private float transform_elapsed_time = 0.0f;
	private float translation_dist = 10.0f;
	private float translation_rate = 64.02f;
	private float translation_delay = .03f;
	
	private float rotation_elapsed_time = 0.0f;
	private float rotation_rate = 2.4f;
	private float rotation_duration = 10f;
	
	private Transform m_Transform;
	public Transform TheTransform
	{
		get
		{
			return m_Transform;
		}
	}

	protected bool m_Paused;
	private void OnPause(bool pStatus)
	{
		m_Paused = pStatus;
	}

	private void Awake()
	{
		m_Transform = transform;
	}
	
	private void Start()
	{
	}

	private bool m_CheckQuickDraw;
	private bool m_Expired;

	public void spawn(int nFoxfire)
	{
		// The achievement is tracked only when the requested amount meets its criterion.
		m_CheckQuickDraw = nFoxfire >= AchievementsManager.instance.CriteriaLookup(LiftOff.Achievements.ACID.A005_QuickDraw);

		foxfire_count = 0;
		
		// Spacing uses the requested amount, not the object count: 17 makes four objects (10, 5,
		// 1, 1) placed about 21.2 degrees apart. Zero makes no objects, and the spawner is then
		// destroyed on its first Update.
		float divergence = 360f / nFoxfire;
		
		int i = 0;
		while (nFoxfire > 0) {
			GameObject foxfire = new GameObject("Foxfire");
			FoxfireCollectible foxCol = (FoxfireCollectible)foxfire.AddComponent(typeof(FoxfireCollectible));

			foxfire.transform.parent = m_Transform;
			foxfire.transform.localPosition = Vector3.zero;
			foxfire.transform.localRotation = Quaternion.identity;
			foxfire.transform.RotateAround(foxfire.transform.up, divergence * i * Mathf.Deg2Rad);
			foxfire_list.Add(foxCol, foxfire.transform);

			// Largest piece first: each object covers 10, 5 or 1 of the amount and is worth 100,
			// 50 or 10 points.
			if(nFoxfire >= 10)
			{
				foxCol.SetScore(100);
				nFoxfire -= 10;
			}
			else if(nFoxfire >= 5)
			{
				foxCol.SetScore(50);
				nFoxfire -= 5;
			}
			else
			{
				foxCol.SetScore(10);
				nFoxfire--;
			}
			i++;
			foxfire_count++;
		}
	}
	
	private int getCollectedFoxfireCount()
	{
		int count = 0;
		foreach (KeyValuePair<FoxfireCollectible, Transform> entry in foxfire_list)
		{
			if(entry.Key == null)
				count++;
		}
		return count;
	}
	
	private void translationUpdate()
	{
		bool is_finished = true;	//track if all children objects are finished translating
		transform_elapsed_time += Time.deltaTime;
		
		// Movement happens in steps at least translation_delay apart, not on every frame.
		if (transform_elapsed_time >= translation_delay)
		{
			foreach (KeyValuePair<FoxfireCollectible, Transform> entry in foxfire_list)
			{
				if(entry.Key == null)
					continue;
				
				float curr_dist = Vector3.SqrMagnitude(entry.Value.localPosition);
				if(curr_dist < (translation_dist * translation_dist))
				{
					entry.Value.Translate(entry.Value.forward * translation_rate * Time.deltaTime, Space.Self);
					curr_dist = Vector3.SqrMagnitude(entry.Value.localPosition);
					is_finished = false;
				}
				
				// An overshoot is snapped back to exactly translation_dist along the child's
				// forward.
				if(curr_dist > (translation_dist * translation_dist))
				{
					entry.Value.localPosition = Vector3.zero;
					entry.Value.Translate(entry.Value.forward * translation_dist, Space.Self);
					is_finished = true;
				}
			}
			
			// The flag holds whatever the last changing child left: false after a move, true after
			// a snap.
			if(is_finished)
				translation_mode = false;
			
			transform_elapsed_time = 0.0f;
		}
	}

	public void destroyFoxfire()
	{
		foreach (KeyValuePair<FoxfireCollectible, Transform> entry in foxfire_list)
		{
			FoxfireCollectible foxfire = (FoxfireCollectible)entry.Key;
			if (foxfire == null) { continue; }
			foxfire.AutoKill();
		}
		
		StartCoroutine(AutoKill());
	}

	public bool CollectOneFoxfire()
	{
		foreach (KeyValuePair<FoxfireCollectible, Transform> entry in foxfire_list)
		{
			FoxfireCollectible foxfire = entry.Key;
			// Skips destroyed, expiring and already-finished pickups; returns false when none is
			// left to collect.
			if(foxfire == null || foxfire.Expired || foxfire.ready_for_destruction) { continue; }
			foxfire.handleCollection();
			return true;
		}
		return false;
	}

	private System.Collections.IEnumerator AutoKill()
	{
		bool foxfireAlive = false;
		// Polls once per frame until every recorded pickup is destroyed, then removes the spawner.
		do
		{
			foxfireAlive = false;
			foreach (KeyValuePair<FoxfireCollectible, Transform> entry in foxfire_list)
			{
				FoxfireCollectible foxfire = (FoxfireCollectible)entry.Key;
				if(foxfire != null)
				{
					foxfireAlive = true;
					break;
				}
			}
			yield return null;
		} while(foxfireAlive);

		Destroy(gameObject);
	}

	private void rotationUpdate()
	{
		transform_elapsed_time += Time.deltaTime;
		rotation_elapsed_time += Time.deltaTime;
		
		m_Transform.RotateAround(m_Transform.up, rotation_rate * Time.deltaTime);

		// m_Expired keeps destroyFoxfire from running again on later frames.
		if (!m_Expired && rotation_duration <= rotation_elapsed_time)
		{
			m_Expired = true;
			destroyFoxfire();
			return;
		}
	}
	
	private void Update()
	{
		if (m_Paused) { return; }

		int num = getCollectedFoxfireCount();
		if (m_CheckQuickDraw && num > 0)
			AchievementsManager.instance.TryUnlockAchievement((float)num, LiftOff.Achievements.ACID.A005_QuickDraw);

		// Destroy takes effect at the end of the frame, so the movement below still runs this
		// frame.
		if(num == foxfire_count)
		{
			Destroy(gameObject);
		}

		if(translation_mode)
			translationUpdate();
		else
			rotationUpdate();
	}
}
