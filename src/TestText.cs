using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the hint count from the DataManager event; ticking test in the inspector adds one hint.
/// </summary>
public class TestText : MonoBehaviour {

    public Text m_text;
    public bool test;


    void Start()
    {
        if(m_text == null)
        {
            m_text = GetComponent<Text>();
        }

        // The listener is never removed, so it stays on the event after this object is destroyed.
        Singleton<DataManager>.Instance.m_event_hint_count.AddListener((hint) =>
         {
             m_text.text = hint.ToString();
         });

    }

    void Update()
    {
        if( test)
        {
            test = false;
            Singleton<DataManager>.Instance.AddHintCount(1);
        }
    }
}
