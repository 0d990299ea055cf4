/*
 * Shows the stage grid of the selected theme, with the selected mode's title image and the star
 * total, and leads back to the theme list or to the shop popup. It is its own scroll data source:
 * it reports the row count from DataManager's stage item list and a fixed row height, and it
 * builds each row from the item template. On enable it reloads the scroller and jumps near the
 * last open stage. Subscriptions made in OnEnable are undone in OnDisable.
 */
using UnityEngine;
using UnityEngine.UI;
using GalvaTor;

public class SceneStageList : SceneBase, ICustom_Scrollrect
{
    public Transform m_trans_star;
    public ImageNumber m_number_star;

    public Button m_btn_back;
    public Button m_btn_shop;

    public Image m_img_title;
    public Sprite[] m_sprite_title;

    public Custom_Scrollrect m_scroll_rect;
    public ScrollStageItem m_scroll_item;

    public override void AndroidBackKey()
    {
        if (Singleton<DataManager>.Instance.m_scene_type != SCENE_TYPE.STAGE_LIST)
            return;

        base.AndroidBackKey();

        OnClickMode();
    }

    void Awake()
    {
        m_number_star.Init();
    }

    void OnEnable()
    {
        AddButtonEvent();

        SetScroll();

        // The mode enum is offset by one to index the sprites, so mode value 1 uses the first
        // sprite.
        m_img_title.sprite = m_sprite_title[(int)Singleton<DataManager>.Instance.stage.m_selected_mode-1];
        m_img_title.SetNativeSize();

        Singleton<DataManager>.Instance.m_event_star_count.AddListener(ChangeStarCount);
        ChangeStarCount(Singleton<DataManager>.Instance.m_star_count);
    }

    void SetScroll()
    {
        m_scroll_rect.Set_Controller(this, true);
        m_scroll_rect.ReloadData();

        int index = Singleton<DataManager>.Instance.stage.m_selected_theme_data.GetLastOpenStageArrayIndex();
        // Stages sit four to a row, and the view starts three rows above the row that holds the
        // last open stage. Example: index 13 gives ceil(14 / 4) = 4, minus 3 is row 1; index 5
        // gives 2 - 3 = -1, which is clamped to 0.
        int row_index = Mathf.CeilToInt((index + 1) / 4f) - 3;

        if (row_index < 0)
            row_index = 0;
        // The upper clamp keeps the jump inside the row list; with no rows it yields -1.
        if (row_index > Singleton<DataManager>.Instance.stage.m_list_stage_item_datas.Count - 1)
            row_index = Singleton<DataManager>.Instance.stage.m_list_stage_item_datas.Count - 1;
        
        m_scroll_rect.JumpToDataIndex(row_index, false);
    }

    void OnDisable()
    {
        RemoveButtonEvent();
        Singleton<DataManager>.Instance.m_event_star_count.RemoveListener(ChangeStarCount);
    }

    void AddButtonEvent()
    {
        m_btn_back.onClick.AddListener(OnClickMode);
        m_btn_shop.onClick.AddListener(OnClickShop);
    }

    void RemoveButtonEvent()
    {
        m_btn_back.onClick.RemoveListener(OnClickMode);
        m_btn_shop.onClick.RemoveListener(OnClickShop);
    }

    void OnClickMode()
    {
        SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.CANCEL);

        Singleton<DataManager>.Instance.SetSceneType(SCENE_TYPE.FADING);

        MonoSingleTon<UIManager>.Instance.ShowFadeInOut(0.5f, () =>
        {
            MonoSingleTon<UIManager>.Instance.CloseScene(UIManager.SCENE_TYPE.STAGE_LIST);
            MonoSingleTon<UIManager>.Instance.OpenScene(UIManager.SCENE_TYPE.THEME_LIST);

        }
        , () =>
        {
            Singleton<DataManager>.Instance.SetSceneType(SCENE_TYPE.THEME_LIST);
        }
        );
    }

    void OnClickShop()
    {
        SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);
        MonoSingleTon<UIManager>.Instance.OpenPopup(UIManager.POPUP_TYPE.POPUP_SHOP);
    }

    void ChangeStarCount(int star_count)
    {
        m_number_star.SetNumber(star_count);
        float width = m_number_star.GetTotalWitdh();
        m_trans_star.localPosition = new Vector3(70 - width, 0, 0);
    }

    public int Custom_Scrollrect_GetItemCount(Custom_Scrollrect scroller)
    {
        return Singleton<DataManager>.Instance.stage.m_list_stage_item_datas.Count;
    }

    public float Custom_Scrollrect_GetItemSize(Custom_Scrollrect scroller, int dataIndex)
    {
        // Every row gets the same 160-unit height, whatever its data index.
        return 160f;
    }

    public Custom_Scrollrect_Item GetItem(Custom_Scrollrect scroller, int dataIndex, int cellIndex)
    {
        ScrollStageItem cellView = scroller.Add_Item(m_scroll_item) as ScrollStageItem;
        cellView.ScrollCellIndex(dataIndex);

        return cellView;
    }

}
