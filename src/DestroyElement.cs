using System.Collections;
using UnityEngine;

/// <summary>
/// Removes a spawned element after its lifespan in seconds, or once it has travelled destroyDistance.
/// </summary>
public class DestroyElement : MonoBehaviour
{
    public ElementDestroyMode mode;
    public float lifespan = 5;
    public float destroyDistance = 60;

    public void Init()
    {
        if (mode == ElementDestroyMode.DestroyModeTime)
            Destroy(gameObject, lifespan);
        else
            StartCoroutine(WatchDistance(transform.position));
    }

    IEnumerator WatchDistance(Vector3 start)
    {
        while (Vector3.Distance(start, transform.position) < destroyDistance)
            yield return null;
        Destroy(gameObject);
    }
}
