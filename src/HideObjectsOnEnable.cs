/*
 * Hides every assigned object in objectsToHide while this component is enabled and shows them
 * again when it is disabled, skipping null entries.
 */
using UnityEngine;

public class HideObjectsOnEnable : MonoBehaviour
{
    public GameObject[] objectsToHide;

    void OnEnable()
    {
        foreach (var obj in objectsToHide)
        {
            if (obj != null)
                obj.SetActive(false);
        }
    }

    void OnDisable()
    {
        foreach (var obj in objectsToHide)
        {
            if (obj != null)
                obj.SetActive(true);
        }
    }
}
