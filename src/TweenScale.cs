using UnityEngine;

/// <summary>
/// 자기 transform 의 localScale 을 m_from 에서 m_to 로 바꾼다 (TweenBase). 처음 값은 크기 1
/// </summary>
public class TweenScale : TweenBase
{
    public TweenScale()
    {
        m_from = Vector3.one;
        m_to = Vector3.one;
        m_duration = 0.3f;
    }

    protected override void SetValue(Vector3 value)
    {
        transform.localScale = value;
    }
}
