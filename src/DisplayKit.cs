/*
 * Shows the queued kits' backgrounds on one image, each for at least displayTime seconds;
 * WaitForFinish yields until the queue is empty and the last one's time is up, while Stop drops
 * what remains.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows each loaded kit's background in turn while a level loads.
/// </summary>
public class DisplayKit : MonoBehaviour
{
    public RawImage image;
    public float displayTime = 1f;

    readonly Queue<Kit> queue = new Queue<Kit>();
    /// <summary>
    /// Negative infinity lets the first queued kit show at once.
    /// </summary>
    float shownAt = float.NegativeInfinity;

    public void QueueKit(Kit kit)
    {
        queue.Enqueue(kit);
    }

    void Update()
    {
        if (queue.Count > 0 && Time.time >= shownAt + displayTime)
        {
            image.texture = queue.Dequeue().BgMattePaint;
            shownAt = Time.time;
        }
    }

    public IEnumerator WaitForFinish()
    {
        while (queue.Count > 0 || Time.time < shownAt + displayTime) yield return null;
    }

    public void Stop()
    {
        queue.Clear();
        gameObject.SetActive(false);
    }
}
