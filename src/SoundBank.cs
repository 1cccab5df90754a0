using System;
using UnityEngine;

// Clips played under one name; a priority bank stops the sources that share its tag.
[Serializable]
public class SoundBank
{
    public string soundbankName = string.Empty;
    public AudioClip[] clips = new AudioClip[0];
    public float volumeFactor = 1;
    public string tag = string.Empty;
    public bool loop;
    public bool priority;
}
