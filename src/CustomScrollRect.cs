using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Empty placeholder component.
/// </summary>
public class CustomScrollRect : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
