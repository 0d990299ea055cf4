/*
 * Flies a pooled hint item from m_trans_from to a target position along a quadratic Bezier curve
 * through BezierManager. When the flight ends, the item goes back to the pool and the callback
 * runs. Items wait in a stack under m_trans_hide and sit under m_trans_show while moving. Init
 * creates two items, and Pop adds two more when the stack is empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class HintEffect : MonoBehaviour {
    public Transform m_trans_from;
    public BezierManager bezierManager;
    public Transform m_trans_hide;
    public Transform m_trans_show;

    Stack<Transform> m_stack_hint = new Stack<Transform>();

    // Use this for initialization
    public void Init () {
        for (int i = 0; i < 2; ++i)
        {
            CreateHint();
        }
	}

    public void ShowHintItem(Vector3 vec_to, UnityAction onComplete)
    {
        Vector3[][] array_move = new Vector3[3][];
        for (int i = 0, iMax = array_move.Length; i < iMax; ++i)
        {
            array_move[i] = new Vector3[iMax - i];
        }
        array_move[0][0] = m_trans_from.localPosition;
        // The middle control point sits halfway in y and, by a coin flip, takes either the
        // target's or the start's x, so the curve bows one of two ways. Its z is 0.
        array_move[0][1] = new Vector3(Random.Range(0,2) == 0 ? vec_to.x : m_trans_from.localPosition.x, (vec_to.y + m_trans_from.localPosition.y) / 2.0f ,0.0f);
        array_move[0][2] = vec_to;

        Transform trans_target = Pop();

        // A speed of 2 makes the flight take about half a second; the item returns to the pool
        // before onComplete runs.
        bezierManager.MoveObject(trans_target, array_move, 2.0f, () => {
            Push(trans_target);

            if (onComplete != null)
                onComplete.Invoke();
            });
    }

    private void CreateHint()
    {
        var hint = Instantiate(Resources.Load<GameObject>("InGame/HintItem"));
        Push(hint.transform);
    }

    private void Push(Transform trans_target)
    {
        trans_target.SetParent(m_trans_hide);
        trans_target.localScale = Vector3.one;
        m_stack_hint.Push(trans_target);
    }

    private Transform Pop()
    {
        if(m_stack_hint.Count == 0)
        {
            for(int i = 0; i < 2; ++i)
            {
                CreateHint();
            }
        }

        var trans_target = m_stack_hint.Pop();
        trans_target.SetParent(m_trans_show);
        return trans_target;
    }
}
