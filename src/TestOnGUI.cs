/*
 * Draws a vertical column of immediate-mode test buttons on every GUI pass, each 200 px wide and a
 * tenth of the screen height. They call Login, Logout, ShowAchievement and Init on the GPGSManager
 * singleton, start an analytics coroutine, or send an Android share intent. Sharing builds an
 * ACTION_SEND intent through Unity's Java bridge and starts it from Unity's current activity. The
 * image variant first writes the texture as a PNG under persistent storage.
 */
using UnityEngine;



public class TestOnGUI : MonoBehaviour {

    void OnGUI()
    {
        // GUILayout.Button returns true only on the GUI pass that handles the click, so each block
        // runs once per press. Buttons stack in call order.
        if (GUILayout.Button("ASDASDSAD", 
            GUILayout.Width(200),               // 너비 지정!!
            GUILayout.Height(Screen.height/10)  // 높이 지정!!
            ))
        {
            GPGSManager.Instance.Login();
        }

        if( GUILayout.Button("ASDASDSAD", GUILayout.Width(200), // 너비 지정!!
             GUILayout.Height(Screen.height/10)// 높이 지정!!
        ))
        {
            GPGSManager.Instance.Logout();
        }

        if (GUILayout.Button("ASDASDSAD", GUILayout.Width(200),// 너비 지정!!
             GUILayout.Height(Screen.height / 10)// 높이 지정!!
        ))
        {

        }

        if (GUILayout.Button("ASDASDSAD", GUILayout.Width(200),// 너비 지정!!
             GUILayout.Height(Screen.height / 10)// 높이 지정!!
        ))
        {
            GPGSManager.Instance.ShowAchievement();
        }

        if (GUILayout.Button("ASDASDSAD", GUILayout.Width(200),// 너비 지정!!
             GUILayout.Height(Screen.height / 10)// 높이 지정!!
        ))
        {
            GPGSManager.Instance.Init();
        }

        if (GUILayout.Button("Analytics", GUILayout.Width(200),// 너비 지정!!
             GUILayout.Height(Screen.height / 10)// 높이 지정!!
        ))
        {
            // The coroutine from a fresh TestCode instance is driven by this component, so it runs
            // only while this object stays active.
            TestCode tc = new TestCode();
            StartCoroutine(tc.TestSendUnityAnalytics());
        }


        if (GUILayout.Button("Share", GUILayout.Width(200),// 너비 지정!!
             GUILayout.Height(Screen.height / 10)// 높이 지정!!
        ))
        {
            shareText("제목이당", "내용이당");
        }





    }

    /// <summary>
    /// Both share paths create Android Java classes, which exist only in an Android player.
    /// </summary>
    public void shareText(string title, string text)
    {
        ShareAndroidText(title,text);
    }

    public void shareImageWithText(string title, string text, Texture2D _textureShareImage)
    {
        // EncodeToPNG needs a texture readable from script. The same file name is overwritten on
        // every share.
        byte[] dataToSave = _textureShareImage.EncodeToPNG();

        string destination = Application.persistentDataPath + "/ShareImage.png";

        System.IO.File.WriteAllBytes(destination, dataToSave);

        ShareAndroidImageWithText(destination, title, text, _textureShareImage);
    }

    void ShareAndroidText(string title, string text)
    {
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");

        // Each Intent setter returns the intent itself, hence the AndroidJavaObject type argument;
        // the returned values are discarded.
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("setType", "text/plain");
        // The title goes under both the subject and title extras, so a receiver reading either one
        // gets it.
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), title);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TITLE"), title);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), text);
        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        // The intent must be started from an Android activity; Unity's running one comes from
        // UnityPlayer's static field.
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");

        currentActivity.Call("startActivity", intentObject);
    }

    void ShareAndroidImageWithText(string path, string title, string text,Texture2D _textureShareImage)
    {
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("setType", "image/*");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), title);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TITLE"), title);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), text);
                
        AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
        AndroidJavaObject fileObject = new AndroidJavaObject("java.io.File", path);
        // Uri.fromFile turns the absolute path written by shareImageWithText into a file URI.
        AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("fromFile", fileObject);

        bool fileExist = fileObject.Call<bool>("exists");
        Debug.Log("[GeneralShare] File exist : " + fileExist);
        Debug.Log("[GeneralShare] file path : " + uriObject.Call<string>("getPath"));
        // If the file is missing, the intent is still sent, carrying only subject, title and text.
        if (fileExist)
        {
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
        }

        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");

        currentActivity.Call("startActivity", intentObject);
    }


}
