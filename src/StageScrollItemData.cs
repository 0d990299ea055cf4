/// <summary>
/// One scroll row: up to four stages, or an in-house ad slot.
/// </summary>
public class StageScrollItemData
{
    public StageSaveData[] stage_data = new StageSaveData[4];

    public bool isShowAds;

    public IN_HOUSE_ADS_TYPE inhouse_type;
}
