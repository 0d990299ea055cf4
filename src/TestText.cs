/*
 * Mirrors DataManager's hint count into a UI Text: a listener on m_event_hint_count writes each
 * new value. Setting test to true adds one hint on the next frame and clears the flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestText : MonoBehaviour {

    public Text m_text;
    public bool test;

    /// <summary>
    /// The lambda is kept in a field so OnDestroy can pass the same delegate instance to
    /// RemoveListener.
    /// </summary>
    UnityEngine.Events.UnityAction<int> m_action_hint_count;

    void Start()
    {
        if(m_text == null)
        {
            // Falls back to a Text on the same GameObject when none is assigned.
            m_text = GetComponent<Text>();
        }

        // The listener is removed again when this object is destroyed.
        Singleton<DataManager>.Instance.m_event_hint_count.AddListener(m_action_hint_count = (hint) =>
         {
             m_text.text = hint.ToString();
         });

    }

    void OnDestroy()
    {
        Singleton<DataManager>.Instance.m_event_hint_count.RemoveListener(m_action_hint_count);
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
