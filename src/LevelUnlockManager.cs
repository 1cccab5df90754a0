using System;
using UnityEngine;

/// <summary>
/// Story level unlocks; GlobalScript holds it.
/// </summary>
public class LevelUnlockManager : MonoBehaviour
{
    // One per story level, numbered from 1: whether all its stars were won in normal and in hard, kept in the save.
    [Serializable]
    public class Level
    {
        public int number;

        public void SetStarsComplete(bool normal)
        {
            PlayerPrefsSerializer.SetInt("story_level_" + number + (normal ? "_starsnormal" : "_starshard"), 1);
        }
    }

    public Level[] levels = new Level[0];
}
