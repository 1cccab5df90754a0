/*
 * Drives a scrollable waveform timeline for a music clip and converts between song time and x
 * position in the scrolled content. In edit mode this object's scrollbar seeks playback. In play
 * mode playback drives the scrollbar, and a second progression bar mirrors it. In GD mode each
 * click or touch spawns an obstacle, which pointerUp then keeps or removes depending on how long
 * the press lasted.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent (typeof (UnityEngine.UI.Scrollbar))]
[RequireComponent (typeof (UnityEngine.UI.ScrollRect))]
[RequireComponent (typeof (RectTransform))]

class SoundWaveform : MonoBehaviour
{
    public RectTransform rectCanvas;
	public RectTransform data;
	public WaveformGenerator waveformGenerator;
	public AudioSource musicPlayer;
	public UnityEngine.UI.Scrollbar progressionBar;

	public CreatorUI ui;

	/// <summary>
	/// Seconds of lead-in before time zero, applied by both position conversions.
	/// </summary>
	float timeGap = 2.5f;

	bool loaded = false;

	UnityEngine.UI.Scrollbar scroll;


	bool playMode = false;

	void Awake()
	{
		scroll = GetComponent<UnityEngine.UI.Scrollbar>();
	}

	public void initialize()
	{
		waveformGenerator.GenerateWaveform();

		float baseOffset = 1000.0f;

		// Equals (1000 / displayedDuration) * (clip length + displayedDuration). Example: with 5 s
		// shown and a 60 s clip, 200 * 60 + 1000 = 13000.
		data.sizeDelta = new Vector2 ((baseOffset / waveformGenerator.displayedDuration) * musicPlayer.clip.length + baseOffset, data.sizeDelta.y);

		loaded = true; // The waveform can be used now
	}



	float timeElapsed = 0.0f;
	DraggableObject clickCreatedDO = null;
	void Update()
	{
		if (musicPlayer.clip == null)
			return;

		// Either playback ended, or the clip was not loaded so Play never ran; in both cases
		// return to edit mode.
		if (playMode && !musicPlayer.isPlaying) 
		{
			switchToPlayMode ();
		}
		if (playMode)
		{       
			scroll.value = musicPlayer.time / musicPlayer.clip.length;
		}
		else 
		{
			scroll.value = scroll.value > 1.0f ? 1.0f : scroll.value;
			musicPlayer.time = Mathf.Clamp01(scroll.value) * musicPlayer.clip.length;
		}

		progressionBar.value = scroll.value;

		if (clickCreatedDO != null)
			timeElapsed += Time.deltaTime;
	}

	public void progressionBarChanged()
	{
		// In play mode Update overwrites the scrollbar each frame, so the bar's value is ignored
		// here.
		if (!playMode) 
		{
			scroll.value = progressionBar.value;
		}
		ui.squareSizePanel.SetActive (false);
		ui.circleSizePanel.SetActive (false);

	}


	public float getXPositionByTime(float time)
	{
		// Example: with width 13000, a 60 s clip and 5 s shown, time 0 gives 2.5 / 65 * 13000 =
		// 500, and getTimeByPosition maps 500 back to 0.
		return ((time + timeGap) / (musicPlayer.clip.length + waveformGenerator.displayedDuration) * data.sizeDelta.x);
	}

	public float getTimeByPosition(float posX)
	{
		return (posX / data.sizeDelta.x) * (musicPlayer.clip.length + waveformGenerator.displayedDuration) - timeGap;
	}

	public int nbZone(float objy)
	{
		// Bands of height h are centred on y 0. Zone 3 spans (-h, h), zones 4 and 2 cover the next
		// 2h on each side, and zones 5 and 1 reach out to ±5h. Anything beyond that, or exactly on
		// ±h, gives -1. Example: with h 50, y 120 gives 4.
		float zoneheight = data.rect.height * 0.1f * data.transform.localScale.y;
		if (objy > 5 * zoneheight || objy < -5 * zoneheight)
			return -1;
		else if (objy > -zoneheight && objy < zoneheight)
			return 3;
		else if(objy > 3 * zoneheight)
			return 5;
		else if(objy > zoneheight)
			return 4;
		else if(objy < -3 * zoneheight)
			return 1;
		else if(objy < -zoneheight)
			return 2;
		return -1;
	}

	public float zonePositionF(float zone, float objHeight)
	{
		// Zone 0 is the bottom of the data area widened by half the object height, and each zone
		// step is a fifth of the widened height.
		return (data.transform.position.y - (getRealDataHeight() + objHeight) * 0.5f) + zone * (getRealDataHeight() + objHeight) * 1.0f * 0.2f;
	}

	public float ratioPosition(float posy, float objHeight)
	{
		// Inverse of zonePositionF. Example: with data y 300, real height 400 and object height 0,
		// the base is 100 and the step 80, so y 320 gives 2.75.
		return (((data.transform.position.y - (getRealDataHeight() + objHeight) * 0.5f) - posy) / ((getRealDataHeight() + objHeight) * 1.0f * 0.2f)) * -1.0f;
	}

	public bool loadingFinished()
	{
		return loaded;
	}

	public void switchToPlayMode ()
	{
		if (playMode)
		{
			// Play and Pause need a loaded clip, but the flag and the scrollbar lock change
			// regardless.
			if (musicPlayer.clip.loadState == AudioDataLoadState.Loaded)
			{
				musicPlayer.Pause();
			}
			playMode = false;
			scroll.interactable = true;
		} 
		else 
		{
			if (musicPlayer.clip.loadState == AudioDataLoadState.Loaded)
			{
				musicPlayer.clip = musicPlayer.clip;
				musicPlayer.Play();
			}
			playMode = true;
			scroll.interactable = false;
		}
	}

	public float getRealDataHeight()
	{
		// Converts canvas units to screen pixels: 200 units on a 1080-unit canvas with a 540 px
		// screen gives 100.
		return data.rect.height * Screen.height / rectCanvas.rect.height;

	}

	public void pointerUp()
	{
		if(ui.isGDMode() && clickCreatedDO != null)
		{
			
				// A press held over 0.3 s cancels the obstacle spawned by OnClick, while a short
				// tap keeps it.
				if(timeElapsed > 0.3f)
				{
					DestroyImmediate(clickCreatedDO.gameObject);
				}
				else
				{
					clickCreatedDO.gameObject.SetActive(true);
				}

			timeElapsed = 0.0f;
			clickCreatedDO = null;
		}
	}

	public void OnClick()
	{

		if(ui.isGDMode())
		{
			List<Vector2> coordsClick = new List<Vector2>();
			// Fewer than two touches use the mouse position; otherwise one obstacle is spawned per
			// touch.
			if(Input.touchCount < 2)
			{
				coordsClick.Add(Input.mousePosition);
			}
			else
			{
				for(int i = 0; i < Input.touchCount; ++i)
				{
					coordsClick.Add(Input.GetTouch(i).position);
				}
			}

			for(int j = 0; j < coordsClick.Count; ++j)
			{
				Dictionary<ObstacleType, DraggableObject> GDPrefabs = new Dictionary<ObstacleType, DraggableObject>() {
					{ ObstacleType.SQUARE, ui.prefabsSeqSquares[0] },
					{ ObstacleType.CIRCLE, ui.prefabsSeqCircles[0] },
					{ ObstacleType.TRIANGLE_UP, ui.prefabTriangleUp },
					{ ObstacleType.TRIANGLE_DOWN, ui.prefabTriangleDown }
				};

				Dictionary<ObstacleType, DraggableObject> SEBPrefabs = new Dictionary<ObstacleType, DraggableObject>() {
				{ ObstacleType.SQUARE, ui.prefabSEBSquare },
				{ ObstacleType.CIRCLE, ui.prefabSEBCircle },
				{ ObstacleType.TRIANGLE_UP, ui.prefabSEBTriangleUp },
				{ ObstacleType.TRIANGLE_DOWN, ui.prefabSEBTriangleDown }
				};



				Dictionary<int,DraggableObject> squares = new Dictionary<int, DraggableObject> () {
					{1, ui.prefabsSeqSquares[0]},
					{2, ui.prefabsSeqSquares[1]}
				};

				Dictionary<int,DraggableObject> circles = new Dictionary<int, DraggableObject> () {
					{1, ui.prefabsSeqCircles[0]},
					{2, ui.prefabsSeqCircles[1]},
					{5, ui.prefabsSeqCircles[2]}
				};

				DraggableObject createdOBS = null;
				// SEB mode uses its own prefab for every type. Otherwise a size above 1 picks a
				// larger square or circle prefab: circle size 2 takes the second, and any larger
				// size the third.
				if (ui.isSEBMode ())
				{
					createdOBS = Instantiate (SEBPrefabs [ui.getGDObstacleType ()]);
				}
				else if (ui.getGDObstacleType () == ObstacleType.SQUARE && ui.getSquareSize () > 1)
				{
					createdOBS = Instantiate (ui.prefabsSeqSquares[1]);
					createdOBS.eventObj.setSize (ui.getSquareSize ());
				}
				else if (ui.getGDObstacleType () == ObstacleType.CIRCLE && ui.getCircleSize () > 1)
				{
					createdOBS = Instantiate (ui.prefabsSeqCircles[(ui.getCircleSize () == 2) ? 1 : 2]);
					createdOBS.eventObj.setSize (ui.getCircleSize ());
				}
				else 
				{
					createdOBS = Instantiate (GDPrefabs [ui.getGDObstacleType ()]);
				}
				createdOBS.transform.SetParent (ui.isSEBMode() ? ui.SEBZone.transform : ui.SEQZone.transform, false);
				createdOBS.transform.position = coordsClick [j];
				createdOBS.eventType = ui.getGDEventType ();
				createdOBS.obstacleType = ui.getGDObstacleType ();
				createdOBS.eventObj.setType (ui.getGDEventType ());
				createdOBS.eventObj.setObstacleType (ui.getGDObstacleType ());
				// Triangles above the middle (ratio over 2.5) point down and those below point up;
				// a mismatch flips the type and rotates the object 180 degrees.
				if (createdOBS.obstacleType == ObstacleType.TRIANGLE_UP) 
				{
					if (ratioPosition (createdOBS.transform.position.y, 0.0f) > 2.5f) 
					{
						createdOBS.obstacleType = ObstacleType.TRIANGLE_DOWN;
						createdOBS.eventObj.setObstacleType (ObstacleType.TRIANGLE_DOWN);
						createdOBS.transform.Rotate (new Vector3 (0f, 0f, 1f), 180f);
					}
				} 
				else if (createdOBS.obstacleType == ObstacleType.TRIANGLE_DOWN) 
				{
					if (ratioPosition (createdOBS.transform.position.y, 0.0f) < 2.5f) 
					{
						createdOBS.obstacleType = ObstacleType.TRIANGLE_UP;
						createdOBS.eventObj.setObstacleType (ObstacleType.TRIANGLE_UP);
						createdOBS.transform.Rotate (new Vector3 (0f, 0f, 1f), 180f);
					}
				}

				if(Mathf.Abs(createdOBS.transform.position.x - ui.skate.transform.position.x) <= 25.0f)
				{
					createdOBS.transform.position = new Vector3(ui.skate.transform.position.x, createdOBS.transform.position.y, createdOBS.transform.position.z);
				}

				createdOBS.setUpDragObj(false, false);
				// Only the last obstacle created is tracked, so pointerUp decides the fate of that
				// one alone.
				clickCreatedDO = createdOBS;
				clickCreatedDO.gameObject.SetActive(true);
			}
		}
	}
}
