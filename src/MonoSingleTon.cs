/*
 * Lazy component singleton: the first Instance access finds an existing T in the scene or creates
 * a GameObject named after T with one added.
 */
using UnityEngine;

/// <summary>
/// 싱글톤 클래스 제네릭
/// </summary>
/// <typeparam name="T"></typeparam>
public class MonoSingleTon<T> : MonoBehaviour where T : Component
{
    private static T instance;

    public static T Instance
    {
        get
        {
            // Unity reports a destroyed component as null, so a destroyed instance is found or
            // recreated on the next access.
            if (instance == null)
            {
                instance = FindObjectOfType<T>();

                if (instance == null)
                {
                    GameObject obj = new GameObject(typeof(T).Name);
                    instance = obj.AddComponent<T>();
                }
            }
            return instance;
        }
    }
}
