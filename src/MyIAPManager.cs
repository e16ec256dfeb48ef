/*
 * Wraps Unity IAP for one non-consumable product that unlocks the game. Creating an instance
 * registers the product and starts asynchronous initialization, with this object as the listener.
 * The store then calls back with the controller or a failure reason, and later with purchase
 * results. Those results are passed on through the two public delegates.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

public class MyIAPManager : IStoreListener
{
    /// <summary>
    /// Stays null until OnInitialized runs, so purchases can only start after initialization
    /// succeeds.
    /// </summary>
    public IStoreController controller;
    public IExtensionProvider extensions;

    public Action<PurchaseEventArgs> OnPurchaseSucceededEvent;
    public Action<Product, PurchaseFailureReason> OnPurchaseFailedEvent;

    public MyIAPManager()
    {
        Debug.Log("Starting InApp - SOM2WAW_RemoveAds");
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.AddProduct("removeads", ProductType.NonConsumable);
        UnityPurchasing.Initialize(this, builder);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.controller = controller;
        this.extensions = extensions;
        Debug.Log("Success - InApp Started");

        foreach (Product _p in controller.products.all)
        {
            Debug.Log(_p.metadata.localizedTitle);
            Debug.Log(_p.metadata.localizedDescription);
            Debug.Log(_p.metadata.localizedPriceString);
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("InApp initialization failed - " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        // Every processed purchase unlocks the game, since only one product is registered. Saving
        // happens only when the flag actually changes.
        if (!Main.main.SaveData.UnlockedGame)
        {
            Main.main.SaveData.UnlockedGame = true;
            Main.main.Save();
        }

        Debug.Log("Purchase Completed - Game Unlocked");
        if (OnPurchaseSucceededEvent != null)
        {
            OnPurchaseSucceededEvent.Invoke(e);
        }

        // Complete tells Unity IAP that the purchase needs no further processing, so it is not
        // delivered again.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        Debug.Log("Purchase Failed - " + i.transactionID + " - " + p);
        if (OnPurchaseFailedEvent != null)
        {
            OnPurchaseFailedEvent.Invoke(i, p);
        }
    }
}
