/// <summary>
/// Holds one mode's unlock flag and its themes. Theme lookups match the theme's index field rather
/// than its position and return null when none matches. The last-clear query returns the first
/// uncleared theme's slot, or the final slot if all are cleared, and the effect query returns -1
/// when no theme is flagged. The unlock cost comes from the theme with index 1.
/// </summary>
public class GameModeData
{
    public MODE_TYPE mode;
    public bool isOpen;
    public GameThemeData[] themes;


    public GameModeData() { }

    public GameModeData(MODE_TYPE mode)
    {
        this.mode = mode;
    }

    public GameThemeData GetThemeByIndex(int theme_index)
    {
        int l = themes.Length;
        for (int i = 0; i < l; i++)
        {
            if (themes[i].index == theme_index)
            {
                return themes[i];
            }
        }
        return null;
    }

    public int GetClearThemeCount()
    {
        int count = 0;
        int l = themes.Length;
        for (int i = 0; i < l; i++)
        {
            if (themes[i].save_data.isClear == true)
            {
                count++;
            }
        }
        return count;
    }

    public int GetLastClearThemeArrayIndex()
    {
        int l = themes.Length;
        for (int i = 0; i < l; i++)
        {
            if (themes[i].save_data.isClear == false)
            {
                return i;
            }
        }
        return themes.Length - 1;
    }

    public int GetShowEffectClearThemeIndex()
    {
        int l = themes.Length;
        for (int i = 0; i < l; i++)
        {
            if (themes[i].show_clear_effect == true)
            {
                return i;
            }
        }
        return -1;
    }

    public int GetOpenStarCount()
    {
        return GetThemeByIndex(1).open;
    }
}
