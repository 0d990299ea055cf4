using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 다국어 텍스트 매니저. Intro.LoadTranslateData 가 언어별 dic_* 를 채우고,
/// DataManager.SetLanguage 가 SetLanguageData 로 현재 언어를 고른다.
/// </summary>
public class TranslateManager : Singleton<TranslateManager>
{
    public Dictionary<string, string> dic_korean = new Dictionary<string, string>();
    public Dictionary<string, string> dic_english = new Dictionary<string, string>();
    public Dictionary<string, string> dic_spanish = new Dictionary<string, string>();
    public Dictionary<string, string> dic_russian = new Dictionary<string, string>();
    public Dictionary<string, string> dic_chinese = new Dictionary<string, string>();
    public Dictionary<string, string> dic_hindi = new Dictionary<string, string>();
    public Dictionary<string, string> dic_german = new Dictionary<string, string>();
    public Dictionary<string, string> dic_japanese = new Dictionary<string, string>();
    public Dictionary<string, string> dic_french = new Dictionary<string, string>();
    public Dictionary<string, string> dic_indonesio = new Dictionary<string, string>();
    public Dictionary<string, string> dic_portuguese = new Dictionary<string, string>();

    // 현재 언어 테이블. 언어가 정해지기 전에는 영어
    private Dictionary<string, string> m_dic_current;

    public TranslateManager()
    {
        m_dic_current = dic_english;
    }

    /// <summary>
    /// 언어에 맞는 테이블을 현재 테이블로. 테이블이 없는 언어는 영어
    /// </summary>
    public void SetLanguageData(SystemLanguage language)
    {
        switch (language)
        {
            case SystemLanguage.Korean: m_dic_current = dic_korean; break;
            case SystemLanguage.Spanish: m_dic_current = dic_spanish; break;
            case SystemLanguage.Russian: m_dic_current = dic_russian; break;
            case SystemLanguage.ChineseSimplified: m_dic_current = dic_chinese; break;
            case SystemLanguage.German: m_dic_current = dic_german; break;
            case SystemLanguage.Japanese: m_dic_current = dic_japanese; break;
            case SystemLanguage.French: m_dic_current = dic_french; break;
            case SystemLanguage.Indonesian: m_dic_current = dic_indonesio; break;
            case SystemLanguage.Portuguese: m_dic_current = dic_portuguese; break;
            default: m_dic_current = dic_english; break;
        }
    }

    /// <summary>
    /// 현재 언어의 텍스트. 비어있으면 영어, 영어에도 없으면 key 그대로 돌려준다 (빠진 키가 화면에 보이게)
    /// </summary>
    public string GetLanguageText(string key)
    {
        string text;
        if (m_dic_current.TryGetValue(key, out text) && string.IsNullOrEmpty(text) == false)
        {
            return text;
        }
        if (dic_english.TryGetValue(key, out text) && string.IsNullOrEmpty(text) == false)
        {
            return text;
        }
        return key;
    }
}
