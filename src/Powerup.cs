/// <summary>
/// An orb on the road, caught at its time when the player is near it: a Bonus orb is one of the level's
/// collectible stars, a Life orb fills the life bar. Jumping over it instead counts for an achievement.
/// </summary>
public class Powerup : SpawnObject
{
    public PowerupType type;
    public int powerupId;

    void OnEnable()
    {
        obstacle = true;
        StartCoroutine(CheckCollision(true));
    }

    void Start()
    {
        SetSprite(GameUtilities.engine.powerUp[(int)type]);
        StartCoroutine(FadeIn(.5f));
    }

    public override void FallbackCollision()
    {
        if (type == PowerupType.Life)
            GameUtilities.engine.progressScript.ProgressUpdate(ProgressEventType.PowerupLife);
        GameUtilities.engine.PowerupCollision(this);
        Destroy(gameObject);
    }

    public override void FallbackJump()
    {
        GameUtilities.engine.PowerupJump();
    }
}
