/*
 * Holds the editable settings for one sound effect as public fields on a component, and the
 * sfx_info getter turns them into a new SFXInfo. The getter applies rules per type, since only
 * some types keep a play limit or a spawn timer. It converts fade times from milliseconds to
 * seconds and builds one volume range and one clip-path list per audio layer. For a low-pass or
 * high-pass filter that is switched off, it writes neutral values instead of the stored ones. Both
 * constructors share initSoundModEntry, which seeds each per-layer list with one default entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundModEntry : MonoBehaviour {

	public bool isolate_sfx = false; 
	public enum sfx_type { LEVEL_MUSIC, WORLD_AMBIENCE, UI_SOUND, ONESHOT_SFX, COUNTDOWN, CUTSCENE };
	public sfx_type type = sfx_type.LEVEL_MUSIC;
	/// <summary>
	/// Only copied into SFXInfo for UI_SOUND, ONESHOT_SFX and CUTSCENE; the getter writes 0 for the
	/// other three types.
	/// </summary>
	public int sfx_play_limit;

	public float volume_min = 1; 
	public float volume_max = 1; 

	public float pitch_min = 1; 
	public float pitch_max = 1; 

	/// <summary>
	/// Both spawn times reach SFXInfo only when type is WORLD_AMBIENCE; every other type gets a
	/// 0..0 spawn timer.
	/// </summary>
	public float world_amb_spawn_time_min = 0; 
	public float world_amb_spawn_time_max = 0; 

	/// <summary>
	/// Both fade times are read as milliseconds: the getter divides by 1000, so 250 here becomes
	/// 0.25 in SFXInfo.
	/// </summary>
	public float fade_out_time = 0; 
	public float fade_in_time = 0; 

	public bool looping = false; 

	/// <summary>
	/// One bit per sfx_type, in the same order as that enum; ALL is 0x03F, that is 1+2+4+8+16+32 =
	/// 63, with all six bits set.
	/// </summary>
	public enum sfx_flags { LEVEL = (1 << 0), WORLD_AMBIENCE = (1 << 1), UI = (1 << 2), ONESHOT = (1 << 3), COUNTDOWN = (1 << 4), CUTSCENE = (1 << 5), ALL = 0x03F };

	public enum sound_dimension { _2D, _3D };
	public sound_dimension dim = sound_dimension._2D;
	public float pan2d = 0;
	public float spread3d = 0;
	public AudioRolloffMode rolloff_mode = AudioRolloffMode.Logarithmic;

	private const int MAX_SFX_TYPES = 6;

	[SerializeField]
	private string audio_sfx_name_; 
	public string audio_sfx_name { get{ return audio_sfx_name_;}set{audio_sfx_name_ = value;} }
	private const int MAX_AUDIO_LAYERS = 3;
	/// <summary>
	/// Number of layers the getter walks. Layer i reads layer_volume_min[i] and
	/// layer_volume_max[i], so those lists need at least this many entries when sfx_info is read.
	/// </summary>
	public int audio_layers = 1; 
	public List<int> clip_pool_size;
	[SerializeField]
	public List<string> clip_paths_layer1 = null; 
	[SerializeField]
	public List<string> clip_paths_layer2 = null; 
	[SerializeField]
	public List<string> clip_paths_layer3 = null; 
	public float chance_to_play_sfx = 1; 
	public List<float> chance_to_play_layer;
	public List<float> layer_volume_min;
	public List<float> layer_volume_max;
	public float volume_rolloff_min = 1; 
	public float volume_rolloff_max = 500;
	public float pan3d = 1; 
	public float doppler_level3d = 1; 

	public bool low_pass_filter = false; 
	public bool low_pass_oscillate = false; 

	/// <summary>
	/// These become the min and max of a Range in SFXInfo only while low_pass_filter is on.
	/// </summary>
	public float low_pass_oscillate_cutoff_freq_min = 5000;
	public float low_pass_oscillate_cutoff_freq_max = 5000;
	public float low_pass_oscillate_time_per_pass = 1;
	public float low_pass_cutoff_freq = 5000;
	public float low_pass_resonance_q = 1;
	
	public bool high_pass_filter = false; 
	public bool high_pass_oscillate = false; 
	public float high_pass_oscillate_cutoff_freq_min = 5000;
	public float high_pass_oscillate_cutoff_freq_max = 5000;
	public float high_pass_oscillate_time_per_pass = 1;
	public float high_pass_cutoff_freq = 5000;
	public float high_pass_resonance_q = 1;
	
	public bool echo_filter = false;
	public float echo_delay = 500;
	public float echo_decay_ratio = 0.5f;
	public float echo_wet_mix = 1.0f;
	public float echo_dry_mix = 1.0f;
	
	public bool distortion_filter = false;
	public float distortion_level = 0.5f;
	
	public bool chorus_filter = false;
	public float chorus_dry_mix = 0.5f;
	public float chorus_wet_mix1 = 0.5f;
	public float chorus_wet_mix2 = 0.5f;
	public float chorus_wet_mix3 = 0.5f;
	public float chorus_delay = 40;
	public float chorus_rate = 0.8f;
	public float chorus_depth = 0.003f;
	public float chorus_feedback = 0f;	

	/// <summary>
	/// MAX_AUDIO_LAYERS (3) reaches initSoundModEntry, where it only sets list capacity, not list
	/// length.
	/// </summary>
	public SoundModEntry()
	{
		initSoundModEntry(MAX_AUDIO_LAYERS);	
	}

	public SoundModEntry(int max_audio_layers)
	{
		initSoundModEntry(max_audio_layers);	
	}

	/// <summary>
	/// Each list ends up with exactly one element whatever max_audio_layers is: pool size 1, one
	/// empty path in each of the three layer lists, play chance 1, and a layer volume range of
	/// 1..1. So with the defaults only layer 0 is fully described.
	/// </summary>
	private void initSoundModEntry(int max_audio_layers)
	{
		//Clip pools are at least of size 1, so initialize them that way
		clip_pool_size = new List<int>(max_audio_layers);
		clip_pool_size.Add(1);
		
		clip_paths_layer1 = new List<string>();
		clip_paths_layer1.Add(string.Empty);
		clip_paths_layer2 = new List<string>();
		clip_paths_layer2.Add(string.Empty);
		clip_paths_layer3 = new List<string>();
		clip_paths_layer3.Add(string.Empty);

		chance_to_play_layer = new List<float>(max_audio_layers);
		chance_to_play_layer.Add(1);
		
		layer_volume_min = new List<float>(max_audio_layers);
		layer_volume_min.Add(1);
		layer_volume_max = new List<float>(max_audio_layers);
		layer_volume_max.Add(1);
	}

	/// <summary>
	/// Builds a fresh SFXInfo on every read. The clip_pool_size, chance_to_play_layer and clip path
	/// lists are assigned as the same list objects, so later edits to these lists show up in
	/// SFXInfo values returned earlier.
	/// </summary>
	public SFXInfo sfx_info
	{
		get
		{
			SFXInfo sfx = new SFXInfo();

			sfx.name = audio_sfx_name;

			// Level music, countdown and world ambience always get a play limit of 0, whatever
			// sfx_play_limit holds.
			if((type == sfx_type.LEVEL_MUSIC)||(type==sfx_type.COUNTDOWN)||(type==sfx_type.WORLD_AMBIENCE)){
				sfx.sfx_play_limit = 0;
			}else{
				sfx.sfx_play_limit = sfx_play_limit;
			}

			sfx.isolate_sfx = isolate_sfx;
			sfx.overall_volume_range.min = volume_min;
			sfx.overall_volume_range.max = volume_max;
			sfx.overall_pitch_range.min = pitch_min;
			sfx.overall_pitch_range.max = pitch_max;
			sfx.looping = looping;
			sfx.behavior_type = type;

			if(type == sfx_type.WORLD_AMBIENCE){
				sfx.spawn_timer.min = world_amb_spawn_time_min;
				sfx.spawn_timer.max = world_amb_spawn_time_max;
			}else{
				sfx.spawn_timer.min = 0;
				sfx.spawn_timer.max = 0;
			}

			sfx.fade_in_time = fade_in_time / 1000.0f;
			sfx.fade_out_time = fade_out_time / 1000.0f;

			sfx.chance_to_play_sfx = chance_to_play_sfx;
			sfx.dim = dim;
			sfx.pan2d = pan2d;
			sfx.pan3d = pan3d;
			sfx.spread3d = spread3d;
			sfx.doppler_level3d = doppler_level3d;
			
			sfx.volume_rolloff_min = volume_rolloff_min;
			sfx.volume_rolloff_max = volume_rolloff_max;
			sfx.rolloff_mode = rolloff_mode;

			sfx.audio_layers = audio_layers;
			sfx.clip_pool_size = clip_pool_size;
			sfx.chance_to_play_layer = chance_to_play_layer;
			sfx.layer_volume = new List<Range>();
			sfx.clip_paths = new List<List<string>>();
			// For example, audio_layers = 2 gives layer_volume ranges built from entries 0 and 1,
			// and clip_paths holding clip_paths_layer1 then clip_paths_layer2.
			for(int i = 0; i < audio_layers; i ++){
				Range volume_range = new Range(layer_volume_min[i], layer_volume_max[i]);
				sfx.layer_volume.Add(volume_range);
				
				switch(i){
				case 0:
					sfx.clip_paths.Add(clip_paths_layer1);//copy over clips for this layer
					break;
				case 1:
					sfx.clip_paths.Add(clip_paths_layer2);//copy over clips for this layer
					break;
				case 2:
					sfx.clip_paths.Add(clip_paths_layer3);//copy over clips for this layer
					break;
				// Any layer index above 2 reuses the first layer's clip list.
				default:
					sfx.clip_paths.Add(clip_paths_layer1);//copy over clips for this layer
					break;
				}
			}

			//setup filters
			sfx.low_pass_filter = low_pass_filter;
			if(sfx.low_pass_filter)
			{
				sfx.low_pass_oscillate = low_pass_oscillate; //this parameter can wreck custom setups if some other feature is not present to give variety
				sfx.low_pass_oscillate_cutoff_freq = new Range(low_pass_oscillate_cutoff_freq_min, low_pass_oscillate_cutoff_freq_max);
				sfx.low_pass_oscillate_time_per_pass = low_pass_oscillate_time_per_pass;
				sfx.low_pass_cutoff_freq = low_pass_cutoff_freq;
				sfx.low_pass_resonance_q = low_pass_resonance_q;
			}else{
				// A disabled filter gets zeroed cutoff and resonance, no oscillation and a pass
				// time of 1, so stale editor values never reach SFXInfo.
				sfx.low_pass_oscillate = false;
				sfx.low_pass_oscillate_cutoff_freq = new Range(0, 0);
				sfx.low_pass_oscillate_time_per_pass = 1;
				sfx.low_pass_cutoff_freq = 0;
				sfx.low_pass_resonance_q = 0;
			}

			sfx.high_pass_filter = high_pass_filter;
			if(sfx.high_pass_filter)
			{
				sfx.high_pass_oscillate = high_pass_oscillate; //this parameter can wreck custom setups if some other feature is not present to give variety
				sfx.high_pass_oscillate_cutoff_freq = new Range(high_pass_oscillate_cutoff_freq_min, high_pass_oscillate_cutoff_freq_max);
				sfx.high_pass_oscillate_time_per_pass = high_pass_oscillate_time_per_pass;
				sfx.high_pass_cutoff_freq = high_pass_cutoff_freq;
				sfx.high_pass_resonance_q = high_pass_resonance_q;
			}else{
				sfx.high_pass_oscillate = false;
				sfx.high_pass_oscillate_cutoff_freq = new Range(0, 0);
				sfx.high_pass_oscillate_time_per_pass = 1;
				sfx.high_pass_cutoff_freq = 0;
				sfx.high_pass_resonance_q = 0;
			}

			// Echo, distortion and chorus values are copied whether or not their enable flags are
			// set.
			sfx.echo_filter = echo_filter;
			sfx.echo_wet_mix = echo_wet_mix;
			sfx.echo_dry_mix = echo_dry_mix;
			sfx.echo_delay = echo_delay;
			sfx.echo_decay_ratio = echo_decay_ratio;

			sfx.distortion_filter = distortion_filter;
			sfx.distortion_level = distortion_level;

			sfx.chorus_filter = chorus_filter;
			sfx.chorus_wet_mix1 = chorus_wet_mix1;
			sfx.chorus_wet_mix2 = chorus_wet_mix2;
			sfx.chorus_wet_mix3 = chorus_wet_mix3;
			sfx.chorus_dry_mix = chorus_dry_mix;
			sfx.chorus_feedback = chorus_feedback;
			sfx.chorus_rate = chorus_rate;
			sfx.chorus_depth = chorus_depth;
			sfx.chorus_delay = chorus_delay;


			return sfx;

		}
	}
}
