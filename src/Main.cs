/*
 * Sets up the title screen when the Main scene starts: marks the scene as title, initializes the
 * UI and opens the title view, then initializes the GameManager a frame later, and passes the
 * Escape key to the UI manager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Main : MonoBehaviour
{
    IEnumerator Start()
    {
        Singleton<DataManager>.Instance.SetSceneType(SCENE_TYPE.TITLE);
        MonoSingleTon<UIManager>.Instance.Init();
        MonoSingleTon<UIManager>.Instance.OpenScene(UIManager.SCENE_TYPE.TITLE);
        // The GameManager is initialized one frame after the title UI opens.
        yield return null;

        MonoSingleTon<GameManager>.Instance.Init();
    }
    void Update()
    {
        // On Android the back button arrives as KeyCode.Escape.
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            MonoSingleTon<UIManager>.Instance.IsAndroidBackKey();
        }
    }
}
