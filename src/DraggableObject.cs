using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One item of the editor timeline and the event it stands for: x is its time on the waveform, y its
/// zone. A palette item has no waveform yet, so it is not saved.
/// </summary>
class DraggableObject : MonoBehaviour
{
	public Event eventObj = new Event();
	public bool isFromSEB;
	public EventType eventType;
	public ObstacleType obstacleType;
	public Text customText;
	SoundWaveform gameZone;

	public bool isInMenu()
	{
		return gameZone == null;
	}

	public void setGameZone(SoundWaveform sw)
	{
		gameZone = sw;
	}

	// On the timeline the item takes its zone's scale, whatever the palette showed.
	public void setSize(bool onTimeline)
	{
		if (onTimeline)
			transform.localScale = Vector3.one;
	}

	// Zones are bands of a fifth of the waveform height, 3 on its centre line (SoundWaveform.nbZone).
	public void setPosition(float timeSec, float zone, EventType et, ObstacleType ot)
	{
		transform.localPosition = new Vector3(gameZone.getXPositionByTime(timeSec), (zone - 3) * gameZone.data.rect.height * 0.2f * gameZone.data.transform.localScale.y, 0);
	}

	public void setCustomText(Event e)
	{
		if (customText != null)
			customText.text = e.getType() == EventType.OBSTACLE || e.getType() == EventType.ELEMENT ? e.getID().ToString() : e.getType() == EventType.SPEED ? "Speed " + e.getSpeed() : e.getType().ToString();
	}

	// An item tapped onto the waveform (not placed from its event) takes the zone it lies in.
	public void setUpDragObj(bool placed, bool fromFile)
	{
		if (gameZone == null)
			gameZone = FindObjectOfType<SoundWaveform>();
		if (!placed)
			eventObj.setZone(gameZone.nbZone(transform.localPosition.y));
	}
}
