/*
 * Configures a Rocket as a tank mortar shell. Its sound, mesh path and layer are set in Awake
 * before the base runs, and building adds a sphere collider of radius 3 and rigid launching. On
 * launch it shows the mesh and attaches a rocket trail. On detonation it leaves a separate impact
 * object that plays its animation.
 */
using UnityEngine;
using LiftOff;

public class MortarRocket : Rocket {
	private const float DEFAULT_SPHERE_COLLIDER_RADIUS = 3.0f;
	private const string EXPLOSION_SOUND = "snd_mortar_explosion";
	private const string MORTAR_PATH = "Tanks/Effects/lo_Obj_flamingtankMortar";
	private const string MORTAR_PATH_DETAIL_1 = "Tanks/Effects/lo_Obj_flamingtankMortar_detail1";
	private const string MORTAR_PATH_DETAIL_2 = "Tanks/Effects/lo_Obj_flamingtankMortar_detail2";
	private const string MORTAR_PATH_DETAIL_3 = "Tanks/Effects/lo_Obj_flamingtankMortar_detail3";
	
	// object data
	private bool built_manually = false;
	
	protected override void Awake() {
		explosion_sound_string = EXPLOSION_SOUND;
		rocket_mesh_path = MORTAR_PATH;
		gameObject.layer = (int)Layer.Mortar;
		
		base.Awake();
	}
	
	protected override void autoBuild() {
		launch_sound = SoundManager.instance.createNewSFX(transform, "snd_mortar_flyby", false);
		
		// Once build() has run, later autoBuild calls only recreate the flyby sound and skip the
		// base build.
		if (built_manually) return;
		
		base.autoBuild();
		
		((SphereCollider)collider).radius = DEFAULT_SPHERE_COLLIDER_RADIUS;
		
		// additional configuration
		rigid_launching = true;
	}
	
	public void build() {
		autoBuild();
		built_manually = true;
	}
	
	protected override void doLaunch(Vector3 lv) {
		// A shell launched without a rigidbody is built first.
		if (rigidbody == null) {
			build();
		}

		if (rocket_mesh != null) {
			rocket_mesh.active = true;
		}
		
		// Rocket trail
		GameObject pObj = null;
		if (RuntimeLoad.AsGameObject("Rocket Trail", out pObj, true, m_Transform)) {
			pTrailEffect = pObj.GetComponent<TrailEffect>();
		}
		
		base.doLaunch(lv);
	}
	
	public void launch(float knockback, Vector3 lv) {
		// The knockback value becomes the shell's rigidbody mass before launching.
		rigidbody.mass = knockback;
		launch(lv);
	}
	
	protected override void doOnCollisionEnter(Collision collision) {
		// check if collides with the player character
		PlayerCharacter pc = ((PlayerCharacter)collision.gameObject.GetComponent(typeof(PlayerCharacter)));
		if (pc != null) {
		}
		base.doOnCollisionEnter(collision);
	}
	
	protected override void doDetonate(SFX burstSFX) {
		// The burst lives on its own object at the shell's position, scaled by 3 and handed to an
		// ExpiringObject in animation mode, so it is separate from the shell.
		GameObject pBurstObject = new GameObject("Mortar Burst");
		pBurstObject.transform.position = this.transform.position;
		
		GameObject bursty = null;
		if (RuntimeLoad.AsGameObject("Tanks/Effects/MortarImpact", out bursty, true, pBurstObject.transform)) {
			bursty.transform.localScale = new Vector3(3, 3, 3);
		}
		
		if (burstSFX != null) {
			burstSFX.transform.position = pBurstObject.transform.position;
		}

		pBurstObject.AddComponent<ExpiringObject>().Expiry = LiftOff.Defs.ExpiryMode.ANIMATION;
		bursty.animation.Play("Take 001");
	}
	
	protected override void doUpdate() {
	}
}
