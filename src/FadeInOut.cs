/*
 * Runs a black fade on img_fade. Alpha rises from 0 to 1 over fadetime seconds, then the fade-in
 * callback runs. After one more frame, alpha falls back to 0 over the same time, the fade-out
 * callback runs, and the object deactivates itself.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class FadeInOut : MonoBehaviour {
    public Image img_fade;

    public void ShowFadeInOut(float fadetime, UnityEngine.Events.UnityAction onCompleteFadeIn, UnityEngine.Events.UnityAction onCompleteFadeOut)
    {
        gameObject.SetActive(true);
        StartCoroutine(PlayFadeInOut(fadetime, onCompleteFadeIn, onCompleteFadeOut));
    }

    IEnumerator PlayFadeInOut(float fadetime, UnityEngine.Events.UnityAction onCompleteFadeIn, UnityEngine.Events.UnityAction onCompleteFadeOut)
    {
        float time = 0;
        while (time < 1f)
        {
            // Each frame adds deltaTime/fadetime. For example, fadetime 0.5 with 0.02 s frames
            // adds 0.04 per frame, so alpha reaches 1 after about 25 frames.
            time += (Time.deltaTime / fadetime);
            img_fade.color = new Color(0, 0, 0, time);
            yield return null;
        }

        if (onCompleteFadeIn != null)
        {
            onCompleteFadeIn();
        }
        yield return null;
        while (time > 0f)
        {
            time -= (Time.deltaTime / fadetime);
            img_fade.color = new Color(0, 0, 0, time);
            yield return null;
        }

        if (onCompleteFadeOut != null)
        {
            onCompleteFadeOut();
        }

        this.gameObject.SetActive(false);
    }
}
