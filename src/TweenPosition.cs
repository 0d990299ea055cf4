using UnityEngine;

/// <summary>
/// 자기 transform 의 localPosition 을 m_from 에서 m_to 로 옮긴다 (TweenBase)
/// </summary>
public class TweenPosition : TweenBase
{
    protected override void SetValue(Vector3 value)
    {
        transform.localPosition = value;
    }
}
