/// <summary>
/// Names four animation kinds: idle, star, obstacle and dust.
/// </summary>
public enum AyaAnimationType { Idle, Star, Obstacle, Dust }
