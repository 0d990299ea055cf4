/*
 * One row of the mode list. ScrollCellIndex binds it to a mode from the stage data and shows the
 * mode enum's name. A tap stores that mode as selected and switches from the title scene to the
 * theme list.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ScrollModeItem : MonoBehaviour
{
    [SerializeField]
    public Button m_btn_mode;
    [SerializeField]
    public Text m_text_name;

    private GameModeData m_mode_data;

    private void Start() {
        AddButtonEvent();
    }

    private void AddButtonEvent() {
        m_btn_mode.onClick.AddListener(OnClickMode);
    }


    private void OnClickMode() {
        Singleton<DataManager>.Instance.stage.SetSelectedMode(m_mode_data.mode);

        MonoSingleTon<UIManager>.Instance.CloseScene(UIManager.SCENE_TYPE.TITLE);
        MonoSingleTon<UIManager>.Instance.OpenScene(UIManager.SCENE_TYPE.THEME_LIST);

        Singleton<DataManager>.Instance.SetSceneType(SCENE_TYPE.THEME_LIST);
    }

    private void ScrollCellIndex(int idx) {
        m_mode_data = Singleton<DataManager>.Instance.stage.m_mode_data[idx];
        m_text_name.text = m_mode_data.mode.ToString();
    }
}
