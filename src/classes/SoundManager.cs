using UnityEngine;
using System.Collections.Generic;
using LiftOff.Defs;

//Plays the sounds that the SoundModEntry objects describe, and the music; outlives the scenes
public class SoundManager : MonoBehaviour {

	private static SoundManager instance_ = null;
	public static SoundManager instance {
		get {
			if(instance_ == null){
				instance_ = new GameObject("Sound Manager").AddComponent<SoundManager>();
			}
			return instance_;
		}
	}

	private static Dictionary<string, SFXInfo> sfx_infos_ = new Dictionary<string, SFXInfo>();

	public GameObject sound_manager = null;//holds the 2D sounds
	public int num_levels_started = 0;

	private SFX music_ = null;

	public void Create(){
		sound_manager = gameObject;
		DontDestroyOnLoad(sound_manager);
	}

	//keep the sound of every entry of the mod manager by name
	public static void initSFXInfo(SoundModManager smm){
		foreach(SoundModEntry entry in smm.GetComponentsInChildren<SoundModEntry>()){
			SFXInfo info = entry.sfx_info;
			sfx_infos_[info.name] = info;
		}
	}

	public SFX createNewSFX(string name, bool one_shot){
		return createNewSFX(transform, name, one_shot);
	}

	//one_shot: plays at once and is gone when done; else the caller plays it (playSFX) and removes it
	public SFX createNewSFX(Transform parent, string name, bool one_shot){
		GameObject sfx_object = new GameObject(name);
		sfx_object.transform.parent = parent;
		sfx_object.transform.localPosition = Vector3.zero;

		SFXInfo info;
		if(!sfx_infos_.TryGetValue(name, out info)){
			Debug.LogWarning("SoundManager: no sound named " + name);
			info = new SFXInfo();//plays nothing
			info.name = name;
		}

		SFX sfx = sfx_object.AddComponent<SFX>();
		sfx.initSFX(info, one_shot);
		if(one_shot){
			sfx.playSFX();
		}
		return sfx;
	}

	public void setMusic(string name){
		if(music_ != null){
			music_.stopSFX(true);
		}
		music_ = createNewSFX(name, false);
	}

	public void playMusic(){
		if(music_ != null){
			music_.playSFX();
		}
	}

	public void stopMusic(bool destroy){
		if(music_ != null){
			music_.stopSFX(destroy);
		}
	}

	public bool isMusicPlaying(){
		return (music_ != null) && music_.has_started && !music_.finished;
	}

	//start the music again when it has stopped
	public void checkMusicPlaying(){
		if((music_ != null) && music_.has_started && music_.finished){
			music_.playSFX();
		}
	}

	public void pauseAllAudio(){
		foreach(SFX sfx in FindObjectsOfType(typeof(SFX))){
			sfx.pauseSFX();
		}
	}

	public void resumeAllAudio(){
		foreach(SFX sfx in FindObjectsOfType(typeof(SFX))){
			sfx.resumeSFX();
		}
	}

	public void PauseAudio(eTypeSFX type){
		if((type == eTypeSFX.eTypeSFX_MusicRound) && (music_ != null)){
			music_.pauseSFX();
		}
	}

	public void ResumeAudio(eTypeSFX type){
		if((type == eTypeSFX.eTypeSFX_MusicRound) && (music_ != null)){
			music_.resumeSFX();
		}
	}

	public void stopAllAudio(bool destroy = false, bool stop_music = true){
		foreach(SFX sfx in FindObjectsOfType(typeof(SFX))){
			if(stop_music || (sfx != music_)){
				sfx.stopSFX(destroy);
			}
		}
	}
}
