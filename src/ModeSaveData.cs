/// <summary>
/// mode.json 에 저장되는 모드 열림 정보. struct 라서 SaveMode 가 배열 칸에 바로 쓴다
/// </summary>
public struct ModeSaveData
{
    public MODE_TYPE mode;
    public bool isOpen;
}
