using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level editor's controller: it opens the track named in LoadSceneHelper over its music's
/// waveform, and holds the timeline zones, the prefabs, the toolbar modes, the track settings, the
/// undo list and the error popup.
/// </summary>
class CreatorUI : MonoBehaviour
{
	public SoundWaveform soundwaveScript;
	public AudioSource musicPlayer;
	public TrackSave loadSave;
	public CreatorDust skate;
	public StarsCreator starsGrid;
	public GameObject SEQZone, SEBZone, DustZone, placementBar, savePopUp, errorPopUp, squareSizePanel, circleSizePanel;
	public Text songTitle, errorText;
	public DraggableObject[] prefabsSeqSquares, prefabsSeqCircles;
	public DraggableObject prefabTriangleUp, prefabTriangleDown, prefabCustomCommand;
	public DraggableObject prefabSquareTwoZonesFast, prefabCircleFast, prefabTriangleUpFast, prefabTriangleDownFast, prefabCustomCommandFast;
	public DraggableObject prefabSEBSquare, prefabSEBCircle, prefabSEBTriangleUp, prefabSEBTriangleDown, prefabSEBCustomCommand;
	public float grayCoef = 0.6f;

	// The toolbar: star, delete and tap-to-place modes, the beat-file layer, the shape and sizes to place.
	public bool starMode, deleteMode, gdMode, sebMode;
	public ObstacleType gdObstacleType = ObstacleType.SQUARE;
	public int squareSize = 1, circleSize = 1;

	// The track settings.
	public int initialSpeed = 20, indiceVisual;
	public string genre = "0";
	public Dictionary<string, string> seqHeaders;
	float[] roadShape = new float[11];

	[NonSerialized] public bool finishedLoadingOfSEQ, finishedLoadingOfSEB, fastLoad, saveFinished;
	List<CreatorAction> actions = new List<CreatorAction>();

	// Heights of the old one-number road shapes 2 to 7, in the Shape0..Shape10 unit (SpawnSystem scales those by 2.5).
	static readonly float[][] oldShapes = {
		new[] { 0.5f, 0.32029268f, 0.18029277f, 0.08017082f, 0.02004881f, 0f, 0.02004881f, 0.08017082f, 0.18029277f, 0.32029268f, 0.5f },
		new[] { -0.5f, -0.32029268f, -0.18029277f, -0.08017082f, -0.02004881f, 0f, -0.02004881f, -0.08017082f, -0.18029277f, -0.32029268f, -0.5f },
		new[] { 1f, 0.490635f, 0.16034164f, 0.010025169f, 0.04009762f, 0.25047657f, 0.04009762f, 0.010025169f, 0.16034164f, 0.490635f, 1f },
		new[] { -1f, -0.8f, -0.6f, -0.4f, -0.2f, 0f, 0.2f, 0.4f, 0.6f, 0.8f, 1f },
		new[] { 1f, 0.8f, 0.6f, 0.4f, 0.2f, 0f, -0.2f, -0.4f, -0.6f, -0.8f, -1f },
		new[] { 0f, 0.58778524f, 0.95105654f, 0.95105654f, 0.58778524f, 0f, -0.58778524f, -0.95105654f, -0.95105654f, -0.58778524f, 0f } };

	// A new track (no "sequence" key) gets its files named here; its music is the imported cache.
	IEnumerator Start()
	{
		LoadSceneHelper helper = LoadSceneHelper.Instance;
		if (!helper.KeyExists("sequence"))
			helper.Add("sequence", "@DATA@/" + DateTime.Now.Ticks + ".seq");
		string seq = helper.GetData("sequence").ToString();
		SequenceParser sp = new SequenceParser();
		sp.readSEQ(seq.Replace("@DATA@", Application.persistentDataPath));
		seqHeaders = sp.getHeaderData();
		helper.Add("seb", sp.GetHeaderOrValue("seb", (string)helper.GetData("seb", Path.ChangeExtension(seq, ".seb"))));
		helper.Add("mp3", sp.GetHeaderOrValue("mp3Path", helper.KeyExists("m4a") ? "file://@DATA@/cache.wav" : "file://@DATA@/cache.mp3"));
		songTitle.text = (string)helper.GetData("title", sp.GetHeaderOrValue("Title"));

		WWW www = new WWW(helper.GetData("mp3").ToString().Replace("@DATA@", Application.persistentDataPath));
		yield return www;
		musicPlayer.clip = www.GetAudioClip(false, false);
		soundwaveScript.initialize();
		yield return StartCoroutine(loadSave.loadSEQ());
		yield return StartCoroutine(loadSave.loadSEB());
	}

	public bool isInStarMode() { return starMode; }
	public bool isInDeleteMode() { return deleteMode; }
	public bool isGDMode() { return gdMode; }
	public bool isSEBMode() { return sebMode; }
	// The preview is the music playing under the waveform (SoundWaveform.switchToPlayMode).
	public bool isInPreview() { return musicPlayer.isPlaying; }
	public ObstacleType getGDObstacleType() { return gdObstacleType; }
	public EventType getGDEventType() { return sebMode ? EventType.ELEMENT : EventType.OBSTACLE; }
	public int getSquareSize() { return squareSize; }
	public int getCircleSize() { return circleSize; }

	public int getInitialSpeed() { return initialSpeed; }
	public void setInitialSpeed(int s) { initialSpeed = s; }
	public void setGenre(string g) { genre = g; }
	public float[] getRoadShape() { return roadShape; }
	public void setRoadShape(float[] s) { roadShape = (float[])s.Clone(); }
	public void setRoadShape(int shape)
	{
		roadShape = shape >= 2 && shape <= 7 ? oldShapes[shape - 2].Select(v => v / 2.5f).ToArray() : new float[11];
	}

	// The save button.
	public void save()
	{
		StartCoroutine(loadSave.save());
	}

	public void displayPopUpError(string message)
	{
		errorText.text = message;
		errorPopUp.SetActive(true);
	}

	public void addAction(CreatorAction action)
	{
		actions.Add(action);
	}

	// The undo button: takes back the last star placed, moved or deleted, or the last dust stroke.
	public void undo()
	{
		if (actions.Count == 0)
			return;
		CreatorAction action = actions[actions.Count - 1];
		actions.RemoveAt(actions.Count - 1);
		if (action.isDust())
		{
			List<float> keys = action.getListOfCreatedDust();
			if (keys.Count == 0)
				return;
			foreach (float t in keys)
				skate.getDust()[t] = -1;
			float from = soundwaveScript.getXPositionByTime(keys.Min()), to = soundwaveScript.getXPositionByTime(keys.Max());
			foreach (GameObject go in GameObject.FindGameObjectsWithTag("Dust"))
				if (go.transform.localPosition.x >= from && go.transform.localPosition.x <= to)
					DestroyImmediate(go);
		}
		else if (action.isStar())
		{
			int pos = action.getStarPos(), duration = 0, finish = 1;
			if (action.getObject() != null)
			{
				int i = action.getStarDrag().getIndex();
				pos = StarsCreator.posOfStars[i];
				duration = StarsCreator.durationOfStars[i];
				finish = StarsCreator.finishOfStars[i];
				StarsCreator.timeOfStars[i] = -1;
				StarsCreator.posOfStars[i] = -1;
				DestroyImmediate(action.getObject());
			}
			// A moved or deleted star comes back at its time from before.
			if (!action.isCreation())
				starsGrid.addStar(action.getStarOriTime(), pos, duration, finish);
		}
	}
}
