/*
 * Moves this object, and any child it carries, along an array of MotionWaypoint targets at set
 * speeds, optionally turning to face each target first. traverse or continueTraversal picks the
 * target and starts a rotation or translation phase. Update advances that phase each frame and, on
 * arrival, moves the index on and applies the loop, pendulum or straight end rule. Start begins
 * traversal when m_AutomaticTraversal is set; otherwise Activate or ActivateFrom begins it, and
 * Reset must clear m_Activated before a second start.
 */
using UnityEngine;

public class MotionNavi : MotionBase {
	
	public enum StraightEndBehavior {
		ONESHOT,
		AUTOLOOP,
		HALT
	}
	
	public enum TraversalType {
		LOOP,
		PENDULUM,
		STRAIGHT
	}
	
	#region Getters
	public bool moving {
		get { return moving_; }
	}
	public bool rotating {
		get { return rotating_; }
	}
	public bool translating {
		get { return translating_; }
	}
	#endregion
	
	public MotionWaypoint[] path;
	
	public float rotation_speed = 100;
	public float translation_speed = 30;
	
	public bool rotate_towards_waypoints = true; // what happens when we move in a straight line - rotate or not?
	public bool m_AutoloopStraightTraversal = true;
	
	/// <summary>
	/// Index into path of the waypoint being approached; -1 until Reset, traverse or a smart
	/// ActivateFrom sets it.
	/// </summary>
	protected int destination_index = -1;
	protected float point_dist = 0;
	protected Vector3 position_delta = Vector3.zero;
	public bool snap_to_first_waypoint = true;
	public StraightEndBehavior m_StraightEndBehavior = StraightEndBehavior.AUTOLOOP;
	public bool m_DestroyWithoutPassenger = true;
	
	protected bool moving_ = false;
	protected bool rotating_ = false;
	protected bool translating_ = false;
	protected float dist_to_next_point = 0.0f;
	protected float dist_translated = 0.0f;
	protected Quaternion look_rotation = Quaternion.identity;
	/// <summary>
	/// Progress through the current rotation or translation phase, from 0 at its start to complete
	/// at 1 or more.
	/// </summary>
	protected float total_rotation_interpolation = 0;
	protected float total_translation_interpolation = 0;
	/// <summary>
	/// Pose at the start of the current phase; interpolation always runs from here, not from the
	/// previous frame's pose.
	/// </summary>
	protected Quaternion initial_rotation;
	protected Vector3 initial_position;
	
	public TraversalType traversal_type;
	
	protected bool m_Activated = false;
	private bool m_Finished = false;
	public bool m_AutomaticTraversal = true;
	public bool m_SmartNavToClosestWaypoint = false;
	private bool m_SmartNavOverride = false;
	
	// allow gamestage to temporarily pause movement (e.g. the movement arrows)
	protected bool pause_traversal = false;
		
	// editor
	public bool show_path = true;
	public Color path_color = Color.yellow;
	
	public void Reset() {
		Reset(false);
	}
	
	public void Reset(bool andActivate) {
		m_Activated = false;
		m_Finished = false;
		
		destination_index = 0;
		
		if (andActivate) {
			Activate();
		}
	}
	
	public void ActivateFrom(Transform t) {
		ActivateFrom(t, false);
	}
	
	/// <summary>
	/// Places the navi at t's pose and makes t a child at zero offset so it rides along. With smart
	/// navigation it skips the snap and heads for the nearest waypoint; squared distances suffice
	/// because only their order matters.
	/// </summary>
	public void ActivateFrom(Transform t, bool smartOverride) {
		// navi overrides transform's position,rotation in Start()
		m_Transform.position = t.position;
		m_Transform.rotation = t.rotation;
		t.parent = m_Transform;
		t.localPosition = Vector3.zero;
		
		float shortest_dist = Vector3.SqrMagnitude(m_Transform.position - path[0].transform.position);
		float dist = shortest_dist;
		
		int closest_index = 0;
		m_SmartNavOverride = smartOverride;
		if (smartOverride || m_SmartNavToClosestWaypoint) {
			snap_to_first_waypoint = false;
			for (int i = 1; i < path.Length; i++) {
				dist = Vector3.SqrMagnitude(m_Transform.position - path[i].transform.position);
				if (dist < shortest_dist) {
					shortest_dist = dist;
					closest_index = i;
				}
			}
			destination_index = closest_index;
		}
		
		Activate();
	}
	
	/// <summary>
	/// Does nothing once activated, so a running or finished navi needs Reset before it can start
	/// again.
	/// </summary>
	public void Activate() {
		if (!m_Activated) {
			traverse();
		}
	}
	
	public bool Activated {
		get { return m_Activated; }
	}
	
	protected override void Start() {
		base.Start();
		if (m_AutomaticTraversal) {
			traverse();
		}
	}
	
	protected void Update() {
		if (!m_Activated) {
			return;
		}
		
		// A finished straight path ends here: ONESHOT destroys the navi, AUTOLOOP stops updating,
		// and HALT falls through with movement already off.
		if (m_Finished && traversal_type == TraversalType.STRAIGHT ) {
			if (m_StraightEndBehavior == StraightEndBehavior.ONESHOT) {
				// destroy navi
				Destroy(gameObject);
				return;
			} else if (m_StraightEndBehavior == StraightEndBehavior.AUTOLOOP) {
				return;
			}
		}
		
		// Any child counts as a passenger, such as the transform ActivateFrom attaches.
		if (m_Transform.childCount == 0 && m_DestroyWithoutPassenger) {
			// destroy navi
			Destroy(gameObject);
			return;
		}
		
		if (moving && !pause_traversal && !m_Paused) {
			if (translating_) {
				// Progress per frame is distance this frame over segment length. Example: a
				// 60-unit segment at speed 30 with a 0.02 s frame adds 0.6 / 60 = 0.01, so arrival
				// takes 100 frames, or 2 seconds.
				float dist_to_travel = translation_speed * Time.deltaTime;
				
				float diff_fraction = 1.0f / Vector3.Distance(initial_position, path[destination_index].TheTransform.position);
				float total_interpolation = diff_fraction * dist_to_travel;
				
				total_translation_interpolation += total_interpolation;
				if (total_translation_interpolation >= 1.0f) {
					// final adjustment
					m_Transform.position = Vector3.Lerp(initial_position, path[destination_index].TheTransform.position, 1);
					
					translating_ = false;
					// Reaching path.Length means the array is used up, which triggers the
					// traversal type's end rule.
					destination_index ++;
					if (destination_index < path.Length) {
						continueTraversal();
					} else if (destination_index == path.Length) {
						if (traversal_type == TraversalType.LOOP) {
							destination_index = 0;
							continueTraversal();
						} else if (traversal_type == TraversalType.PENDULUM) {
							// The reversed array replaces path, so the waypoint just reached
							// becomes index 0 and the next target is index 1; a single-waypoint
							// path stays at 0.
							MotionWaypoint[] path_reversed = new MotionWaypoint[path.Length];
							int j = 0;
							for (int i = path.Length-1; i >= 0; i--) {
								path_reversed[j] = path[i];
								j ++;
							}
							
							path = path_reversed;
							destination_index = path.Length > 1 ? 1 : 0;
							
							continueTraversal();
						} else if (traversal_type == TraversalType.STRAIGHT) {
							// ONESHOT and HALT both stop here and set m_Finished; Update then
							// decides whether the navi is destroyed.
							if (m_StraightEndBehavior == StraightEndBehavior.ONESHOT || m_StraightEndBehavior == StraightEndBehavior.HALT) {
								// just halt, do nothing
								rotating_ = false;
								translating_ = false;
								moving_ = false;
								
								m_Finished = true;
							} else {
								// AUTOLOOP teleports back to the first waypoint and heads for the
								// second instead of travelling back.
								m_Transform.position = path[0].TheTransform.position;
								destination_index = 1;
								continueTraversal();
							}
						}
					}
				} else {
					m_Transform.position = Vector3.Lerp(initial_position, path[destination_index].TheTransform.position, total_translation_interpolation);
				}
			} else if (rotating) {
				// do rotation, then movement
				float distance_to_travel = rotation_speed * Time.deltaTime;
				// Same scheme as translation, in degrees: a 90 degree turn at 100 per second with
				// a 0.02 s frame adds 2 / 90 per frame, so it takes about 45 frames.
				float diff_fraction = 1.0f / Quaternion.Angle(initial_rotation, look_rotation);
				float total_interpolation = diff_fraction * distance_to_travel;

				total_rotation_interpolation += total_interpolation;
				// Once facing the target, translation starts from the current position and moves
				// on the next frame.
				if (total_rotation_interpolation >= 1.0f) {
					// final adjustment
					m_Transform.rotation = Quaternion.Slerp(initial_rotation, look_rotation, 1);
					
					// move
					initiateTranslation();
				} else {
					m_Transform.rotation = Quaternion.Slerp(initial_rotation, look_rotation, total_rotation_interpolation);
				}
			}
		}
	}
	
	protected void initiateRotation() {
		total_rotation_interpolation = 0;
		position_delta = path[destination_index].TheTransform.position - m_Transform.position;
		// LookRotation needs a non-zero direction, so standing on the target gives the identity
		// rotation instead.
		look_rotation = position_delta != Vector3.zero ? Quaternion.LookRotation(position_delta) : Quaternion.identity;
		
		initial_rotation = m_Transform.rotation;
		
		rotating_ = true;
		translating_ = false;
		moving_ = true;
	}
	
	protected void initiateTranslation() {
		total_translation_interpolation = 0;		
		initial_position = m_Transform.position;
		
		translating_ = true;
		rotating_ = false;
		moving_ = true;
	}
	
	protected void traverse() {
		m_Activated = true;
		
		// The navi counts as activated even without a path, so Activate will not try again.
		if (path == null || path.Length <= 0) {
			return;
		}

		// depending on traversal type
		if (snap_to_first_waypoint) {
			// Reposition first
			m_Transform.position = path[0].TheTransform.position;
			
			// With a single waypoint the index is left unchanged.
			if (path.Length > 1) {
				destination_index = 1;
			}
		} else if (!m_SmartNavToClosestWaypoint && !m_SmartNavOverride) {
			// Without smart navigation the navi travels from where it stands to waypoint 0; with
			// it, the index chosen by ActivateFrom is kept.
			destination_index = 0;
		}

		// This distance is stored but is not read by Update.
		dist_to_next_point = Vector3.Distance(m_Transform.position, path[destination_index].TheTransform.position);

		if (rotate_towards_waypoints) {
			initiateRotation();
		} else {
			initiateTranslation();
		}		
	}
	
	/// <summary>
	/// Progress is kept while paused, so movement resumes where it stopped.
	/// </summary>
	protected void pause(bool pause) {
		pause_traversal = pause;
	}
	
	/// <summary>
	/// Starts the next phase toward destination_index without the repositioning that traverse does.
	/// </summary>
	protected void continueTraversal() {

		if (rotate_towards_waypoints) {
			initiateRotation();
		} else {
			initiateTranslation();
		}
	}
}
