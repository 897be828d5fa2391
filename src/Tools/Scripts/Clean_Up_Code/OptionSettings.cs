using LiftOff.Defs;
using UnityEngine;

// The player's settings: sound volumes and control scheme, kept in PlayerPrefs
// and loaded back the first time they are used (GameManager touches them at start).
public class OptionSettings
{
    public const float DEFAULT_SFX_VOLUME = 1.0f;
    public const float DEFAULT_MUSIC_VOLUME = 1.0f;

    private const string kSFXVolume = "LFT_SFX_VOLUME";
    private const string kMusicVolume = "LFT_MUSIC_VOLUME";
    private const string kControls = "LFT_CONTROLS";

    /***********************
     * Singleton Instances *
     ***********************/
    private static OptionSettings shared_instance = null;
    public static OptionSettings instance
    {
        get
        {
            if ( shared_instance == null )
            {
                shared_instance = new OptionSettings();
            }
            return shared_instance;
        }
    }

    // StringDB keys of the control schemes' names, by LiftOff.Defs.Controls.
    public string[] m_ControlString = { "ID_OPT_CTRL1", "ID_OPT_CTRL2", "ID_OPT_CTRL3", "ID_OPT_CTRL4", "ID_OPT_CTRL5" };

    private float m_SFXVolume = DEFAULT_SFX_VOLUME;
    private float m_MusicVolume = DEFAULT_MUSIC_VOLUME;
    private Controls m_Controls = Controls.NORMAL;
    private Controls m_PreviousControls = Controls.NORMAL;

    private OptionSettings()
    {
        Load();
    }

    public float SFXVolume
    {
        get { return m_SFXVolume; }
        set { m_SFXVolume = value; }
    }

    public float MusicVolume
    {
        get { return m_MusicVolume; }
        set { m_MusicVolume = value; }
    }

    // StringDB key of the current control scheme's name.
    public string GameControls
    {
        get { return m_ControlString[(int)m_Controls]; }
    }

    // The scheme in use (GameManager.instance hands the saved one on to UpdateControls).
    public Controls CurrentControls
    {
        get { return m_Controls; }
    }

    // The scheme in use before the last change (restored when the controller is disconnected).
    public Controls PreviousControls
    {
        get { return m_PreviousControls; }
    }

    public void setGameControls( Controls controls )
    {
        if ( controls != m_Controls )
        {
            m_PreviousControls = m_Controls;
            m_Controls = controls;
        }
        GameManager.instance.UpdateControls( m_Controls );
    }

    // The next touch scheme (the controller scheme is only set while one is connected).
    public void NextControls()
    {
        setGameControls( (Controls)( ( (int)m_Controls + 1 ) % (int)Controls.CONTROLLER ) );
    }

    // Reads the settings back. The scheme is not handed to GameManager here: OptionSettings is first made inside GameManager's constructor (GameManager.instance hands it on once made).
    private void Load()
    {
        m_SFXVolume = PlayerPrefs.GetFloat( kSFXVolume, DEFAULT_SFX_VOLUME );
        m_MusicVolume = PlayerPrefs.GetFloat( kMusicVolume, DEFAULT_MUSIC_VOLUME );
        m_Controls = (Controls)PlayerPrefs.GetInt( kControls, (int)Controls.NORMAL );
        m_PreviousControls = m_Controls;
    }

    public void Save()
    {
        PlayerPrefs.SetFloat( kSFXVolume, m_SFXVolume );
        PlayerPrefs.SetFloat( kMusicVolume, m_MusicVolume );
        // The controller scheme belongs to a connected controller: keep the player's own.
        PlayerPrefs.SetInt( kControls, (int)( m_Controls == Controls.CONTROLLER ? m_PreviousControls : m_Controls ) );
        PlayerPrefs.Save();
    }

    // Wipes the save (GameManager.EraseAll): the settings back to their defaults, and every stage's progress.
    public void EraseData()
    {
        PlayerPrefs.DeleteKey( kSFXVolume );
        PlayerPrefs.DeleteKey( kMusicVolume );
        PlayerPrefs.DeleteKey( kControls );
        Load();
        GameManager.instance.UpdateControls( m_Controls );

        GameManager.instance.GlobalGameData.ResetData();
        GameManager.instance.GlobalGameData.LoadDefaultGameData();
    }
}
