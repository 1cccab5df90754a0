using UnityEngine;

/// <summary>
/// Menu audio singleton: the buttons' validate and cancel sounds, the menus' music and the banks of its sound effects.
/// </summary>
public class MenuSounds : MonoBehaviour
{
	public static MenuSounds Instance;

	public AudioSource source;
	public AudioClip validClip;
	public AudioClip cancelClip;
	// The menus' music, faded out when a level starts.
	public AudioSource music;
	public SoundEffects sfx;

	void Awake()
	{
		Instance = this;
	}

	public void ValidSound()
	{
		source.PlayOneShot(validClip);
	}

	public void CancelSound()
	{
		source.PlayOneShot(cancelClip);
	}

	// Plays a bank of sfx: fades in over fade seconds; id picks the bank's clip from 1, 0 a random one.
	public void PlaySfx(string bank, float fade = 0, int id = 0)
	{
		sfx.PlaySound(bank, fade, id);
	}

	public void MainMusicStop(float fade)
	{
		StartCoroutine(SoundEffects.FadeAudioSource(music, SoundEffects.FadeDirection.FadeOut, fade));
	}
}
