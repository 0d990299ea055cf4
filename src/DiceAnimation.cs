/*
 * Stores one optional callback, which each SetCompleteAction call replaces. Complete invokes it if
 * set and then deactivates this GameObject.
 */
using UnityEngine;

public class DiceAnimation : MonoBehaviour {

    UnityEngine.Events.UnityAction m_action_complete;

    public void SetCompleteAction(UnityEngine.Events.UnityAction action_complete)
    {
        m_action_complete = action_complete;
    }

    public void Complete()
    {
        if(m_action_complete != null)
        {
            m_action_complete();
        }

        this.gameObject.SetActive(false);
    }
}
