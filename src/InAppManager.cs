/*
 * Wraps Unity IAP behind a lazily created singleton. Init reads product IDs from the SDKSetting
 * asset, registers them, and starts store initialization with this object as the listener.
 * OnInitialized keeps the store controller and copies localized prices into the in-app table rows.
 * Purchase sends a request, and the store answers through ProcessPurchase or OnPurchaseFailed.
 * Both look up the product's TableInApp row by product ID and grant a reward chosen by the row's
 * index through DataManager. An optional one-shot callback runs only after a successful grant.
 */
using System;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using UnityEngine;
using UnityEngine.Events;

public class InAppManager : IStoreListener
{
    // Object
    static InAppManager instance;
    StandardPurchasingModule purchaseModule;
    /// <summary>
    /// Stays null until OnInitialized runs; Purchase and SetLocalizePrice read it without checking.
    /// </summary>
    IStoreController storeControll;
    /// <summary>
    /// One-shot callback: ProcessPurchase clears it after a successful grant, and a failure or
    /// Pending result leaves it in place.
    /// </summary>
    UnityAction m_action_complete_purchase;

    public static InAppManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new InAppManager();
            }

            return instance;
        }
    }

    /// <summary>
    /// Initialization is asynchronous, so the store controller exists only after the OnInitialized
    /// callback, not when this method returns.
    /// </summary>
    public void Init()
    {
        purchaseModule = StandardPurchasingModule.Instance();

        var builder = ConfigurationBuilder.Instance(purchaseModule);

        // The asset must exist at Resources/SDK/SDKSetting and both ID arrays must be non-null,
        // because their Length is read with no check.
        SDKSetting sdk_resource = Resources.Load<SDKSetting>("SDK/SDKSetting");
        for (int i = 0, cnt = sdk_resource.inapp_consumable_IDs.Length; i < cnt; i++)
        {
            builder.AddProduct(sdk_resource.inapp_consumable_IDs[i], ProductType.Consumable);
        }

        for (int i = 0, cnt = sdk_resource.inapp_not_consumable_IDs.Length; i < cnt; i++)
        {
            builder.AddProduct(sdk_resource.inapp_not_consumable_IDs[i], ProductType.NonConsumable);
        }

        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Precondition: OnInitialized has already run. The product is found by its store-specific ID,
    /// and the result arrives later through ProcessPurchase or OnPurchaseFailed.
    /// </summary>
    public void Purchase(string id)
    {
        storeControll.InitiatePurchase(storeControll.products.WithStoreSpecificID(id));
    }

    /// <summary>
    /// Replaces any callback still pending, so only the most recent one runs after the next
    /// successful purchase.
    /// </summary>
    public void SetActionComplete(UnityAction action_complete_purchase)
    {
        m_action_complete_purchase = action_complete_purchase;
    }

    #region IStoreListener implements
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        storeControll = controller;
        SetLocalizePrice();
    }

    /// <summary>
    /// For each registered product, writes the store's localized price string into its table row; a
    /// product with no row is logged and skipped.
    /// </summary>
    void SetLocalizePrice()
    {
        for (int i = 0, cnt = storeControll.products.all.Length; i < cnt; i++)
        {
            TableInApp in_app = TableManager.Instance.inapp.getInappDataByID(storeControll.products.all[i].definition.id);
            if (in_app == null)
            {
                Debug.LogError("No Inapp ID = " + storeControll.products.all[i].definition.id);
                continue;
            }
            in_app.localized_price = storeControll.products.all[i].metadata.localizedPriceString;
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.LogError("error = " + error);
    }

    /// <summary>
    /// Looks up the table row by product definition ID. If there is no row, it returns Pending, so
    /// nothing is granted and the callback is kept. Otherwise it sends analytics, grants by index,
    /// runs the callback, and returns Complete.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        TableInApp in_app = TableManager.Instance.inapp.getInappDataByID(e.purchasedProduct.definition.id);
        if (in_app == null)
        {
            Debug.LogError("no inapp Data");
            return PurchaseProcessingResult.Pending;
        }

        AnalyticsManager.Instance.SendPurchase(e.purchasedProduct);

        // Indexes 0 to 3 are hint packs. For example, hint 10 and benefit_hint 2 give 12, which is
        // stored as m_reward_hint_count, reported to analytics and added to the hint count. An
        // index above 17 grants nothing but still completes.
        if (in_app.index < 4)
        {
            DataManager.Instance.m_reward_hint_count = in_app.hint + in_app.benefit_hint;
            AnalyticsManager.Instance.SendGetHint(AnalyticsManager.GET_HINT_PLACE.INAPP, in_app.hint + in_app.benefit_hint);
            DataManager.Instance.AddHintCount(in_app.hint + in_app.benefit_hint);
        }
        else if (in_app.index == 4)
        {
            DataManager.Instance.SetRemoveAD(true);
        }
        else if (in_app.index == 5)
        {
            DataManager.Instance.daily.OpenDailyByCash(DAILY_MISSION_TYPE.NORMAL);
            DataManager.Instance.SetNoticeType(NOTICE_TYPE.DAILY_MISSION_OPEN);
        }
        else if (in_app.index == 6)
        {
            DataManager.Instance.daily.OpenDailyByCash(DAILY_MISSION_TYPE.HARD);
            DataManager.Instance.SetNoticeType(NOTICE_TYPE.DAILY_MISSION_OPEN);
        }
        else if (in_app.index == 7)
        {
            DataManager.Instance.daily.OpenDailyByCash(DAILY_MISSION_TYPE.MASTER);
            DataManager.Instance.SetNoticeType(NOTICE_TYPE.DAILY_MISSION_OPEN);
        }
        else if (in_app.index == 8)
        {
            DataManager.Instance.stage.OpenModeByCash(MODE_TYPE.DOUBLE);
            DataManager.Instance.SetNoticeType(NOTICE_TYPE.OPEN_MODE_CASH);
        }
        else if (in_app.index == 9)
        {
            DataManager.Instance.stage.OpenModeByCash(MODE_TYPE.TRICK);
            DataManager.Instance.SetNoticeType(NOTICE_TYPE.OPEN_MODE_CASH);
        }
        else if (in_app.index == 10)
        {
            DataManager.Instance.stage.OpenThemeByCash(MODE_TYPE.CLASSIC, 6);
            DataManager.Instance.SetNoticeType(NOTICE_TYPE.OPEN_THEME);
        }
        else if (in_app.index == 11)
        {
            DataManager.Instance.stage.OpenThemeByCash(MODE_TYPE.DOUBLE, 4);
            DataManager.Instance.SetNoticeType(NOTICE_TYPE.OPEN_THEME);
        }
        else if (in_app.index == 12)
        {
            DataManager.Instance.stage.OpenThemeByCash(MODE_TYPE.TRICK, 4);
            DataManager.Instance.SetNoticeType(NOTICE_TYPE.OPEN_THEME);
        }
        else if (in_app.index == 13)
        {
            DataManager.Instance.daily.OpenDailyByCash(DAILY_MISSION_TYPE.JUNIOR);
            DataManager.Instance.SetNoticeType(NOTICE_TYPE.DAILY_MISSION_OPEN);
        }
        else if (in_app.index == 14)
        {
            DataManager.Instance.stage.OpenThemeByCash(MODE_TYPE.CLASSIC, 12);
            DataManager.Instance.SetNoticeType(NOTICE_TYPE.OPEN_THEME);
        }
        else if (in_app.index == 15)
        {
            DataManager.Instance.stage.OpenThemeByCash(MODE_TYPE.CLASSIC, 13);
            DataManager.Instance.SetNoticeType(NOTICE_TYPE.OPEN_THEME);
        }
        else if (in_app.index == 16)
        {
            DataManager.Instance.stage.OpenThemeByCash(MODE_TYPE.CLASSIC, 14);
            DataManager.Instance.SetNoticeType(NOTICE_TYPE.OPEN_THEME);
        }
        else if (in_app.index == 17)
        {
            DataManager.Instance.stage.OpenThemeByCash(MODE_TYPE.CLASSIC, 15);
            DataManager.Instance.SetNoticeType(NOTICE_TYPE.OPEN_THEME);
        }

        // Run once and cleared, so a later purchase does not fire a stale callback.
        if (m_action_complete_purchase != null)
        {
            m_action_complete_purchase();
            m_action_complete_purchase = null;
        }

        // Complete tells Unity IAP that the grant is finished and the transaction can be closed.
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Logs the reason and then looks up the product's row. Only DuplicateTransaction on indexes 4
    /// to 17 grants again, with the same unlock as ProcessPurchase but no notice, analytics or
    /// callback. Hint packs below 4, and any other reason, grant nothing.
    /// </summary>
    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        Debug.LogError("p = " + p);

        TableInApp in_app = TableManager.Instance.inapp.getInappDataByID(i.definition.id);
        if (in_app == null)
            return;

        if (in_app.index == 4)
        {
            if (p == PurchaseFailureReason.DuplicateTransaction)
            {
                DataManager.Instance.SetRemoveAD(true);
            }
        }
        else if (in_app.index == 5)
        {
            if (p == PurchaseFailureReason.DuplicateTransaction)
            {
                DataManager.Instance.daily.OpenDailyByCash(DAILY_MISSION_TYPE.NORMAL);
            }
        }
        else if (in_app.index == 6)
        {
            if (p == PurchaseFailureReason.DuplicateTransaction)
            {
                DataManager.Instance.daily.OpenDailyByCash(DAILY_MISSION_TYPE.HARD);
            }
        }
        else if (in_app.index == 7)
        {
            if (p == PurchaseFailureReason.DuplicateTransaction)
            {
                DataManager.Instance.daily.OpenDailyByCash(DAILY_MISSION_TYPE.MASTER);
            }
        }
        else if (in_app.index == 8)
        {
            if (p == PurchaseFailureReason.DuplicateTransaction)
            {
                DataManager.Instance.stage.OpenModeByCash(MODE_TYPE.DOUBLE);
            }
        }
        else if (in_app.index == 9)
        {
            if (p == PurchaseFailureReason.DuplicateTransaction)
            {
                DataManager.Instance.stage.OpenModeByCash(MODE_TYPE.TRICK);
            }
        }
        else if (in_app.index == 10)
        {
            if (p == PurchaseFailureReason.DuplicateTransaction)
            {
                DataManager.Instance.stage.OpenThemeByCash(MODE_TYPE.CLASSIC, 6);
            }
        }
        else if (in_app.index == 11)
        {
            if (p == PurchaseFailureReason.DuplicateTransaction)
            {
                DataManager.Instance.stage.OpenThemeByCash(MODE_TYPE.DOUBLE, 4);
            }
        }
        else if (in_app.index == 12)
        {
            if (p == PurchaseFailureReason.DuplicateTransaction)
            {
                DataManager.Instance.stage.OpenThemeByCash(MODE_TYPE.TRICK, 4);
            }
        }
        else if (in_app.index == 13)
        {
            if (p == PurchaseFailureReason.DuplicateTransaction)
            {
                DataManager.Instance.daily.OpenDailyByCash(DAILY_MISSION_TYPE.JUNIOR);
            }
        }
        else if (in_app.index == 14)
        {
            if (p == PurchaseFailureReason.DuplicateTransaction)
            {
                DataManager.Instance.stage.OpenThemeByCash(MODE_TYPE.CLASSIC, 12);
            }
        }
        else if (in_app.index == 15)
        {
            if (p == PurchaseFailureReason.DuplicateTransaction)
            {
                DataManager.Instance.stage.OpenThemeByCash(MODE_TYPE.CLASSIC, 13);
            }
        }
        else if (in_app.index == 16)
        {
            if (p == PurchaseFailureReason.DuplicateTransaction)
            {
                DataManager.Instance.stage.OpenThemeByCash(MODE_TYPE.CLASSIC, 14);
            }
        }
        else if (in_app.index == 17)
        {
            if (p == PurchaseFailureReason.DuplicateTransaction)
            {
                DataManager.Instance.stage.OpenThemeByCash(MODE_TYPE.CLASSIC, 15);
            }
        }
    }
    #endregion
}
