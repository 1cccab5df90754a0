using System;
using UnityEngine;

/// <summary>
/// One spawnable obstacle, prop or giant of a kit: its sprites and how it moves, fades and reacts to a hit.
/// </summary>
public class KitElementAsset : ScriptableObject
{
    [Serializable]
    public class SpriteAnimation
    {
        public Sprite[] sprites = new Sprite[0];
        public bool loop;
    }

    public SpriteAnimation baseVisual = new SpriteAnimation(), hitVisual = new SpriteAnimation();
    public float frameTime = 0.1f;

    public ObstacleType type;
    public Vector3 Offset;
    public Vector3 Scale = Vector3.one;
    public bool flippable = true;
    public float speedDelta, speedFactor = 1, syncOffset, horizontalFactor;

    public bool dontFadeOnCollision, shakeOnHit, stopAfterHit;
    public Color colorOverride = Color.white;
    public bool fadeOverrideDistance, fadeOverrideTime;
    public float fadeDistance, fadeTime;
}
