using System;

// A sound bank played by an animation, after a delay in seconds.
[Serializable]
public class SoundEvent
{
    public string soundBankName;
    public float delay;
}
