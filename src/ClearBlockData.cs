/// <summary>
/// 클리어한 스테이지에서 맵에 놓인 블럭 하나의 자리 (테마 저장 파일에 들어감)
/// </summary>
public class ClearBlockData
{
    public int index;   // 블럭 테이블 index
    public int x;       // 맵에 놓은 x
    public int y;       // 맵에 놓은 y

    public ClearBlockData() { }

    public ClearBlockData(BlockData block_data)
    {
        index = block_data.table_data.index;
        x = block_data.m_put_posi_x;
        y = block_data.m_put_posi_y;
    }
}
