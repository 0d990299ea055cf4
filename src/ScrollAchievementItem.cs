/*
 * Renders one achievement row inside the custom scroll rect and passes taps on it to a selection
 * callback. SetData stores the row's AchievementData, and SetUI rebuilds every widget from it. The
 * title and explanation sprites are picked by indexing sprite arrays with the achievement type, or
 * with mode and theme for theme-clear achievements. Number widgets show reward, progress and clear
 * count, and the state decides which badges are visible. For achievements that are not
 * theme-clear, SetTextPosition then places the explanation sprite beside the current/max counter,
 * using the digit widths. Awake initialises the four number widgets that SetUI fills.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ScrollAchievementItem : GalvaTor.Custom_Scrollrect_Item
{
    [SerializeField]
    public Button m_btn_itme;
    [SerializeField]
    public GameObject m_obj_complete;   //완료
    [SerializeField]
    public GameObject m_obj_clear;      //클리어
    [SerializeField]
    public ImageNumber m_num_clear_count; // clear_count

    [SerializeField]
    public GameObject m_obj_unlock;    //얻기
    [SerializeField]
    public GameObject m_obj_lock;  //잠금
    [SerializeField]
    public ImageNumber m_num_hint; //보상 hint

    [SerializeField]
    public GameObject m_obj_progress;  //진행 현황(잠금 상황)
    [SerializeField]
    public ImageNumber m_num_current;  //현재진행 숫자
    [SerializeField]
    public ImageNumber m_num_max;  //최대 숫자
    [SerializeField]
    public Transform m_trans_slash;    //slash 이미지
    [SerializeField]
    public Image m_img_title;          //업적 내용 sprite

    [SerializeField]
    public Sprite[] m_array_sprite_title;      //업적 설명 sprites
    /// <summary>
    /// Row currently shown. SetUI reads all of its fields, and the click handler passes it to the
    /// selection callback.
    /// </summary>
    private AchievementData m_data;

    /// <summary>
    /// Set through SetSelectAction. While it is unset, a tap only plays the sound.
    /// </summary>
    private UnityAction<AchievementData> m_action_select_data;

    protected override void Awake() {
        base.Awake();
        m_num_clear_count.Init();
        m_num_hint.Init();
        m_num_current.Init();
        m_num_max.Init();
    }

    protected override void Start() {
        base.Start();
        // The click listener is attached once in Start and is never removed.
        AddButtonEvent();
    }

    private void AddButtonEvent() {
        m_btn_itme.onClick.AddListener(OnClickAchievement);
    }

    private void OnClickAchievement() {
        SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);
        if (m_action_select_data != null) m_action_select_data(m_data);
    }

    public void SetSelectAction(UnityAction<AchievementData> action_select_data) {
        m_action_select_data = action_select_data;
    }

    public void SetData(AchievementData data) {
        m_data = data;
        SetUI();
    }

    private void SetUI() {
        // The type's integer value is the sprite index, so m_array_sprite_title needs one entry
        // per type in enum order. SetNativeSize then resizes the image to that sprite.
        m_img_title.sprite = m_array_sprite_title[(int)m_data.type];
        m_img_title.SetNativeSize();

        m_num_hint.SetNumber(m_data.reward);
        m_num_current.SetNumber(m_data.current);
        m_num_max.SetNumber(m_data.max);
        m_num_clear_count.SetNumber(m_data.clear_count);

        // COMPLETE shows the lock and complete objects and hides the unlock object. CLEAR shows
        // the clear badge, and the clear counter appears only while the state is ENABLE.
        m_obj_unlock.SetActive(m_data.state != ACHIEVEMENT_STATE.COMPLETE);

        m_obj_lock.SetActive(m_data.state == ACHIEVEMENT_STATE.COMPLETE);
        m_obj_complete.gameObject.SetActive(m_data.state == ACHIEVEMENT_STATE.COMPLETE);
        m_obj_clear.gameObject.SetActive(m_data.state == ACHIEVEMENT_STATE.CLEAR);
        m_num_clear_count.gameObject.SetActive(m_data.state == ACHIEVEMENT_STATE.ENABLE);
        // Theme-clear achievements hide the progress block and use the fixed explanation position
        // set below, not the width-based layout.
        m_obj_progress.SetActive(m_data.type != ACHIEVEMENT_TYPE.CLEAR_THEME);

        switch (m_data.type) {
            case ACHIEVEMENT_TYPE.VISIT:
            m_img_explain.sprite = m_array_sprite_explain[(int)m_data.type];
            break;
            case ACHIEVEMENT_TYPE.VIEW_AD:
            m_img_explain.sprite = m_array_sprite_explain[(int)m_data.type];
            break;
            case ACHIEVEMENT_TYPE.GET_STAR:
            m_img_explain.sprite = m_array_sprite_explain[(int)m_data.type];
            break;
            case ACHIEVEMENT_TYPE.CLEAR_THEME:

            switch (m_data.mode) {
            case MODE_TYPE.CLASSIC:
                // Theme numbers are 1-based here, so theme 1 takes index 0 of the mode's sprite
                // array.
                m_img_explain.sprite = m_array_sprite_classic[m_data.theme - 1];
                break;
            case MODE_TYPE.DOUBLE:
                m_img_explain.sprite = m_array_sprite_double[m_data.theme - 1];
                break;
            case MODE_TYPE.TRICK:
                m_img_explain.sprite = m_array_sprite_trick[m_data.theme - 1];
                break;
            }

            m_rect_explain.localPosition = new Vector3(-50f, -35f, 0f);
            break;
        }

        // Runs after the sprite is chosen, so the sizeDelta read in SetTextPosition matches the
        // new sprite.
        m_img_explain.SetNativeSize();

        if (m_data.type != ACHIEVEMENT_TYPE.CLEAR_THEME) {
            SetTextPosition();
        }
    }

    /// <summary>
    /// Centres the explain sprite and the "current/max" block around a -50 offset. For example,
    /// with current 40 wide and max 60 wide, progress_width is 130 and the sprite sits at x=15.
    /// </summary>
    private void SetTextPosition() {
        var current_width = m_num_current.GetTotalWitdh();
        var max_width = m_num_max.GetTotalWitdh();

        var explain_width = m_rect_explain.sizeDelta.x + 5f;
        var progress_width = 30f + current_width + max_width;
        // width_diff pushes the progress block further left when max is wider than current. For
        // example, current 40 and max 60 give a diff of 20, which moves it 10 units left.
        var width_diff = max_width - current_width;

        m_rect_explain.localPosition = new Vector3((progress_width / 2) - 50f, -35f, 0f);
        // Example: an explanation sprite 100 wide gives explain_width 105. With a diff of 20, x is
        // -(125 / 2) - 50 = -112.5.
        m_obj_progress.transform.localPosition = new Vector3(-((explain_width + width_diff) / 2f) - 50f, -35f, 0f);
    }

    [SerializeField]
    public Image m_img_explain;        //업적 설명 sprite
    [SerializeField]
    public RectTransform m_rect_explain;
    [SerializeField]
    public Sprite[] m_array_sprite_explain;    //업적 설명 sprites
    [SerializeField]
    public Sprite[] m_array_sprite_classic;    //업적 설명 sprites
    [SerializeField]
    public Sprite[] m_array_sprite_double;    //업적 설명 sprites
    [SerializeField]
    public Sprite[] m_array_sprite_trick;    //업적 설명 sprites
}
