/*
 * An empty Unity component; it declares no fields and runs no code.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPSDisplay : MonoBehaviour
{
}
