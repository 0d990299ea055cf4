/// <summary>
/// 게임 공용 enum 모음
/// </summary>

/// <summary>
/// 현재 씬 타입. NONE ~ INGAME 은 UIManager.SCENE_TYPE 과 같은 값이어야 함
/// (SceneAchievementList 가 두 enum 사이를 캐스팅한다). FADING 은 씬 전환 중.
/// </summary>
public enum SCENE_TYPE
{
    NONE,
    TITLE,
    THEME_LIST,
    STAGE_LIST,
    DAILY_LIST,
    QUEST_LIST,
    INGAME,
    FADING,
}

/// <summary>
/// 인게임 진행 상태
/// </summary>
public enum GAME_STATE
{
    START_EFFECT,   // 시작 연출
    PLAY,           // 플레이중
    END_EFFECT,     // 클리어 연출
    END,            // 종료
}

/// <summary>
/// 게임 종류 (스테이지 / 데일리)
/// </summary>
public enum GAME_TYPE
{
    NORMAL,
    DAILY,
}

/// <summary>
/// 공지 팝업 종류
/// </summary>
public enum NOTICE_TYPE
{
    OPEN_MODE_STAR,         // 별로 모드 열기
    OPEN_MODE_LACK_STAR,    // 모드 열기 별 부족
    OPEN_MODE_CASH,         // 결제로 모드 열기
    OPEN_THEME,             // 테마 열기
    OPEN_THEME_LACK_STAR,   // 테마 열기 별 부족
    DAILY_MISSION_OPEN,     // 데일리 열기
    DAILY_MISSION_LACK_STAR,// 데일리 열기 별 부족
    DAILY_MISSION_ALREADY,  // 이미 클리어한 데일리
    DAILY_MISSION_CLEAR,    // 데일리 클리어
}

/// <summary>
/// 게임 모드. 1부터 시작 (GetModeByType 과 타이틀 스프라이트 인덱스가 value - 1 을 쓴다)
/// </summary>
public enum MODE_TYPE
{
    CLASSIC = 1,
    DOUBLE = 2,
    TRICK = 3,
}

/// <summary>
/// 업적 종류. (int)type + 7 == AnalyticsManager.GET_HINT_PLACE.MISSION_* 이므로 순서 유지
/// </summary>
public enum ACHIEVEMENT_TYPE
{
    VISIT,          // 출석
    VIEW_AD,        // 광고 보기
    GET_STAR,       // 별 획득
    CLEAR_THEME,    // 테마 클리어
}

/// <summary>
/// 업적 상태
/// </summary>
public enum ACHIEVEMENT_STATE
{
    NORMAL,     // 진행중 (아직 한번도 보상 안받음)
    ENABLE,     // 반복 업적, 보상 받은 뒤 다음 목표 진행중
    CLEAR,      // 목표 달성, 보상 받기 가능
    COMPLETE,   // 완료 (더 받을 보상 없음)
}

/// <summary>
/// 데일리 미션 난이도. ScrollDailyItem 이 스프라이트 인덱스로 쓴다
/// </summary>
public enum DAILY_MISSION_TYPE
{
    EASY,
    NORMAL,
    HARD,
    MASTER,
    JUNIOR,
}

/// <summary>
/// 블럭 상태
/// </summary>
public enum BLOCK_STATE
{
    NONE,
    PUT_WAIT,       // 대기 영역에 있음
    SELECTED,       // 잡고 있음
    PUT_MAP,        // 맵에 놓음
    RESET_BLOCK,    // 대기 영역으로 돌아가는 중
}

/// <summary>
/// 맵 타일 종류. GameMapTile 이 (int)type + 1 로 스프라이트를 고른다
/// </summary>
public enum MAP_TILE_TYPE
{
    EMPTY = 0,
    ENABLE = 1,
}

/// <summary>
/// 스테이지 리스트의 자체 광고 종류. 스프라이트 인덱스로 쓰고 MAX 에서 처음으로 돌아간다
/// </summary>
public enum IN_HOUSE_ADS_TYPE
{
    EIGHT_EIGHT,
    TENTEN,
    HINT,
    MAX,
}

/// <summary>
/// 애널리틱스 화면 보기 이벤트 이름
/// </summary>
public enum ANALYTICS_SCENE_TYPE
{
    DAILY_MISSION,
    QUEST,
    SHOP,
}
