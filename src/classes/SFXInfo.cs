/*
 * Holds the settings that make up one sound. SFX reads the volume and pitch ranges, looping, the
 * fades, the play chances, the layer lists and behavior_type. A fresh SFXInfo has no layers, so an
 * SFX built from it adds no sources and plays nothing.
 */
using UnityEngine;
using System.Collections.Generic;

//The description of one sound, as a SoundModEntry gives it (see SoundModEntry.sfx_info)
public class SFXInfo {

	public string name = string.Empty;
	public int sfx_play_limit = 0;
	public bool isolate_sfx = false;
	/// <summary>
	/// Range(1, 1) draws the same value every time, so by default volume and pitch do not vary.
	/// </summary>
	public Range overall_volume_range = new Range(1, 1);
	public Range overall_pitch_range = new Range(1, 1);
	public bool looping = false;
	public SoundModEntry.sfx_type behavior_type = SoundModEntry.sfx_type.ONESHOT_SFX;
	public Range spawn_timer = new Range(0, 0);

	/// <summary>
	/// Zero means no fade: the sound starts at full volume and stops at once.
	/// </summary>
	public float fade_in_time = 0;//seconds
	public float fade_out_time = 0;//seconds

	/// <summary>
	/// This is compared with Random.value, so 1 always plays and 0 practically never does.
	/// </summary>
	public float chance_to_play_sfx = 1;
	public SoundModEntry.sound_dimension dim = SoundModEntry.sound_dimension._2D;
	public float pan2d = 0;
	public float pan3d = 1;
	public float spread3d = 0;
	public float doppler_level3d = 1;

	public float volume_rolloff_min = 1;
	public float volume_rolloff_max = 500;
	public AudioRolloffMode rolloff_mode = AudioRolloffMode.Logarithmic;

	/// <summary>
	/// initSFX walks this many layers and reads clip_paths[i] and layer_volume[i] for each one.
	/// Both lists need at least audio_layers entries. chance_to_play_layer may be shorter, and the
	/// layers past its end always play.
	/// </summary>
	public int audio_layers = 0;
	public List<int> clip_pool_size;
	public List<float> chance_to_play_layer;
	public List<Range> layer_volume;
	public List<List<string>> clip_paths;

	public bool low_pass_filter = false;
	public bool low_pass_oscillate = false;
	public Range low_pass_oscillate_cutoff_freq;
	public float low_pass_oscillate_time_per_pass = 1;
	public float low_pass_cutoff_freq = 0;
	public float low_pass_resonance_q = 0;

	public bool high_pass_filter = false;
	public bool high_pass_oscillate = false;
	public Range high_pass_oscillate_cutoff_freq;
	public float high_pass_oscillate_time_per_pass = 1;
	public float high_pass_cutoff_freq = 0;
	public float high_pass_resonance_q = 0;

	public bool echo_filter = false;
	public float echo_wet_mix = 1.0f;
	public float echo_dry_mix = 1.0f;
	public float echo_delay = 500;
	public float echo_decay_ratio = 0.5f;

	public bool distortion_filter = false;
	public float distortion_level = 0.5f;

	public bool chorus_filter = false;
	public float chorus_wet_mix1 = 0.5f;
	public float chorus_wet_mix2 = 0.5f;
	public float chorus_wet_mix3 = 0.5f;
	public float chorus_dry_mix = 0.5f;
	public float chorus_feedback = 0f;
	public float chorus_rate = 0.8f;
	public float chorus_depth = 0.003f;
	public float chorus_delay = 40;
}
