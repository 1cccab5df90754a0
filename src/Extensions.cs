using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Extensions
{
    /// <summary>
    /// Delete all the children of a transform
    /// </summary>
    /// <param name="t"></param>
    public static void DestroyChildren(this Transform t)
    {
        // Children are collected first and destroyed afterwards so the transform is not altered
        // while being iterated; Destroy is deferred to the end of the frame anyway, so children
        // still exist right after this call.
        var list = new List<GameObject>();

        foreach (Transform child in t) { list.Add(child.gameObject); }

        list.ForEach(child => UnityEngine.Object.Destroy(child));
    }

    /// <summary>
    /// Delete all the children of a transform, if they are not named as exception
    /// </summary>
    /// <param name="t"></param>
    public static void DestroyChildrenExcept(this Transform t, string exception)
    {
        var list = new List<GameObject>();

        // Matches by exact name, so every child with that name is kept, not only the first.
        foreach (Transform child in t) { if (child.name != exception) list.Add(child.gameObject); }

        list.ForEach(child => UnityEngine.Object.Destroy(child));
    }

    /// <summary>
    /// Delete all the children of a gameobject
    /// </summary>
    /// <param name="t"></param>
    public static void DestroyChildren(this GameObject go)
    {
        DestroyChildren(go.transform);
    }

    /// <summary>
    /// Delete all the children of a gameobject if they are not named as exception
    /// </summary>
    /// <param name="t"></param>
    public static void DestroyChildrenExcept(this GameObject go, string exception)
    {
        DestroyChildrenExcept(go.transform, exception);
    }

    /// <summary>
    /// Return a random element from an array
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="array"></param>
    /// <returns></returns>
    public static T RandomElement<T>(this T[] array) where T : class
    {
        // Avoid null references
        if (array == null) { Debug.LogWarning("Array is null"); return null; }
        // Returns null for an empty array instead of letting Range(0, 0) index past the end.
        if (array.Length < 1) { Debug.LogWarning("Array is empty"); return null; }
        // The int overload of Random.Range excludes the maximum, so every index from 0 to Length-1
        // can come out.
        return array[UnityEngine.Random.Range(0, array.Length)];
    }

    /// <summary>
    /// Return a random Vector3 between two vectors.
    /// If linear==true , the vectors are between two linear points
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <param name="linear"></param>
    /// <returns></returns>
    public static Vector3 RandomizeWith(this Vector3 baseVector, Vector3 otherVector, bool linear = false)
    {
        // Each axis is drawn on its own, so the result falls anywhere in the box spanned by the
        // two vectors.
        if (!linear)
        {
            return new Vector3(
                    UnityEngine.Random.Range(baseVector.x, otherVector.x),
                    UnityEngine.Random.Range(baseVector.y, otherVector.y),
                    UnityEngine.Random.Range(baseVector.z, otherVector.z));
        }
        else
        {
            // One shared factor keeps the result on the segment between the two vectors.
            return Vector3.Lerp(baseVector, otherVector, UnityEngine.Random.Range(0f, 1f));

        }

    }

    /// <summary>
    /// A Function to fade the alpha value of a canvasGroup and
    /// set interactable and blockRaycasts to correct values after
    /// </summary>
    /// <param name="canvasGroup"></param>
    /// <param name="time"></param>
    /// <param name="fadeIn"></param>
    /// <param name="unscaledTime"></param>
    /// <returns></returns>
    public static IEnumerator Fade(this CanvasGroup canvasGroup, float time, bool fadeIn, bool unscaledTime = true)
    {
        float from = fadeIn ? 0 : 1;
        float to = 1 - from;
        // Input is disabled for the whole fade; only the end state restores it.
        canvasGroup.interactable = false;

        // Waits one frame before the first alpha change, so the fade starts on the next frame.
        yield return null;

        float t = 0f;
        // A time of 0 or less skips the loop and jumps straight to the final alpha, avoiding the t
        // / time division.
        while (t < time)
        {
            canvasGroup.alpha = Mathf.Lerp(from, to, t / time);
            yield return null;
            // Unscaled time by default, so the fade still runs while Time.timeScale is 0.
            t += unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
        }
        // Sets the exact end value, because the last loop step stops short of t == time.
        canvasGroup.alpha = to;
        canvasGroup.interactable = fadeIn;
        canvasGroup.blocksRaycasts = fadeIn;
    }

    /// <summary>
    /// A Function to fade the alpha value of a canvasGroup and
    /// set interactable and blockRaycasts to correct values after
    /// </summary>
    /// <param name="canvasGroup"></param>
    /// <param name="time"></param>
    /// <param name="fadeIn"></param>
    /// <param name="unscaledTime"></param>
    /// <returns></returns>
    public static IEnumerator Fade(this CanvasGroup canvasGroup, float time, bool fadeIn, bool unscaledTime, bool blockRaycast)
    {
        float from = fadeIn ? 0 : 1;
        float to = 1 - from;
        canvasGroup.interactable = false;

        yield return null;

        float t = 0f;
        while (t < time)
        {
            canvasGroup.alpha = Mathf.Lerp(from, to, t / time);
            yield return null;
            t += unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
        }
        canvasGroup.alpha = to;
        canvasGroup.interactable = fadeIn;
        // Same as the other overload, but the caller chooses blocksRaycasts rather than tying it
        // to fadeIn.
        canvasGroup.blocksRaycasts = blockRaycast;
    }

    /// <summary>
    /// A simple extension to simply wait a while then active the object
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="active"></param>
    /// <param name="time"></param>
    /// <returns></returns>
    public static IEnumerator WaitThenActive(this GameObject obj, bool active = true, float time = 1, bool unscaledTime = false)
    {
        if (unscaledTime)
        {
            float t = 0f;

            while (t < time)
            {
                yield return null;
                t += Time.unscaledDeltaTime;
            }
        }
        else
        {
            // WaitForSeconds follows Time.timeScale, so with a timeScale of 0 this branch never
            // finishes.
            yield return new WaitForSeconds(time);
        }
        // The object may be destroyed during the wait; Unity's overloaded null check catches that.
        if (obj != null)
        {
            obj.SetActive(active);
        }
    }

    /// <summary>
    /// A simple way to get full string from a dictionnary
    /// </summary>
    /// <param name="dic"></param>
    /// <returns></returns>
    public static string ToStringFull(this System.Collections.IDictionary dic)
    {
        string ret = String.Empty;

        foreach (var key in dic.Keys)
        {
            // Throws if a value is null; the result ends with a trailing ';', e.g. "a:1;b:2;".
            ret += key.ToString() + ":" + dic[key].ToString() + ";";
        }

        return ret;
    }

    /// <summary>
    /// Converts this date at a timestamp since epoch.
    /// </summary>
    /// <param name="date"></param>
    /// <returns></returns>
    public static int ToTimestamp(this DateTime date)
    {
        // DateTime with unspecified kind; the subtraction does no time-zone conversion, so a local
        // date gives a local-based count of seconds.
        var epoch = new DateTime(1970, 1, 1);
        // Fractional seconds are truncated, and the int cast overflows for dates after early 2038.
        return (int)date.Subtract(epoch).TotalSeconds;
    }

    /// <summary>
    ///  Converts a hex string to byte array
    /// </summary>
    /// <param name="hex"></param>
    /// <returns></returns>
    public static Byte[] ToByteArray(this String hex)
    {
        // Takes every even index as the start of a two-digit pair; an odd-length string throws at
        // the last pair, e.g. "abc" fails on "c".
        return Enumerable.Range(0, hex.Length)
                 .Where(x => x % 2 == 0)
                 .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                 .ToArray();
    }

    /// <summary>
    /// XOR operation on 2 byte arrays
    /// </summary>
    /// <param name="bytes"></param>
    /// <param name="other"></param>
    /// <returns></returns>
    public static byte[] XorWith(this byte[] bytes, byte[] other)
    {
        // Arrays of different length are returned unchanged without any XOR.
        if (bytes.Length != other.Length) return bytes;

        for (int i = 0; i < bytes.Length; i++)
        {
            // XORs in place, so the caller's first array is modified as well as returned.
            bytes[i] = (byte)(bytes[i] ^ other[i]);
        }
        return bytes;
    }

    /// <summary>
    /// XOR operation on 2 hex strings
    /// </summary>
    /// <param name="hex"></param>
    /// <param name="otherHex"></param>
    /// <returns></returns>
    public static string XorWith(this string hex, string otherHex)
    {
        var bytes = hex.ToByteArray().XorWith(otherHex.ToByteArray());
        // Lowercase, two digits per byte, so "0A" XOR "00" gives "0a".
        var result = string.Join(string.Empty, bytes.Select(x => x.ToString("x2")).ToArray());
        return result;
    }
}
