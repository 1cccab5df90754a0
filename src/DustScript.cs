using UnityEngine;

/// <summary>
/// A dust grain on the road: it comes toward the player and, at its time, is caught if the player is within
/// dustSize of it on the track.
/// </summary>
public class DustScript : MonoBehaviour
{
    public static float speedFactor = 1;

    public float dustTime, trackPosition, adjustedSpeed;
    public float dustSize = .5f;
    bool passed;

    void Update()
    {
        transform.Translate(new Vector3(0, 0, adjustedSpeed * speedFactor * Time.deltaTime));
        if (!passed && GameUtilities.GetCurrentAudioTime() >= dustTime)
        {
            passed = true;
            bool caught = Mathf.Abs(GameUtilities.GetPlayerTrackPosition() - trackPosition) < dustSize;
            GameUtilities.engine.DustCollision(this, caught);
            Destroy(gameObject, caught ? 0 : 1);
        }
    }
}
