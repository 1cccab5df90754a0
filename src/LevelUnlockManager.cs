using UnityEngine;

/// <summary>
/// Story level unlocks; GlobalScript holds it.
/// </summary>
public class LevelUnlockManager : MonoBehaviour
{
}
