/*
 * Renders one row of the stage grid, which holds either a set of stage buttons or an in-house ad.
 * ScrollCellIndex hides every stage button and reads the row's prepared StageScrollItemData by
 * index. It then shows either the ad button with its sprite or one StageItem per non-null stage
 * entry. The ad click listener is added in OnEnable and removed in OnDisable. A click opens a
 * store page or the shop popup, depending on the ad type.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ScrollStageItem : GalvaTor.Custom_Scrollrect_Item
{

    [SerializeField]
    public Button m_btn_ad;
    [SerializeField]
    public Image m_img_ad;
    [SerializeField]
    public StageItem[] m_array_stage_item;

    [SerializeField]
    public Sprite[] m_array_sptite_ads;


    private StageScrollItemData item_data;

    protected override void OnEnable() {
        base.OnEnable();
        AddButtonEvent();
    }

    protected override void OnDisable() {
        base.OnDisable();
        RemoveButtonEvent();
    }

    private void AddButtonEvent() {
        m_btn_ad.onClick.AddListener(OnClickAds);
    }

    private void RemoveButtonEvent() {
        m_btn_ad.onClick.RemoveListener(OnClickAds);
    }

    private void OnClickAds() {
        SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);

        // Ad types without a case only play the sound.
        switch (item_data.inhouse_type) {
            case IN_HOUSE_ADS_TYPE.EIGHT_EIGHT:
            Application.OpenURL("market://details?id=com.fenrodex.WoodBlockPuzzle88");
            break;
            case IN_HOUSE_ADS_TYPE.TENTEN:
            Application.OpenURL("market://details?id=com.fenrodex.BlockPuzzle1010");
            break;
            case IN_HOUSE_ADS_TYPE.HINT:
            MonoSingleTon<UIManager>.Instance.OpenPopup(UIManager.POPUP_TYPE.POPUP_SHOP);
            break;
            default:
            break;
        }
    }

    public void ScrollCellIndex(int idx) {
        for (int i = 0, imax = m_array_stage_item.Length; i < imax; i++) {
            // Every stage button is hidden first, so a reused row keeps no button from its
            // previous index.
            m_array_stage_item[i].gameObject.SetActive(false);
        }

        int start_idx = idx * 4;
        int last_idx = ((((idx * 4) + 3) >= Singleton<DataManager>.Instance.stage.m_selected_theme_data.save_data.stages.Length) ?
            (Singleton<DataManager>.Instance.stage.m_selected_theme_data.save_data.stages.Length - 1) :
            ((idx * 4) + 3));

        item_data = Singleton<DataManager>.Instance.stage.m_list_stage_item_datas[idx];

        if (item_data.isShowAds) {
            m_btn_ad.gameObject.SetActive(true);
            // The ad type's integer value indexes the ad sprite array.
            m_img_ad.sprite = m_array_sptite_ads[(int)item_data.inhouse_type];
        }
        else {
            m_btn_ad.gameObject.SetActive(false);

            for (int i = 0, imax = item_data.stage_data.Length; i < imax; i++) {
                if (item_data.stage_data[i] == null) { continue; }
                // Button i shows stage_data[i], so m_array_stage_item needs at least as many
                // entries as stage_data. Null slots leave their button hidden.
                m_array_stage_item[i].gameObject.SetActive(true);
                m_array_stage_item[i].SetData(item_data.stage_data[i]);
            }
        }
    }
}
