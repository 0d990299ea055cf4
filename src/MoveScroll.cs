using System.Collections;
using UnityEngine;

/// <summary>
/// LoopScrollRect 를 아이템 번호 위치로 세로 스크롤한다.
/// 0번이 맨 위(verticalNormalizedPosition 1), 마지막이 맨 아래(0).
/// 스크롤은 같은 오브젝트의 LoopScrollRect, 없으면 형제 오브젝트의 것을 쓴다.
/// </summary>
public class MoveScroll : MonoBehaviour
{
    public float m_move_time = 0.3f;   // 이동 시간 (게임 시간, 초)

    private LoopScrollRect m_scroll_rect;
    private Coroutine m_coroutine_move;

    /// <summary>
    /// 리스트 셀을 다시 만든 뒤 부른다: 남은 이동을 멈추고 스크롤을 다시 찾는다
    /// </summary>
    public void Init()
    {
        StopMove();

        m_scroll_rect = GetComponent<LoopScrollRect>();
        if (m_scroll_rect == null && transform.parent != null)
        {
            m_scroll_rect = transform.parent.GetComponentInChildren<LoopScrollRect>();
        }
    }

    /// <summary>
    /// item_index 가 맨 위에 오게 스크롤. is_immediate 가 아니면 m_move_time 동안 움직인다
    /// </summary>
    public void MoveScrollByItemIndex(int item_index, bool is_immediate)
    {
        if (m_scroll_rect == null)
        {
            Init();
        }
        if (m_scroll_rect == null)
        {
            Debug.LogError("MoveScroll: no LoopScrollRect");
            return;
        }

        StopMove();

        float target = GetNormalizedPosition(item_index);

        if (is_immediate || m_move_time <= 0f)
        {
            m_scroll_rect.verticalNormalizedPosition = target;
            return;
        }

        m_coroutine_move = StartCoroutine(MoveTo(target));
    }

    void StopMove()
    {
        if (m_coroutine_move != null)
        {
            StopCoroutine(m_coroutine_move);
            m_coroutine_move = null;
        }
    }

    /// <summary>
    /// 아이템 번호를 0 ~ totalCount-1 로 자르고 세로 위치(1 = 맨 위)로 바꾼다
    /// </summary>
    float GetNormalizedPosition(int item_index)
    {
        int count = m_scroll_rect.totalCount;
        if (count <= 1)
        {
            return 1f;
        }

        if (item_index < 0)
        {
            item_index = 0;
        }
        if (item_index > count - 1)
        {
            item_index = count - 1;
        }

        return 1f - (float)item_index / (count - 1);
    }

    IEnumerator MoveTo(float target)
    {
        float start = m_scroll_rect.verticalNormalizedPosition;
        float time = 0f;

        while (time < m_move_time)
        {
            time += Time.deltaTime;
            m_scroll_rect.verticalNormalizedPosition = Mathf.Lerp(start, target, time / m_move_time);
            yield return null;
        }

        m_scroll_rect.verticalNormalizedPosition = target;
        m_coroutine_move = null;
    }
}
