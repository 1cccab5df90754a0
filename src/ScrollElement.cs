using UnityEngine;

/// <summary>
/// A row of a scrolling list, filled for the list entry whose number is given.
/// </summary>
public abstract class ScrollElement : MonoBehaviour
{
    public abstract void Init(int number);
}
