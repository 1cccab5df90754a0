/*
 * A star note on the 7-by-3 grid, timed against the audio clock in milliseconds. Tap stars are
 * graded on the first press and removed 1.5 s after their time. Hold stars are graded when their
 * duration ends, using the fraction of that time a pointer stayed pressed on them. Results and
 * misses go through GameUtilities.StarTapHandler, and links are started at the star's time and
 * killed when it is missed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class StarScript : MonoBehaviour {

    private Animator anim;
    private bool holdStateStarted;

    /// <summary>
    /// pointersOnStar counts pointers pressing on the star right now. clickCount counts presses not
    /// yet released, even after a drag off the star, so enter and exit adjust pointersOnStar only
    /// during a press.
    /// </summary>
    private int pointersOnStar = 0;
    private int clickCount = 0;
    private bool initialTapCheck = false;
    private bool holdStarComplete = false;

    public float totalHoldTime = 0;
    public ParticleSystem starCometParticle;

    public Image starComet;

    public RectTransform rect;
    public CanvasGroup canvasGroup;

    public float starTime;
    public float starHoldTime;

    public Image image;

    public bool isMulti;

    private bool tapped = false;
    private bool started = false;
    public bool isHoldStar;
    private float holdStart = 0;

    private bool exit;
    private float exitTime;
    public float exitTolerance = .3f;

    private bool holdComplete = false;

    /// <summary>
    /// These hashes are compared with the base layer's fullPathHash each frame.
    /// </summary>
    private int deadState = Animator.StringToHash("Base Layer.StarDead");
    private int holdState = Animator.StringToHash("Base Layer.StarHoldLoop");

    public Slider slider;
    public float sliderValue;

    public List<StarLink> links = new List<StarLink>();
    public Animator holdAnimator;

    public ParticleSystem particle;

    private void Start() {
        totalHoldTime = 0;
        pointersOnStar = 0;
        holdStarComplete = false;
        initialTapCheck = false;
        clickCount = 0;

        if (isHoldStar) {
            anim.Play("StarHoldGrow", -1, 0);
            // With a 1000 ms hold the speed is 3000 / 3000 = 1; longer holds slow this animator.
            holdAnimator.speed = 3000 / (2000 + starHoldTime);
            if (particle != null)
                StartCoroutine(StopParticles(.75f + starHoldTime / 1000));
        }
    }

    private void Awake() {
        anim = GetComponent<Animator>();
        rect = GetComponent<RectTransform>();
        anim.speed = 2f / GameUtilities.starOffset;

        tapped = false;
    }

    private void Update() {
        if (slider != null)
            slider.value = Mathf.Max(sliderValue, slider.value);


        var state = anim.GetCurrentAnimatorStateInfo(0);

        // starTime is in milliseconds and the audio clock in seconds; the started flag makes the
        // links start only once.
        if (!started && GameUtilities.GetCurrentAudioTime() > (starTime / 1000f)) {
            started = true;
            foreach (var link in links) {
                link.StartLink(0);
            }
        }

        if (state.fullPathHash == deadState) {
            // A star that reaches the dead state untapped counts as a miss and removes its links.
            // The return stops the rest of Update from using the destroyed object.
            if (!tapped)
            {
                foreach (var link in links)
                {
                    if (link != null)
                        link.Kill();
                }
                GameUtilities.StarTapHandler(this, false, 0, 0);
            }
            Destroy(gameObject);
            return;
        }

        if (state.fullPathHash == holdState && !holdStateStarted) {
            // Runs once, when the hold loop first plays.
            UpdateSpeedHold();
            holdStateStarted = true;
        }

        // pointersOnStar counts pointers currently pressed on the star. Hold time only accumulates in
        // the hold loop while at least one is down.
        if (isHoldStar && holdStateStarted && pointersOnStar > 0 && !holdStarComplete) {
            starComet.enabled = true;

            if (starCometParticle != null && !starCometParticle.isPlaying)
                starCometParticle.Play();

            // Hold time uses frame time, not the audio clock.
            totalHoldTime += Time.deltaTime;
        }
        else {
            if (isHoldStar) {
                starComet.enabled = false;

                if (starCometParticle != null && starCometParticle.isPlaying)
                    starCometParticle.Stop();
            }

            // A tap star lives until 1.5 s after its time; untapped ones also remove their links.
            if (GameUtilities.GetCurrentAudioTime() > starTime / 1000f + 1.5f && !isHoldStar) {
                if (!tapped)
                {
                    foreach (var link in links)
                        link.Kill();
                }
                Destroy(gameObject);
                return;
            }
        }

        // A hold star not pressed within 0.5 s of its time is reported as missed, once.
        if (isHoldStar && !initialTapCheck && !tapped && GameUtilities.GetCurrentAudioTime() > (starTime) / 1000f + .5f) {
            GameUtilities.StarTapHandler(this, false, 0, 0);
            initialTapCheck = true;
        }

        // A pressed hold is graded automatically when its duration ends, even if it is still held;
        // one never pressed was already reported as missed above and is only removed.
        if (!holdStarComplete && isHoldStar && GameUtilities.GetCurrentAudioTime() > (starTime + starHoldTime) / 1000f) {
            if (tapped)
                ReleaseHold();
            else
            {
                foreach (var link in links)
                    link.Kill();
                Destroy(gameObject);
            }
            holdStarComplete = true;
        }
    }

    #region Position

    public void SetPosition(int x, int y) {
        // Flips the row so that row 0 is the top; the anchors then stretch the star over its whole
        // cell. For example, x=3, y=0 gives anchors (3/7, 2/3) to (4/7, 1).
        y = 2 - y;
        //y to 2 - y because image needs to be flipped (it starts at bottom left, not top left)
        Vector2 minPos = new Vector2((x / 7f), (y / 3f));
        Vector2 maxPos = new Vector2(((x + 1) / 7f), ((y + 1) / 3f));
        rect.anchorMax = maxPos;
        rect.anchorMin = minPos;
        rect.anchoredPosition = Vector2.zero;
    }

    public void SetPosition(Vector2 position) {
        SetPosition((int)position.x, (int)position.y);
    }

    #endregion

    public void OnClick() {
        // Ignored while the game is paused and after the first accepted press, so this method
        // grades a star at most once.
        if (Time.timeScale == 0 || tapped) {
            return;
        }

        float audioTime = GameUtilities.GetCurrentAudioTime();

        ScoreGrade grade = GameUtilities.StarTapHandler(this, true, audioTime);

        if (!isHoldStar) {
            anim.SetBool("Perfect", (grade == ScoreGrade.Perfect));
            anim.SetTrigger("Tapped");

            // A tapped tap star stops taking input and plays its hit animation at normal speed.
            canvasGroup.interactable = false;
            canvasGroup.blocksRaycasts = false;

            anim.speed = 1;
        }
        else {
            // The press time is kept so the hold can be graded later.
            holdStart = GameUtilities.GetCurrentAudioTime();
            anim.SetTrigger("Hold");
        }

        tapped = true;
    }

    public void UpdateSpeedHold() {
        holdStateStarted = true;
        // A 1000 ms hold plays the loop at speed 2.
        anim.speed = 2000 / starHoldTime;
    }

    public void ReleaseHold() {
        // The flag makes the hold grade only once.
        if (holdComplete)
            return;

        holdComplete = true;

        // Passes the fraction of the hold spent pressed; for example, 0.8 s held over 1000 ms
        // gives 0.8.
        ScoreGrade grade = GameUtilities.StarTapHandler(this, true, holdStart, totalHoldTime / (starHoldTime / 1000f), true);

        anim.speed = 1;
        anim.SetBool("Perfect", (grade == ScoreGrade.Perfect));
        anim.SetTrigger("Tapped");
    }

    #region Colors

    public void SetColorCombo() {
        // Layer 1 holds the color animations, and each call restarts them from the beginning.
        anim.Play(isHoldStar ? "StarHoldCombo" : (isMulti ? "StarColorComboLink" : "StarColorCombo"), 1, 0);
    }
    public void SetColorNormal() {
        anim.Play(isHoldStar ? "StarHold" : (isMulti ? "StarColorLink" : "StarColorNormal"), 1, 0);
    }
    public void SetColorMultitap() {
        anim.Play(isHoldStar ? "StarHold" : "StarColorLink", 1, 0);
    }

    public void ComboMessage(bool comboActive) {
        if (comboActive)
            SetColorCombo();
        else
            SetColorNormal();
    }

    #endregion

    public void OnPointerDown() {
        pointersOnStar++;
        clickCount++;
        OnClick();
    }

    public void OnPointerUp() {
        // pointersOnStar is floored at zero here, but clickCount is not.
        if (pointersOnStar > 0)
            pointersOnStar--;

        clickCount--;
    }

    public void OnPointerExit() {
        // Leaving the star during a press stops it being counted, so hold time stops growing until
        // the pointer returns.
        if (clickCount > 0)
            pointersOnStar--;

        if (tapped && isHoldStar) {
            exit = true;
            exitTime = GameUtilities.GetCurrentAudioTime();
        }
    }

    public void OnPointerEnter() {
        if (clickCount > 0)
            pointersOnStar++;

        if (tapped && isHoldStar) {
            exit = false;
        }
    }

    /// <summary>
    /// Stops the hold particles after a delay; Start passes 0.75 s plus the hold length.
    /// </summary>
    public IEnumerator StopParticles(float wait) {
        yield return new WaitForSeconds(wait);
        if (particle != null)
            particle.Stop();
    }

}
