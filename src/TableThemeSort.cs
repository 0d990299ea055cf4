/*
 * Keeps a theme's sort order; SetThemeIndex stores theme modulo 100, so a theme of 203 gives 3.
 */
using UnityEngine;

public class TableThemeSort
{
    public int theme;
    public int order;
    public int theme_index;

    public void SetThemeIndex()
    {
        theme_index = theme % 100;
    }
}
