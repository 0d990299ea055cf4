/*
 * Base class for scenes; the default back-key handler does nothing.
 */
using UnityEngine;

public class SceneBase : MonoBehaviour
{
    public virtual void AndroidBackKey ()
    {

    }
}
