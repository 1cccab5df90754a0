using UnityEngine;

/// <summary>
/// A burst on the screen interface (dust chain, orb caught), played where a world position is seen.
/// </summary>
public class DustUI : MonoBehaviour
{
    public Animator animator;

    public void Init(Vector3 worldPosition)
    {
        transform.position = GameUtilities.mainCamera.GetComponent<Camera>().WorldToScreenPoint(worldPosition);
        animator.Play("Burst", -1, 0);
    }
}
