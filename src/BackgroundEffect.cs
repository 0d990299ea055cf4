/*
 * Randomizes this object's local x between -250 and 251 and reuses that as the tween's completion
 * callback. The tween starts after a random delay of 0–10 seconds.
 */
using UnityEngine;
using System.Collections;

public class BackgroundEffect : MonoBehaviour {

    public TweenPosition m_tween_posi;
	
	IEnumerator Start()
    {
        OnCompleteTween();
        m_tween_posi.m_action_complete = OnCompleteTween;
        yield return new WaitForSeconds(Random.Range(0f, 10f));
        m_tween_posi.Play();
    }

    void OnCompleteTween()
    {
        this.transform.localPosition = new Vector3(Random.Range(-250f, 251f), 0f, 0f);
    }
}
