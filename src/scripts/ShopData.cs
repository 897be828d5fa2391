using LiftOff;
using LiftOff.Shop;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Lazily created singleton that holds the shop item lists read from XML and the player's firework
/// and accessory selections.
/// </summary>
public sealed class ShopData
{
	private static ShopData shared_instance = null;
	
	private const int NUM_SHOP_LISTS = 7;
	
	private const int NUM_MAX_FIREWORKS_LIST = 2;
	
	private const int NUM_MAX_ACCESSORIES_LIST = 5;
	
	/// <summary>
	/// Default amount of fireworks for all shop lists
	/// </summary>
	public static readonly int[] DEFAULT_NUM_FIREWORKS = {26, 15, 9};
	
	/// <summary>
	/// Default amount of accessories for all shop lists
	/// </summary>
	public static readonly int[] DEFAULT_NUM_ACCESSORIES = { 19, 9, 6, 6, 5 };
	
	/// <summary>
	/// Shop manifest
	/// </summary>
	private ShopManifest m_ShopManifest;
	
	private bool m_Loaded;
	
	/// <summary>
	/// Indices refer to positions in the full manifest lists from GetList, not to the
	/// unlock-filtered lists returned by the Particles-style properties.
	/// </summary>
	private HashSet<int> m_SelectedBurstEffectIndices = new HashSet<int>();
	
	private HashSet<int> m_SelectedColorIndices = new HashSet<int>();
	
	private HashSet<int> m_SelectedParticleIndices = new HashSet<int>();
	
	/// <summary>
	/// One entry per slot in the order head, face, upper, shirt, lower, matching the
	/// _Selected...ItemIndex setters. -1 means nothing is selected, and upper starts on item 0.
	/// </summary>
	private int[] m_SelectedAccessoriesIndices = new int[] { -1, -1, 0, -1, -1 };
	
	/// <summary>
	/// Helper class containing convenience methods for parsing/filtering items
	/// </summary>
	private class ShopManifest
	{
		private ItemManifest[] m_Manifest;
		
		public ShopManifest()
		{
			m_Manifest = new ItemManifest[] { new FireworksItemManifest(), new AccessoriesItemManifest() };
		}
			
		/// <summary>
		/// Fireworks and accessories are found by position in m_Manifest, so the constructor must
		/// keep fireworks at 0 and accessories at 1.
		/// </summary>
		private FireworksItemManifest m_FireworksItemManifest	{ get { return (FireworksItemManifest)m_Manifest[0]; } 		set { m_Manifest[0] = value; } }
		public FireworksItemManifest TheFireworksItemManifest 	{ get { return (FireworksItemManifest)m_Manifest[0]; } 		}
			
		private AccessoriesItemManifest m_AccessoriesItemManifest{ get { return (AccessoriesItemManifest)m_Manifest[1]; }		set { m_Manifest[1] = value; }  }
		public AccessoriesItemManifest TheAccessoriesItemManifest{ get { return (AccessoriesItemManifest)m_Manifest[1]; }		}
		
		public void AddToManifest(string shopName, string parentName, ConsumableData cData)
		{
			// parent_category is compared case-insensitively. Other categories are dropped without
			// notice.
			if(string.Compare(parentName, "Fireworks", true) == 0)
			{
				m_FireworksItemManifest.AddToManifest(shopName, cData);
			}
			else if(string.Compare(parentName, "Accessories", true) == 0)
			{
				m_AccessoriesItemManifest.AddToManifest(shopName, cData);
			}
		}
		
		public void ResetData()
		{
			foreach(ItemManifest im in m_Manifest)
			{
				im.ResetData();
			}
		}
	}
	
	/// <summary>
	/// Helper class containing convenience methods for parsing items
	/// </summary>
	private class ItemManifest
	{
		/// <summary>
		/// Keys are the shop_name values accepted from the XML. An item whose shop_name was not
		/// registered by a subclass constructor is discarded.
		/// </summary>
		protected Dictionary<string, List<ConsumableData>> reference;
		
		public ItemManifest()
		{
			reference = new Dictionary<string, List<ConsumableData>>();
		}
		
		/// <summary>
		/// The two-argument form always auto-selects.
		/// </summary>
		public virtual void Purchase(int list, int index)                   { Purchase(list, index, true); }
		public virtual void Purchase(int list, int index, bool autoSelect)  {}
		
		public virtual void Purchase(int uid)                               {}
		
		public void ResetData()
		{
			foreach(KeyValuePair<string, List<ConsumableData>> kvp in reference)
			{
				// Only the per-item _Selected flags are cleared. The selection sets and slot
				// indices on ShopData keep their values.
				kvp.Value.ForEach(o => o._Selected = false);
			}
		}
		
		public virtual void AddToManifest(string name, ConsumableData cData)
		{
			List<ConsumableData> list;
			
			if(reference.TryGetValue(name, out list))
			{
				list.Add(cData);
			}
		}
	}


	private sealed class FireworksItemManifest : ItemManifest
	{
		public List<ConsumableData> particles;
		public List<ConsumableData> burstEffects;
		public List<ConsumableData> colors;

		public FireworksItemManifest()
		{
			particles    = new List<ConsumableData>(DEFAULT_NUM_FIREWORKS[0]);
			burstEffects = new List<ConsumableData>(DEFAULT_NUM_FIREWORKS[1]);
			colors       = new List<ConsumableData>(DEFAULT_NUM_FIREWORKS[2]);

			reference.Add("Particles", particles);
			reference.Add("BurstEffects", burstEffects);
			reference.Add("Colors", colors);
		}
		
		/// <summary>
		/// Fireworks allow several selections per list, kept as HashSets on ShopData. The purchase
		/// flag passed to Select has no effect for fireworks, so autoSelect false leaves the item
		/// unflagged.
		/// </summary>
		public override void Purchase (int list, int index, bool autoSelect)
		{
			SHOP_FIREWORKS shop = (SHOP_FIREWORKS)list;
			
			switch(shop)
			{
				case SHOP_FIREWORKS.PARTICLES:
				// Only the upper bound is checked here. PurchaseFirework has already rejected
				// negative indices.
				if(index < particles.Count)
				{
						Select(shop, index, true, autoSelect);
					if(autoSelect)
					{
						// HashSet.Add ignores duplicates, so replaying saved selections at load
						// time leaves the set unchanged.
						ShopData.instance.AddParticleSelected(index);
					}
				}
				break;
				
				case SHOP_FIREWORKS.BURST_EFFECTS:
				if(index < burstEffects.Count)
				{
						Select(shop, index, true, autoSelect);
					if(autoSelect)
					{
						ShopData.instance.AddBurstEffectSelected(index);
					}
				}
				break;
				
				case SHOP_FIREWORKS.COLORS:
				if(index < colors.Count)
				{
						Select(shop, index, true, autoSelect);
					if(autoSelect)
					{
						ShopData.instance.AddColorSelected(index);
					}
				}
				break;
				
				default: break;
			}

		}

        public bool Select(SHOP_FIREWORKS shop, int index, bool selectMode)
        {
            return Select(shop, index, false, selectMode);
        }
		
		public bool Select(SHOP_FIREWORKS shop, int index, bool purchase, bool selectMode)
		{
			switch(shop)
			{
				case SHOP_FIREWORKS.PARTICLES:
				if(index >= 0 && index < particles.Count)
				{
					ConsumableData cData = particles[index];
					cData._Selected = selectMode;
					particles[index] = cData;
					return true;
				}
				return false;
				
				case SHOP_FIREWORKS.BURST_EFFECTS:
				if(index >= 0 && index < burstEffects.Count)
				{
					ConsumableData cData = burstEffects[index];
					cData._Selected = selectMode;
					burstEffects[index] = cData;
					return true;
				}
				return false;
				
				case SHOP_FIREWORKS.COLORS:
				if(index >= 0 && index < colors.Count)
				{
					ConsumableData cData = colors[index];
					cData._Selected = selectMode;
					colors[index] = cData;
					return true;
				}
				return false;
				
				default: return false;
			}
		}
	}
	
	private sealed class AccessoriesItemManifest : ItemManifest
	{
		public List<ConsumableData> headItems;
		public List<ConsumableData> faceItems;
		public List<ConsumableData> upperItems;
		public List<ConsumableData> shirtItems;
		public List<ConsumableData> lowerItems;

		public AccessoriesItemManifest()
		{
			headItems  = new List<ConsumableData>(DEFAULT_NUM_ACCESSORIES[0]);
			faceItems  = new List<ConsumableData>(DEFAULT_NUM_ACCESSORIES[1]);
			upperItems = new List<ConsumableData>(DEFAULT_NUM_ACCESSORIES[2]);
			shirtItems = new List<ConsumableData>(DEFAULT_NUM_ACCESSORIES[3]);
			lowerItems = new List<ConsumableData>(DEFAULT_NUM_ACCESSORIES[4]);

			reference.Add("Head", headItems);
			reference.Add("Face", faceItems);
			reference.Add("Upper", upperItems);
			reference.Add("Shirt", shirtItems);
			reference.Add("Lower", lowerItems);
		}
		
		/// <summary>
		/// With autoSelect true, Select runs in select mode and SavePurchasedItemData is not
		/// called. Only autoSelect false records the purchase through Select.
		/// </summary>
		public override void Purchase (int list, int index, bool autoSelect)
		{
			SHOP_ACCESSORIES shop = (SHOP_ACCESSORIES)list;
			
			switch(shop)
			{
				case SHOP_ACCESSORIES.HEAD:
			{
					// Bounds are checked only inside Select. The slot index below is assigned even
					// when Select returned false.
					Select(shop, index, true, autoSelect);
				if(autoSelect)
				{
					ShopData.instance._SelectedHeadItemIndex = index;
				}
			}
				break;
				
				case SHOP_ACCESSORIES.FACE:
			{
					Select(shop, index, true, autoSelect);
				if(autoSelect)
				{
					ShopData.instance._SelectedFaceItemIndex = index;
				}
			}
				break;
				
				case SHOP_ACCESSORIES.UPPER:
			{
					Select(shop, index, true, autoSelect);
				if(autoSelect)
				{
					ShopData.instance._SelectedUpperItemIndex = index;
				}
			}
				break;
				
				case SHOP_ACCESSORIES.SHIRT:
			{
					Select(shop, index, true, autoSelect);
				if(autoSelect)
				{
					ShopData.instance._SelectedShirtItemIndex = index;
				}
			}
				break;
				
				case SHOP_ACCESSORIES.LOWER:
			{
					Select(shop, index, true, autoSelect);
				if(autoSelect)
				{
					ShopData.instance._SelectedLowerItemIndex = index;
				}
			}
				break;
				
				default: break;
			}
		}

        public bool Select(SHOP_ACCESSORIES shop, int index, bool selectMode)
        {
            return Select(shop, index, false, selectMode);
        }
		
		/// <summary>
		/// Three modes. purchase without selectMode records the purchase and leaves flags alone.
		/// selectMode flags only this item in its list. Otherwise the item is unflagged and the
		/// slot index becomes -1.
		/// </summary>
		public bool Select(SHOP_ACCESSORIES shop, int index, bool purchase, bool selectMode)
		{
			List<ConsumableData> list = null;
			switch(shop)
			{
				case SHOP_ACCESSORIES.HEAD:
				list = headItems;
				break;
				
				case SHOP_ACCESSORIES.FACE:
				list = faceItems;
				break;
				
				case SHOP_ACCESSORIES.UPPER:
				list = upperItems;
				break;
				
				case SHOP_ACCESSORIES.SHIRT:
				list = shirtItems;
				break;
				
				case SHOP_ACCESSORIES.LOWER:
				list = lowerItems;
				break;
			}
			
			if(list == null || index < 0 || index >= list.Count)
			{
				return false;
			}
			
			if(purchase && !selectMode)
			{
				GameManager.instance.SavePurchasedItemData(shop, list[index].UID);
				return true;
			}
			else if(selectMode)
			{
				// Accessories are exclusive per slot: selecting one clears the flag on every other
				// item in the same list.
				for(int i = 0; i < list.Count; ++i)
				{
					ConsumableData cData = list[i];
					cData._Selected = (i == index);
					list[i] = cData;
				}
				return true;
			}
			else
			{
				ConsumableData cData = list[index];
				cData._Selected = false;
				list[index] = cData;
				switch(shop)
				{
					case SHOP_ACCESSORIES.HEAD:
					ShopData.instance._SelectedHeadItemIndex = -1;
					break;
					
					case SHOP_ACCESSORIES.FACE:
					ShopData.instance._SelectedFaceItemIndex = -1;
					break;
					
					case SHOP_ACCESSORIES.UPPER:
					ShopData.instance._SelectedUpperItemIndex = -1;
					break;
					
					case SHOP_ACCESSORIES.SHIRT:
					ShopData.instance._SelectedShirtItemIndex = -1;
					break;
					
					case SHOP_ACCESSORIES.LOWER:
					ShopData.instance._SelectedLowerItemIndex = -1;
					break;
				}
				return true;
			}
		}
	}
	
	#region ~~~ List Accessors
	
	/// <summary>
	/// Gets the particles.
	/// </summary>
	/// <value>The particles.</value>
	public List<ConsumableData> Particles         { get { return m_ShopManifest.TheFireworksItemManifest.particles.    FindAll(o => o.UID <= GameManager.instance.GetUnlockedUID(SHOP_TYPE.Particles )); } }
	
	/// <summary>
	/// Gets the burst effects.
	/// </summary>
	/// <value>The burst effects.</value>
	public List<ConsumableData> BurstEffects      { get { return m_ShopManifest.TheFireworksItemManifest.burstEffects.FindAll(o => o.UID <= GameManager.instance.GetUnlockedUID(SHOP_TYPE.BurstEffects)); } }
	
	/// <summary>
	/// Gets the colors.
	/// </summary>
	/// <value>The colors.</value>
	public List<ConsumableData> Colors            { get { return m_ShopManifest.TheFireworksItemManifest.colors.       FindAll(o => o.UID <= GameManager.instance.GetUnlockedUID(SHOP_TYPE.Colors      )); } }
	
	/// <summary>
	/// Gets the head items.
	/// </summary>
	/// <value>The head items.</value>
	public List<ConsumableData> HeadItems         { get { return m_ShopManifest.TheAccessoriesItemManifest.headItems.  FindAll(o => o.UID <= GameManager.instance.GetUnlockedUID(SHOP_TYPE.Head      )); } }
	
	/// <summary>
	/// Gets the face items.
	/// </summary>
	/// <value>The face items.</value>
	public List<ConsumableData> FaceItems         { get { return m_ShopManifest.TheAccessoriesItemManifest.faceItems.  FindAll(o => o.UID <= GameManager.instance.GetUnlockedUID(SHOP_TYPE.Face      )); } }
	
	/// <summary>
	/// Gets the upper items.
	/// </summary>
	/// <value>The upper items.</value>
	public List<ConsumableData> UpperItems        { get { return m_ShopManifest.TheAccessoriesItemManifest.upperItems. FindAll(o => o.UID <= GameManager.instance.GetUnlockedUID(SHOP_TYPE.Upper     )); } }
	
	/// <summary>
	/// Gets the shirt items.
	/// </summary>
	/// <value>The shirt items.</value>
	public List<ConsumableData> ShirtItems        { get { return m_ShopManifest.TheAccessoriesItemManifest.shirtItems. FindAll(o => o.UID <= GameManager.instance.GetUnlockedUID(SHOP_TYPE.Shirt) ||  
																																    (o.UID == GameManager.BarnesAndNoble_unlockableUId && GameManager.isBarnesAndNobleTShirtAvailable())); } }
	
	/// <summary>
	/// Gets the lower items.
	/// </summary>
	/// <value>The lower items.</value>
	public List<ConsumableData> LowerItems        { get { return m_ShopManifest.TheAccessoriesItemManifest.lowerItems. FindAll(o => o.UID <= GameManager.instance.GetUnlockedUID(SHOP_TYPE.Lower     )); } }

	#endregion

	
	/// <summary>
	/// Gets the list at the specified index.
	/// </summary>
	/// <param name="index">Index.</param>
	public List<ConsumableData> GetList(int index)
	{
		// Numbering is 0-2 for particles, burst effects and colors, then 3-7 for head, face,
		// upper, shirt and lower. Purchase calls number accessories 0-4 instead, so accessory list
		// 1 in PurchaseAccessory is GetList(4).
		List<ConsumableData> rList = null;
		switch(index)
		{
			case 0: rList = m_ShopManifest.TheFireworksItemManifest.particles;   break;
			case 1: rList = m_ShopManifest.TheFireworksItemManifest.burstEffects;break;
			case 2: rList = m_ShopManifest.TheFireworksItemManifest.colors;      break;
			case 3: rList = m_ShopManifest.TheAccessoriesItemManifest.headItems;  break;
			case 4: rList = m_ShopManifest.TheAccessoriesItemManifest.faceItems;  break;
			case 5: rList = m_ShopManifest.TheAccessoriesItemManifest.upperItems; break;
			case 6: rList = m_ShopManifest.TheAccessoriesItemManifest.shirtItems; break;
			case 7: rList = m_ShopManifest.TheAccessoriesItemManifest.lowerItems; break;
			default: return null;
		}
		return rList;
	}
	
	/// <summary>
	/// Gets the item at the specified list index.
	/// </summary>
	/// <returns>The item at the provided list index.</returns>
	/// <param name="list">List.</param>
	/// <param name="index">Index.</param>
	public ConsumableData LookupByListIndex(List<ConsumableData> list, int index)
	{
		// list must be non-null, since it is read without a check. LookupByUID filters out null
		// lists first.
		if(index >= 0 && index < list.Count)
		{
			return list[index];
		}
		
		return ConsumableData.Empty;
	}


    /// <summary>
    /// Gets the item at the specified index.
    /// </summary>
    /// <returns>The item at the provided index.</returns>
    /// <param name="uid">Unique Index containing list and item.</param>
    public ConsumableData LookupByUID(int uid)
    {
        // UIDs encode list and position as list * 1000 + index, so 3012 gives list 3 (head items)
        // and index 12. A negative UID gives a negative index and returns null.
        int list = uid / 1000;
        int index = uid - (list * 1000);

        // Lists 0 to 7 match GetList. A list out of range or a negative index returns null, while
        // an index past the end of a list returns ConsumableData.Empty.
        if (list >= 0 && list <= 7)
        {
            if (index >= 0)
            {
                List<ConsumableData> cList = GetList(list);
                if (cList != null)
                {
                    return LookupByListIndex(cList, index);
                }
            }
        }

        return null;
    }

	
	public void PurchaseFirework(int list, int index)
	{
		PurchaseFirework(list, index, true);
	}
	
	/// <summary>
	/// Purchases the firework items and select them
	/// </summary>
	/// <param name="list">List.</param>
	/// <param name="index">Index.</param>
	public void PurchaseFirework(int list, int index, bool autoSelect)
	{
		// 3 is the number of firework lists. Negative indices are rejected here because the
		// manifest checks only the upper bound.
		if(list >= 0 && list < 3 && index >= 0)
		{
			m_ShopManifest.TheFireworksItemManifest.Purchase(list, index, autoSelect);
		}
	}
	
	public void PurchaseAccessory(int list, int index)
	{
		PurchaseAccessory(list, index, true);
	}
	
	/// <summary>
	/// Purchases the accessory items and select them
	/// </summary>
	/// <param name="list">List.</param>
	/// <param name="index">Index.</param>
	public void PurchaseAccessory(int list, int index, bool autoSelect)
	{
		// 5 is the number of accessory slots. The index >= 0 check also skips slots saved as -1,
		// so those stay empty on load.
		if(list >= 0 && list < 5 && index >= 0)
		{
			m_ShopManifest.TheAccessoriesItemManifest.Purchase(list, index, autoSelect);
		}
	}
	
	/// <summary>
	/// Gets or sets the selected burst effect indices.
	/// </summary>
	/// <value>The selected burst effect indices.</value>
	public HashSet<int> SelectedBurstEffectIndices              { get { return m_SelectedBurstEffectIndices; } set { m_SelectedBurstEffectIndices = value; } }
	
	/// <summary>
	/// Checks if the BurstEffect is selected
	/// </summary>
	/// <returns>true</returns>
	/// <c>false</c>
	/// <param name="index">Index.</param>
	public bool CheckBurstEffectSelected(int index)
	{
		return m_SelectedBurstEffectIndices.Contains(index);
	}

	/// <summary>
	/// Adds the burst effect selected.
	/// </summary>
	/// <returns><c>true</c>, if burst effect selected was added, <c>false</c> otherwise.</returns>
	/// <param name="index">Index.</param>
	public bool AddBurstEffectSelected(int index)
	{
		return m_SelectedBurstEffectIndices.Add(index);
	}
	
	/// <summary>
	/// Removes the selected index from our burstEffect full Set.
	/// </summary>
	/// <returns><c>true</c>, if burst effect selected was removed, <c>false</c> otherwise.</returns>
	/// <param name="index">Index.</param>
	public bool RemoveBurstEffectSelected(int index)
	{
		// The item flag is cleared only when the index was actually in the set. Unknown indices
		// change nothing and return false.
		if(m_SelectedBurstEffectIndices.Remove(index))
		{
			m_ShopManifest.TheFireworksItemManifest.Select(SHOP_FIREWORKS.BURST_EFFECTS, index, false);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Gets or sets the selected color indices.
	/// </summary>
	/// <value>The selected color indices.</value>
	public HashSet<int> SelectedColorIndices                    { get { return m_SelectedColorIndices; } set { m_SelectedColorIndices = value; } }
	
	/// <summary>
	/// Checks if the Color is selected
	/// </summary>
	/// <returns>true</returns>
	/// <c>false</c>
	/// <param name="index">Index.</param>
	public bool CheckColorSelected(int index)
	{
		return m_SelectedColorIndices.Contains(index);
	}

	public bool AddColorSelected(int index)
	{
		return m_SelectedColorIndices.Add(index);
	}
	
	/// <summary>
	/// Removes the Selected Index from our Color full Set
	/// </summary>
	/// <returns><c>true</c>, if color unselected was removed, <c>false</c> otherwise.</returns>
	/// <param name="index">Index.</param>
	public bool RemoveColorSelected(int index)
	{
		if(m_SelectedColorIndices.Remove(index))
		{
			m_ShopManifest.TheFireworksItemManifest.Select(SHOP_FIREWORKS.COLORS, index, false);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Gets or sets the selected particle indices.
	/// </summary>
	/// <value>The selected particle indices.</value>
	public HashSet<int> SelectedParticleIndices                 { get { return m_SelectedParticleIndices; } set { m_SelectedParticleIndices = value; } }
	
	/// <summary>
	/// Checks if the Particle is selected
	/// </summary>
	/// <returns>true</returns>
	/// <c>false</c>
	/// <param name="index">Index.</param>
	public bool CheckParticleSelected(int index)
	{
		return m_SelectedParticleIndices.Contains(index);
	}

	public bool AddParticleSelected(int index)
	{
		return m_SelectedParticleIndices.Add(index);
	}
	
	/// <summary>
	/// Removes Selected Index from our Particle full Set
	/// </summary>
	/// <returns><c>true</c>, if particle unselected was removed, <c>false</c> otherwise.</returns>
	/// <param name="index">Index.</param>
	public bool RemoveParticleSelected(int index)
	{
		if(m_SelectedParticleIndices.Remove(index))
		{
			m_ShopManifest.TheFireworksItemManifest.Select(SHOP_FIREWORKS.PARTICLES, index, false);
			return true;
		}
		return false;
	}
	
	#region ~~~~~~~~~~~~~~~ Accessories Selected ~~~~~~~~~~~~~~
	/// <summary>
	/// Gets or sets the selected accessories.
	/// </summary>
	/// <value>The selected accessories.</value>
	public int[] SelectedAccessories                            { get { return m_SelectedAccessoriesIndices; } set { m_SelectedAccessoriesIndices = value; } }
	
	/// <summary>
	/// Removes the selected index from our Accessories list.
	/// </summary>
	/// <param name="shop">List.</param>
	/// <param name="index">Index.</param>
	public void RemoveAccessorySelected(int shop, int index)
	{
		// Passing purchase false and selectMode false takes the deselect branch, which also resets
		// that slot's index to -1.
		m_ShopManifest.TheAccessoriesItemManifest.Select((SHOP_ACCESSORIES)shop, index, false);
	}
	
	/// <summary>
	/// Gets or sets the selected head item index.
	/// </summary>
	/// <value>The selected head item index.</value>
	public int SelectedHeadItemIndex     { get { return m_SelectedAccessoriesIndices[0]; } }
	public int _SelectedHeadItemIndex    { set { m_SelectedAccessoriesIndices[0] = value; } }
	
	/// <summary>
	/// Gets or sets the selected face item index.
	/// </summary>
	/// <value>The selected face item index.</value>
	public int SelectedFaceItemIndex     { get { return m_SelectedAccessoriesIndices[1]; } }
	public int _SelectedFaceItemIndex    { set { m_SelectedAccessoriesIndices[1] = value; } }
	
	/// <summary>
	/// Gets or sets the selected upper item index.
	/// </summary>
	/// <value>The selected upper item index.</value>
	public int SelectedUpperItemIndex    { get { return m_SelectedAccessoriesIndices[2]; } }
	public int _SelectedUpperItemIndex   { set { m_SelectedAccessoriesIndices[2] = value; } }
	
	/// <summary>
	/// Gets or sets the selected shirt item index.
	/// </summary>
	/// <value>The selected shirt item index.</value>
	public int SelectedShirtItemIndex    { get { return m_SelectedAccessoriesIndices[3]; } }
	public int _SelectedShirtItemIndex   { set { m_SelectedAccessoriesIndices[3] = value; } } 
	
	/// <summary>
	/// Gets or sets the selected lower item index.
	/// </summary>
	/// <value>The selected lower item index.</value>
	public int SelectedLowerItemIndex    { get { return m_SelectedAccessoriesIndices[4]; } }
	public int _SelectedLowerItemIndex   { set { m_SelectedAccessoriesIndices[4] = value; } }
	
	#endregion
	
	
	/// <summary>
	/// Returns if we've been Loaded
	/// </summary>
	public bool Loaded { get { return m_Loaded; } }
	
	/// <summary>
	/// Returns the shared instance creating if necessary
	/// </summary>
	public static ShopData instance
	{
		get
		{
			if(shared_instance == null)
			{
				shared_instance = new ShopData();
				
				// shared_instance is assigned before LoadData runs, so the calls back into
				// ShopData.instance made while loading (Purchase adding to the selection sets)
				// reach this same object instead of building a second one.
				shared_instance.LoadData();
			}
			
			return shared_instance;
		}
	}
	
    /// <summary>
    /// Write firework and accessories selections to playerprefs.
    /// </summary>
    public void SaveData()
	{
		// Selections are written only when SaveData is called. Changing a selection does not
		// persist it by itself.
		PlayerPrefsX.SetIntArray("LFT_SELECTED_PI", Util.ToArray(m_SelectedParticleIndices));
		PlayerPrefsX.SetIntArray("LFT_SELECTED_SI", Util.ToArray(m_SelectedBurstEffectIndices));
		PlayerPrefsX.SetIntArray("LFT_SELECTED_CI", Util.ToArray(m_SelectedColorIndices));
		PlayerPrefsX.SetIntArray("LFT_SELECTED_AI", m_SelectedAccessoriesIndices);
	}
	
    /// <summary>
    /// Reads firework and accessories selections from playerprefs and the shop items from xml
    /// </summary>
	public void LoadData()
	{
		if(!m_Loaded)
		{
			// The flag is set before any work, so a repeated or re-entrant LoadData call does
			// nothing, and a load that throws part way is not retried.
			m_Loaded = true;

			Util.LoadSetFromIntArray(ref m_SelectedParticleIndices,     "LFT_SELECTED_PI", new int[] {0, 1});
			Util.LoadSetFromIntArray(ref m_SelectedBurstEffectIndices,  "LFT_SELECTED_SI", new int[] {0, 1});
			Util.LoadSetFromIntArray(ref m_SelectedColorIndices,        "LFT_SELECTED_CI", new int[] {0, 1});
			Util.LoadIntArrayWithSize(ref m_SelectedAccessoriesIndices, "LFT_SELECTED_AI", 5, new int[] { -1, -1, 0, -1, -1});
			
			// When GameManager reports the shirt unlockable available, its UID is recorded as
			// purchased under SHIRT each time data loads.
			if(GameManager.isBarnesAndNobleTShirtAvailable())
			{
				GameManager.instance.SavePurchasedItemData(SHOP_ACCESSORIES.SHIRT, GameManager.BarnesAndNoble_unlockableUId);
			}
			
			// The item lists must be filled before the Apply steps, because Purchase and Select
			// check each index against the list size, and against empty lists every saved
			// selection would be skipped.
			SetupDefaultItemList();
			
			debugPrintIndices();

			ApplyParsedFireworkItems();
			ApplyParsedAccessoryItems();
		}
	}
	
	#region ~~~~ Initialization Helpers ~~~~
	
	private void ApplyParsedFireworkItems()
	{
		foreach(int i in m_SelectedParticleIndices)
		{
			PurchaseFirework(0, i);
		}
		foreach(int i in m_SelectedBurstEffectIndices)
		{
			PurchaseFirework(1, i);
		}
		foreach(int i in m_SelectedColorIndices)
		{
			PurchaseFirework(2, i);
		}
	}
	
	private void ApplyParsedAccessoryItems()
	{
		// Slot i is passed as accessory list i, so the saved array order must match
		// SHOP_ACCESSORIES.
		for(int i = 0; i < m_SelectedAccessoriesIndices.Length; ++i)
		{
			PurchaseAccessory(i, m_SelectedAccessoriesIndices[i]);
		}
	}
	
	private void debugPrintIndices()
	{
		string rval = "[Particle Shapes: ";
		foreach(int i in m_SelectedParticleIndices)
		{
			rval += i + " ";
		}
		rval += " Burst Effect Shapes: ";
		foreach(int i in m_SelectedBurstEffectIndices)
		{
			rval += i + " ";
		}
		rval += " Colors: ";
		foreach(int i in m_SelectedColorIndices)
		{
			rval += i + " ";
		}
		rval += "][Accessories: ";
		foreach(int i in m_SelectedAccessoriesIndices)
		{
			rval += i + " ";
		}
		rval += "]";
	}
	
	#endregion

	private ShopData()
	{
		if(m_ShopManifest == null)
		{
			m_ShopManifest = new ShopManifest();
		}
		
		if(m_SelectedParticleIndices == null)
		{
			m_SelectedParticleIndices	  = new HashSet<int>();
		}
		if(m_SelectedBurstEffectIndices == null)
		{
			m_SelectedBurstEffectIndices  = new HashSet<int>();
		}
		if(m_SelectedColorIndices == null)
		{
			m_SelectedColorIndices        = new HashSet<int>();
		}
		if(m_SelectedAccessoriesIndices == null)
		{
			m_SelectedAccessoriesIndices  = new int[]{-1, -1,-1,-1,-1};
		}
		
		m_Loaded						= false;
	}


    #region ~~~~ XML ~~~~
	/// <summary>
	/// Reads the shop items for both Fireworks and Accessories into the manifest.
	/// </summary>
	private void SetupDefaultItemList()
	{
		// If the resource cannot be loaded, every list stays empty and the saved selections
		// replayed later are all skipped.
		string path = "ShopData";
        UnityEngine.Object rObj = null;
		if(RuntimeLoad.AsObject(path, typeof(TextAsset), out rObj))
		{
            TextAsset aData = (TextAsset)rObj;
			TALVOTRA.XMLReader reader = new TALVOTRA.XMLReader(ref aData);
			
			ConsumableData cData = ConsumableData.Empty;
			
			string parent   = string.Empty;
			string shopName = string.Empty;
			
			while(reader.Read())
			{
				switch(reader.NodeType)
				{
					case TALVOTRA.XmlNodeType.Element:
					{
						// An item is accepted only inside a shop_list with both attributes set.
						// Items after a closing shop_list are ignored until the next one opens.
						if(reader.Name == "shop_list")
						{
							parent		= reader.GetAttribute("parent_category");
							shopName    = reader.GetAttribute("shop_name");
						}
						else if(reader.Name == "shop_item" && !string.IsNullOrEmpty(parent) && !string.IsNullOrEmpty(shopName))
						{
							cData = ParseShopItem(ref reader);
							
							if(cData != null)
							{
							    m_ShopManifest.AddToManifest(shopName, parent, cData);
							}
							cData = ConsumableData.Empty;
						}
					}	
						break;
					case TALVOTRA.XmlNodeType.EndElement:
					if(reader.Name == "shop_list")
					{
						parent		 = string.Empty;
						shopName     = string.Empty;
					}
	
						break;
					default: break;
				}
			}
		}
	}
	
	private ConsumableData ParseShopItem(ref TALVOTRA.XMLReader reader)
	{
		ConsumableData cData = ConsumableData.Empty;
		
		string displayName = reader.GetAttribute("display_name");
		if(!string.IsNullOrEmpty(displayName))
		{
			cData.Name                   = displayName;
			
			// A literal backslash-n in the attribute becomes a real line break, so "Big\nHat"
			// shows on two lines.
			if(cData.Name.Contains("\\n"))
			{
				cData.Name               = cData.Name.Replace("\\n", "\n");
			}
		}
		
		string uid = reader.GetAttribute("unique_id");
		if(!string.IsNullOrEmpty(uid))
		{
			// Int32.Parse throws on a non-numeric unique_id. Nothing catches it, so the rest of
			// the XML is not read, and m_Loaded is already true.
			cData.UID 					   = Int32.Parse(uid);
		}
		
		string path = reader.GetAttribute("asset_path");
		if(!string.IsNullOrEmpty(path))
		{
			cData.AssetPath				   = path;
		}
		
		string assetData = reader.GetAttribute("asset_data");
		if(!string.IsNullOrEmpty(assetData))
		{
			cData.AssetData				   = assetData;
			// All whitespace is removed, so "1, 2, 3" is stored as "1,2,3".
			cData.AssetData                = Regex.Replace(assetData, @"\s", string.Empty);
		}
		
		string unlocked = reader.GetAttribute("unlocked");
		if(!string.IsNullOrEmpty(unlocked))
		{
			// Any non-empty value, even "false" or "0", marks the item unlocked.
			cData._Unlocked				   = true;
		}
		
		string texturePath = reader.GetAttribute("texture_path");
		if(!string.IsNullOrEmpty(texturePath))
		{
			cData.TexturePath			   = texturePath;
		}
		
		string spriteName = reader.GetAttribute("sprite_name");
		if(!string.IsNullOrEmpty(spriteName))
		{
			cData.SpriteName			   = spriteName;
		}
		
		string cost = reader.GetAttribute("cost");
		if(!string.IsNullOrEmpty(cost))
		{
			// A non-numeric cost throws and stops the XML load, as unique_id does.
			cData.Cost					   = Int32.Parse(cost);
		}
		
		
		string accFlags = reader.GetAttribute("acc_flags");
		if(!string.IsNullOrEmpty(accFlags))
		{
			int binaryConst;
			
			try
			{
				// acc_flags is read as base 2, so "101" gives 5. Invalid digits give 0 instead of
				// stopping the load.
				binaryConst					= Convert.ToInt32(accFlags, 2);
			}
			catch(Exception)
			{
				binaryConst                 = 0;
			}
			cData.AccFlags                  = binaryConst;
		}
		
		return cData;
	}
	#endregion
}
