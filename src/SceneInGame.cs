/*
 * Lets the Android back key open the pause popup only during play in the in-game scene, and never
 * while the tutorial runs.
 */
using UnityEngine;

public class SceneInGame : SceneBase
{
    public override void AndroidBackKey()
    {
        if (Singleton<DataManager>.Instance.m_is_tutorial)
            return;
        if (Singleton<DataManager>.Instance.m_scene_type != SCENE_TYPE.INGAME)
            return;
        if (Singleton<DataManager>.Instance.m_game_state != GAME_STATE.PLAY)
            return;

        base.AndroidBackKey();

        MonoSingleTon<UIManager>.Instance.OpenPopup(UIManager.POPUP_TYPE.POPUP_PAUSE);
    }
}
