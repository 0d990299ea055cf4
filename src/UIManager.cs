using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// UI매니저입니다
/// - 씬과 팝업을 관리하는 매니저입니다. 씬과 팝업 모두 처음 열 때 생성하고 이후에는 캐싱하여 재사용합니다.
/// </summary>
public class UIManager : MonoSingleTon<UIManager>
{
    /// <summary>
    /// 배경 타입
    /// </summary>
    public enum BACKGROUND_TYPE
    {
        TITLE,
        MODE,
    }

    /// <summary>
    /// 팝업 타입
    /// </summary>
    public enum POPUP_TYPE
    {
        NONE,
        POPUP_NOTICE,               // 공지사항팝업
        POPUP_QUIT,                 // 종료팝업
        POPUP_NOTICE_DAILY,         // 데일리라스트에서 클릭했을 때 팝업
        POPUP_REWARD,               // 보상팝업
        POPUP_PAUSE,                // 일시정지팝업
        POPUP_OPTION,               // 옵션팝업
        POPUP_SHOP,                 // 상점팝업
        POPUP_NOTICE_SHOP_HINT,     // 결제창 팩이 아니라 힌트 하나로 20으로 맞춰줄까요?팝업
        POPUP_RESULT_CLEAR_STAGE,   // 스테이지 클리어팝업
        POPUP_RESULT_CLEAR_HINT_STAGE,   // 힌트스테이지 클리어팝업
        POPUP_RESULT_CLEAR_THEME,   // 테마 클리어팝업
        POPUP_DAILY_CLEAR,          // 일일챌린지 클리어팝업
        POPUP_DAILY_BONUS,          // 일일챌린지 보너스 클리어팝업
        POPUP_NOTICE_THEME,         // 테마리스트에서 클릭했을 때 팝업
        POPUP_SUGGEST_RATING,       // 평점 제안 팝업
        POPUP_ACHIEVEMENT_REWARD,      // 도전과체 보상 팝업
    }

    /// <summary>
    /// 씬 타입
    /// </summary>
    public enum SCENE_TYPE
    {
        NONE,
        TITLE,              // 타이틀씬
        THEME_LIST,         // 테마리스트씬
        STAGE_LIST,         // 스테이지리스트씬
        DAILY_LIST,         // 데일리씬
        QUEST_LIST,      // 도전과체리스트씬
        INGAME,             // 인게임씬
    }


    /// <summary>
    /// 씬들의 루트
    /// </summary>
    public Transform m_trans_scene_root;

    /// <summary>
    /// 팝업들의 루트
    /// </summary>
    public Transform m_trans_popup_root;

    /// <summary>
    /// 배경 Transform
    /// </summary>
    public Transform m_trans_back;

    /// <summary>
    /// 인게임씬
    /// </summary>
    public SceneInGame scene_in_game;

    /// <summary>
    /// FadeInOut 스탠드얼론인데 만드는 이유는? 씬 바뀔 때 이펙트 주기위해..;;
    /// </summary>
    public FadeInOut fadeInOut;

    /// <summary>
    /// 타이틀 배경 오브젝트
    /// </summary>
    public GameObject m_obj_background_title;

    /// <summary>
    /// 모드선택 배경 오브젝트
    /// </summary>
    public GameObject m_obj_background_mode;


    // 씬 리스트
    // 열린 씬 리스트
    private List<SceneBase> m_list_open_scene = new List<SceneBase>();
    // 캐싱 씬 리스트
    private List<SceneBase> m_list_cached_scene = new List<SceneBase>();

    // 팝업 리스트
    // 열린 팝업 리스트
    private List<PopupBase> m_list_open_popup = new List<PopupBase>();
    // 캐싱 팝업 리스트
    private List<PopupBase> m_list_cached_popup = new List<PopupBase>();


    /// <summary>
    /// 안드로이드 백키 입력이 있을때
    /// </summary>
    public void IsAndroidBackKey()
    {
        // 팝업들이 있으면 마지막으로 열린것 닫기
        if (m_list_open_popup.Count > 0)
        {
            // Only the most recently opened popup receives the back key; it decides for itself
            // whether to close, and scenes are not consulted while any popup is open.
            m_list_open_popup[m_list_open_popup.Count - 1].AndroidBackKey();
        }
        // 팝업은 없고 씬들이 있으면 마지막으로 열린것 닫기
        else if (m_list_open_scene.Count > 0)
        {
            // Reached only when no popup is open; the most recently opened scene handles the back
            // key.
            m_list_open_scene[m_list_open_scene.Count - 1].AndroidBackKey();
        }
    }

    /// <summary>
    /// SceneInGame is assigned in the inspector rather than loaded, so it must be cached here
    /// before the first OpenScene; otherwise GetScene would instantiate a second copy from
    /// Resources.
    /// </summary>
    public void Init()
    {
        // 인게임 씬을 캐싱해둔다
        m_list_cached_scene.Add(scene_in_game);
    }

    /// <summary>
    /// 씬 가져오기
    /// 캐싱된 리스트에서 가져오고, 없으면 생성한다
    /// </summary>
    /// <typeparam name="TScene"></typeparam>
    /// <param name="isCreate"></param>
    /// <returns></returns>
    private SceneBase GetScene<TScene>(bool isCreate = true) where TScene : SceneBase
    {
        SceneBase scene = null;

        for (int i = 0, cnt = m_list_cached_scene.Count; i < cnt; i++)
        {
            // Matches on the exact runtime type, so a subclass of TScene is not found and would be
            // loaded as a separate instance.
            if (m_list_cached_scene[i].GetType() == typeof(TScene))
            {
                scene = m_list_cached_scene[i];
                break;
            }
        }

        // 캐싱된 리스트에 없어 null 이면서, 생성 옵션이 켜져있을때
        // 씬을 로드한다
        if (scene == null && isCreate)
        {
            // The prefab path is the type name, so a scene class named SceneTitle must have its
            // prefab at Resources/Scene/SceneTitle.
            scene = LoadScene(string.Format("Scene/{0}", typeof(TScene).Name));
        }

        return scene;
    }

    /// <summary>
    /// 로컬 리소스 폴더에 있는 프리팹을 로드 한다
    /// 1회만 로드 하고 캐싱이되어, 계속 활용한다
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    private SceneBase LoadScene(string path)
    {
        // Resources.Load is passed straight into Instantiate, so a missing prefab fails inside
        // Instantiate and the null check below does not cover that case.
        GameObject obj_load = Instantiate<GameObject>(Resources.Load<GameObject>(path));

        // 로드 실패
        if (obj_load == null)
        {
            Debug.LogError("No Resources = " + path);
            return null;
        }

        SceneBase scene = obj_load.GetComponent<SceneBase>();

        // Position and scale are reset after parenting so the instance sits at the scene root's
        // origin regardless of the prefab's own transform.
        scene.transform.SetParent(m_trans_scene_root);
        scene.transform.localPosition = Vector3.zero;
        scene.transform.localScale = Vector3.one;

        if (scene != null)
        {
            m_list_cached_scene.Add(scene);
        }

        return scene;
    }

    /// <summary>
    /// 씬을 여는 메소드
    /// </summary>
    /// <typeparam name="TScene"></typeparam>
    public void OpenScene<TScene>() where TScene : SceneBase
    {
        SceneBase scene = GetScene<TScene>();

        // SetAsLastSibling draws the opened scene above every other scene under the root.
        scene.gameObject.SetActive(true);
        scene.transform.SetAsLastSibling();

        AddOpenSceneList(scene);

        // Every scene opened, including a reopen of an already open scene, counts toward the
        // interstitial ad threshold before the ad check runs.
        Singleton<DataManager>.Instance.m_interstitial_change_scene_count++;
        AdManager.Instance.CheckShowInterstitial();
    }

    /// <summary>
    /// 씬을 열거나, 리스트에서 관리할 수 있게 만드는 타입의 메소드
    /// </summary>
    /// <param name="type"></param>
    public void OpenScene(SCENE_TYPE type)
    {
        // Each case also switches the background. NONE and unknown values do nothing, so neither
        // the open count nor the ad check changes.
        switch (type)
        {
            case SCENE_TYPE.NONE:

                break;

            case SCENE_TYPE.TITLE:

                OpenScene<SceneTitle>();
                ChangeBackground(BACKGROUND_TYPE.TITLE);

                break;

            case SCENE_TYPE.THEME_LIST:

                OpenScene<SceneThemeList>();
                ChangeBackground(BACKGROUND_TYPE.MODE);

                break;

            case SCENE_TYPE.STAGE_LIST:

                OpenScene<SceneStageList>();
                ChangeBackground(BACKGROUND_TYPE.MODE);

                break;

            case SCENE_TYPE.DAILY_LIST:

                OpenScene<SceneDailyList>();
                ChangeBackground(BACKGROUND_TYPE.MODE);

                break;          

            case SCENE_TYPE.QUEST_LIST:

                OpenScene<SceneAchievementList>();
                ChangeBackground(BACKGROUND_TYPE.MODE);

                break;

            case SCENE_TYPE.INGAME:

                OpenScene<SceneInGame>();
                ChangeBackground(BACKGROUND_TYPE.MODE);

                break;

            default:

                break;
        }
    }


    /// <summary>
    /// 열린 씬 리스트에 추가하는 메소드
    /// </summary>
    /// <param name="scene"></param>
    private void AddOpenSceneList(SceneBase scene)
    {
        // 웬만하면, 열린 씬 리스트에 추가 되는 일 없음 - 귀찮아서 레이어를 만들긴 싫어서 있을 경우도 검사한다
        if (m_list_open_scene.Contains(scene))
            RemoveOpenSceneList(scene);

        // Any earlier entry for the scene is removed first, so the list holds each scene once and
        // its end is always the most recently opened.
        m_list_open_scene.Add(scene);
    }

    /// <summary>
    /// 열린 씬 리스트에서 제거하는 메소드
    /// </summary>
    /// <param name="scene"></param>
    private void RemoveOpenSceneList(SceneBase scene)
    {
        if (m_list_open_scene.Contains(scene))
            m_list_open_scene.Remove(scene);
    }


    /// <summary>
    /// 씬 닫는 메소드
    /// 이 스크립트에 맴버변수로 할당해서 쓸 경우에, UIManager.Instance.CloseScene<SceneMain>() 를 써도 되고
    /// this.CloseScene<SceneMain>()을 써도 된다
    /// </summary>
    /// <typeparam name="TScene"></typeparam>
    /// <param name="scene"></param>
    public void CloseScene(SceneBase scene)
    {
        // The closed scene is moved to the back so it cannot cover scenes that are still open.
        scene.transform.SetAsFirstSibling();
        scene.gameObject.SetActive(false);

        RemoveOpenSceneList(scene);
    }

    /// <summary>
    /// 씬 닫는 메소드
    /// </summary>
    /// <param name="type"></param>
    public void CloseScene(SCENE_TYPE type)
    {
        switch (type)
        {
            case SCENE_TYPE.NONE:

                break;

            case SCENE_TYPE.TITLE:
               
                CloseScene<SceneTitle>();
                break;

            case SCENE_TYPE.THEME_LIST:
                
                CloseScene<SceneThemeList>();
                break;

            case SCENE_TYPE.STAGE_LIST:
        
                CloseScene<SceneStageList>();
                break;

            case SCENE_TYPE.DAILY_LIST:
                
                CloseScene<SceneDailyList>();
                break;

            case SCENE_TYPE.QUEST_LIST:
                
                CloseScene<SceneAchievementList>();
                break;

            case SCENE_TYPE.INGAME:
                CloseScene<SceneInGame>();
                break;

            default:

                break;
        }
    }

    /// <summary>
    /// 씬 닫는 메소드 - 타입으로 닫기 (if - else를 쓰지않기위해 - 행이 많아지는 아주 큰 이유가 됨)
    /// </summary>
    /// <typeparam name="TScene"></typeparam>
    public void CloseScene<TScene>() where TScene : SceneBase
    {
        // isCreate is false, so closing a scene that was never loaded does nothing instead of
        // instantiating it.
        SceneBase scene = GetScene<TScene>(false);

        // 씬이 있을경우에만
        if (scene != null)
            CloseScene(scene);
    }

    /// <summary>
    /// 배경을 타입으로 변경하는 메소드
    /// </summary>
    /// <param name="type"></param>
    public void ChangeBackground(BACKGROUND_TYPE type)
    {
        // Exactly one background object stays active for the given type.
        m_obj_background_title.SetActive(type == BACKGROUND_TYPE.TITLE);
        m_obj_background_mode.SetActive(type == BACKGROUND_TYPE.MODE);
    }

    /// <summary>
    /// 팝업 가져오기
    /// 캐싱된 리스트에서 가져오고, 없으면 생성한다
    /// </summary>
    private PopupBase GetPopup<TPopup>(bool isCreate = true) where TPopup : PopupBase
    {
        PopupBase popup = null;

        for (int i = 0, cnt = m_list_cached_popup.Count; i < cnt; i++)
        {
            // Same exact-type match as for scenes: one cached instance per concrete popup class.
            if (m_list_cached_popup[i].GetType() == typeof(TPopup))
            {
                popup = m_list_cached_popup[i];
                break;
            }
        }

        // 캐싱된 리스트에 없어 null 이면서, 생성 옵션이 켜져있을때
        // 팝업을 로드한다
        if (popup == null && isCreate)
        {
            // Popup prefabs must sit at Resources/Popup/<class name>.
            popup = LoadPopup(string.Format("Popup/{0}", typeof(TPopup).Name));
        }

        return popup;
    }

    /// <summary>
    /// 로컬 리소스 폴더에 있는 프리팹을 로드 한다
    /// 1회만 로드 하고 캐싱이되어, 계속 활용한다
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    private PopupBase LoadPopup(string path)
    {
        GameObject obj_load = Instantiate<GameObject>(Resources.Load<GameObject>(path));

        // 로드 실패
        if (obj_load == null)
        {
            Debug.LogError("No Resources = " + path);
            return null;
        }

        PopupBase popup = obj_load.GetComponent<PopupBase>();

        popup.transform.SetParent(m_trans_popup_root);
        popup.transform.localPosition = Vector3.zero;
        popup.transform.localScale = Vector3.one;

        if (popup != null)
        {
            m_list_cached_popup.Add(popup);
        }

        return popup;
    }

    /// <summary>
    /// 팝업을 여는 메소드
    /// 리턴으로 해당된 팝업의 컴포넌트를 리턴 한다
    /// (안에 Init 함수가 있다고 했을경우에 바로 호출 가능하니)
    /// </summary>
    /// <typeparam name="TPopup"></typeparam>
    /// <returns></returns>
    public TPopup OpenPopup<TPopup>() where TPopup : PopupBase
    {
        PopupBase popup = GetPopup<TPopup>();

        // Reopening an already open popup reuses the same instance, brings it to the front and
        // moves it to the end of the open list.
        popup.gameObject.SetActive(true);
        popup.transform.SetAsLastSibling();

        AddOpenPopupList(popup);

        // Runs after the popup is added to the open list so the back overlay is shown once at
        // least one popup is open.
        ChangeBackSibiling();

        // The cast holds because GetPopup matched the exact type or loaded the prefab for that
        // type name.
        return (TPopup)popup;
    }

    /// <summary>
    /// 팝업을 타입으로 여는 메소드
    /// </summary>
    /// <param name="type"></param>
    public void OpenPopup(POPUP_TYPE type)
    {
        switch (type)
        {
            case POPUP_TYPE.NONE:

                break;
            case POPUP_TYPE.POPUP_NOTICE:

                OpenPopup<PopupNotice>();

                break;

            case POPUP_TYPE.POPUP_QUIT:

                OpenPopup<PopupQuit>();

                break;

            case POPUP_TYPE.POPUP_NOTICE_DAILY:

                OpenPopup<PopupNoticeDaily>();

                break;

            case POPUP_TYPE.POPUP_REWARD:

                OpenPopup<PopupReward>();

                break;

            case POPUP_TYPE.POPUP_PAUSE:

                OpenPopup<PopupPause>();

                break;
            case POPUP_TYPE.POPUP_OPTION:

                OpenPopup<PopupOption>();

                break;

            case POPUP_TYPE.POPUP_SHOP:

                OpenPopup<PopupShop>();

                break;

            case POPUP_TYPE.POPUP_NOTICE_SHOP_HINT:

                OpenPopup<PopupNoticeHintShop>();

                break;
            case POPUP_TYPE.POPUP_RESULT_CLEAR_STAGE:

                OpenPopup<PopupResultClearStage>();

                break;

            case POPUP_TYPE.POPUP_RESULT_CLEAR_HINT_STAGE:

                OpenPopup<PopupResultClearHintStage>();

                break;

            case POPUP_TYPE.POPUP_RESULT_CLEAR_THEME:
                OpenPopup<PopupResultClearTheme>();

                break;

            case POPUP_TYPE.POPUP_DAILY_CLEAR:
                OpenPopup<PopupClearDaily>();

                break;

            case POPUP_TYPE.POPUP_DAILY_BONUS:
                OpenPopup<PopupDailyBonus>();

                break;

            case POPUP_TYPE.POPUP_NOTICE_THEME:

                OpenPopup<PopupNoticeTheme>();

                break;

            case POPUP_TYPE.POPUP_SUGGEST_RATING:

                OpenPopup<PopupSuggestRating>();

                break;

            case POPUP_TYPE.POPUP_ACHIEVEMENT_REWARD:

                OpenPopup<PopupAchievementReward>();

                break;

            default:

                break;
        }
    }

    /// <summary>
    /// 팝업 닫는 메소드
    /// EndClose를 호출합니다
    /// </summary>
    /// <typeparam name="TPopup"></typeparam>
    public void ClosePopup(PopupBase popup)
    {
        // Closing a popup type that was never loaded passes null here and is ignored.
        if (popup == null)
        {
            return;
        }

        // Only starts the close animation; the popup stays in the open list until EndClose runs.
        popup.PlayCloseAnimation();
    }

    /// <summary>
    /// 팝업 닫기 - 타입으로 닫기 (if - else를 쓰지않기위해 - 행이 많아지는 아주 큰 이유가 됨)
    /// </summary>
    /// <typeparam name="TPopup"></typeparam>
    public void ClosePopup<TPopup>() where TPopup : PopupBase
    {
        // isCreate is false, so an unloaded popup is not created just to be closed.
        PopupBase popup = GetPopup<TPopup>(false);

        ClosePopup(popup);
    }

    /// <summary>
    /// 팝업 닫기 - 타입으로 닫기 
    /// </summary>
    /// <typeparam name="TPopup"></typeparam>
    public void ClosePopup(POPUP_TYPE type)
    {
        switch (type)
        {
            case POPUP_TYPE.NONE:

                break;

            case POPUP_TYPE.POPUP_NOTICE:
                
                ClosePopup<PopupNotice>();

                break;

            case POPUP_TYPE.POPUP_QUIT:

                ClosePopup<PopupQuit>();

                break;

            case POPUP_TYPE.POPUP_NOTICE_DAILY:

                ClosePopup<PopupNoticeDaily>();

                break;

            case POPUP_TYPE.POPUP_REWARD:

                ClosePopup<PopupReward>();

                break;

            case POPUP_TYPE.POPUP_PAUSE:

                ClosePopup<PopupPause>();

                break;

            case POPUP_TYPE.POPUP_OPTION:

                ClosePopup<PopupOption>();

                break;

            case POPUP_TYPE.POPUP_SHOP:

                ClosePopup<PopupShop>();

                break;

            case POPUP_TYPE.POPUP_NOTICE_SHOP_HINT:

                ClosePopup<PopupNoticeHintShop>();

                break;

            case POPUP_TYPE.POPUP_RESULT_CLEAR_STAGE:

                ClosePopup<PopupResultClearStage>();

                break;

            case POPUP_TYPE.POPUP_RESULT_CLEAR_HINT_STAGE:

                ClosePopup<PopupResultClearHintStage>();

                break;

            case POPUP_TYPE.POPUP_RESULT_CLEAR_THEME:

                ClosePopup<PopupResultClearTheme>();

                break;

            case POPUP_TYPE.POPUP_DAILY_CLEAR:

                ClosePopup<PopupClearDaily>();

                break;

            case POPUP_TYPE.POPUP_DAILY_BONUS:

                ClosePopup<PopupDailyBonus>();

                break;

            case POPUP_TYPE.POPUP_NOTICE_THEME:

                ClosePopup<PopupNoticeTheme>();

                break;

            case POPUP_TYPE.POPUP_SUGGEST_RATING:

                ClosePopup<PopupSuggestRating>();

                break;

            case POPUP_TYPE.POPUP_ACHIEVEMENT_REWARD:

                ClosePopup<PopupAchievementReward>();

                break;            

            default:

                break;
        }
    }

    /// <summary>
    /// 실제 팝업을 닫는 역할을 하는 메소드
    /// </summary>
    /// <param name="popup"></param>
    public void EndClose(PopupBase popup)
    {
        // Ends the close started by ClosePopup: hides the popup, moves it to the back, drops it
        // from the open list, then updates the back overlay.
        popup.transform.SetAsFirstSibling();
        popup.gameObject.SetActive(false);

        RemoveOpenPopupList(popup);

        // Must run after the removal so the overlay hides when the last popup closes.
        ChangeBackSibiling();
    }

    /// <summary>
    /// 특정 팝업이 열려있는지 체크하는 메소드
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public bool isOpenPopup(System.Type type)
    {
        int tCount = m_list_open_popup.Count;

        for (int i = 0; i < tCount; i++)
        {
            // Compares exact types, so passing a base class such as PopupBase never matches.
            if (m_list_open_popup[i].GetType().Equals(type))
                return true;
        }

        return false;
    }


    /// <summary>
    /// 열린 팝업 리스트에 추가하는 메소드
    /// </summary>
    /// <param name="popup"></param>
    private void AddOpenPopupList(PopupBase popup)
    {
        // 웬만하면, 중복체크할 리가 없지만 혹시나 해서는 중복체크
        if (m_list_open_popup.Contains(popup))
            RemoveOpenPopupList(popup);

        // Removing before adding keeps each popup once and its position in the list reflecting
        // open order, which the back key relies on.
        m_list_open_popup.Add(popup);
    }

    /// <summary>
    /// 열린 팝업 리스트에서 제거하는 메소드
    /// </summary>
    /// <param name="popup"></param>
    private void RemoveOpenPopupList(PopupBase popup)
    {
        if (m_list_open_popup.Contains(popup))
        {
            m_list_open_popup.Remove(popup);
        }
    }


    /// <summary>
    /// FadeInOut 효과를 주는 메소드
    /// </summary>
    /// <param name="fadetime"></param>
    /// <param name="onCompleteFadeIn"></param>
    /// <param name="onCompleteFadeOut"></param>
    public void ShowFadeInOut(float fadetime, UnityAction onCompleteFadeIn = null, UnityAction onCompleteFadeOut = null)
    {
        // Moved to the last sibling so the fade draws above scenes and popups opened since the
        // last fade.
        fadeInOut.transform.SetAsLastSibling();
        fadeInOut.ShowFadeInOut(fadetime, onCompleteFadeIn, onCompleteFadeOut);
    }





    /// <summary>
    /// 뒤로가기 버튼의 시블링 옵셋을 변경해주는 메소드
    /// </summary>
    private void ChangeBackSibiling()
    {
        // The index is taken from the count of cached popups, not open ones; with 3 cached popups
        // the back overlay goes to sibling index 2.
        m_trans_back.SetSiblingIndex(m_list_cached_popup.Count - 1);
        // The back overlay is active only while at least one popup is open.
        m_trans_back.gameObject.SetActive(m_list_open_popup.Count > 0);
    }
}
