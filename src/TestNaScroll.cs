/*
 * Test data source for a GalvaTor Custom_Scrollrect. It fills a list with 0 to 99 and serves rows
 * of fixed height that show their data index. Setting the move flag jumps the scroller straight to
 * the chosen index.
 */
using System.Collections.Generic;
using UnityEngine;

public class TestNaScroll : MonoBehaviour, GalvaTor.ICustom_Scrollrect
{
    public TestNaScrollItem m_scrollItem;
    public GalvaTor.Custom_Scrollrect rect;
    public bool move;
    public int index;
    
    public List<int> m_list_int = new List<int>();

    public int Custom_Scrollrect_GetItemCount(GalvaTor.Custom_Scrollrect scroller)
    {
        return m_list_int.Count;
    }

    public float Custom_Scrollrect_GetItemSize(GalvaTor.Custom_Scrollrect scroller, int dataIndex)
    {
        // Every row has the same 105-unit size, whatever its index.
        return 105f;
    }

    public GalvaTor.Custom_Scrollrect_Item GetItem(GalvaTor.Custom_Scrollrect scroller, int dataIndex, int cellIndex)
    {
        TestNaScrollItem item_scrollItem = scroller.Add_Item(m_scrollItem) as TestNaScrollItem;
        item_scrollItem.SetData(dataIndex);

        return item_scrollItem;
    }

    // Use this for initialization
    void Start()
    {
        for (int i = 0; i < 100; i++)
        {
            m_list_int.Add(i);
        }

        // Registers this object as the scroller's controller before ReloadData, so the reload can
        // ask it for rows.
        rect.Set_Controller(this, false);

        rect.ReloadData();
    }

    // Update is called once per frame
    void Update()
    {
        if (move)
        {
            move = false;
            rect.JumpToDataIndex(index, true, GalvaTor.Define.TweenType.immediate, 0, null);
        }
    }
}
