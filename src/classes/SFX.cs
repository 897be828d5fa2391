/*
 * Turns an SFXInfo into a playing sound. initSFX rolls once whether the sound plays at all. It
 * then draws one volume and one pitch and adds an AudioSource for each layer that passes its roll
 * and loads a clip. playSFX starts the sources and a fade-in, and Update advances the fade each
 * frame and marks the sound finished when none plays. stopSFX fades out first when a fade-out time
 * is set. A one-shot sound destroys its own object once finished.
 */
using UnityEngine;
using System.Collections.Generic;

//One sound made by the SoundManager from an SFXInfo: one AudioSource a layer that has a clip
public class SFX : MonoBehaviour {

	public bool has_started = false;
	public bool finished = false;

	private SFXInfo info_ = null;
	private bool one_shot_ = false;//plays at once and destroys itself when done
	private bool paused_ = false;
	private bool fading_out_ = false;
	private float fade_ = 1;
	private List<AudioSource> sources_ = new List<AudioSource>();
	private List<float> volumes_ = new List<float>();

	public bool IsPaused { get{ return paused_; } }

	public void initSFX(SFXInfo info, bool one_shot){
		info_ = info;
		one_shot_ = one_shot;

		// With chance_to_play_sfx 0.25 about one call in four goes on. info_ is already set, so a
		// skipped sound still plays and stops, with no sources, and playSFX marks it finished at
		// once.
		if(Random.value > info.chance_to_play_sfx){
			return;//this time it plays nothing
		}

		float volume = Random.Range(info.overall_volume_range.min, info.overall_volume_range.max);
		float pitch = Random.Range(info.overall_pitch_range.min, info.overall_pitch_range.max);

		for(int i = 0; i < info.audio_layers; i ++){
			// Layers past the end of chance_to_play_layer are not rolled and always play.
			if((i < info.chance_to_play_layer.Count) && (Random.value > info.chance_to_play_layer[i])){
				continue;
			}

			List<string> paths = info.clip_paths[i];
			AudioClip clip = (AudioClip)Resources.Load(paths[Random.Range(0, paths.Count)], typeof(AudioClip));
			if(clip == null){
				continue;
			}

			AudioSource source = gameObject.AddComponent<AudioSource>();
			source.clip = clip;
			source.pitch = pitch;
			source.loop = info.looping;
			sources_.Add(source);
			// A volume is added only with its source, so volumes_[k] belongs to sources_[k], even
			// when earlier layers were skipped.
			volumes_.Add(volume * Random.Range(info.layer_volume[i].min, info.layer_volume[i].max));
		}
		setVolume();
	}

	public void playSFX(){
		has_started = true;
		finished = false;
		paused_ = false;
		fading_out_ = false;
		// A fade-in starts from silence, and without one the sound starts at full volume.
		fade_ = (info_.fade_in_time > 0) ? 0 : 1;

		setVolume();
		foreach(AudioSource source in sources_){
			source.Play();
		}
		if(sources_.Count == 0){
			finished = true;//nothing to play
		}
	}

	public void stopSFX(bool destroy = false){
		// Only a sound that is running, unpaused and not already fading gets the soft stop. Update
		// calls stopSFX(false) again at zero fade, and that call falls through because fading_out_
		// is set.
		if(!destroy && has_started && !finished && !paused_ && !fading_out_ && (info_.fade_out_time > 0)){
			fading_out_ = true;//stops when faded out
			return;
		}

		foreach(AudioSource source in sources_){
			source.Stop();
		}
		paused_ = false;
		fading_out_ = false;
		finished = true;

		if(destroy){
			Destroy(gameObject);
		}
	}

	public void pauseSFX(){
		if(!has_started || finished || paused_){
			return;
		}
		paused_ = true;
		foreach(AudioSource source in sources_){
			source.Pause();
		}
	}

	public void resumeSFX(){
		if(!paused_){
			return;
		}
		paused_ = false;
		foreach(AudioSource source in sources_){
			source.UnPause();
		}
	}

	//a looping countdown plays its last pass when the countdown is over
	public void signalCountdown(){
		foreach(AudioSource source in sources_){
			source.loop = false;
		}
	}

	public bool isSFXDonePlaying(){
		if(finished){
			return true;
		}
		if(!has_started || paused_){
			return false;
		}
		foreach(AudioSource source in sources_){
			if(source.isPlaying){
				return false;
			}
		}
		return true;
	}

	void Update(){
		if(finished){
			if(one_shot_){
				Destroy(gameObject);
			}
			return;
		}
		if(!has_started || paused_){
			return;
		}

		if(fading_out_){
			// fade_out_time 0.5 at 60 frames a second takes about 0.033 a frame, so the sound is
			// gone in about 30 frames.
			fade_ -= Time.deltaTime / info_.fade_out_time;
			if(fade_ <= 0){
				stopSFX(false);//faded out: stops now
				return;
			}
		}else if(fade_ < 1){
			fade_ = Mathf.Min(1, fade_ + Time.deltaTime / info_.fade_in_time);
		}
		setVolume();

		// A looping source keeps playing, so a looping sound never finishes here until
		// signalCountdown or stopSFX.
		finished = isSFXDonePlaying();
	}

	//volume drawn for the layer, faded, at the volume the options set
	private void setVolume(){
		// Level music follows the music slider, and every other sound follows the effects slider.
		float option_volume = (info_.behavior_type == SoundModEntry.sfx_type.LEVEL_MUSIC) ? OptionSettings.instance.MusicVolume : OptionSettings.instance.SFXVolume;
		for(int i = 0; i < sources_.Count; i ++){
			sources_[i].volume = volumes_[i] * fade_ * option_volume;
		}
	}
}
