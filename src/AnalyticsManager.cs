/*
 * Sends gameplay analytics to two back ends. Stage start, clear, clear time, hint use and hint
 * gain go to both the Firebase and Google Analytics managers. Purchases, quests, star use and
 * scene views go to Google Analytics only. Init and Release only start and stop the Google
 * Analytics manager.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class AnalyticsManager : Singleton<AnalyticsManager>
{
    public void Init()
    {
        Singleton<GoogleAnalyticsManager>.Instance.Init();
    }

    public void Release()
    {
        Singleton<GoogleAnalyticsManager>.Instance.Release();
    }

    public void OnPuase(bool isPuase)
    {

    }

    // 스테이지 시작했을 시
    public void SendStartStage()
    {
        // Firebase is called before Google Analytics. Both read the currently selected stage from
        // DataManager, so call this only after the selection is set.
        Singleton<FirebaseAnayliticsManager>.Instance.SendStartStage();
        Singleton<GoogleAnalyticsManager>.Instance.SendStartStage();
    }

    // 스테이지 클리어
    public void SendClearStage()
    {
        Singleton<FirebaseAnayliticsManager>.Instance.SendClearStage();
        Singleton<GoogleAnalyticsManager>.Instance.SendClearStage();
    }

    // 스테이지 클리어 시간 저장 (초 단위)
    public void SendClearTime(int time)
    {
        Singleton<FirebaseAnayliticsManager>.Instance.SendClearTime(time);
        Singleton<GoogleAnalyticsManager>.Instance.SendClearTime(time);
    }

    // 스테이지 클리어시 Hint 사용 횟수 저장
    public void SendUseHint(int hint_count)
    {
        // Stages cleared without hints send nothing to either back end.
        if (hint_count == 0)
        {
            return;
        }

        Singleton<FirebaseAnayliticsManager>.Instance.SendUseHint(hint_count);
        Singleton<GoogleAnalyticsManager>.Instance.SendUseHint(hint_count);
    }

    // 어디서 힌트를 얻었는지 기록 (각 지점)
    public enum GET_HINT_PLACE
    {
        /// <summary>
        /// Each name is sent as its ToString text, so renaming a member changes the reported label.
        /// </summary>
        DAILY_LOGIN,    // 출석체크
        DAILY_MISSION,  // 데일리 미션
        SHOW_AD_SHOP,   // 상점에서 광고
        SHOW_AD_INGAME, // 인게임에서 광고
        CLEAR_STAGE_20TH, // 스테이지 20개 깼을 떄
        CLEAR_THEME,    // 1테마 클리어
        INAPP,          // 인앱 결제
        MISSION_LOGIN,
	    MISSION_SHOW_ADS,
	    MISSION_GET_STAR,
        MISSION_CLEAR_THEME,
    }
    // 힌트 얻었을 시
    public void SendGetHint(GET_HINT_PLACE hint_place, int count)
    {
        Singleton<FirebaseAnayliticsManager>.Instance.SendGetHint(hint_place, count);
        Singleton<GoogleAnalyticsManager>.Instance.SendGetHint(hint_place, count);
    }

    // 인게임 녹여내기 Hint 가격 조사
    public void SendPurchase(Product product)
    {
        // Only Google Analytics records purchases, as a transaction built from the product's id,
        // localized price and currency code.
        Singleton<GoogleAnalyticsManager>.Instance.SendPurchase(product);
    }

    // 테마별 별 사용
    public void SendQuestTheme(MODE_TYPE mode, int theme_index)
    {
        Singleton<GoogleAnalyticsManager>.Instance.SendQuestTheme(mode, theme_index);
    }

    // 별 획득
    public void SendQuestStar(int count)
    {
        // Google Analytics reports this count multiplied by 50.
        Singleton<GoogleAnalyticsManager>.Instance.SendQuestStar(count);
    }

    // 별 사용
    public void SendUseStar(MODE_TYPE mode, int theme_index)
    {
        Singleton<GoogleAnalyticsManager>.Instance.SendUseStar(mode, theme_index);
    }

    // 앱이 열렸을 시
    public void SendViewScene(ANALYTICS_SCENE_TYPE scene)
    {
        Singleton<GoogleAnalyticsManager>.Instance.SendViewScene(scene);
    }

    // 어느 씬에서 나갔는지
    public void SendQuitScene(bool isnormal)
    {
        // A normal quit is logged without a scene. A forced quit is put down to the shop when its
        // popup is open. Otherwise it goes to the current scene, except during a FADING
        // transition, when the scene being left (m_pre_scene_type) is reported instead.
        if (isnormal)
        {
            Singleton<GoogleAnalyticsManager>.Instance.SendQuitScene(isnormal);
        }
        else
        {
            if (MonoSingleTon<UIManager>.Instance.isOpenPopup(typeof(PopupShop)))
            {
                Singleton<GoogleAnalyticsManager>.Instance.SendQuitScene(isnormal, true);
            }
            else
            {
                if (Singleton<DataManager>.Instance.m_scene_type == SCENE_TYPE.FADING)
                {
                    Singleton<GoogleAnalyticsManager>.Instance.SendQuitScene(isnormal, Singleton<DataManager>.Instance.m_pre_scene_type);
                }
                else
                {
                    Singleton<GoogleAnalyticsManager>.Instance.SendQuitScene(isnormal, Singleton<DataManager>.Instance.m_scene_type);
                }
            }
        }
    }
}
