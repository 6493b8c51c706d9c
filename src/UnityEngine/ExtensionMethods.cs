/*
 * SuperInvoke runs a call on a MonoBehaviour after a delay through a coroutine the behaviour owns.
 * The call is given either as a method name, found by reflection and invoked with one argument, or
 * as a delegate. Deactivating or destroying the behaviour's object stops a pending call.
 */
using System.Collections;
using UnityEngine;
using System;
using System.Reflection;

// This class contains all the extension methods for this project
namespace UnityEngine
{
    public static class ExtensionMethods
    {
        public static void SuperInvoke(this MonoBehaviour behaviour, string method, float delay, System.Object options)
        {
            // options is wrapped in a one-element array, so the target method must take exactly
            // one parameter, and null arrives as a single null argument.
            behaviour.StartCoroutine(internal_SuperInvoke(behaviour, method, new float[] { delay, 1 }, new System.Object[] { options }));
        }

        public static void SuperInvoke(this MonoBehaviour behaviour, Action action, float delay)
        {
            behaviour.StartCoroutine(internal_SuperInvoke(behaviour, action, delay));
        }

        static IEnumerator internal_SuperInvoke(this MonoBehaviour behaviour, string method, float[] delays, System.Object[] options)
        {
            // With no positive delay the call runs at once, inside StartCoroutine, before
            // SuperInvoke returns.
            if (delays[0] > 0)
                yield return new WaitForSeconds(delays[0]);

            // GetMethod with only a name finds public methods, so a private method counts as
            // missing and hits the error below.
            MethodInfo info = behaviour.GetType().GetMethod(method);
            if (info == null)
            {
                Debug.LogError(behaviour.gameObject.name + " has no receiver for " + method, behaviour);
                yield break;
            }

            info.Invoke(behaviour, options);
            yield return null;
        }

        static IEnumerator internal_SuperInvoke(this MonoBehaviour behaviour, Action action, float delay)
        {
            if (delay > 0)
                yield return new WaitForSeconds(delay);

            action();
            yield return null;
        }
    }
}
