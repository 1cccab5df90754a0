using UnityEngine;

// Sound banks kept as an asset, loaded into SoundEffects and unloaded by name.
public class SoundBankAsset : ScriptableObject
{
    public string bankName = string.Empty;
    public SoundBank[] bankList = new SoundBank[0];
}
