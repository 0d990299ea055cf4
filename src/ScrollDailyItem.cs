/*
 * Renders one daily-mission row and decides what a tap on it does. ScrollCellIndex binds the row
 * by index to an entry of the shared daily mission list and sets the title, lock, clear and
 * progress visuals. SetLanguage fills the info text and runs again whenever the data manager
 * raises its language-change event. The button and language listeners are added in OnEnable and
 * removed in OnDisable, so a disabled row neither reacts to taps nor updates its text. A tap
 * either unlocks the mission if enough stars are held, reports missing stars, reports it already
 * done, or loads the mission's stage into the in-game scene behind a fade.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

public class ScrollDailyItem : MonoBehaviour
{

    [SerializeField]    //Object
    public GameObject m_obj_lock;
    [SerializeField]
    public GameObject m_obj_unlock;

    [SerializeField]    //Component
    public Button m_btn_daily;
    [SerializeField]
    public Text m_text_info;
    [SerializeField]
    public GameObject m_obj_clear;
    [SerializeField]
    public Image m_img_title;
    [SerializeField]
    public Image m_img_back;
    [SerializeField]
    public ImageNumber m_num_current_count;
    [SerializeField]
    public ImageNumber m_num_max_count;

    [SerializeField]    //Sprite
    public Sprite[] m_array_sprite_title;

    /// <summary>
    /// Null until ScrollCellIndex first runs. The click handler and SetLanguage both return early
    /// while it is null.
    /// </summary>
    private DailyMissionData m_daily_data;

    private void Awake() {
        m_num_current_count.Init();
        m_num_max_count.Init();
    }

    private void OnEnable() {
        AddButtonEvent();

        Singleton<DataManager>.Instance.m_event_change_language.AddListener(SetLanguage);
    }

    private void OnDisable() {
        RemoveButtonEvent();

        Singleton<DataManager>.Instance.m_event_change_language.RemoveListener(SetLanguage);
    }

    private void AddButtonEvent() {
        m_btn_daily.onClick.AddListener(OnClickDaily);
    }

    private void RemoveButtonEvent() {
        m_btn_daily.onClick.RemoveListener(OnClickDaily);
    }

    private void OnClickDaily() {
        // When CheckNewDayMission returns true, the tap is dropped before any sound or selection
        // happens.
        if (Singleton<DataManager>.Instance.daily.CheckNewDayMission()) return;

        //입장 조건이 만족 될때 -> ㅇㅇㅇ을 잠금해제 하시겠습니까?
        //입장 조건이 안것일때 -> ㅇㅇㅇ의 데일리 미션을 플레이하려면 ㅇㅇ단계 이상을 클리어 해야합니다. 
        //클리어가 되지 않았을 때 -> ㅇㅇㅇ의 데일리 미션을 완료하면 50개의 별이 주어집니다.
        //모두 클리어 했을때 -> ㅇㅇㅇ의 데일리 미션은 이미 완료되었습니다.
        if (m_daily_data == null) { return; }
        SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);

        // The mission type is recorded as selected on every path below, including the locked and
        // already-done notices.
        Singleton<DataManager>.Instance.daily.SetSelectedDaily(m_daily_data.type);

        if (!m_daily_data.isOpen) {
            // Unlocking is allowed when the held star count is at least the mission's open cost.
            // For example, with open 50, holding 50 stars unlocks, while 49 shows the lack-of-star
            // notice.
            if (m_daily_data.open <= Singleton<DataManager>.Instance.m_star_count) {
                Singleton<DataManager>.Instance.SetNoticeType(NOTICE_TYPE.DAILY_MISSION_OPEN);
                Singleton<DataManager>.Instance.daily.OpenDaily(m_daily_data.type);

                MonoSingleTon<UIManager>.Instance.OpenPopup(UIManager.POPUP_TYPE.POPUP_NOTICE_DAILY);
            }
            else {
                //ㅇㅇㅇ의 데일리 미션을 플레이하려면 ㅇㅇ단계 이상을 클리어 해야합니다.
                Singleton<DataManager>.Instance.SetNoticeType(NOTICE_TYPE.DAILY_MISSION_LACK_STAR);

                MonoSingleTon<UIManager>.Instance.OpenPopup(UIManager.POPUP_TYPE.POPUP_NOTICE_DAILY);
            }
        }
        else {
            // A mission counts as done only when it is both cleared and its reward is collected. A
            // mission that is cleared but has its reward not yet taken reaches the else branch
            // and, since isClear is true, does nothing further here.
            if (m_daily_data.isClear && m_daily_data.isGetReward) {
                Singleton<DataManager>.Instance.SetNoticeType(NOTICE_TYPE.DAILY_MISSION_ALREADY);

                MonoSingleTon<UIManager>.Instance.OpenPopup(UIManager.POPUP_TYPE.POPUP_NOTICE_DAILY);
            }
            else {
                if (!m_daily_data.isClear) {
                    // Game type, mode, theme and stage are stored before the fade, so they are
                    // already in place when StartGame runs inside the fade callback.
                    Singleton<DataManager>.Instance.SetGameType(GAME_TYPE.DAILY);
                    Singleton<DataManager>.Instance.stage.SetSelectedMode(m_daily_data.mode);
                    Singleton<DataManager>.Instance.stage.SetSelectedTheme(m_daily_data.theme_index);
                    Singleton<DataManager>.Instance.stage.SetSelectedStage(m_daily_data.stage_index);

                    // The scene swap happens in the fade's first callback. The second callback is
                    // null, so nothing else runs when the fade ends.
                    MonoSingleTon<UIManager>.Instance.ShowFadeInOut(0.5f, () => {
                        //Game
                        MonoSingleTon<UIManager>.Instance.CloseScene(UIManager.SCENE_TYPE.DAILY_LIST);
                        MonoSingleTon<UIManager>.Instance.OpenScene(UIManager.SCENE_TYPE.INGAME);

                        Singleton<DataManager>.Instance.SetSceneType(SCENE_TYPE.INGAME);

                        MonoSingleTon<GameManager>.Instance.StartGame();
                    }, null);
                }
            }
        }
    }

    /// <summary>
    /// The checkmark follows isClear, lock and unlock follow isOpen. Progress is always shown as 0
    /// or 1 out of 1.
    /// </summary>
    private void ScrollCellIndex(int idx) {
        // Indexes the shared list directly, so idx must lie within the bounds of m_daily_data.
        m_daily_data = Singleton<DataManager>.Instance.daily.m_daily_data[idx];
        m_img_title.sprite = getTitleSprite(m_daily_data.type);
        m_img_title.SetNativeSize();
        m_obj_clear.SetActive(m_daily_data.isClear);
        m_obj_lock.SetActive(!m_daily_data.isOpen);
        m_obj_unlock.SetActive(m_daily_data.isOpen);
        m_num_current_count.SetNumber((m_daily_data.isClear ? 1 : 0));
        m_num_max_count.SetNumber(1);

        SetLanguage();
    }

    private Sprite getTitleSprite(DAILY_MISSION_TYPE type) {
        // The mission type's integer value is the sprite index, so the array must follow the
        // enum's order.
        return m_array_sprite_title[(int)type];
    }

    private String getTextInfo(DAILY_MISSION_TYPE type) {
        // Types without a case leave the info text empty.
        var ret = string.Empty;

        switch (type) {
            case DAILY_MISSION_TYPE.EASY:
            ret = "Block 3 to 6 levels";
            break;
            case DAILY_MISSION_TYPE.NORMAL:
            ret = "Block 5 to 6 levels";
            break;
            case DAILY_MISSION_TYPE.HARD:
            ret = "Block 6 to 8 levels";
            break;
            case DAILY_MISSION_TYPE.MASTER:
            ret = "Block 8 to 9 levels";
            break;
            case DAILY_MISSION_TYPE.JUNIOR:
            ret = "Block 4 to 6 levels";
            break;
            default:
            break;
        }

        return ret;
    }

    private void SetLanguage() {
        if (m_daily_data == null) { return; }

        // Runs again on each language change, through the listener added in OnEnable.
        m_text_info.text = getTextInfo(m_daily_data.type);
    }
}
