/*
 * Polls each frame for a checkout promotion that unlocks a shirt, and watches a pending
 * full-version purchase, sending itself a failed response after more than 60 seconds. Every
 * response clears GameManager.Purchasing, which resets the wait timer on the next frame.
 */
using System;
using UnityEngine;
using LiftOff;
using Shop = LiftOff.Shop;

public class ShopRebound : MonoBehaviour
{
    /// <summary>
    /// Seconds waited while GameManager.Purchasing stays true.
    /// </summary>
    private float timeSincePurchaseRequest = 0.0f;

    public static int CBPURCHASE_FAILED = 1;
    public static int CBPURCHASE_PURCHASED = 2;
    public static int CBPURCHASE_REFUNDED = 3;
    /// <summary>
    /// Never assigned, so it holds 0, and a response of "0" takes the cancelled branch.
    /// </summary>
    public static int CBPURCHASE_USERCANCELLED;

    void Awake()
    {
        // Survives scene loads, so a pending purchase can still time out.
        DontDestroyOnLoad(this);
    }	

    void Update()
    {
        // Skipped once the shirt is unlocked, so the award runs only once.
        if (ShopMenu.instance != null && GameManager.BarnesAndNoble_isAvailable && !GameManager.isBarnesAndNobleTShirtAvailable())
        {
            if (NativeExtern.BN_CheckoutPromotion())
            {
                BarnesAndNobleAwardTShirt();
            }
        }

        if (GameManager.Purchasing)
        {
            // check to see if it's been too long since we asked, stop waiting for callback
            timeSincePurchaseRequest += Time.deltaTime;
            if (timeSincePurchaseRequest > 60.0f)
            {
                PurchaseFullVersionResponse(string.Format("{0}", CBPURCHASE_FAILED));
            }
        }
        else
        {
            timeSincePurchaseRequest = 0.0f;
        }
    }

    private void PurchaseFullVersionResponse(string response)
    {
        Debug.Log("ShopRebound.PurchaseFullVersionResponse w/ response="+response);

        // Throws if the response is not an integer string.
        int purchaseStatus = Convert.ToInt32(response);

        if (purchaseStatus == CBPURCHASE_PURCHASED) 
        {
            NativeExtern.PurchaseUpgradeBypass();

        } 
        else if (purchaseStatus == CBPURCHASE_REFUNDED) 
        {
            GameManager.RevertPurchaseFullVersion();
        } 
        else if (purchaseStatus == CBPURCHASE_USERCANCELLED)
        {
            //user cancelled, no-op 
        } 
        else if (purchaseStatus == CBPURCHASE_FAILED) 
        {
            //transaction_failed, no-op 
        } 
     
        // Cleared for every status, including unrecognized ones.
        GameManager.Purchasing = false;
    }

    private void BarnesAndNobleAwardTShirt()
    {
        Debug.Log("BarnesAndNobleAwardTShirt -> received");
        GameManager.makeBarnesAndNobleTShirtAvailable();
        GameManager.instance.SavePurchasedItemData(Shop.SHOP_ACCESSORIES.SHIRT, GameManager.BarnesAndNoble_unlockableUId);
    }
}
