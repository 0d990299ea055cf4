using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Non-generic subclasses so these events can be declared and serialized as concrete types.
/// </summary>
public class EventVoid : UnityEvent { }
public class EventBool : UnityEvent<bool> { }
public class EventInteger : UnityEvent<int> { }
public class EventLongInteger : UnityEvent<long> { }
