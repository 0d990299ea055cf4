/*
 * Plain theme description: index, theme string, info text and an open value.
 */
using UnityEngine;

public class TableThemeInfo
{
    public int index;
    public string theme;
    public string info;
    public int open;
}
