/*
 * Drives one spawned track element. InitMetadata copies settings from the KitElementAsset elem,
 * places the object at its spawn coordinates, puts it either in the moving container or in the
 * fixed container with its own movement coroutine, and sets up fading and destruction. InitGraphic
 * shows the first sprite and may start the sprite animation. CheckCollision waits until audio time
 * passes objectTime, then marks the hit, may change speed or shake the camera, and for an obstacle
 * close to the player's track position calls the overridable FallbackJump or FallbackCollision.
 * Shown alpha is always baseAlpha (fade progress) times alphaFactor (from the element's color),
 * and every coroutine stops when the object is disabled.
 */
using UnityEngine;
using System.Collections;

public class SpawnObject : MonoBehaviour
{
    /// <summary>
    /// Time in milliseconds. It stays at long.MaxValue until InitMetadata runs, so FadeMessage
    /// fades the object in up to that point.
    /// </summary>
    protected long initTime = long.MaxValue;
    public float objectTime;
    public float trackPosition;
    public float speed;
    public float objectSize = 0.5f;
    public float speedFactor = 1.0f;
    public float seqScale = 1.0f;
    public Vector3 seqOffset = Vector3.zero;
    public float fadeWait = 1.0f;
    public float fadeTime = 1.5f;
    public bool flipped;
    public bool jumpable;
    public bool crouchable;
    public KitElementAsset elem;
    public SpriteRenderer spriteRenderer;
    protected bool afterHit;
    /// <summary>
    /// Set once FadeOut passes its wait, which blocks a second FadeOut and any later FadeMessage.
    /// </summary>
    private bool isFading;
    public float frameWait;
    public bool recalculateSpeed;
    public bool stopAfterhit;
    public float adjustedSpeed;
    protected bool moving;
	public bool front = true;
	public DestroyElement destroyElement;   
	public bool obstacle;
    protected bool sideElement;
	public bool movingUp;
    protected bool stopMovement = false;
    protected bool fadeOnCollision;
    protected bool fadedIn = false;
    protected float baseAlpha = 0.0f;
    protected float alphaFactor = 1.0f;
    private Color colorOverride = Color.white;
    public bool interruptFrameWait;
    /// <summary>
    /// Ensures CheckCollision cuts the current animation frame short only once.
    /// </summary>
    private bool alreadyInterrupt;

    void OnDisable()
    {
        // Stopped coroutines do not resume when the object is enabled again.
        StopAllCoroutines();
    }

    public IEnumerator CheckCollision(bool fadeAfterCollision = true)
    {
        // OR-ing means a true value set earlier stays true, unless the element sets
        // dontFadeOnCollision.
        fadeOnCollision |= fadeAfterCollision;
        if (elem != null && elem.dontFadeOnCollision)
        {
            fadeOnCollision = false;
        }

        // Sleeps in scaled game time until about 0.2 s before objectTime: with objectTime 10 and
        // audio time 7 it waits 2.8 s. A negative wait resumes on the next frame, and the loop
        // below then checks audio time every frame.
        yield return new WaitForSeconds(objectTime - GameUtilities.GetCurrentAudioTime() - 0.2f);

        while (true)
        {
            float time = GameUtilities.GetCurrentAudioTime();
            if (objectTime < time)
            {
                if (!alreadyInterrupt) {
                    alreadyInterrupt = true;
                    // Ends GraphicManager's current WaitNextFrame early, so the hit visual appears
                    // without waiting for the rest of frameWait.
                    interruptFrameWait = true;
                }
                //PLAYER HITTED THE NOTE
                afterHit = true;
                if (stopAfterhit)
                {
                    // Only affects objects running MoveCoroutine, which then moves at
                    // adjustedSpeed alone: with adjustedSpeed 8, speedFactor 1.5 and speed 2 the
                    // total drops from 14 to 8.
                    speedFactor = 1.0f;
                    speed = 0.0f;
                    recalculateSpeed = true;
                }

                if (elem != null && elem.shakeOnHit)
                {
                    GameUtilities.engine.ShakeCamera();
                }

                if (obstacle){
					// Distance across the track: trackPosition 2.0 against a player at 2.3 gives
					// 0.3, which is inside an objectSize of 0.5.
					float playerDistance = Mathf.Abs(trackPosition - GameUtilities.GetPlayerTrackPosition());

                    if (playerDistance < objectSize)
                    {
                        if (jumpable && GameUtilities.engine.jumpHit)
                        {
                            FallbackJump();
                        }
                        else
                        {
                            FallbackCollision();
                        }
                    }

                    // The fade applies to obstacles even when the player was out of range.
                    if (fadeOnCollision) StartCoroutine(FadeOut());
                }
                yield break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Empty hooks here, so only subclasses react to collisions and jumps.
    /// </summary>
    public virtual void FallbackCollision()
    {       
    }

    public virtual void FallbackJump()
    {
    }
    //fade out effect
    public IEnumerator FadeOut()
    {
        // Both of two overlapping calls wait fadeWait seconds; the later one then exits on
        // isFading.
        yield return new WaitForSeconds(fadeWait);

        if (isFading)
        {
            yield break;
        }
        isFading = true;
        Color c = spriteRenderer.color;
        // Counts down in scaled time, so a fadeTime of 1.5 takes baseAlpha from 1 toward 0 over
        // 1.5 s, and then the GameObject is destroyed.
        for (float f = fadeTime; f >= 0; f -= Time.deltaTime)
        {
            baseAlpha = f / fadeTime;
            c.a = baseAlpha * alphaFactor;
            spriteRenderer.color = c;
            yield return null;
        }
        baseAlpha = 0.0f;
        c.a = baseAlpha * alphaFactor;
        spriteRenderer.color = c;
        Destroy(gameObject);
        yield break;
    }

    //fade in effect
    public IEnumerator FadeIn(float duration)
    {
        // fadedIn is set before the loop, so a second call ends even while the first fade is still
        // running.
        if (fadedIn) yield break;
        fadedIn = true;
        Color c = spriteRenderer.color;
        for (float f = 0; f < duration; f += Time.deltaTime)
        {
            baseAlpha = f / duration;
            c.a = baseAlpha * alphaFactor;
            spriteRenderer.color = c;
            yield return null;
        }
        baseAlpha = 1.0f;
        c.a = baseAlpha * alphaFactor;
        spriteRenderer.color = c;
        yield break;
    }

    public IEnumerator MoveCoroutine()
    {
        // A negative total means the object moves backwards, and it is then marked as not in
        // front.
        float totalSpeed = adjustedSpeed * speedFactor + speed;
        if (totalSpeed < 0)
        {
            front = false;
        }

        while (true)
        {
            if (stopMovement) 
            {
                yield break;
            }
            // Changes to the speed fields take effect only when recalculateSpeed is set.
            if (recalculateSpeed)
            {
                totalSpeed = adjustedSpeed * speedFactor + speed;
                recalculateSpeed = false;
            }
            transform.Translate(new Vector3(0, 0, totalSpeed * Time.deltaTime));
            yield return null;
        }
    }

    public void SetSprite(Sprite sprite){
        spriteRenderer.sprite = sprite;
        Color c = spriteRenderer.color;
        // New frames keep the current fade alpha; before any fade-in they stay fully transparent.
        c.a = baseAlpha * alphaFactor;
        if (!fadedIn)
        {
            c.a = 0.0f;
        }
        spriteRenderer.color = c;
    }

    public void Flip(){
        // Side elements mirror on x only when not moving up. Others mirror when trackPosition is
        // above 2.7, or above 2.2 with a 1-in-2 chance, because the integer Random.Range returns 0
        // or 1.
        if (sideElement) {
			if (!movingUp) {
                transform.localScale = Vector3.Scale(new Vector3(-1, 1, 1), transform.localScale);
            }
			flipped = !movingUp;            
        } else {
			if (trackPosition > 2.7f || (trackPosition > 2.2f && Random.Range(0, 2) == 0)) {
				transform.localScale = Vector3.Scale (new Vector3 (-1, 1, 1), transform.localScale);
				flipped = true;
			}
        }
    }

	//setter for fadeTime
	public void SetFadeoutTime(float time){
		// Does nothing unless a DestroyElement component is already attached.
		DestroyElement d = gameObject.GetComponent<DestroyElement> ();
		if (d == null)
			return;
		d.mode = ElementDestroyMode.DestroyModeTime;
		d.lifespan = time;
    }

	//setter for fadeDistance
	public void SetFadeoutDistance(float distance){
		DestroyElement d = gameObject.GetComponent<DestroyElement> ();
		if (d == null)
			return;
		d.mode = ElementDestroyMode.DestroyModeDistance;
		d.destroyDistance = distance;
    }

	/// <summary>
	/// time is in the same milliseconds as initTime. Past initTime the object fades out at once at
	/// half speed, so a fadeTime of 1.5 becomes 0.75; otherwise it fades in over the engine's
	/// crossfade duration.
	/// </summary>
	public void FadeMessage(long time){
		if (isFading)
			return;
		//initiate fadein or fadeout depending on time
		if (initTime < time) {
			fadeTime /= 2;
			fadeWait = 0.0f;
			StartCoroutine (FadeOut());
		} else
			StartCoroutine (FadeIn(GameUtilities.engine.CrossfadeTextureDuration));
	}

	public void InitMetadata(){
		if (elem != null) {
			Color c = elem.colorOverride;
			alphaFactor = c.a;
		}

        //fading duration
        initTime = (long)(objectTime * 1000.0f);

        if (elem.stopAfterHit) stopAfterhit = true;
		
		
		if (elem.flippable == true)
			Flip();

		speed = elem.speedDelta;  
         
        speedFactor = elem.speedFactor;

        if(elem.type == ObstacleType.SQUARE)
        {
            // SQUARE elements move against their configured speed direction.
            speedFactor = -speedFactor;
        }

        if (GameUtilities.engine.KitPrep == 0)
            StartCoroutine(FadeIn(1.0f));

        // An object whose motion matches the current track speed exactly rides the moving
        // container without its own coroutine; any other object sits in the fixed container and
        // moves itself.
        if (speed == 0 && speedFactor == 1 && adjustedSpeed == GameUtilities.GetCurrentSpeed())
            transform.SetParent(GameUtilities.movingObstacleContainer.transform, false);
        else
        {
            transform.SetParent(GameUtilities.fixedObstacleContainer.transform, false);
            StartCoroutine(MoveCoroutine());
        }

        Vector3 offset = elem.Offset + seqOffset;

        // When flipped, the x offset is mirrored to match the sprite.
        if(flipped)
            offset.Scale(new Vector3(-1, 1, 1));

        //initial position for sprite
        transform.position = GameUtilities.GetSpawnCoordinates(objectTime, trackPosition, speed, speedFactor, adjustedSpeed) + offset - new Vector3(0, 0, elem.syncOffset);

        if (elem.type != ObstacleType.TRIANGLE_DOWN && elem.type != ObstacleType.TRIANGLE_UP && !sideElement)
        {
            // Delays the hit time by the time needed to cover syncOffset: a syncOffset of 2 at a
            // total speed of 8 adds 0.25 s.
            objectTime += elem.syncOffset / (adjustedSpeed * speedFactor + speed);
        }
		else if (obstacle )
		{
			// Triangle and side obstacles are moved to this fixed position instead.
			transform.position = new Vector3 (0, -20, 20);
		}
      
        //element sizing, additional scale from sequences
        transform.localScale = Vector3.Scale(elem.Scale, transform.localScale);
        // The element's scale is applied first and the sequence scale on top of it.
        transform.localScale = Vector3.Scale(new Vector3(seqScale, seqScale, seqScale), transform.localScale);

        //fadeout on distance/time for sequences
        if (elem.fadeOverrideDistance)
            SetFadeoutDistance(elem.fadeDistance);

        if (elem.fadeOverrideTime)
            SetFadeoutTime(elem.fadeTime);


        // Uses the current track speed rather than adjustedSpeed. A backward-moving obstacle fades
        // on collision instead of running DestroyElement.Init.
        float totalSpeed = speedFactor * GameUtilities.GetCurrentSpeed() + speed;
        if (totalSpeed < 0 && obstacle)
        {
            fadeOnCollision = true;
        }
        else
            destroyElement.Init();
    }

    public void InitGraphic()
    {
        // Requires at least one base sprite, and the first must not be null.
        if (elem.baseVisual == null || elem.baseVisual.sprites == null || elem.baseVisual.sprites.Length < 1 || elem.baseVisual.sprites[0] == null)
        {
            Debug.LogWarning("Error! Null sprite / Visual");
            return;
        }
        SetSprite(elem.baseVisual.sprites[0]);
        
        if (elem.baseVisual.sprites.Length > 1 || (elem.hitVisual != null && elem.hitVisual.sprites.Length > 0))
        {
            // The coroutine is started by name so that StartHitVisual can stop it by the same
            // name.
            StartCoroutine("GraphicManager");
        }
    }

    public void StartHitVisual()
    {
        // Animation stops on its current frame; nothing switches to the hit sprites.
        StopCoroutine("GraphicManager");
    }

    /// <summary>
    /// Without hit sprites it loops the base sprites forever or plays them once. With hit sprites
    /// it cycles the base sprites until afterHit, checked only after each full cycle, waits for
    /// afterHit, and then loops or plays the hit sprites once.
    /// </summary>
    private IEnumerator GraphicManager()
    {
        frameWait = elem.frameTime;

        if (elem.hitVisual == null || elem.hitVisual.sprites.Length < 1)
        {
            if (elem.baseVisual.loop && elem.baseVisual.sprites.Length > 1)
            {
                while (true)
                {
                    foreach (Sprite s in elem.baseVisual.sprites)
                    {
                        SetSprite(s);
                        yield return StartCoroutine(WaitNextFrame(frameWait));
                    }
                }
            }
            else
            {
                foreach (Sprite s in elem.baseVisual.sprites)
                {
                    SetSprite(s);
                    yield return StartCoroutine(WaitNextFrame(frameWait));
                }
            }
        }
        else
        {
            if (elem.baseVisual.loop && elem.baseVisual.sprites.Length > 1)
            {
                while (!afterHit)
                {
                    foreach (Sprite s in elem.baseVisual.sprites)
                    {
                        SetSprite(s);
                        yield return StartCoroutine(WaitNextFrame(frameWait));
                    }
                }
            }
            else
            {
                foreach (Sprite s in elem.baseVisual.sprites)
                {
                    SetSprite(s);
                    yield return StartCoroutine(WaitNextFrame(frameWait));
                }
            }

            // Covers a non-looping base sequence that finishes before the hit.
            while (!afterHit)
            {
                yield return new WaitForEndOfFrame();
            }

            if (elem.hitVisual.loop && elem.hitVisual.sprites.Length > 1)
            {
                while (true)
                {
                    foreach (Sprite s in elem.hitVisual.sprites)
                    {
                        SetSprite(s);
                        yield return StartCoroutine(WaitNextFrame(frameWait));
                    }
                }
            }
            else
            {
                foreach (Sprite s in elem.hitVisual.sprites)
                {
                    SetSprite(s);
                    yield return StartCoroutine(WaitNextFrame(frameWait));
                }
            }
        }
        yield return null;
    }

    /// <summary>
    /// Waits framewait seconds of scaled time, or less if interruptFrameWait is set. The flag is
    /// cleared on entry and exit, so an interrupt raised before this call starts has no effect.
    /// </summary>
    private IEnumerator WaitNextFrame(float framewait)
    {
        float t = 0;
        interruptFrameWait = false;
        while (t < framewait && !interruptFrameWait)
        {
            t += Time.deltaTime;
            yield return null;
        }
        interruptFrameWait = false;
    }

}
