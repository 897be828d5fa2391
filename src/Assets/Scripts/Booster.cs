/*
 * Pushes players that have lifted off along the booster's forward axis while they stay in its
 * trigger volume. Entering or staying records the player's velocity at that moment. FixedUpdate
 * then keeps adding forward impulses until the velocity gained along forward since entry reaches
 * boost_force, and exit removes the record and notifies the player. Start builds the trigger
 * collider, and this also runs in the editor.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class Booster : MonoBehaviour
{
	protected float boost_force = 10;
	protected float applied_force;
	protected Transform m_Transform;
	protected SFX activation_sound;
	protected string activation_sound_path = string.Empty;
	protected bool m_Paused;
	
	public float boostForce { get { return boost_force;} }
	public float appliedForce { get { return applied_force;} }
	private Dictionary <GameObject, Vector3> contained_objects = new Dictionary<GameObject, Vector3>();

	public virtual void OnPause (bool pStatus)
	{
		m_Paused = pStatus;
	}
	
	protected virtual void autoBuild ()
	{
		if (base.collider == null)
			gameObject.AddComponent (typeof (BoxCollider));

		BoxCollider collider = (BoxCollider)gameObject.collider;
		// A unit box centred at z 0.5 spans local z 0 to 1, so the volume extends one unit in
		// front of the booster's origin.
		collider.center = new Vector3 (0, 0, 0.5f);
		collider.size = Vector3.one;
		collider.isTrigger = true;

		gameObject.layer = Layer.Booster;
	}

	protected void Start () {
		m_Transform = transform;
		autoBuild ();
	}

	protected virtual void applyBoostForce (Rigidbody rigid_body)
	{
		float dot_product = Vector3.Dot (m_Transform.forward, rigid_body.velocity);
		if (dot_product < boost_force) {
			applied_force = dot_product;
			rigid_body.AddForce (m_Transform.forward * (boost_force * Time.deltaTime), ForceMode.Impulse);
		}
	}
	
	protected virtual void applyBoostForce (Rigidbody theRigidbody, Vector3 initialVelocity)
	{
		// Measures only the gain since entry. Example: with boost_force 10, a snapshot forward
		// speed of 5 and a current speed of 9, the gain is 4 < 10, so an impulse of forward × 10 ×
		// the frame time is added.
		applied_force = Vector3.Dot (m_Transform.forward, theRigidbody.velocity - initialVelocity);
		if (applied_force < boost_force)
			theRigidbody.AddForce (m_Transform.forward * (boost_force * Time.deltaTime), ForceMode.Impulse);
	}
	
	public void AdjustSnapshotVelocity (GameObject obj, Vector3 adjustment)
	{
		if (contained_objects.ContainsKey (obj)) {
			// Subtracting from the stored snapshot shifts the measured gain by the adjustment's
			// forward component, which changes how much boost follows.
			contained_objects [obj] -= adjustment;
		}
	}

	void FixedUpdate () {
		if (contained_objects.Count > 0) {
			foreach (KeyValuePair <GameObject, Vector3> item in contained_objects) {
				if (item.Key != null && item.Key.rigidbody != null) {
					applyBoostForce (item.Key.rigidbody, item.Value);
				}
			}
		}
	}

	private bool TryAddObject (GameObject theGameObject, Vector3 snapshotVelocity)
	{
		if (!contained_objects.ContainsKey (theGameObject)) {
			contained_objects.Add (theGameObject, snapshotVelocity);
			
			if (!string.IsNullOrEmpty (activation_sound_path))
				activation_sound = SoundManager.instance.createNewSFX (gameObject.transform, activation_sound_path, true);
				
			return true;
		}
		
		return false;
	}

	void OnTriggerEnter (Collider entering_object) {
		PlayerCharacter player = (PlayerCharacter)entering_object.gameObject.GetComponent (typeof (PlayerCharacter));
		if (player != null && player.LiftedOff && TryAddObject (player.gameObject, player.TheRigidbody.velocity))
			player.EnteredBooster (this);
	}

	void OnTriggerStay (Collider collisionInfo) {
		PlayerCharacter player = collisionInfo.gameObject.GetComponent <PlayerCharacter> ();
		// Repeating the add on stay catches a player who lifts off after entering; the dictionary
		// check limits this to one add and one EnteredBooster call.
		if (player != null && player.LiftedOff && TryAddObject (player.gameObject, player.TheRigidbody.velocity))
			player.EnteredBooster (this);
	}

	void OnTriggerExit (Collider exiting_object) {
		
		if (activation_sound != null)
			activation_sound.stopSFX (false);
		
		if (contained_objects.ContainsKey (exiting_object.gameObject)) {
			contained_objects.Remove (exiting_object.gameObject);
			if (exiting_object.rigidbody != null) {
				if (exiting_object.rigidbody != GameManager.instance.current_stage.pc.TheRigidbody) {
					// Other rigidbodies lose boost_force of speed along forward on exit, while the
					// stage's player is passed to ExitedBooster instead.
					exiting_object.rigidbody.AddForce (m_Transform.forward * -boost_force, ForceMode.VelocityChange);
				} else {
					GameManager.instance.current_stage.pc.ExitedBooster (this);
				}
			}
		}
	}
}
