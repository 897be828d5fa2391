/*
 * Lazily created singleton that maps string keys to display text for the current language index.
 * The constructor reads the index from AndroidNative.LanguageIndex, records the device language
 * and loads the strings. SetupStrings rebuilds the lookup from XML text assets: for indices 0 to 4
 * it loads the per-language strings file, the credits file and then the global file, and for any
 * other index only the global file. Setting LangIndex to a new value triggers a reload.
 * GetStringLocalized sends lookups for indices outside 0 to 4 to native code.
 */
using System.Collections.Generic;

using UnityEngine;

public class StringDB
{
	//------------------------------------------------------------
				#region Data Members
				
	private const int   MAX_LANGUAGES					= 11;
	private const string GLOBAL_STRING_FILE		= "GlobalStrings";
	
	//------------------------------------------------------------
	// Singleton
	//------------------------------------------------------------
	private static StringDB shared_instance			= null;

	//------------------------------------------------------------
	private SystemLanguage m_CurrentLanguage				= SystemLanguage.English;
	/// <summary>
	/// Maps each LANG value to a short code and is built once in SetupStrings. Some codes differ
	/// from the enum names, for example ES maps to SP and JA maps to JP.
	/// </summary>
	private Dictionary<LiftOff.Defs.LANG, string> langDictionary;
	
    /// <summary>
    /// Indexed directly by m_LangIndex, and only when IsEFIGS holds, so only indices 0 to 4 reach
    /// these arrays. The order of the two arrays must match the language index order.
    /// </summary>
    private readonly string[] STRING_FILES = new string[] { "StringsEN", "StringsFR", "StringsIT",
		                                                    "StringsDE", "StringsES" };
	private readonly string[] CREDITS_STRING_FILES = new string[] { "CreditsEN", "CreditsFR", "CreditsIT", 
	                                                                "CreditsDE", "CreditsES" };
	
	//------------------------------------------------------------
	private Dictionary<string, string> m_LookUp;
	private int m_LangIndex;
	
				#endregion Data Members
	//------------------------------------------------------------


	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///private_
	private StringDB()
	//------------------------------------------------------------
	{	
		// The index has to be set before SetupStrings, which uses it to choose files. SetupStrings
		// also reads GameManager.instance.Version, so GameManager.instance must be reachable on
		// first access.
		m_LangIndex = AndroidNative.LanguageIndex();
		InternalSystemLanguageLookup();
		SetupStrings();
	}
	
	public string GetLanguageNameAbbreviation(LiftOff.Defs.LANG language)
	{
		// Returns null for any LANG value that has no entry in the table.
		if (langDictionary != null && langDictionary.ContainsKey(language))
		{
			return langDictionary[language];
		}
		return null;
	}
	
	public static StringDB instance
	{
		get
		{
			// Created on first access with no locking.
			if (shared_instance == null)
			{
				shared_instance = new StringDB();	
			}
			
			return shared_instance;
		}
	}
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///
	public bool IsEFIGS()
	//------------------------------------------------------------
	{
		// English, French, Italian, German, Spanish
		return ( m_LangIndex >= 0 && m_LangIndex <= 4 );
	}
	
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///
	public bool IsE()
	//------------------------------------------------------------
	{
		// English
		return ( m_LangIndex == 0 );
	}
	
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///
	public bool IsFIGS()
	//------------------------------------------------------------
	{
		// French, Italian, German, Spanish
		return ( m_LangIndex >= 1 && m_LangIndex <= 4 );
	}
	
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///
	public bool IsJK()
	//------------------------------------------------------------
	{
		// Japanese, Korean
		return ( m_LangIndex >= 5 );
	}
	
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///
	public bool IsEF()
	//------------------------------------------------------------
	{
		// English, French
		return ( m_LangIndex == 0 || m_LangIndex == 1 );
	}
	
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///
	public bool IsCRFB()
	//------------------------------------------------------------
	{
		// RU, FN, CH, BPT
		return ( m_LangIndex >= 7 && m_LangIndex <= 10 );
	}
	
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///
	public bool IsIGSJK()
	//------------------------------------------------------------
	{
		// Italian, German, Spanish, Japanese, Korean
		return !IsEF();
	}
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///
	public int LangIndex
	//------------------------------------------------------------
	{
		get
		{
			return m_LangIndex;
		}
		
		set
		{
			// Reloads only when the value actually changes. Any index outside 0 to 4 loads only
			// the global strings.
			if( m_LangIndex != value )
			{
				m_LangIndex = value;
				SetupStrings();
			}
		}
	}
	
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///
	public SystemLanguage CurrentLanguage
	//------------------------------------------------------------
	{
		get
		{
			// Set from the device language at construction. It does not affect which strings are
			// loaded.
			return m_CurrentLanguage;
		}
	}
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///static_
	public static int NextLangIndex( int index )
	//------------------------------------------------------------
	{
		// Wraps at both ends. For example, NextLangIndex(10) is (10+1+11)%11 = 0 and
		// PrevLangIndex(0) is (0-1+11)%11 = 10; adding MAX_LANGUAGES keeps the C# remainder from
		// going negative.
		return ( index + 1 + MAX_LANGUAGES ) % MAX_LANGUAGES;
	}
	
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///static_
	public static int PrevLangIndex( int index )
	//------------------------------------------------------------
	{
		return ( index - 1 + MAX_LANGUAGES ) % MAX_LANGUAGES;
	}
	
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///static_
	public static LiftOff.Defs.LANG NextLang( LiftOff.Defs.LANG l )
	//------------------------------------------------------------
	{
		// Treats LANG values as the same 0-based indices that NextLangIndex wraps.
		return (LiftOff.Defs.LANG) NextLangIndex( (int)l );
	}
	
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///static_
	public static LiftOff.Defs.LANG PrevLang( LiftOff.Defs.LANG l )
	//------------------------------------------------------------
	{
		return (LiftOff.Defs.LANG) PrevLangIndex( (int)l );
	}
	
				#region Support API
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///
	private void InternalSystemLanguageLookup()
	//------------------------------------------------------------
	{
		// Keeps the device language if it is one of the 11 listed and falls back to English
		// otherwise.
		SystemLanguage new_lang = Application.systemLanguage;
		
		switch( new_lang )
		{
			case SystemLanguage.Chinese:
			case SystemLanguage.English:
			case SystemLanguage.Finnish:
			case SystemLanguage.French:
			case SystemLanguage.German:
			case SystemLanguage.Italian:
			case SystemLanguage.Japanese:
			case SystemLanguage.Korean:
			case SystemLanguage.Portuguese:
			case SystemLanguage.Russian:
			case SystemLanguage.Spanish:
				m_CurrentLanguage = new_lang;
				break;
			default:
				m_CurrentLanguage = SystemLanguage.English;
				break;
		}
	}
	
				#endregion Support API
	//------------------------------------------------------------
	
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///(External-Picky)  C_C
	public void Init()
	//------------------------------------------------------------
	{
	}
	
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///
	private void SetupStrings()
	//------------------------------------------------------------
	{
		if(langDictionary == null) {
			langDictionary = new Dictionary<LiftOff.Defs.LANG, string>();
			langDictionary.Add(LiftOff.Defs.LANG.EN, "EN");
			langDictionary.Add(LiftOff.Defs.LANG.FR, "FR");
			langDictionary.Add(LiftOff.Defs.LANG.IT, "IT");
			langDictionary.Add(LiftOff.Defs.LANG.DE, "DE");
			langDictionary.Add(LiftOff.Defs.LANG.ES, "SP");
			langDictionary.Add(LiftOff.Defs.LANG.JA, "JP");
			langDictionary.Add(LiftOff.Defs.LANG.KO, "KO");
			langDictionary.Add(LiftOff.Defs.LANG.RU, "RU");
			langDictionary.Add(LiftOff.Defs.LANG.FN, "FN");
			langDictionary.Add(LiftOff.Defs.LANG.CH, "CH");
			langDictionary.Add(LiftOff.Defs.LANG.BPT, "BPT");
		}
		
		// Check
		if( m_LookUp == null )
		{
			// The dictionary is cleared rather than replaced, so strings from the previous
			// language do not carry over after a reload.
			m_LookUp = new Dictionary<string, string>();
		}
		else {
			m_LookUp.Clear();
		}
		
		// Add ourselves
		//----------
		m_LookUp.Add( "ID_VERSION", "v" + GameManager.instance.Version );
		
		string[] resNames =  null;
		
		if (IsEFIGS())
		{
			// The order matters because the first value for a key wins. The language file
			// therefore overrides credits, and both override the global file.
			resNames = new string[] { STRING_FILES[m_LangIndex], CREDITS_STRING_FILES[m_LangIndex], GLOBAL_STRING_FILE };
		}
		else
		{
			resNames = new string[] { GLOBAL_STRING_FILE };
		}
		
		for( int f = 0; f < resNames.Length; ++f )
		{
			TextAsset txtAsset = RuntimeLoad.LoadFrom<TextAsset>( resNames[f] );
			// A missing asset is skipped without error.
			if( txtAsset != null )
			{
				TALVOTRA.XMLReader r = new TALVOTRA.XMLReader( ref txtAsset );
				
				while( r.Read() )
				{
					// Only elements named "text", compared case-insensitively, are read, using
					// their key and string attributes.
					if( r.NodeType == TALVOTRA.XmlNodeType.Element && string.Compare( r.Name, "text", true ) == 0 )
					{
						string key = r.GetAttribute( "key" );
						string val = r.GetAttribute( "string" );
						
						if( !string.IsNullOrEmpty( key ) && !string.IsNullOrEmpty( val ) ) // Must have both
						{
							if( !m_LookUp.ContainsKey( key ) ) // /No Duplicate Keys
							{
								m_LookUp.Add( key, val );
							}
						}
					}
				}
			}
		}
	}
	
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///
	public string GetString( string key )
	//------------------------------------------------------------
	{
		string rs = string.Empty;
		// A null key throws, as Dictionary.TryGetValue does.
		if( m_LookUp.TryGetValue( key, out rs ) )
		{
			return rs;
		}
		// For a missing key, returns the LANG name of the current index in parentheses followed by
		// the key with underscores turned into hyphens. For example, ID_PLAY_NOW ends in
		// ID-PLAY-NOW.
		return "(" + ((LiftOff.Defs.LANG) m_LangIndex).ToString() + ")" + key.Replace( "_", "-" );
	}
	
	//------------------------------------------------------------
	//------------------------------------------------------------
	//============================================================
	///
	public string GetStringLocalized( string key )
	//------------------------------------------------------------
	{
		string value = key; // Start with the key value
		// For indices outside 0 to 4 the text comes from native code, since m_LookUp then holds
		// only the global strings. Both branches overwrite the initial value.
		if( !IsEFIGS() )
		{
			value = NativeExtern.UI_GetLocalizedText( key );
		}
		else
		{
			value = GetString( key );
		}
		return value;
	}
}
