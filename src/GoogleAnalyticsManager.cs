/*
 * Sends game events to the Google Analytics v4 plugin through one analytics object taken in Init.
 * Init must therefore come before any send, and Release ends the session and disposes that object.
 * Each event carries a name, two text fields and a number. Stage events use a mode-and-theme code
 * and the three-digit stage number as the text fields. Quits are split into a normal termination
 * and forced terminations tagged with the shop or the scene.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class GoogleAnalyticsManager : Singleton<GoogleAnalyticsManager>
{
    GoogleAnalyticsV4 analytics;

    public void Init()
    {
        analytics = GoogleAnalyticsV4.instance;
    }

    public void OnPuase(bool isPuase)
    {

    }

    public void Release()
    {
        analytics.StopSession();
        analytics.Dispose();
    }

    public void SendStartStage()
    {
        // With CLASSIC, theme 3, stage 7, this logs "CLASSIC03" and "007" with value 0.
        analytics.LogEvent("Start_Stage", getAnalyticParamName(),
            string.Format("{0:D3}", Singleton<DataManager>.Instance.stage.m_selected_stage_index), 0);
    }

    public void SendClearStage()
    {
        analytics.LogEvent("Clear_Stage", getAnalyticParamName(),
            string.Format("{0:D3}", Singleton<DataManager>.Instance.stage.m_selected_stage_index), 0);
    }

    public void SendClearTime(int time)
    {
        analytics.LogEvent("Clear_Time", getAnalyticParamName(),
            string.Format("{0:D3}", Singleton<DataManager>.Instance.stage.m_selected_stage_index), time);
    }

    public void SendUseHint(int hint_count)
    {
        analytics.LogEvent("Use_Hint", getAnalyticParamName(),
            string.Format("{0:D3}", Singleton<DataManager>.Instance.stage.m_selected_stage_index), hint_count);
    }

    public void SendGetHint(AnalyticsManager.GET_HINT_PLACE hint_place, int count)
    {
        analytics.LogEvent("Get_Hint",
            hint_place.ToString(), string.Empty, count);
    }

    public void SendPurchase(Product product)
    {
        // Logs the product as a transaction under the store name "Hint Store". It carries the
        // localized price as the amount, zero for the next two amounts and the product's ISO
        // currency code.
        analytics.LogTransaction(
            product.transactionID,
            "Hint Store",
            (double)product.metadata.localizedPrice,
            0.0,
            0.0,
            product.metadata.isoCurrencyCode);
    }

    public void SendQuestTheme(MODE_TYPE mode, int theme_index)
    {
        analytics.LogEvent("Quest_Theme",
            string.Format("{0}{1:D2}", mode, theme_index),
            string.Empty, 0);
    }

    public void SendQuestStar(int count)
    {
        // Reports the count multiplied by 50, padded to four digits. A count of 3 logs "0150".
        analytics.LogEvent("Quest_Star",
            string.Format("{0:D4}", count * 50),
            string.Empty, 0);
    }

    public void SendUseStar(MODE_TYPE mode, int theme_index)
    {
        // A theme index of -1 logs just the mode name instead of a mode-and-theme code.
        if (theme_index == -1)
        {
            analytics.LogEvent("Use_Star",
            mode.ToString(),
            string.Empty, 0);
        }
        else
        {
            analytics.LogEvent("Use_Star",
            string.Format("{0}{1:D2}", mode, theme_index),
            string.Empty, 0);
        }
    }

    public void SendViewScene(ANALYTICS_SCENE_TYPE scene)
    {
        analytics.LogEvent("View",
            scene.ToString(),
            string.Empty, 0);
    }

    public void SendQuitScene(bool isnormal)
    {
        analytics.LogEvent("Normal_Termination",
            "NONE",
            string.Empty, 0);
    }

    public void SendQuitScene(bool isnormal, bool isShop)
    {
        analytics.LogEvent("Forced_Termination",
            "SHOP",
            string.Empty, 0);
    }

    public void SendQuitScene(bool isnormal, SCENE_TYPE type)
    {
        string param_str = string.Empty;

        // Only the theme list, stage list and in-game scenes add detail. Any other scene sends an
        // empty second field.
        switch (type)
        {
            case SCENE_TYPE.THEME_LIST: { param_str = Singleton<DataManager>.Instance.stage.m_selected_mode.ToString(); } break;
            case SCENE_TYPE.STAGE_LIST: { param_str = getAnalyticParamName(); } break;
            case SCENE_TYPE.INGAME: { param_str = getAnalyticParamName(); } break;
        }

        analytics.LogEvent("Forced_Termination",
            type.ToString(),
            param_str, 0);
    }

    string getAnalyticParamName()
    {
        return string.Format("{0}{1:D2}",
            Singleton<DataManager>.Instance.stage.m_selected_mode.ToString(),
            Singleton<DataManager>.Instance.stage.m_selected_theme_index);
    }
}
