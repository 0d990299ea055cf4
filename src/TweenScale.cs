using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 자기 transform 의 localScale 을 m_from 에서 m_to 로 m_duration 초 동안 바꾼다 (게임 시간).
/// Play 로 시작, ResetStart 로 처음 크기에 세워두기, 끝나면 m_action_complete 호출.
/// </summary>
public class TweenScale : MonoBehaviour
{
    public Vector3 m_from = Vector3.one;
    public Vector3 m_to = Vector3.one;
    public float m_duration = 0.3f;
    public bool m_is_loop = false;     // 끝나면 m_from 에서 다시 (매 바퀴 끝마다 m_action_complete)

    public UnityAction m_action_complete;

    private float m_time;
    private bool m_is_playing;

    /// <summary>
    /// 멈추고 시작 크기(m_from)로 둔다
    /// </summary>
    public void ResetStart()
    {
        m_is_playing = false;
        m_time = 0f;
        transform.localScale = m_from;
    }

    /// <summary>
    /// m_from 부터 다시 재생. 완료는 다음 Update 이후에 온다
    /// </summary>
    public void Play()
    {
        m_time = 0f;
        m_is_playing = true;
        transform.localScale = m_from;
    }

    void Update()
    {
        if (m_is_playing == false)
        {
            return;
        }

        m_time += Time.deltaTime;
        float rate = m_duration > 0f ? m_time / m_duration : 1f;
        if (rate > 1f)
        {
            rate = 1f;
        }

        transform.localScale = Vector3.Lerp(m_from, m_to, rate);

        if (rate >= 1f)
        {
            if (m_is_loop)
            {
                m_time = 0f;
            }
            else
            {
                m_is_playing = false;
            }

            if (m_action_complete != null)
            {
                m_action_complete();
            }
        }
    }
}
