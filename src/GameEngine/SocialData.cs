/*
 * Keeps the player's chosen Facebook and Twitter achievement and high-score entries for a Unity
 * game in a lazily created singleton. Four HashSets hold the selected indices. SaveData writes
 * them to PlayerPrefs, and LoadData reads them back, rebuilds the item lists from localized text
 * and the game's stage data, then replays each saved index through Purchase. Purchase and the
 * Remove methods go through nested per-network manifests that flag entries as selected, and a
 * purchase with autoSelect also adds the index back into these sets. Each manifest holds an
 * achievements list and a high-score list, and both can be reached by key through a shared
 * dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using LiftOff;

public sealed class SocialData {

	private const int NUM_SHOP_LISTS = 7;
	/// <summary>
	/// Exclusive upper bounds on the list argument of PurchaseFacebook and PurchaseTwitter, so only
	/// lists 0 and 1 pass.
	/// </summary>
	private const int NUM_MAX_FACEBOOK_LIST = 2;
	private const int NUM_MAX_TWITTER_LIST = 2;
	
	/// <summary>
	/// Initial capacities for the two lists of each manifest: 24 achievements and one high-score
	/// slot per scene in the build. Application.levelCount is read when the class is first
	/// initialized.
	/// </summary>
	public static readonly int[] DEFAULT_NUM_FACEBOOK = new int[] {24, Application.levelCount};
	public static readonly int[] DEFAULT_NUM_TWITTER = new int[] {24, Application.levelCount};
	
	/// <summary>
	/// Localized achievement titles, built once by SetupDefaultItemList from the keys ID_ACH01 to
	/// ID_ACH24.
	/// </summary>
	private List<string> achiv_names;
	/// <summary>
	/// Stage labels collected by SetupDefaultItemList; high-score entry i takes its name from
	/// element i.
	/// </summary>
	private List<string> highscores_names;
	private string level_text = string.Empty;
	
	/// <summary>
	/// Created in the constructor; every list property and Purchase call goes through it.
	/// </summary>
	private SocialManifest m_SocialManifest;
	private bool m_Loaded;
	
	private static SocialData shared_instance = null;
	/// <summary>
	/// Private, so only the instance getter creates the object. The HashSets already come from
	/// their field initializers, and the manifest is made here because its field has none.
	/// </summary>
	private SocialData() {
		if (m_SocialManifest == null) {
			m_SocialManifest = new SocialManifest();
		}
		if (m_SelectedFBAchievementsIndices == null)
			m_SelectedFBAchievementsIndices = new HashSet<int>();
		if (m_SelectedFBHighscoresIndices == null)
			m_SelectedFBHighscoresIndices = new HashSet<int>();
		if (m_SelectedTWAchievementsIndices == null)
			m_SelectedTWAchievementsIndices = new HashSet<int>();
		if (m_SelectedTWHighscoresIndices == null)
			m_SelectedTWHighscoresIndices = new HashSet<int>();
		
		m_Loaded = false;
	}
	
	/// <summary>
	/// Returns the Facebook manifest's own list, so changes made through this property show up in
	/// the manifest.
	/// </summary>
	public List<SocialConsumableData> FB_Achievements {
		get {
			return m_SocialManifest.TheFacebookItemManifest.achievements;
		}
	}
	
	public List<SocialConsumableData> FB_Highscores {
		get {	
			return m_SocialManifest.TheFacebookItemManifest.highscores;
		}
	}
	
	public List<SocialConsumableData> TW_Achievements {
		get {
			return m_SocialManifest.TheTwitterItemManifest.achievements;
		}
	}
	
	public List<SocialConsumableData> TW_Highscores {
		get {
			return m_SocialManifest.TheTwitterItemManifest.highscores;
		}
	}
	
	/// <summary>
	/// Returns SocialConsumableData.Empty for any index below 0 or at or past list.Count, e.g.
	/// index 24 on a 24-entry list.
	/// </summary>
	public SocialConsumableData LookupByListIndex(List<SocialConsumableData> list, int index) {
		return (index >= 0 && index < list.Count) ? list[index] : SocialConsumableData.Empty;
	}

	public void PurchaseFacebook(int list, int index) {
		this.PurchaseFacebook(list, index, true);
	}

	/// <summary>
	/// Rejects list values outside 0..1 and negative indices here; the manifest then ignores
	/// indices at or past the list's Count. With autoSelect, the entry is marked selected and its
	/// index is added to the matching selection set.
	/// </summary>
	public void PurchaseFacebook(int list, int index, bool autoSelect) {
		if (list < 0 || list >= NUM_MAX_FACEBOOK_LIST)
			return;
		if (index < 0)
			return;
		m_SocialManifest.TheFacebookItemManifest.Purchase(list, index, autoSelect);
	}

	public void PurchaseTwitter(int list, int index) {
		this.PurchaseTwitter(list, index, true);
	}

	public void PurchaseTwitter(int list, int index, bool autoSelect) {
		if (list < 0 || list >= NUM_MAX_TWITTER_LIST)
			return;
		if (index < 0)
			return;
		m_SocialManifest.TheTwitterItemManifest.Purchase(list, index, autoSelect);
	}

	#region Faceboook highscores
	/// <summary>
	/// Selected Facebook high-score indices. The property can replace the set, and SaveData and
	/// ApplyParsedFacebookItems read it.
	/// </summary>
	public HashSet<int> m_SelectedFBHighscoresIndices = new HashSet<int>();
	
	public HashSet<int> SelectedFBHighscoresIndices {
		get {
			return m_SelectedFBHighscoresIndices;
		}
		set {
			m_SelectedFBHighscoresIndices = value;
		}
	}
	
	public bool CheckFBHighscoresSelected(int index) {
		return this.m_SelectedFBHighscoresIndices.Contains(index);
	}

	/// <summary>
	/// Returns false when the index is already present. Only the set changes; the manifest entry is
	/// not touched.
	/// </summary>
	public bool AddFBHighscoresSelected(int index) {
		return this.m_SelectedFBHighscoresIndices.Add(index);
	}

	/// <summary>
	/// The manifest entry's _Selected flag is cleared only when the index was actually in the set.
	/// For Facebook high scores, the same Select call also refreshes the entry's Value from the
	/// matching stage.
	/// </summary>
	public bool RemoveFBHighscoresSelected(int index) {
		if (this.m_SelectedFBHighscoresIndices.Remove(index)) {
			this.m_SocialManifest.TheFacebookItemManifest.Select(LiftOff.Social.SOCIAL_FACEBOOK.FB_HIGHSCORES, index, false);
			return true;
		}
		return false;
	}

	#endregion
	
	#region Facebook achievements
	public HashSet<int> m_SelectedFBAchievementsIndices = new HashSet<int>();
	
	public HashSet<int> SelectedFBAchievementsIndices {
		get {
			return m_SelectedFBAchievementsIndices;
		}
		set {
			m_SelectedFBAchievementsIndices = value;
		}
	}
	
	public bool CheckFBAchievementsSelected(int index) {
		return this.m_SelectedFBAchievementsIndices.Contains(index);
	}

	public bool AddFBAchievementsSelected(int index) {
		return this.m_SelectedFBAchievementsIndices.Add(index);
	}

	public bool RemoveFBAchievementsSelected(int index) {
		if (this.m_SelectedFBAchievementsIndices.Remove(index)) {
			this.m_SocialManifest.TheFacebookItemManifest.Select(LiftOff.Social.SOCIAL_FACEBOOK.FB_ACHIEVEMENTS, index, false);
			return true;
		}
		return false;
	}
	#endregion
	
	#region twitter highscores
	public HashSet<int> m_SelectedTWHighscoresIndices = new HashSet<int>();

	public HashSet<int> SelectedTWHighscoresIndices {
		get {
			return m_SelectedTWHighscoresIndices;
		}
		set {
			m_SelectedTWHighscoresIndices = value;
		}
	}
	
	public bool CheckTWHighscoresSelected(int index) {
		return this.m_SelectedTWHighscoresIndices.Contains(index);
	}
	
	public bool AddTWHighscoresSelected(int index) {
		return this.m_SelectedTWHighscoresIndices.Add(index);
	}
	
	/// <summary>
	/// Same pattern as the Facebook removals; the Twitter high-score Select only resets the flag
	/// and leaves the score as it was.
	/// </summary>
	public bool RemoveTWHighscoresSelected(int index) {
		if (this.m_SelectedTWHighscoresIndices.Remove(index)) {
			this.m_SocialManifest.TheTwitterItemManifest.Select(LiftOff.Social.SOCIAL_TWITTER.TW_HIGHSCORES, index, false);
			return true;
		}
		return false;
	}
	#endregion
	
	#region twitter achievements
	public HashSet<int> m_SelectedTWAchievementsIndices = new HashSet<int>();
	
	public HashSet<int> SelectedTWAchievementsIndices {
		get {
			return m_SelectedTWAchievementsIndices;
		}
		set {
			m_SelectedTWAchievementsIndices = value;
		}
	}
	
	public bool CheckTWAchievementsSelected(int index) {
		return this.m_SelectedTWAchievementsIndices.Contains(index);
	}
	
	public bool AddTWAchievementsSelected(int index) {
		return this.m_SelectedTWAchievementsIndices.Add(index);
	}
	
	public bool RemoveTWAchievementsSelected(int index) {
		if (this.m_SelectedTWAchievementsIndices.Remove(index)) {
			this.m_SocialManifest.TheTwitterItemManifest.Select(LiftOff.Social.SOCIAL_TWITTER.TW_ACHIEVEMENTS, index, false);
			return true;
		}
		return false;
	}
	#endregion
	
	public bool Loaded {
		get {
			return this.m_Loaded;
		}
	}
	
	public static SocialData instance {
		get {
			if (shared_instance == null) {
				// The object is stored before LoadData runs. The SocialData.instance calls inside
				// the manifests' Purchase then reach this same object instead of building a second
				// one.
				shared_instance = new SocialData();
				shared_instance.LoadData();
			}
			return shared_instance;
		}
	}

	/// <summary>
	/// An empty set deletes its key instead of storing an empty array, so no empty array is ever
	/// written under these keys.
	/// </summary>
	public void SaveData() {
		if(SelectedFBAchievementsIndices.Count == 0)
			PlayerPrefs.DeleteKey("LFT_FB_ACHIEVEMENTS");
		else
			PlayerPrefsX.SetIntArray("LFT_FB_ACHIEVEMENTS", Util.ToArray<int>(SelectedFBAchievementsIndices));
		
		if(SelectedFBHighscoresIndices.Count == 0)
			PlayerPrefs.DeleteKey("LFT_FB_HIGHSCORES");
		else
			PlayerPrefsX.SetIntArray("LFT_FB_HIGHSCORES", Util.ToArray<int>(SelectedFBHighscoresIndices));
		
		if(SelectedTWAchievementsIndices.Count == 0)
			PlayerPrefs.DeleteKey("LFT_TW_ACHIEVEMENTS");
		else
			PlayerPrefsX.SetIntArray("LFT_TW_ACHIEVEMENTS", Util.ToArray<int>(SelectedTWAchievementsIndices));
		
		if(SelectedTWHighscoresIndices.Count == 0)
			PlayerPrefs.DeleteKey("LFT_TW_HIGHSCORES");
		else
			PlayerPrefsX.SetIntArray("LFT_TW_HIGHSCORES", Util.ToArray<int>(SelectedTWHighscoresIndices));
	}
	
	public void LoadData() {
		// The flag is reset first, so the guarded block runs on every call and each call rebuilds
		// the selections from PlayerPrefs.
		m_Loaded = false;
		if(!m_Loaded) {
			m_Loaded = true;
			// Clearing first keeps indices from an earlier load out of the sets.
			m_SelectedFBAchievementsIndices.Clear();
			m_SelectedFBHighscoresIndices.Clear();
			
			m_SelectedTWAchievementsIndices.Clear();
			m_SelectedTWHighscoresIndices.Clear();
			
			// Util reads each key into its set, with {0, 1} passed as the default sequence. The
			// set is passed by ref, so Util may replace the object.
			Util.LoadSetFromIntArray(ref m_SelectedFBAchievementsIndices, "LFT_FB_ACHIEVEMENTS", new int[] { 0, 1 } as IEnumerable<int>);
			Util.LoadSetFromIntArray(ref m_SelectedFBHighscoresIndices, "LFT_FB_HIGHSCORES", new int[] { 0, 1 } as IEnumerable<int>);
			
			Util.LoadSetFromIntArray(ref m_SelectedTWAchievementsIndices, "LFT_TW_ACHIEVEMENTS", new int[] {0, 1 } as IEnumerable<int>);
			Util.LoadSetFromIntArray(ref m_SelectedTWHighscoresIndices, "LFT_TW_HIGHSCORES", new int[] { 0, 1 } as IEnumerable<int>);
			
			// Order matters here. SetupDefaultItemList must fill the manifest lists first, because
			// Purchase ignores any index at or past a list's Count; replaying earlier would mark
			// nothing.
			SetupDefaultItemList();
			debugPrintIndices();
			ApplyParsedFacebookItems(); 
			ApplyParsedTwitterItems();
		}
	}
	
	private void ApplyParsedFacebookItems() {
		// Replays achievements as list 0 and high scores as list 1. Each index is already in the
		// set being walked, so the Add inside Purchase finds it, returns false and leaves the set
		// unchanged.
		foreach (int i in m_SelectedFBAchievementsIndices) {
			this.PurchaseFacebook(0, i);
		}
		
		foreach (int i in m_SelectedFBHighscoresIndices) {
			this.PurchaseFacebook(1, i);
		}
	}
	
	private void ApplyParsedTwitterItems() {
		foreach (int i in m_SelectedTWAchievementsIndices) {
			this.PurchaseTwitter(0, i);
		}
		
		foreach (int i in m_SelectedTWHighscoresIndices) {
			this.PurchaseTwitter(1, i);
		}
	}
	
	private void debugPrintIndices() {
		// Concatenates the four sets' indices, space-separated, into a local string in the order
		// FB achievements, FB high scores, TW achievements, TW high scores.
		string s = "[FB achievements Shapes: ";
		foreach(int i in m_SelectedFBAchievementsIndices) {
			s += i + " ";
		}
		s += " FB high scores Shapes: ";
		foreach(int i in m_SelectedFBHighscoresIndices) {
			s += i + " ";
		}
		s += " TW high scores Shapes: ";
		foreach(int i in m_SelectedTWAchievementsIndices) {
			s += i + " ";
		}
		s += " TW high scores Shapes: ";
		foreach(int i in m_SelectedTWHighscoresIndices) {
			s += i + " ";
		}
		s += "]";
	}
	
	/// <summary>
	/// Appends 24 achievement entries and Application.levelCount high-score entries to both
	/// manifests under the keys Achievements and HighScores. Each call appends new entries rather
	/// than replacing the old ones.
	/// </summary>
	public void SetupDefaultItemList() { 
		int index; 
		SocialConsumableData cData; 
		string key;
		string str;
		 
		key = "Achievements"; 
		const int LEVEL_MAX = 24;
		int levelMax = Application.levelCount; 
		 
		if (achiv_names == null) { 
			achiv_names = new List<string>(); 
			 
			for (index = 0; index < LEVEL_MAX; index++) { 
				achiv_names.Add(string.Empty); 
				// Index 0 gives ID_ACH01 and index 23 gives ID_ACH24, because D2 pads to two
				// digits. EFIGS text comes from StringDB, and other languages come from the native
				// layer.
				str = "ID_ACH" + (index + 1).ToString("D2"); 
				 
				if (StringDB.instance.IsEFIGS()) { 
					achiv_names[index] = StringDB.instance.GetString(str); 
				} 
				else { 
					achiv_names[index] = NativeExtern.UI_GetLocalizedText(str); 
				} 
			} 
		} 
			 
		if (highscores_names == null) { 
			 
			// The level caption is looked up only while it is still empty, with the same StringDB
			// or native split.
			if (string.IsNullOrEmpty(level_text)) { 
				str = "ID_LEVEL"; 
				 
				if (StringDB.instance.IsEFIGS()) { 
					level_text = StringDB.instance.GetString(str); 
				} 
				else { 
					level_text = NativeExtern.UI_GetLocalizedText(str); 
				} 
			} 
			highscores_names = new List<string>();
			// The outer loop repeats the full walk over all worlds once per world. With 2 worlds
			// of 3 stages each, the list holds 12 labels: the same 6, in order, twice.
			for(int i = 0; i < GameManager.instance.GlobalGameData.Worlds.Count; i++) {
				GameManager.instance.GlobalGameData.Worlds.FindAll(delegate(World w) {
					return true;
				}).ForEach (delegate(World w) {
					w.Stages.ForEach(delegate(Stage st) {
						str = st.Label;
						highscores_names.Add (str);
					});
				});
							
			}
		} 
				
		// Achievement entries get an empty Name, a UID equal to the index and sprite names
		// sprite_ach01 to sprite_ach24. The same value is added to both networks.
		for (index = 0; index < LEVEL_MAX; index++) { 
			cData = SocialConsumableData.Empty; 
			cData.Name = string.Empty; 
			cData.UID = index; 
			cData.SpriteName = "sprite_ach" + (index + 1).ToString("D2"); 
			 
			m_SocialManifest.AddToManifest(key, "Facebook", cData); 
			m_SocialManifest.AddToManifest(key, "Twitter", cData); 
		}

		key = "HighScores"; 
		// High-score entry i is named after highscores_names[i], so that list needs at least
		// Application.levelCount elements.
		for (index = 0; index < levelMax; index++) { 
			int highs = 0;
			bool bok = false;
			// Worlds.FindAll runs before any match, so every world is visited. Once bok is set,
			// each later world's stage filter returns nothing. The score therefore comes from the
			// first world that has the label (the last match inside that world), and it stays 0
			// when no label matches.
			GameManager.instance.GlobalGameData.Worlds.FindAll(delegate(World w) {
				return !bok;
			}).ForEach (delegate(World w) {
				w.Stages.FindAll(delegate(Stage s) {
					return !bok;
				}).ForEach(delegate(Stage stN) {
					if(stN.Label.Equals (highscores_names[index])) {
						highs = stN.HighScore;
						bok = true;
					}
				});
			});
			
			cData = SocialConsumableData.Empty; 
			cData.Name = highscores_names[index];
			cData.UID = index; 
			cData.Value = highs;
			cData.SpriteName = string.Empty; 
			 
			m_SocialManifest.AddToManifest(key, "Facebook", cData); 
			m_SocialManifest.AddToManifest(key, "Twitter", cData); 
		}  
	} 
	 
	/* 
	 * Dictionary<string, List<SocialConsumableData>>
	 * { key, ManifestList }
	*/ 
	private class ItemManifest {
		/// <summary>
		/// Maps a list key such as Achievements or HighScores to the list it names. Subclasses
		/// register their own list objects here, so additions by key reach their fields.
		/// </summary>
		protected Dictionary<string, List<SocialConsumableData>> reference;
		
		public ItemManifest() {
			this.reference = new Dictionary<string, List<SocialConsumableData>>();
		}
		
		public virtual void Purchase(int list, int index) {
			this.Purchase(list, index, true);
		}
		
		/// <summary>
		/// Does nothing in the base class; the network subclasses override it.
		/// </summary>
		public virtual void Purchase(int list, int index, bool autoSelect) {
		}
		
		public virtual void Purchase(int uid) {
		}
		
		public void ResetData() {
			foreach (KeyValuePair<string, List<SocialConsumableData>> kvp in reference) {
				kvp.Value.ForEach(delegate(SocialConsumableData o) {
					o._Selected = false;
				});
			}
		}
		
		public void ClearAll() {
			foreach (KeyValuePair<string, List<SocialConsumableData>> kvp in reference) {
				kvp.Value.Clear();
			}
		}
		
		/// <summary>
		/// Names with no registered list are ignored without error, and the key match is
		/// case-sensitive.
		/// </summary>
		public virtual void AddToManifest(string name, SocialConsumableData cData) {
			List<SocialConsumableData> list;
			if (this.reference.TryGetValue(name, out list)) {
				list.Add(cData);
			}
		}
	}

	private sealed class FacebookItemManifest : ItemManifest {
		public List<SocialConsumableData> achievements;
		public List<SocialConsumableData> highscores;
		
		/// <summary>
		/// Registers the same list objects held in the fields, so AddToManifest fills achievements
		/// and highscores directly.
		/// </summary>
		public FacebookItemManifest() {
			achievements = new List<SocialConsumableData>(DEFAULT_NUM_FACEBOOK[0]);
			highscores = new List<SocialConsumableData>(DEFAULT_NUM_FACEBOOK[1]);
			this.reference.Add("Achievements", achievements);
			this.reference.Add("HighScores", highscores); 
		}
		
		/// <summary>
		/// The int is cast to the Facebook enum, and values matching neither list do nothing.
		/// Select receives autoSelect as its selection flag, so a call with autoSelect false leaves
		/// the entry unselected. Only the upper bound is checked here, since SocialData already
		/// rejects negative indices.
		/// </summary>
		public override void Purchase(int list, int index, bool autoSelect) {
			LiftOff.Social.SOCIAL_FACEBOOK target = (LiftOff.Social.SOCIAL_FACEBOOK)list;
			
			if (target == LiftOff.Social.SOCIAL_FACEBOOK.FB_ACHIEVEMENTS) {
				if (index < achievements.Count) {
					this.Select(target, index, true, autoSelect);
					if (autoSelect)
						SocialData.instance.AddFBAchievementsSelected(index);
				}
			}
			else if (target == LiftOff.Social.SOCIAL_FACEBOOK.FB_HIGHSCORES) {
				if (index < highscores.Count) {
					this.Select(target, index, true, autoSelect);
					if (autoSelect)
						SocialData.instance.AddFBHighscoresSelected(index);
				}
			}
		}
		
		public bool Select(LiftOff.Social.SOCIAL_FACEBOOK shop, int index, bool selectMode) {
			return this.Select (shop, index, false, selectMode);
		}

		/// <summary>
		/// Reads the entry, changes it and stores it back at the same index, which keeps the change
		/// even if the element is a value type. Out-of-range indices and unknown lists return
		/// false.
		/// </summary>
		public bool Select(LiftOff.Social.SOCIAL_FACEBOOK shop, int index, bool purchase, bool selectMode) {
			if (shop == LiftOff.Social.SOCIAL_FACEBOOK.FB_ACHIEVEMENTS) {
				if (index >= 0 && index < achievements.Count) {
					SocialConsumableData upgradeData = achievements[index];
					upgradeData._Selected = selectMode;
					achievements[index] = upgradeData;
					return true;
				}
				return false;
			}
			else if (shop == LiftOff.Social.SOCIAL_FACEBOOK.FB_HIGHSCORES) {
				// Before the flag is set, a high-score entry's Value is refreshed from the stage
				// whose label equals its Name. The search is the same first-world walk as in
				// SetupDefaultItemList, and with no match the old Value stays.
				if (index >= 0 && index < highscores.Count) {
					SocialConsumableData upgradeData = highscores[index];
					bool bok = false;
					GameManager.instance.GlobalGameData.Worlds.FindAll(delegate(World w) {
						return !bok	;
					}).ForEach (delegate(World w) {
						w.Stages.FindAll(delegate(Stage s) {
							return !bok	;
						}).ForEach(delegate(Stage stN) {
							if(stN.Label.Equals (upgradeData.Name)) {
								upgradeData.Value = stN.HighScore;
								bok = true;
							}
						});
					});
					upgradeData._Selected = selectMode;
					highscores[index] = upgradeData;
					return true;
				}
				return false;
                
			} 
			return false;
		}
	}
	
	
	private sealed class TwitterItemManifest : ItemManifest {
		public List<SocialConsumableData> achievements;
		public List<SocialConsumableData> highscores;
		
		public TwitterItemManifest() {
			achievements = new List<SocialConsumableData>(DEFAULT_NUM_TWITTER[0]);
			highscores = new List<SocialConsumableData>(DEFAULT_NUM_TWITTER[1]);
			this.reference.Add("Achievements", achievements);
			this.reference.Add("HighScores", highscores);
		}
		
		/// <summary>
		/// Same flow as the Facebook manifest, but it adds to the Twitter selection sets.
		/// </summary>
		public override void Purchase(int list, int index, bool autoSelect) {
			LiftOff.Social.SOCIAL_TWITTER target = (LiftOff.Social.SOCIAL_TWITTER)list;
			
			if (target == LiftOff.Social.SOCIAL_TWITTER.TW_ACHIEVEMENTS) {
				if (index < achievements.Count) {
					this.Select(target, index, true, autoSelect);
					if (autoSelect)
						SocialData.instance.AddTWAchievementsSelected(index);
				}
			}
			else if (target == LiftOff.Social.SOCIAL_TWITTER.TW_HIGHSCORES) {
				if (index < highscores.Count) {
					this.Select(target, index, true, autoSelect);
					if (autoSelect)
						SocialData.instance.AddTWHighscoresSelected(index);
				}
			}
		}
		
		public bool Select(LiftOff.Social.SOCIAL_TWITTER shop, int index, bool selectMode) {
			return this.Select (shop, index, false, selectMode);
		}
		
		public bool Select(LiftOff.Social.SOCIAL_TWITTER shop, int index, bool purchase, bool selectMode) {
			if (shop == LiftOff.Social.SOCIAL_TWITTER.TW_ACHIEVEMENTS) {
				if (index >= 0 && index < achievements.Count) {
					SocialConsumableData upgradeData = achievements[index];
					upgradeData._Selected = selectMode;
					achievements[index] = upgradeData;
					return true;
				}
				return false;
			}
			else if (shop == LiftOff.Social.SOCIAL_TWITTER.TW_HIGHSCORES) {
				// Unlike Facebook, Twitter high-score entries keep the Value they were created
				// with.
				if (index >= 0 && index < highscores.Count) {
					SocialConsumableData upgradeData = highscores[index];
					upgradeData._Selected = selectMode;
					highscores[index] = upgradeData;
					return true;
				}
				return false;
			}
			return false;
		}
	}
	
	private class SocialManifest {
		/// <summary>
		/// Slot 0 holds the Facebook manifest and slot 1 the Twitter one; the casts in the
		/// properties below rely on this order.
		/// </summary>
		private ItemManifest[] m_Manifest;
		
		public SocialManifest() {
			m_Manifest = new ItemManifest[] { new FacebookItemManifest(), new TwitterItemManifest() };
		}
		
		private FacebookItemManifest m_FacebookItemManifest {
			get {
				return (FacebookItemManifest)m_Manifest[0];
			}
			set {
				m_Manifest[0] = value;
			}
		}
		
		public FacebookItemManifest TheFacebookItemManifest {
			get {
				return (FacebookItemManifest)m_Manifest[0];
			}	
		}
		
		private TwitterItemManifest m_TwitterItemManifest {
			get {
				return (TwitterItemManifest)m_Manifest[1];
			}
			set {
				m_Manifest[1] = value;
			}
		}
		
		public TwitterItemManifest TheTwitterItemManifest {
			get {
				return (TwitterItemManifest)m_Manifest[1];
			}
		}
		
		public void AddToManifest(string shopName, string parentName, SocialConsumableData cData) {
			// The parent name is matched ignoring case, so "facebook" also reaches the Facebook
			// manifest. Any other name is dropped.
			if (string.Compare(parentName, "Facebook", true) == 0) {
				m_FacebookItemManifest.AddToManifest(shopName, cData);
			}
			else if (string.Compare(parentName, "Twitter", true) == 0) {
				m_TwitterItemManifest.AddToManifest(shopName, cData);
			}
		}
		
		/// <summary>
		/// Forwards to each network's manifest in array order.
		/// </summary>
		public void ResetData() {
			foreach (ItemManifest data in m_Manifest) {
				data.ResetData();
			}
		}
	}
}
