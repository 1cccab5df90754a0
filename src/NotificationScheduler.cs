using UnityEngine;

/// <summary>
/// Schedules the game's local notifications; GlobalScript holds it.
/// </summary>
public class NotificationScheduler : MonoBehaviour
{
}
