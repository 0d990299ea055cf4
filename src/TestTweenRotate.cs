/*
 * While enabled, loops m_tran_target's local Euler angles from m_vec_start to m_vec_end over two
 * seconds, then jumps back. Each enable restarts from the start angle.
 */
using UnityEngine;
using System.Collections;

public class TestTweenRotate : MonoBehaviour {

    public Transform m_tran_target;
    public Vector3 m_vec_start;
    public Vector3 m_vec_end;
    Coroutine m_courotine_rotate;

    void OnEnable()
    {
        m_courotine_rotate = StartCoroutine(Rotate());
    }

    void OnDisable()
    {
        if( m_courotine_rotate != null)
        {
            StopCoroutine(m_courotine_rotate);
        }
        m_courotine_rotate = null;
    }

    IEnumerator Rotate()
    {
        float time = 0f;
        while( true)
        {
            time += Time.deltaTime * 0.5f;
            m_tran_target.transform.localEulerAngles = Vector3.Lerp(m_vec_start, m_vec_end, time);
            yield return null;
            // The reset check runs after the frame is shown, so the end angle stays on screen for
            // one frame before wrapping.
            if( time >= 1f)
            {
                time = 0f;
            }
        }
    }
}
