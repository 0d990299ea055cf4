/*
 * Renders one row of the theme list for the selected mode and handles taps on it. ScrollCellIndex
 * binds the row to a theme by index, maps the theme's name string to a title sprite, and shows the
 * cleared and total stage counts and the lock state. For a theme flagged to show its clear effect,
 * it enables the animator and schedules ChangeShowClear one second later to clear that flag.
 * Tapping a locked theme tries to unlock it with stars and opens a notice popup. Tapping an open
 * theme sets the scene type to FADING, fades to the stage list, and sets STAGE_LIST once the fade
 * finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ScrollThemeItem : MonoBehaviour
{
    [SerializeField]
    public Animator m_anim_show_clear;
    [SerializeField]
    public GameObject m_obj_clear;
    [SerializeField]
    public GameObject m_obj_noclear;
    [SerializeField]
    public GameObject m_obj_lock;
    [SerializeField]
    public ImageNumber img_num_star;
    [SerializeField]
    public ImageNumber img_num_star_max;

    [SerializeField]
    public Image m_img_title;
    [SerializeField]
    public Button m_btn_theme;
    [SerializeField]
    public Text m_text_info;

    [SerializeField]
    public Sprite[] m_sprite_title;    //테마 이미지

    /// <summary>
    /// Bound by ScrollCellIndex. The delayed ChangeShowClear writes to whichever theme is bound
    /// when it fires.
    /// </summary>
    private GameThemeData m_theme_data;


    private void Awake() {
        img_num_star.Init();
        img_num_star_max.Init();
    }

    private void Start() {
        AddButtonEvent();
    }

    private void AddButtonEvent() {
        m_btn_theme.onClick.AddListener(OnClickTheme);
    }

    private void OnClickTheme() {
        SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);

        // The theme is marked selected before the lock check, so it stays selected even when the
        // unlock fails.
        Singleton<DataManager>.Instance.stage.SetSelectedTheme(m_theme_data.index);
        if (!Singleton<DataManager>.Instance.stage.m_selected_mode_data.GetThemeByIndex(m_theme_data.index).save_data.isOpen) {
            // The result of OpenTheme decides the notice. True sends the star-use analytics event
            // and sets the opened notice, while false sets the lack-of-star notice. Either way the
            // same popup then opens.
            if (Singleton<DataManager>.Instance.stage.OpenTheme(Singleton<DataManager>.Instance.stage.m_selected_mode, m_theme_data.index)) {
                Singleton<DataManager>.Instance.SetNoticeType(NOTICE_TYPE.OPEN_THEME);

                Singleton<AnalyticsManager>.Instance.SendUseStar(Singleton<DataManager>.Instance.stage.m_selected_mode, m_theme_data.index);
            }
            else {
                Singleton<DataManager>.Instance.SetNoticeType(NOTICE_TYPE.OPEN_THEME_LACK_STAR);
            }

            MonoSingleTon<UIManager>.Instance.OpenPopup(UIManager.POPUP_TYPE.POPUP_NOTICE_THEME);
        }
        else {
            Singleton<DataManager>.Instance.SetSceneType(SCENE_TYPE.FADING);

            MonoSingleTon<UIManager>.Instance.ShowFadeInOut(0.5f, () => {
                MonoSingleTon<UIManager>.Instance.CloseScene(UIManager.SCENE_TYPE.THEME_LIST);
                MonoSingleTon<UIManager>.Instance.OpenScene(UIManager.SCENE_TYPE.STAGE_LIST);
            }, () => {
                Singleton<DataManager>.Instance.SetSceneType(SCENE_TYPE.STAGE_LIST);
            });
        }
    }

    private void ScrollCellIndex(int idx) {
        // A row bound to another theme before the delayed reset ends that reset on its own theme
        // first.
        if (IsInvoking("ChangeShowClear") && m_theme_data != Singleton<DataManager>.Instance.stage.m_selected_mode_data.themes[idx]) {
            CancelInvoke("ChangeShowClear");
            ChangeShowClear();
        }
        m_theme_data = Singleton<DataManager>.Instance.stage.m_selected_mode_data.themes[idx];
        m_img_title.sprite = GetTitleSprite(m_theme_data.theme);
        m_img_title.SetNativeSize();
        m_text_info.text = m_theme_data.info;
        img_num_star.SetNumber(m_theme_data.clear_count);
        img_num_star_max.SetNumber(m_theme_data.save_data.stages.Length);

        if (m_theme_data.show_clear_effect) {
            // While the effect plays, both the clear and no-clear objects are active under the
            // enabled animator. One second later the flag is cleared, so the next rebind takes the
            // static branch.
            Invoke("ChangeShowClear", 1f);
            m_anim_show_clear.enabled = true;
            m_obj_clear.SetActive(true);
            m_obj_noclear.SetActive(true);
        }
        else {
            m_anim_show_clear.enabled = false;
            // Without the effect, a theme counts as cleared only when every stage is cleared. For
            // example, 12 of 12 shows the clear object and 11 of 12 the no-clear one.
            m_obj_clear.SetActive(m_theme_data.clear_count == m_theme_data.save_data.stages.Length);
            m_obj_noclear.SetActive(m_theme_data.clear_count != m_theme_data.save_data.stages.Length);
        }

        m_obj_lock.SetActive(!m_theme_data.save_data.isOpen);
    }

    private void ChangeShowClear() {
        m_theme_data.show_clear_effect = false;
    }
    
    private Sprite GetTitleSprite(string title) {
        // Names must match exactly, except the novice variants, which are compared lower-cased. A
        // name that matches nothing returns null, and the title image is left without a sprite.
        if (title.Equals("Very Easy")) {
            return m_sprite_title[0];
        }
        else if (title.Equals("Easy")) {
            return m_sprite_title[1];
        }
        else if (title.ToLower().Equals("novice")) {
            return m_sprite_title[2];
        }
        else if (title.Equals("Beginner1")) {
            return m_sprite_title[3];
        }
        else if (title.Equals("Beginner2")) {
            return m_sprite_title[4];
        }
        else if (title.Equals("Junior1")) {
            return m_sprite_title[5];
        }
        else if (title.Equals("Junior2")) {
            return m_sprite_title[6];
        }
        else if (title.Equals("Senior1")) {
            return m_sprite_title[7];
        }
        else if (title.Equals("Senior2")) {
            return m_sprite_title[8];
        }
        else if (title.Equals("Superior")) {
            return m_sprite_title[9];
        }
        else if (title.Equals("Expert")) {
            return m_sprite_title[10];
        }
        else if (title.Equals("Rookie1")) {
            return m_sprite_title[11];
        }
        else if (title.Equals("Rookie2")) {
            return m_sprite_title[12];
        }
        else if (title.Equals("Veteran1")) {
            return m_sprite_title[13];
        }
        else if (title.Equals("Veteran2")) {
            return m_sprite_title[14];
        }
        else if (title.Equals("Junior")) {
            return m_sprite_title[15];
        }
        else if (title.Equals("Senior")) {
            return m_sprite_title[16];
        }
        else if (title.Equals("Veteran1")) {
            return m_sprite_title[17];
        }
        else if (title.Equals("Veteran2")) {
            return m_sprite_title[18];
        }
        else if (title.ToLower().Equals("novice1")) {
            return m_sprite_title[19];
        }
        else if (title.ToLower().Equals("novice2")) {
            return m_sprite_title[20];
        }

        return null;
    }
}
