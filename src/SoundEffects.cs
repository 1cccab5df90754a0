/*
 * Plays named sound banks through a fixed pool of AudioSource components that Awake adds to this
 * GameObject. Banks are found by lowercased name in a dictionary filled from the inspector array
 * and later from SoundBankAsset lists. PlaySound takes the first pooled source that is not
 * playing, copies the bank's volume, loop, tag and priority onto it, picks a clip, and then either
 * plays it or fades it in. The Stop methods select pooled sources by playing state, loop flag,
 * bank name or tag, and stop or fade them. Fades run as coroutines that flag the source, so a fade
 * started during another one waits for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;

public class SoundEffects : MonoBehaviour
{

    /// <summary>
    /// FadeIn starts playback at zero volume and rises to the volume already set on the source;
    /// FadeOut lowers the volume to zero and then stops the source.
    /// </summary>
    public enum FadeDirection { FadeIn, FadeOut };

    /// <summary>
    /// Pool entry wrapping one AudioSource together with the settings of the bank that last used
    /// it. The fields keep their values after playback ends, so the bank and tag filters in the
    /// Stop methods still match a finished source until another bank is loaded into it.
    /// </summary>
    public class SFXSource
    {
        public AudioSource source; //unity Audiosource component
        public float volume; //volume factor of the soundbank
        public string bankName = string.Empty; //current loaded bank
        public bool loop;
        /// <summary>
        /// Set only while FadeSource runs its inner fade; LoadBank clears it whenever the source is
        /// reused.
        /// </summary>
        public bool fading;
        public string tag = string.Empty; //tag of the soundbank
        public bool priority; //override lock of another soundbank with same tag

        public bool isPlaying { get { return source.isPlaying; } }

        //load a bank into the source
        public void LoadBank(SoundBank sb)
        {
            volume = sb.volumeFactor;
            // The volume must be on the AudioSource before any fade, because a FadeIn reads it as
            // its target.
            source.volume = volume;
            // Names and tags are lowercased so that PlaySound and the Stop methods compare them
            // without regard to case.
            bankName = sb.soundbankName.ToLower();
            tag = sb.tag.ToLower();

            loop = sb.loop;
            source.loop = loop;
            priority = sb.priority;
            fading = false;
        }

        //load a sound into the source
        public void LoadClip(AudioClip clip)
        {
            source.clip = clip;
        }
    }



    //main sources pool
    private List<SFXSource> sourcesList;
    /// <summary>
    /// Read only in Awake, so changing it later does not resize the pool; PlaySound returns null
    /// when every source is busy.
    /// </summary>
    public int sourceCount = 5; //amount of sources available to be created on unity editor
    public SoundBank[] soundClips;
    public float baseVolume = 0.45f;

    //banks dictionary
    private Dictionary<string, SoundBank> banks; //global soundbank dictionary
    /// <summary>
    /// Maps a lowercased SoundBankAsset name to the lowercased bank names it added, which is what
    /// UnloadBankAsset removes.
    /// </summary>
    private Dictionary<string, List<string>> externalBank;

    public void Awake()
    {
        GameUtilities.soundFX = this;

        banks = new Dictionary<string, SoundBank>();

        sourcesList = new List<SFXSource>(sourceCount);

        //load banks and populate dictionary
        foreach (SoundBank sb in soundClips)
        {
            // A later bank with the same lowercased name overwrites an earlier one.
            banks[sb.soundbankName.ToLower()] = sb;
        }
        // After the copy, the dictionary is the only lookup.
        soundClips = null;
        

        //instantiate sources
        for (int i = 0; i < sourceCount; ++i)
            sourcesList.Add(new SFXSource {source = gameObject.AddComponent<AudioSource>() });

        externalBank = new Dictionary<string, List<string>>();
    }

    //play a sound effect given the bankName of the config and desired playing volume
    public AudioSource PlaySound(string bankName, float fadeTime = 0.0F, int id = 0)
    {
        bankName = bankName.ToLower();
        //check if source is null
        if (!banks.ContainsKey(bankName))
        {
            Debug.LogWarning(string.Format("Soundbank {0} not found", bankName));
            return null;
        }

        //check if soundbank is empty
        if (banks[bankName].clips.Length == 0)
        {
            Debug.LogWarning(string.Format("Soundbank {0} is empty!", bankName));
            return null;
        }

        SoundBank sb = banks[bankName];

        //check for priority tag
        if (sb.priority)
        {
            // A priority bank first stops, with no fade, every pooled source that has its tag,
            // whether playing or not, so one of those sources can be claimed just below.
            StopAllTag(sb.tag);
        }
        else if (sourcesList.Any(source => source.tag == sb.tag.ToLower() && source.priority && source.isPlaying))
        {
            return null;
        }

        // Pool order decides which source is taken; paused or finished sources count as free.
        SFXSource freeSource = sourcesList.FirstOrDefault(source => !source.isPlaying);

        if (freeSource == null)
        {
            Debug.LogWarning(string.Format("Couldn't find a free source for {0}", bankName));
            return null;
        }
        //load soundbank data into the free source
        freeSource.LoadBank(sb);
        //if id is 0, get a random clip

        if (id == 0)
            freeSource.LoadClip(sb.clips.RandomElement());
        else if (id > 0 && id <= sb.clips.Length)
            freeSource.LoadClip(sb.clips[id - 1]);
        else
        {
            freeSource.LoadClip(sb.clips.RandomElement());
            Debug.LogWarning(string.Format("Invalid id {0} for soundbank {1}", id, bankName));
        }
        
        // Pitch may have been changed by ModulatePitch on an earlier use of this source.
        freeSource.source.pitch = 1.0F; //reset sound pitch

        //start fading to play or just play the clip
        if (fadeTime > 0.0F)
        {
            // StartCoroutine runs FadeAudioSource up to its first yield, so Play has already been
            // called when the source is returned.
            StartCoroutine(FadeSource(freeSource, FadeDirection.FadeIn, fadeTime));
        }
        else
        {
            freeSource.source.volume = freeSource.volume;
            freeSource.source.Play();
        }

        // The caller gets the AudioSource itself and can adjust it further, for example with
        // ModulatePitch.
        return freeSource.source;
    }

    #region stop sounds
    //stop all playing sounds, with or without fade
    public void StopAll(float fadeTime = 0.2f)
    {
        foreach (SFXSource src in sourcesList.Where(s => s.isPlaying))
        {
            StopSource(src, fadeTime);
        }
    }

    public void StopAllLoops(float fadeTime = 0.2f)
    {
        var loopingSources = sourcesList.Where(s => s.loop && s.isPlaying);
        foreach (SFXSource src in loopingSources)
        {
            StopSource(src, fadeTime);
        }
    }

    public void StopBank(string bankName, float fadeTime = 0.2f)
    {
        bankName = bankName.ToLower();
        var bankSources = sourcesList.Where(s => s.bankName == bankName && s.isPlaying);
        foreach (SFXSource src in bankSources)
        {
            StopSource(src, fadeTime);
        }
    }

    /// <summary>
    /// The default fade of zero stops matching sources at once, and playing state is not checked.
    /// </summary>
    public void StopAllTag(string tag, float fadeTime = 0.0f)
    {
        tag = tag.ToLower();
        var tagSources = sourcesList.Where(s => s.tag == tag);
        foreach (SFXSource src in tagSources)
        {
            StopSource(src, fadeTime);
        }
    }

    /// <summary>
    /// With a fade, the source keeps playing until the fade finishes, so it is not free in the pool
    /// right away.
    /// </summary>
    public void StopSource(SFXSource src, float fadeTime = 0.0F)
    {
        if(fadeTime > 0.0F)
        {
            StartCoroutine(FadeSource(src, FadeDirection.FadeOut, fadeTime));
        }else
            src.source.Stop();
    }
    #endregion

    #region fading
    /// <summary>
    /// Keeps fades on one source in sequence: a second fade waits each frame until the first ends
    /// or the source stops. It is then dropped if its end state already holds, for example a
    /// FadeOut queued behind a FadeOut that has stopped the source.
    /// </summary>
    public IEnumerator FadeSource(SFXSource src, FadeDirection direction, float fadeTime)
    {
        //if is already fading, wait until it stops
        if(src.fading)
        {
            Debug.LogWarning("Already fading!");
            while (src.fading && src.isPlaying)
                yield return null;
            if ((!src.isPlaying && direction == FadeDirection.FadeOut) || (src.isPlaying && direction == FadeDirection.FadeIn))
                yield break;
        }

        src.fading = true;
        // Waiting on the nested coroutine keeps fading true until FadeAudioSource, including its
        // last frame, has finished.
        yield return StartCoroutine(FadeAudioSource(src.source, direction, fadeTime));
        src.fading = false;
    }

    /// <summary>
    /// Static, so any AudioSource can use it; a FadeIn targets whatever volume the source holds
    /// when it is called.
    /// </summary>
    public static IEnumerator FadeAudioSource(AudioSource src, FadeDirection direction, float fadeTime)
    {
        float start,end = 0f;
        switch (direction)
        {
            case FadeDirection.FadeIn:
                start = 0.0F; 
                end = src.volume; 
                src.volume = 0.0F;
                src.Play();
                break;
            case FadeDirection.FadeOut:
            default:
                start = src.volume;
                end = 0.0F;
                break;
        }

        float f = 0f;
        // Uses unscaled time, so fades still progress while Time.timeScale is zero. With a
        // fadeTime of 0.5 at 60 fps there are about 30 steps, with t going 0, 0.033, 0.067 and so
        // on.
        while (f < fadeTime)
        {
            float t = f / fadeTime;
            src.volume = Mathf.Lerp(start, end, t);
            yield return null;
            f += Time.unscaledDeltaTime;
        }
        // The loop ends before t reaches 1, so the exact end volume is set here.
        src.volume = end;
        // The source is stopped one frame after its volume reaches zero.
        yield return null;
        if (direction == FadeDirection.FadeOut)
            src.Stop();
    }

    /// <summary>
    /// Same frame loop as FadeAudioSource but for pitch, and it ignores the fading flag; PlaySound
    /// sets pitch back to 1.
    /// </summary>
    public static IEnumerator ModulatePitch(AudioSource src, float begin, float end, float duration)
    {
        float f = 0f;
        while (f < duration)
        {
            float t = f / duration;
            src.pitch = Mathf.Lerp(begin, end, t);
            yield return null;
            f += Time.unscaledDeltaTime;
        }
        src.pitch = end;
    }
    #endregion
    #region add remove soundbanks dinamically
    public void LoadBankAsset(SoundBankAsset asset)
    {
        string assetName = asset.bankName.ToLower();
        // Loading an asset with the same name again replaces its name list, and its banks
        // overwrite any bank of the same name, including inspector banks.
        externalBank[assetName] = new List<string>(asset.bankList.Length);
        //add soundbank to the global dictionary
        foreach(SoundBank sb in asset.bankList)
        {
            banks[sb.soundbankName.ToLower()] = sb;
            externalBank[assetName].Add(sb.soundbankName.ToLower());
        }
    }

    public void UnloadBankAsset(SoundBankAsset asset)
    {
        UnloadBankAsset(asset.bankName);
    }

    public void UnloadBankAsset(string soundBankName)
    {
        string assetName = soundBankName.ToLower();
        if (externalBank.ContainsKey(assetName))
        {
            // Keys are bank names alone, so a name this asset shares with a bank loaded elsewhere
            // is removed as well.
            foreach (string bankName in externalBank[assetName])
            {
                if (banks.ContainsKey(bankName))
                    banks.Remove(bankName);
            }
        }
    }
    #endregion

    #region SoundEvents
    public void PlaySoundEvent(SoundEvent se)
    {
        // WaitForSeconds runs on scaled time, unlike the unscaled fades.
        if (se.delay > 0.0f)
            StartCoroutine(PlaySoundDelayed(se.soundBankName,se.delay));
        else
            PlaySound(se.soundBankName);
    }

    public IEnumerator PlaySoundDelayed(string soundBank,float delay)
    {
        yield return new WaitForSeconds(delay);
        PlaySound(soundBank);
    }
#endregion
}
