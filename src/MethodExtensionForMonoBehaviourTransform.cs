/*
 * Adds an extension that returns the component of type T on a component's GameObject, adding one
 * first when none exists.
 */
using UnityEngine;

using UnityEngine.UI;

public static class MethodExtensionForMonoBehaviourTransform
{

    static public T GetOrAddComponent<T>(this Component child) where T : Component
    {
        T result = child.GetComponent<T>();
        if (result == null)
        {
            result = child.gameObject.AddComponent<T>();
        }
        return result;
    }

}
