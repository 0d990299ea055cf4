/*
 * Renders one stage button in the stage grid and starts that stage when it is tapped. SetData
 * stores the stage's save data and derives the background sprite, lock and star markers, index
 * number and twinkle from its isOpen and isClear flags. A tap on an open stage sets the game type
 * to NORMAL, selects the stage and fades into the in-game scene, where StartGame is called. The
 * click listener is added in OnEnable and removed in OnDisable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Assertions;

public class StageItem : MonoBehaviour
{

    [SerializeField]
    public GameObject m_obj_twinkle;
    [SerializeField]
    public Button m_btn_stage;
    [SerializeField]
    public GameObject m_obj_star;  //star UI
    [SerializeField]
    public GameObject m_obj_lock; //lock UI

    [SerializeField]
    public ImageNumber m_num_stage_index;    //스테이지

    [SerializeField]
    public Image m_img_back;   //배경 이미지(lock, open, clear)
    [SerializeField]
    public Sprite[] m_array_sprite_back;  //stage state배경

    private StageSaveData m_stage_data;

    private void Awake() {
        m_num_stage_index.Init();
    }

    private void OnEnable() {
        AddButtonEvent();
    }

    private void OnDisable() {
        RemoveButtonEvent();
    }

    private void AddButtonEvent() {
        m_btn_stage.onClick.AddListener(OnClickStage);
    }

    private void RemoveButtonEvent() {
        m_btn_stage.onClick.RemoveListener(OnClickStage);
    }

    private void OnClickStage() {
        SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);

        // The sound plays before the open check, and a locked stage stops here without changing
        // any selection.
        if (!m_stage_data.isOpen) { return; } //미오픈
        Singleton<DataManager>.Instance.SetGameType(GAME_TYPE.NORMAL);//현재 게임 타입 노멀로 적용
        Singleton<DataManager>.Instance.stage.SetSelectedStage(m_stage_data.index);

        Singleton<DataManager>.Instance.SetSceneType(SCENE_TYPE.FADING);

        MonoSingleTon<UIManager>.Instance.ShowFadeInOut(0.5f, () => {
            MonoSingleTon<UIManager>.Instance.CloseScene(UIManager.SCENE_TYPE.STAGE_LIST);
            MonoSingleTon<UIManager>.Instance.OpenScene(UIManager.SCENE_TYPE.INGAME);

            Singleton<DataManager>.Instance.SetSceneType(SCENE_TYPE.INGAME);

            MonoSingleTon<GameManager>.Instance.StartGame();
        }, null);
    }

    public void SetData(StageSaveData stage_data) {
        m_stage_data = stage_data;
        // Disabling the Button component on locked stages blocks their clicks, on top of the
        // isOpen check in OnClickStage.
        m_btn_stage.enabled = stage_data.isOpen;
        m_img_back.sprite = GetStageBackSprite();
        m_num_stage_index.SetNumber(m_stage_data.index);
        m_obj_star.SetActive(stage_data.isClear);
        m_obj_lock.SetActive(!stage_data.isOpen);
        m_num_stage_index.gameObject.SetActive(stage_data.isOpen);
        // The twinkle marks stages that are open but not yet cleared.
        m_obj_twinkle.SetActive(stage_data.isOpen && !stage_data.isClear);
    }

    private Sprite GetStageBackSprite() {
        // Background index 0 is used for locked stages, 1 for open but uncleared stages, and 2 for
        // cleared ones.
        if (!m_stage_data.isOpen) {
            return m_array_sprite_back[0];     //lock
        }
        else if (m_stage_data.isOpen && !m_stage_data.isClear) {
            return m_array_sprite_back[1];
        }
        else if (m_stage_data.isOpen && m_stage_data.isClear) {
            return m_array_sprite_back[2];
        }
        return null;
    }
}
