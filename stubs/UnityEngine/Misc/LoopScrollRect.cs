// Stand-in for LoopScrollRect (the third-party recycling list, global namespace as the game names it): RefreshCells
// makes one cell per index under content from the prefab at Resources/<prefabName> and sends each cell
// ScrollCellIndex(index); ClearCells removes them. Scrolling values are kept; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class LoopScrollRect : MonoBehaviour
{
    /// <summary>Resources path of the cell prefab (a scene value; a view file beside the scene sets it).</summary>
    public string prefabName;
    public RectTransform content;
    public int totalCount;
    public Vector2 velocity { get; set; }
    public float verticalNormalizedPosition { get; set; }

    readonly List<GameObject> m_cells = new List<GameObject>();

    public void RefreshCells()
    {
        m_cells.RemoveAll(c => c == null);
        while (m_cells.Count > Mathf.Max(totalCount, 0)) { Destroy(m_cells[m_cells.Count - 1]); m_cells.RemoveAt(m_cells.Count - 1); }
        if (m_cells.Count < totalCount)
        {
            GameObject prefab = string.IsNullOrEmpty(prefabName) ? null : Resources.Load<GameObject>(prefabName);
            if (prefab == null) { Debug.LogError("LoopScrollRect " + name + ": no cell prefab '" + prefabName + "'"); return; }
            Transform parent = content != null ? content : transform;
            while (m_cells.Count < totalCount)
            {
                GameObject cell = Instantiate(prefab, parent);
                cell.transform.localPosition = new Vector3(0f, -m_cells.Count * ((RectTransform)cell.transform).sizeDelta.y, 0f);
                m_cells.Add(cell);
            }
        }
        for (int i = 0; i < m_cells.Count; i++) m_cells[i].SendMessage("ScrollCellIndex", i);
    }

    public void ClearCells()
    {
        foreach (GameObject cell in m_cells) if (cell != null) Destroy(cell);
        m_cells.Clear();
        totalCount = 0;
    }
}
