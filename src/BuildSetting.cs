using UnityEngine;

#pragma warning disable

public class BuildSetting : ScriptableObject
{
    public enum DEFINE_TYPE
    {
        NONE,
        /// <summary>
        /// 화면에 FPS가 표시되는게 추가됩니다
        /// </summary>
        SHOW_FPS,
        /// <summary>
        /// 스테이지가 무조건 열리는 기능이 추가됩니다
        /// </summary>
        ALL_OPEN_STAGE,
        /// <summary>
        /// 데일리 스테이지가 무조건 열리는 기능이 추가됩니다
        /// </summary>
        ALL_OPEN_DAILY,
        /// <summary>
        /// 결과창화면에서 무조건 강제 표시가 됩니다
        /// </summary>
        SHOW_ALL_RESULT,
        /// <summary>
        /// 튜토리얼을 테마마다 표시합니다
        /// </summary>
        SHOW_TUTORIAL,
    }
    /// <summary>
    /// Build flags picked for a build; the names and their meanings are listed in DEFINE_TYPE.
    /// </summary>
    public DEFINE_TYPE[] define;

    public string company_name;
    public string product_name;
    public string bundleVersion;
    /// <summary>
    /// Keystore paths and passwords for signing are stored as plain strings in this asset.
    /// </summary>
    public string key_store_path;
    public string key_store_passwords;
    public string key_alias_name;
    public string key_alias_pass;
    public string apk_path;
}
