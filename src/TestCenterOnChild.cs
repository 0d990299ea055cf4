/*
 * Test harness for scroll views, driven by Inspector flags that Update checks each frame. The
 * velocity flags stay set and re-apply a constant vertical velocity to the LoopScrollRect every
 * frame. The one-shot flags clear themselves and either jump a MoveScroll to an item or start a
 * coroutine. Those coroutines ease a ScrollRect's or LoopScrollRect's vertical normalized position
 * from m_test_current to m_test_target.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TestCenterOnChild : MonoBehaviour
{
    public bool m_test_SetContentAnchoredPosition;
    public bool m_test_loop;
    public bool m_test_move_scoll;
    public bool m_testvelocity_down;
    public bool m_testvelocity_up;
    public int m_move_item_index;

    public MoveScroll move_scroll;

    public LoopScrollRect loop_scroll;
    public ScrollRect scroll;
     
    /// <summary>
    /// Start point of the next ease; each coroutine sets it to the target when it ends, so later
    /// runs continue from where the last one stopped.
    /// </summary>
    float m_test_current;
    public float m_test_target;
    public float m_test_speed = 1f;

    void Update()
    {
        if (m_testvelocity_down)
        {
            loop_scroll.velocity = new Vector2(0, -1f);
        }

        if (m_testvelocity_up)
        {
            loop_scroll.velocity = new Vector2(0, 1f);
        }

        if (m_test_move_scoll)
        {
            m_test_move_scoll = false;

            move_scroll.MoveScrollByItemIndex(m_move_item_index, false);
        }

        if (m_test_SetContentAnchoredPosition)
        {
            m_test_SetContentAnchoredPosition = false;

            StartCoroutine(TestCoroutine());
        }

        if (m_test_loop)
        {
            m_test_loop = false;

            StartCoroutine(TestLoop());
        }
    }

    IEnumerator TestMove()
    {
        float time = 0;

        while (time < 1f)
        {
            // Progress grows by m_test_speed per second, so a speed of 2 finishes in about half a
            // second. The last frame can pass 1, so the position is set exactly to the target
            // after the loop.
            time += Time.deltaTime * m_test_speed;
            loop_scroll.verticalNormalizedPosition = EaseOutCirc(m_test_current, m_test_target, time);
            yield return null;
        }
        loop_scroll.verticalNormalizedPosition = m_test_target;
        m_test_current = m_test_target;
    }

    IEnumerator TestLoop()
    {
        float time = 0;

        while (time < 1f)
        {
            time += Time.deltaTime * m_test_speed;
            loop_scroll.verticalNormalizedPosition = EaseOutCirc(m_test_current, m_test_target, time);
            yield return null;
        }
        loop_scroll.verticalNormalizedPosition = m_test_target;
        m_test_current = m_test_target;
    }

    IEnumerator TestCoroutine()
    {
        float time = 0;

        while (time < 1f)
        {
            time += Time.deltaTime * m_test_speed;
            scroll.verticalNormalizedPosition = EaseOutCirc(m_test_current, m_test_target, time);
            yield return null;
        }
        scroll.verticalNormalizedPosition = m_test_target;
        m_test_current = m_test_target;

    }
    /// <summary>
    /// Circular ease-out from start to end at progress val. With start 0, end 1 and val 0.5: val
    /// becomes -0.5, and sqrt(1 - 0.25) is about 0.866, already most of the way. Val 0 gives start
    /// and val 1 gives end.
    /// </summary>
    public float EaseOutCirc(float start, float end, float val)
    {
        val--;
        end -= start;
        return end * Mathf.Sqrt(1 - val * val) + start;
    }
}
