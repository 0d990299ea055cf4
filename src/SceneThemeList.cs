/*
 * Shows the themes of the selected mode with the star total, and leads back to the title or to the
 * shop popup. OnEnable sizes the loop scroll to the mode's theme count, refreshes it, prepares
 * MoveScroll and jumps to a focus theme. It then subscribes to the star and theme-change events,
 * which OnDisable removes after clearing the cells. A theme change only redraws the existing
 * cells.
 */
using UnityEngine;
using UnityEngine.UI;

public class SceneThemeList : SceneBase
{
    public ImageNumber m_number_star;
    public Transform m_trans_star;

    public Button btn_back;
    public Button btn_shop;

    public MoveScroll m_move_scroll;
    public LoopScrollRect m_scroll_rect;

    public Image m_img_title;
    public Sprite[] m_sprite_title;

    public override void AndroidBackKey()
    {
        if (Singleton<DataManager>.Instance.m_scene_type != SCENE_TYPE.THEME_LIST)
            return;

        base.AndroidBackKey();

        OnClickTitle();
    }

    void Awake()
    {
        m_number_star.Init();
    }

    void OnEnable()
    {
        AddButtonEvent();

        m_scroll_rect.totalCount = Singleton<DataManager>.Instance.stage.m_selected_mode_data.themes.Length;
        m_scroll_rect.RefreshCells();
        // MoveScroll is initialised after the cells are refreshed and before the jump that uses
        // it.
        m_move_scroll.Init();

        int focus_index = Singleton<DataManager>.Instance.stage.m_selected_mode_data.GetShowEffectClearThemeIndex();
        // A value of -1 means no theme has a pending clear effect, so the last cleared theme is
        // used instead. Either way the focus is one item before that theme. Example: effect index
        // 3 gives 2; with no effect and last clear index 0 the result is -1, which is clamped to
        // 0.
        focus_index = focus_index == -1 ? Singleton<DataManager>.Instance.stage.m_selected_mode_data.GetLastClearThemeArrayIndex() - 1 : focus_index - 1;
        if (focus_index < 0)
            focus_index = 0;

        m_move_scroll.MoveScrollByItemIndex(focus_index, false);

        m_img_title.sprite = m_sprite_title[(int)Singleton<DataManager>.Instance.stage.m_selected_mode - 1];
        m_img_title.SetNativeSize();

        Singleton<DataManager>.Instance.m_event_star_count.AddListener(ChangeStarCount);
        Singleton<DataManager>.Instance.stage.m_event_change_theme.AddListener(ChangeThemeDatas);
        ChangeStarCount(Singleton<DataManager>.Instance.m_star_count);
    }

    void OnDisable()
    {
        m_scroll_rect.ClearCells();

        RemoveButtonEvent();
        Singleton<DataManager>.Instance.m_event_star_count.RemoveListener(ChangeStarCount);
        Singleton<DataManager>.Instance.stage.m_event_change_theme.RemoveListener(ChangeThemeDatas);
    }

    void AddButtonEvent()
    {
        btn_back.onClick.AddListener(OnClickTitle);
        btn_shop.onClick.AddListener(OnClickShop);
    }

    void RemoveButtonEvent()
    {
        btn_back.onClick.RemoveListener(OnClickTitle);
        btn_shop.onClick.RemoveListener(OnClickShop);
    }

    void OnClickTitle()
    {
        SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.CANCEL);

        // Setting FADING first makes every back-key guard ignore input until the second fade
        // callback sets TITLE.
        Singleton<DataManager>.Instance.SetSceneType(SCENE_TYPE.FADING);

        MonoSingleTon<UIManager>.Instance.ShowFadeInOut(0.5f, () =>
        {
            MonoSingleTon<UIManager>.Instance.CloseScene(UIManager.SCENE_TYPE.THEME_LIST);
            MonoSingleTon<UIManager>.Instance.OpenScene(UIManager.SCENE_TYPE.TITLE);
        }
        , () =>
        {
            Singleton<DataManager>.Instance.SetSceneType(SCENE_TYPE.TITLE);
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

    void ChangeThemeDatas()
    {
        m_scroll_rect.RefreshCells();
    }
}
