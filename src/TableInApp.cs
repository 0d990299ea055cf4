using UnityEngine;

public class TableInApp
{
    public int index;
    public string id;
    public int hint;
    /// <summary>
    /// Extra hints on top of hint; a purchase grants hint + benefit_hint.
    /// </summary>
    public int benefit_hint;
    public int price;
    public bool isBest;
    public string localized_price;
}
