using System;
using UnityEngine;

/// <summary>
/// Story level unlocks; GlobalScript holds it.
/// </summary>
public class LevelUnlockManager : MonoBehaviour
{
    // One per story level: whether all its stars were won in normal and in hard.
    [Serializable]
    public class Level
    {
        public bool starsCompleteNormal, starsCompleteHard;

        public void SetStarsComplete(bool normal)
        {
            if (normal) starsCompleteNormal = true;
            else starsCompleteHard = true;
        }
    }

    public Level[] levels = new Level[0];
}
