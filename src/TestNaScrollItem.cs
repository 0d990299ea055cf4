/*
 * Scroll row for TestNaScroll that shows its data index as text.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TestNaScrollItem : GalvaTor.Custom_Scrollrect_Item
{
    public Text m_text;

    public void SetData(int index)
    {
        m_text.text = index.ToString();
    }
}
