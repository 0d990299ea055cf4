/*
 * Boot scene that keeps the screen awake, requests 720×1280 fullscreen, disables multitouch, and
 * loads Intro after waiting two frames.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class InitScene : MonoBehaviour 
{
	void Awake ()
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Screen.SetResolution(720, 1280, true);
		Input.multiTouchEnabled = false;
	}

	IEnumerator Start ()
	{
		yield return null;
		yield return null;

		SceneManager.LoadScene("Intro");
	}
}
