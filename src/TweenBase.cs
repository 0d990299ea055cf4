using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// TweenPosition / TweenScale 공용: m_from 에서 m_to 로 m_duration 초 동안 값을 바꾼다 (게임 시간).
/// Play 로 시작, ResetStart 로 처음 값에 세워두기, 끝나면 m_action_complete 호출.
/// </summary>
public abstract class TweenBase : MonoBehaviour
{
    public Vector3 m_from;
    public Vector3 m_to;
    public float m_duration = 0.5f;
    public bool m_is_loop = false;     // 끝나면 m_from 에서 다시 (매 바퀴 끝마다 m_action_complete)

    public UnityAction m_action_complete;

    private float m_time;
    private bool m_is_playing;

    /// <summary>
    /// 값을 transform 에 적용
    /// </summary>
    protected abstract void SetValue(Vector3 value);

    /// <summary>
    /// 멈추고 시작 값(m_from)에 둔다
    /// </summary>
    public void ResetStart()
    {
        m_is_playing = false;
        m_time = 0f;
        SetValue(m_from);
    }

    /// <summary>
    /// m_from 부터 다시 재생. 완료는 다음 Update 이후에 온다
    /// </summary>
    public void Play()
    {
        m_time = 0f;
        m_is_playing = true;
        SetValue(m_from);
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

        SetValue(Vector3.Lerp(m_from, m_to, rate));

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
