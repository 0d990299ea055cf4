using UnityEngine;

public class TableInApp
{
    public int index;
    public string id;
    public int hint;
    /// <summary>
    /// Kept apart from hint; the shown code does not add the two together.
    /// </summary>
    public int benefit_hint;
    public int price;
    public bool isBest;
    public string localized_price;
}
