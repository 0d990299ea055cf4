/// <summary>
/// 맵 한 칸의 상태 (MapManager)
/// </summary>
public class MapTileData
{
    public MAP_TILE_TYPE tile_type;
    public bool isOnBlock;  // 블럭이 올라가 있음

    /// <summary>
    /// 새 스테이지의 타일로 바꾼다. 블럭은 비운다
    /// </summary>
    public void SetData(TableMapTile table_tile)
    {
        tile_type = table_tile.type;
        isOnBlock = false;
    }
}
