using UnityEngine;

/// <summary>
/// Menu audio singleton: the buttons' validate and cancel sounds.
/// </summary>
public class MenuSounds : MonoBehaviour
{
	public static MenuSounds Instance;

	public AudioSource source;
	public AudioClip validClip;
	public AudioClip cancelClip;
	// The menus' music, faded out when a level starts.
	public AudioSource music;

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

	public void MainMusicStop(float fade)
	{
		StartCoroutine(SoundEffects.FadeAudioSource(music, SoundEffects.FadeDirection.FadeOut, fade));
	}
}
