/*
 * Runs the hint shop popup. On enable it fills labels and prices from the in-app table, shows the
 * current hint count and listens for hint-count and language changes, but button clicks are wired
 * only after the open animation. Each hint purchase button registers a completion action with
 * InAppManager before calling Purchase, and that action opens the hint notice popup. The ad button
 * instead shows a rewarded ad and, on success, grants StaticData.hint_reward_AD hints itself.
 * Close removes every listener that OnEnable and OnCompleteOpenAnimation added.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupShop : PopupBase
{
    public Button m_btn_hint_55;
    public Button m_btn_hint_110;
    public Button m_btn_remove_ad;

    public Button m_btn_hint_10;
    public Button m_btn_hint_33;
    public Button m_btn_hint_3;

    public Button m_btn_back;

    public Text m_text_remove_ad;
    public Text m_text_hint_10;
    public Text m_text_hint_33;
    public Text m_text_hint_ad;
    
    public Text m_text_hint_55_price;
    public Text m_text_hint_110_price;
    public Text m_text_hint_remove_ad_price;
    public Text m_text_hint_10_price;
    public Text m_text_hint_33_price;

    public ImageNumber m_num_hint;
    public ImageNumber m_num_hint_60;
    public ImageNumber m_num_hint_130;

    bool isBackKeyEnable;

    /// <summary>
    /// These product IDs serve both as purchase IDs and as lookup keys into the in-app table. A
    /// button's label and price must come from the same ID.
    /// </summary>
    readonly string inapp_id_55 = "55_hint";
    readonly string inapp_id_110 = "110_hint";
    readonly string inapp_id_remove_ad = "remove_ads1";
    readonly string inapp_id_10 = "10_hint";
    readonly string inapp_id_33 = "33_hint";

    #region BackKey
    public override void AndroidBackKey ()
    {
        if(!isBackKeyEnable) return;

        base.AndroidBackKey();
        Close();
    }
    #endregion

    #region System
    /// <summary>
    /// The three ImageNumber displays are initialised here once, because Awake runs before OnEnable
    /// first sets numbers on them.
    /// </summary>
    protected override void Awake ()
    {
        base.Awake();
        m_num_hint.Init();
        m_num_hint_60.Init();
        m_num_hint_130.Init();
    }

    protected override void OnEnable ()
    {
        base.OnEnable();
        isBackKeyEnable = false;
        Singleton<DataManager>.Instance.m_event_change_language.AddListener(SetLanguage);
        // SetCurrentHint is also called directly below with the stored count, because a listener
        // receives nothing until the next change.
        Singleton<DataManager>.Instance.m_event_hint_count.AddListener(SetCurrentHint);
        Singleton<AnalyticsManager>.Instance.SendViewScene(ANALYTICS_SCENE_TYPE.SHOP);
        SetLanguage();
        SetCurrentHint(Singleton<DataManager>.Instance.m_hint_count);
        SetUI();
    }

    public override void Close ()
    {
        base.Close();
        isBackKeyEnable = false;

        MonoSingleTon<UIManager>.Instance.ClosePopup(this);
        RemoveButtonEvent();
        Singleton<DataManager>.Instance.m_event_change_language.RemoveListener(SetLanguage);
        Singleton<DataManager>.Instance.m_event_hint_count.RemoveListener(SetCurrentHint);
    }

    public override void OnCompleteOpenAnimation ()
    {
        base.OnCompleteOpenAnimation();
        isBackKeyEnable = true;
        AddButtonEvent();
    }
    #endregion

    #region ButtonEvent
    void AddButtonEvent ()
    {
        m_btn_back.onClick.AddListener(OnClickBack);
        m_btn_hint_55.onClick.AddListener(OnClickHint_55);
        m_btn_hint_110.onClick.AddListener(OnClickHint_110);
        m_btn_remove_ad.onClick.AddListener(OnClickRemoveAD);
        m_btn_hint_10.onClick.AddListener(OnClickHint_10);
        m_btn_hint_33.onClick.AddListener(OnClickHint_33);
        m_btn_hint_3.onClick.AddListener(OnClickHint_AD);
    }

    void RemoveButtonEvent ()
    {
        m_btn_back.onClick.RemoveListener(OnClickBack);
        m_btn_hint_55.onClick.RemoveListener(OnClickHint_55);
        m_btn_hint_110.onClick.RemoveListener(OnClickHint_110);
        m_btn_remove_ad.onClick.RemoveListener(OnClickRemoveAD);
        m_btn_hint_10.onClick.RemoveListener(OnClickHint_10);
        m_btn_hint_33.onClick.RemoveListener(OnClickHint_33);
        m_btn_hint_3.onClick.RemoveListener(OnClickHint_AD);
    }

    void OnClickBack ()
    {
        SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.CANCEL);
        Close();
    }

    void OnClickHint_55 ()
    {
        SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);

        // SetActionComplete is called before Purchase, so the notice popup action is already in
        // place when the purchase completes.
        InAppManager.Instance.SetActionComplete(() => MonoSingleTon<UIManager>.Instance.OpenPopup(UIManager.POPUP_TYPE.POPUP_NOTICE_SHOP_HINT));
        InAppManager.Instance.Purchase(inapp_id_55);
    }

    void OnClickHint_110 ()
    {
        SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);

        InAppManager.Instance.SetActionComplete(() => MonoSingleTon<UIManager>.Instance.OpenPopup(UIManager.POPUP_TYPE.POPUP_NOTICE_SHOP_HINT));
        InAppManager.Instance.Purchase(inapp_id_110);
    }

    void OnClickHint_33 ()
    {
        SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);

        InAppManager.Instance.SetActionComplete(() => MonoSingleTon<UIManager>.Instance.OpenPopup(UIManager.POPUP_TYPE.POPUP_NOTICE_SHOP_HINT));
        InAppManager.Instance.Purchase(inapp_id_33);
    }

    void OnClickHint_10 ()
    {
        SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);

        InAppManager.Instance.SetActionComplete(() => MonoSingleTon<UIManager>.Instance.OpenPopup(UIManager.POPUP_TYPE.POPUP_NOTICE_SHOP_HINT));
        InAppManager.Instance.Purchase(inapp_id_10);
    }

    void OnClickHint_AD ()
    {
        SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);

        AdManager.Instance.SetShowResultAction(CallBackRewardedAd);
        AdManager.Instance.ShowRewarded();
    }

    /// <summary>
    /// Nothing is granted when the rewarded ad reports failure.
    /// </summary>
    void CallBackRewardedAd (bool isSuccess)
    {
        if(!isSuccess) return;

        Singleton<DataManager>.Instance.achievement.AddShowAD();
        Singleton<AnalyticsManager>.Instance.SendGetHint(AnalyticsManager.GET_HINT_PLACE.SHOW_AD_SHOP, StaticData.hint_reward_AD);
        // m_reward_hint_count is set before the notice popup opens, and the hints are added only
        // after the popup opens.
        Singleton<DataManager>.Instance.m_reward_hint_count = StaticData.hint_reward_AD;
        MonoSingleTon<UIManager>.Instance.OpenPopup(UIManager.POPUP_TYPE.POPUP_NOTICE_SHOP_HINT);
        Singleton<DataManager>.Instance.AddHintCount(StaticData.hint_reward_AD);
    }

    void OnClickRemoveAD ()
    {
        SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);
        // Unlike the hint purchases, no completion action is registered here.
        InAppManager.Instance.Purchase(inapp_id_remove_ad);
    }

    #endregion

    void SetUI ()
    {
        // The displayed total is the row's hint plus its benefit_hint. For example, hint 55 with
        // benefit_hint 5 shows 60.
        m_num_hint_60.SetNumber(Singleton<TableManager>.Instance.inapp.getInappDataByID(inapp_id_55).hint + Singleton<TableManager>.Instance.inapp.getInappDataByID(inapp_id_55).benefit_hint);
        m_num_hint_130.SetNumber(Singleton<TableManager>.Instance.inapp.getInappDataByID(inapp_id_110).hint + Singleton<TableManager>.Instance.inapp.getInappDataByID(inapp_id_110).benefit_hint);

        // Prices are shown exactly as the table's localized_price gives them, with no extra
        // formatting.
        m_text_hint_55_price.text = Singleton<TableManager>.Instance.inapp.getInappDataByID(inapp_id_55).localized_price;
        m_text_hint_110_price.text = Singleton<TableManager>.Instance.inapp.getInappDataByID(inapp_id_110).localized_price;

        m_text_hint_remove_ad_price.text = Singleton<TableManager>.Instance.inapp.getInappDataByID(inapp_id_remove_ad).localized_price;

        m_text_hint_10_price.text = Singleton<TableManager>.Instance.inapp.getInappDataByID(inapp_id_10).localized_price;
        m_text_hint_33_price.text = Singleton<TableManager>.Instance.inapp.getInappDataByID(inapp_id_33).localized_price;
    }

    void SetLanguage ()
    {
        m_text_remove_ad.text = Singleton<TranslateManager>.Instance.GetLanguageText("Sub_Store_Sample_1");
        // These labels are built from table values plus a fixed English word rather than from the
        // translation table, yet they are rebuilt on every language change.
        m_text_hint_10.text = $"{Singleton<TableManager>.Instance.inapp.getInappDataByID(inapp_id_10).hint + Singleton<TableManager>.Instance.inapp.getInappDataByID(inapp_id_10).benefit_hint} Hints";
        m_text_hint_33.text = $"{Singleton<TableManager>.Instance.inapp.getInappDataByID(inapp_id_33).hint + Singleton<TableManager>.Instance.inapp.getInappDataByID(inapp_id_33).benefit_hint} Hints";
        // This label is a fixed string and is not derived from StaticData.hint_reward_AD.
        m_text_hint_ad.text = "5 Hints";
    }

    /// <summary>
    /// Listener for m_event_hint_count, and also called once from OnEnable.
    /// </summary>
    void SetCurrentHint (int count)
    {
        m_num_hint.SetNumber(count);
    }

}
