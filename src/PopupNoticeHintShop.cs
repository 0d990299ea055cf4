/*
 * Shows a store notice for hints just rewarded, drawing the reward count as up to three digit
 * sprites beside the player's current hint total. OnEnable moves the hint panel to its start
 * position, makes the light transparent, hides the panel and subscribes to hint-count and language
 * events. The panel is shown and the OK button wired only once the open animation completes. Close
 * removes the button and event listeners. There is no purchase path here.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
public class PopupNoticeHintShop : PopupBase
{
    public Button m_btn_ok;

    public Text m_text_contents_top;
    public Text m_text_contents_bottom;

    public ImageNumber m_num_current_hint;

    public GameObject m_obj_hint;
    public Transform m_trans_hint;
    public Image m_img_light;
    public Image[] m_array_img_hint_count;
    public Sprite[] m_array_sprite_num;

    /// <summary>
    /// False from enable until the open animation completes, and again once Close runs, so the back
    /// key is ignored during either animation.
    /// </summary>
    bool isBackKeyEnable = false;

    public override void AndroidBackKey()
    {
        if (isBackKeyEnable == false) return;

        base.AndroidBackKey();

        Close();
    }

    protected override void Awake()
    {
        base.Awake();
        m_num_current_hint.Init();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        isBackKeyEnable = false;

        //-------------------------------------------------
        // DataManager
        //-------------------------------------------------
        Singleton<DataManager>.Instance.m_event_hint_count.AddListener(SetUIHint);
        Singleton<DataManager>.Instance.m_event_change_language.AddListener(SetLanguage);

        // Every enable resets the panel to x 700 and the light to zero alpha. The panel itself
        // stays inactive until OnCompleteOpenAnimation turns it on.
        m_trans_hint.localPosition = new Vector3(700, 0.0f, 0.0f);
        m_img_light.color = new Color(1, 1, 1, 0);

        m_obj_hint.SetActive(false);

        // The starting total is read directly; later changes arrive through SetUIHint.
        m_num_current_hint.SetNumber(Singleton<DataManager>.Instance.m_hint_count);
        SetUI();

        SetLanguage();
    }
    public override void OnCompleteOpenAnimation()
    {
        base.OnCompleteOpenAnimation();

        m_obj_hint.SetActive(true);

        AddButtonEvent();

        isBackKeyEnable = true;
    }
    public override void Close()
    {
        base.Close();
        isBackKeyEnable = false;

        MonoSingleTon<UIManager>.Instance.ClosePopup(this);

        RemoveButtonEvent();
        //-------------------------------------------------
        // DataManager
        //-------------------------------------------------
        Singleton<DataManager>.Instance.m_event_hint_count.RemoveListener(SetUIHint);
        Singleton<DataManager>.Instance.m_event_change_language.RemoveListener(SetLanguage);
    }

    void AddButtonEvent()
    {
        m_btn_ok.onClick.AddListener(OnClickOK);
    }
    void RemoveButtonEvent()
    {
        m_btn_ok.onClick.RemoveListener(OnClickOK);
    }
    void OnClickOK()
    {
        SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);
        Close();
    }

    void SetUI()
    {
        // Splits the reward count into decimal digits: 125 gives 1, 2, 5; 40 gives 0, 4, 0; and 7
        // gives 0, 0, 7. m_array_sprite_num is indexed by digit value.
        int hundred = Singleton<DataManager>.Instance.m_reward_hint_count / 100;
        int ten = Singleton<DataManager>.Instance.m_reward_hint_count / 10 % 10;
        int digit = Singleton<DataManager>.Instance.m_reward_hint_count % 10;

        // Leading zeros are dropped. Three images show when the hundreds digit is non-zero, two
        // when only the tens digit is, and one otherwise. So 40 shows "4" "0", and 0 shows a
        // single "0".
        if (hundred != 0)
        {
            m_array_img_hint_count[0].sprite = m_array_sprite_num[hundred];
            m_array_img_hint_count[1].sprite = m_array_sprite_num[ten];
            m_array_img_hint_count[2].sprite = m_array_sprite_num[digit];

            m_array_img_hint_count[0].gameObject.SetActive(true);
            m_array_img_hint_count[1].gameObject.SetActive(true);
            m_array_img_hint_count[2].gameObject.SetActive(true);
        }
        else if (hundred == 0 && ten != 0)
        {
            m_array_img_hint_count[0].sprite = m_array_sprite_num[ten];
            m_array_img_hint_count[1].sprite = m_array_sprite_num[digit];

            m_array_img_hint_count[0].gameObject.SetActive(true);
            m_array_img_hint_count[1].gameObject.SetActive(true);
            m_array_img_hint_count[2].gameObject.SetActive(false);
        }
        else
        {
            m_array_img_hint_count[0].sprite = m_array_sprite_num[digit];
            m_array_img_hint_count[0].gameObject.SetActive(true);
            m_array_img_hint_count[1].gameObject.SetActive(false);
            m_array_img_hint_count[2].gameObject.SetActive(false);
        }
    }

    void SetLanguage()
    {
        m_text_contents_top.text = Singleton<TranslateManager>.Instance.GetLanguageText("Sub_Store_pop up_Sample_1");

        // A reward of exactly 2 selects a different bottom text key; every other count uses the
        // store text.
        if(Singleton<DataManager>.Instance.m_reward_hint_count == 2)
        {
            m_text_contents_bottom.text = string.Format("<color=#f4fc1f>{0}</color>", Singleton<TranslateManager>.Instance.GetLanguageText("In Game_Reward_Sample_2"));
        }
        else
        {
            m_text_contents_bottom.text = string.Format("<color=#f4fc1f>{0}</color>", Singleton<TranslateManager>.Instance.GetLanguageText("Sub_Store_pop up_Sample_2"));
        }
    }

    void SetUIHint(int hint_count)
    {
        m_num_current_hint.SetNumber(hint_count);

        // The sound plays on each hint-count event while the popup is open, but not for the
        // starting value set in OnEnable.
        SoundManager.Instance.PlayEffectSound(SoundManager.SOUND_EFFECT_TYPE.HINT_GET);
    }
}
