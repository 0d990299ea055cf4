/*
 * Serializable UnityEvent subclasses taking no argument, a bool, an int or a long, so they can
 * appear in the Inspector.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class EventVoid : UnityEvent { }
[System.Serializable]
public class EventBool : UnityEvent<bool> { }
[System.Serializable]
public class EventInteger : UnityEvent<int> { }
[System.Serializable]
public class EventLongInteger : UnityEvent<long> { }
