/*
 * Keeps one persistent FontManager that loads bitmap fonts on first request and caches them by
 * index. GetInstance creates the manager object if none exists, and Awake registers it and keeps
 * it across scene loads. GetFont reads the cache and falls back to LoadOnDemand, which
 * instantiates the font path under the manager's transform and stores the BitmapFont in the shared
 * array. Flush destroys the cached fonts, so the next GetFont loads them again.
 */
using UnityEngine;

/// <summary>
/// This class manages the font objects that are currently loaded and also the font objects needed to load
/// </summary>
public class FontManager : MonoBehaviour
{
	private const int MAX_FONTS = 2;

private	static FontManager s_Singleton = null;

	public BitmapFont[] fonts = new BitmapFont[MAX_FONTS];

	public static readonly string[] font_name_paths = new string[MAX_FONTS] {
		"L0 3004 90 SSleeve",
		"L9 3020 12 Menlo (OSD)"
	};
	
	
	public static FontManager GetInstance()
    {
        if(s_Singleton == null)
        {
            // AddComponent runs Awake first, so s_Singleton is already set here.
            s_Singleton = SetupFontManager();
            s_Singleton.gameObject.layer = Layer.Gui;
        }
		
		return s_Singleton;
    }
	
	private static FontManager SetupFontManager()
	{
		FontManager lFontManager = new GameObject("FontManager").AddComponent<FontManager>();
		return lFontManager;
	}
	
	public void Flush()
    {
		if (s_Singleton != null)
		{
			for (int i=0;i<s_Singleton.fonts.Length;++i)
			{
				if (s_Singleton.fonts[i] != null)
				{
					Destroy(s_Singleton.fonts[i].gameObject);
	                s_Singleton.fonts[i] = null;
				}
			}
		}
    }
	   
    void Awake()
    {
        if(s_Singleton == null)
        {
			s_Singleton = this;
            DontDestroyOnLoad(this);
        }
    }
	
	void Start()
	{
	}
	
	static private BitmapFont LoadOnDemand(int fontIndex)
	{
		BitmapFont tFont = null;
		if (fontIndex < MAX_FONTS)
		{
			GameObject go = null;
			if (RuntimeLoad.AsGameObject(font_name_paths[fontIndex], out go, true, GetInstance().transform)) 
			{
				// Fonts meant for cutscenes keep the Cutscene layer; any other layer becomes Gui.
				if (go.layer != Layer.Gui && go.layer != Layer.Cutscene) 
				{
					go.layer = Layer.Gui;
				}
				tFont = go.GetComponent<BitmapFont>();
				GetInstance().fonts[fontIndex] = tFont;
			}
		}
		return tFont;
	}
	
	public BitmapFont GetFont(int fontIndex)
	{
		if (fontIndex < fonts.Length)
		{
			if (fonts[fontIndex] == null)
			{
				return LoadOnDemand(fontIndex);
			}
			return fonts[fontIndex];
		}
		// An index past the end returns slot 0 as it is, without loading it.
		return fonts[0];
	}
	public int GetFontIndex(BitmapFont bFont)
	{
		for (int i=0; i<fonts.Length; i++) 
		{
			// A null argument matches the first slot that is not loaded.
			if (bFont == fonts[i]) return i;
		}
		return -1;
	}
	
	public float globalScale {
		// Only fonts already loaded are scaled; fonts loaded later do not get this value.
		set {
			if (fonts != null)
			{
				for (int i=0; i<fonts.Length; i++) {
					if(fonts[i] != null)
						fonts[i].globalScale = value;
				}
			}
		}
	}
}
