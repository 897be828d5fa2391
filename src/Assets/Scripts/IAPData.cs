/*
 * Holds the localized title, localized price and quantity of a purchasable item; title and price
 * are set only by the constructors, while the quantity field is public.
 */
using System;
using UnityEngine;

public sealed class IAPData
{
    #region Properties

    // Item's localized title.
    private string m_LocalizedTitle		= string.Empty;

    // Item's localized price.
    private string m_LocalizedPrice		= string.Empty;
	
	// Quantity of data purchased (e.g., Personality of unlock = 1, FoxfirePack_Basic = 1, FoxfirePack_Advanced = 2)
	public int m_Quantity = -1;

    #endregion
	
	/// <summary>
	/// A quantity of -1 with empty strings marks an instance that carries no item data.
	/// </summary>
	public IAPData()
	{
		m_LocalizedTitle		= string.Empty;
        m_LocalizedPrice		= string.Empty;
		m_Quantity				= -1;
	}
	
	public	IAPData(string localizedTitle, string localizedPrice, int quantity)
    {
        m_LocalizedTitle	= localizedTitle;
        m_LocalizedPrice	= localizedPrice;
		m_Quantity			= quantity;
    }

	
	#region Accessor

    public string LocalizedTitle
    {
        get { return m_LocalizedTitle; }
    }

    public string LocalizedPrice
    {
        get { return m_LocalizedPrice; }
    }
	
	public int	Quantity
    {
        get	{	return m_Quantity;	}
    }
	
	/// <summary>
	/// A new object is built on each read, so changing m_Quantity on one result does not affect
	/// later ones.
	/// </summary>
	public static IAPData	Empty
    {
        get	{	return new IAPData();	}
    }

    public override string ToString()
    {
        return String.Format("LocalizedTitle={0}][LocalizedPrice={1}][Quantity={2}]"
							, LocalizedTitle
						, LocalizedPrice
							, Quantity
		);
    }
	
	
	#endregion

} // IAPData {...}
