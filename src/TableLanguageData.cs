using UnityEngine;

/// <summary>
/// Tables/language 의 한 줄: 키와 언어별 텍스트
/// </summary>
public class TableLanguageData
{
    public string key;
    public string KO;
    public string EN;
    public string ES;
    public string RU;
    public string ZH;
    public string HI;
    public string DE;
    public string JA;
    public string FR;
    public string ID;
    public string PT;
}
