/*
 * Logs stage and hint events twice, once through Firebase Analytics and once as a Unity Analytics
 * custom event. Both use the same event name and a single parameter. For stage events the
 * parameter name encodes the selected mode, theme and stage read from DataManager. The value is a
 * fixed word, the clear time or the hint count.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using Firebase.Analytics;

public class FirebaseAnayliticsManager : Singleton<FirebaseAnayliticsManager>
{
    public void SendStartStage()
    {
        FirebaseAnalytics.LogEvent("Start_Stage", getAnalyticParamName(), "start");
        Analytics.CustomEvent("Start_Stage", new Dictionary<string, object>
            {
                {getAnalyticParamName(), "start" },
            });
    }

    public void SendClearStage()
    {
        FirebaseAnalytics.LogEvent("Clear_Stage", getAnalyticParamName(), "clear");
        Analytics.CustomEvent("Clear_Stage", new Dictionary<string, object>
            {
                {getAnalyticParamName(), "clear" },
            });
    }

    public void SendClearTime(int time)
    {
        FirebaseAnalytics.LogEvent("Clear_Time", getAnalyticParamName(), time);
        Analytics.CustomEvent("Clear_Time", new Dictionary<string, object>
            {
                {getAnalyticParamName(), time },
            });
    }

    public void SendUseHint(int hint_count)
    {
        FirebaseAnalytics.LogEvent("Use_Hint", getAnalyticParamName(), hint_count);
        Analytics.CustomEvent("Use_Hint", new Dictionary<string, object>
            {
                {getAnalyticParamName(), hint_count},
            });
    }

    public void SendGetHint(AnalyticsManager.GET_HINT_PLACE hint_place, int count)
    {
        // Hint gains use the place's enum name as the parameter name instead of the stage code.
        FirebaseAnalytics.LogEvent("Get_Hint", hint_place.ToString(), count);
        Analytics.CustomEvent("Get_Hint", new Dictionary<string, object>
            {
                {hint_place.ToString(), count },
            });
    }

    string getAnalyticParamName()
    {
        string mode_letter = string.Empty;

        // Modes other than the three listed leave the letter empty, so the code then starts with
        // the theme digits.
        switch (Singleton<DataManager>.Instance.stage.m_selected_mode)
        {
            case MODE_TYPE.CLASSIC: { mode_letter = "A"; } break;
            case MODE_TYPE.DOUBLE: { mode_letter = "B"; } break;
            case MODE_TYPE.TRICK: { mode_letter = "C"; } break;
        }

        // The theme is padded to two digits and the stage to three. For example, CLASSIC, theme 3,
        // stage 7 gives "A03007".
        return string.Format("{0}{1:D2}{2:D3}",
            mode_letter,
            Singleton<DataManager>.Instance.stage.m_selected_theme_index,
            Singleton<DataManager>.Instance.stage.m_selected_stage_index
        );
    }
}
