/*
 * Moves a Transform along a Bezier curve, one step per frame, using repeated linear interpolation.
 * Each frame, row i+1 of a triangular jagged array is filled by lerping neighbouring points of row
 * i at the current time. The single point in the last row becomes the new position. Callers pass
 * either ready-made control points, which are applied to localPosition, or Transforms whose world
 * positions seed row 0. onComplete runs once time passes totalTime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class BezierManager : MonoBehaviour {
    readonly float totalTime = 1.0f;

    public void MoveObject(Transform target, Vector3[][] array_move, float speed, UnityAction onComplete)
    {
        StartCoroutine(BezierMove(target, array_move, speed, onComplete));
    }

    public void MoveObject(Transform target, Transform[] array_move, float speed, UnityAction onComplete)
    {
        StartCoroutine(BezierMove(target, array_move, speed, onComplete));
    }

    /// <summary>
    /// array_move must be triangular, with the control points in row 0 and one fewer slot in each
    /// next row. Row 0 is only read, so the control points stay intact for the whole run.
    /// </summary>
    IEnumerator BezierMove(Transform target, Vector3[][] array_move, float speed, UnityAction onComplete)
    {
        target.localPosition = array_move[0][0];

        float time = 0.0f;
        while (time <= totalTime) // while문을 한 번 실행할 때마다 lerp 된 time을 곡선에 대입
        {
            yield return null;
            // speed scales the time step, so at speed 2 the curve takes about half a second. The
            // last pass can use a time slightly above 1, but Vector3.Lerp clamps it, so the object
            // ends exactly on the final control point.
            time += Time.deltaTime * speed;

            for (int i = 0, iMax = array_move.Length - 1; i < iMax; ++i)
            {
                for (int k = 0, kMax = array_move[i].Length - 1; k < kMax; ++k)
                {
                    array_move[i + 1][k] = Vector3.Lerp(array_move[i][k], array_move[i][k + 1], time);
                }
            }
            // With three control points, row 1 gets two lerps and row 2 gets one, so
            // array_move[2][0] is the quadratic Bezier point.
            target.localPosition = array_move[array_move.Length - 1][0];
        }

        if (onComplete != null)
            onComplete.Invoke();
    }

    IEnumerator BezierMove(Transform target, Transform[] array_trans, float speed, UnityAction onComplete)
    {
        // Control points are read from the Transforms once, here, so moving those Transforms
        // during the flight does not change the path.
        Vector3[][] array_move = new Vector3[array_trans.Length][];
        for (int i = 0, iMax = array_trans.Length; i < iMax; ++i)
        {
            // Row i gets iMax - i slots; for example, 4 Transforms give rows of 4, 3, 2 and 1.
            array_move[i] = new Vector3[iMax - i];
        }

        for (int i = 0, iMax = array_move[0].Length; i < iMax; ++i)
        {
            array_move[0][i] = array_trans[i].position;
        }

        target.position = array_move[0][0];

        float time = 0.0f;
        while (time <= totalTime) // while문을 한 번 실행할 때마다 lerp 된 time을 곡선에 대입
        {
            yield return null;
            time += Time.deltaTime * speed;

            for (int i = 0, iMax = array_move.Length - 1; i < iMax; ++i)
            {
                for (int k = 0, kMax = array_move[i].Length - 1; k < kMax; ++k)
                {
                    array_move[i + 1][k] = Vector3.Lerp(array_move[i][k], array_move[i][k + 1], time);
                }
            }
            target.position = array_move[array_move.Length - 1][0];
        }

        if (onComplete != null)
            onComplete.Invoke();
    }
}
