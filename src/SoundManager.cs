/*
 * Plays background music and sound effects through AudioSources assigned in the scene, gated by
 * DataManager's sound settings. Instance finds an existing SoundManager or creates one on a new
 * GameObject. Init subscribes BGMOnOff to the sound on/off event and applies the setting at once,
 * muting the BGM source rather than stopping it. Effect and UI calls return early when SFX is off.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour {
    public enum SOUND_BGM_TYPE {
        BGM,
        RESULT
    }

    public enum SOUND_EFFECT_TYPE {
        BLOCK_SELECT,
        BLOCK_PUT_FAIL,
        BLOCK_PUT_MAP,
        BLOCK_RESET,
        BLOCK_CLEAR_EFFECT,
        CLEAR_POPUP,
        HINT_USE,
        HINT_GET,
        OPEN_MODE_THEME,
        CAST_DICE,
        THEME_CLEAR
    }

    public enum SOUND_UI_TYPE
    {
        NONE,
        OK,
        CANCEL
    }

    private static SoundManager instance;
    public static SoundManager Instance {
        get {
            // The null check uses Unity's equality, so a destroyed instance also triggers a fresh
            // lookup.
            if (instance == null) {
                instance = FindObjectOfType<SoundManager>();
                if (instance == null) {
                    var obj = new GameObject("SoundManager");
                    instance = obj.AddComponent<SoundManager>();
                }
            }

            return instance;
        }
    }

    public AudioSource source_bgm;
    public AudioSource m_source_button;

    public AudioSource[] m_array_source_clear_effect_block;

    public AudioSource m_source_block_select;
    public AudioSource m_source_block_put_failed;
    public AudioSource m_source_block_put_map;
    public AudioSource m_source_block_reset;
    public AudioSource m_source_popup_clear;

    public AudioSource m_source_hint_use;
    public AudioSource m_source_hint_get;

    public AudioSource m_source_open_mode_theme;
    public AudioSource m_source_cast_dice;
    public AudioSource m_source_theme_clear;

    /// <summary>
    /// Next slot of m_array_source_clear_effect_block to play; each BLOCK_CLEAR_EFFECT advances it
    /// and wraps it back to 0.
    /// </summary>
    public int m_block_clear_effect_index { get; set; }

    // Use this for initialization
    void Start () {
        Init();
    }

    public void Init () {
        Singleton<DataManager>.Instance.m_event_change_sound_onoff.AddListener(BGMOnOff);
        BGMOnOff();
    }

    void BGMOnOff()
    {
        source_bgm.mute = !Singleton<DataManager>.Instance.isBGM_ON;
    }

    /// <summary>
    /// type is ignored, so every UI sound plays the single button source.
    /// </summary>
    public void PlayUISound(SOUND_UI_TYPE type)
    {
        if (Singleton<DataManager>.Instance.isSFX_ON == false)
            return;

        m_source_button.Play();
    }

    public void PlayEffectSound(SOUND_EFFECT_TYPE type)
    {
        if (Singleton<DataManager>.Instance.isSFX_ON == false)
            return;

        switch (type)
        {
            case SOUND_EFFECT_TYPE.BLOCK_SELECT: m_source_block_select.Play(); break;
            case SOUND_EFFECT_TYPE.BLOCK_PUT_FAIL: m_source_block_put_failed.Play(); break;
            case SOUND_EFFECT_TYPE.BLOCK_PUT_MAP: m_source_block_put_map.Play(); break;
            case SOUND_EFFECT_TYPE.BLOCK_RESET: m_source_block_reset.Play(); break;
            case SOUND_EFFECT_TYPE.BLOCK_CLEAR_EFFECT:
                // Rotating through separate sources lets rapid clear sounds overlap instead of
                // restarting one source; with three sources the index goes 0, 1, 2, 0.
                m_array_source_clear_effect_block[m_block_clear_effect_index].Play();
                ++m_block_clear_effect_index;
                if (m_block_clear_effect_index > m_array_source_clear_effect_block.Length - 1)
                {
                    m_block_clear_effect_index = 0;
                }
                break;
            case SOUND_EFFECT_TYPE.CLEAR_POPUP: m_source_popup_clear.Play(); break;
            case SOUND_EFFECT_TYPE.HINT_USE: m_source_hint_use.Play(); break;
            case SOUND_EFFECT_TYPE.HINT_GET: m_source_hint_get.Play(); break;
            case SOUND_EFFECT_TYPE.OPEN_MODE_THEME: m_source_open_mode_theme.Play(); break;
            case SOUND_EFFECT_TYPE.CAST_DICE: m_source_cast_dice.Play(); break;
            case SOUND_EFFECT_TYPE.THEME_CLEAR: m_source_theme_clear.Play(); break;
            default: break;
        }
    }
}
