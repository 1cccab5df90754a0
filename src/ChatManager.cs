using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The phone of the memories room: shows the room's pending story as chat bubbles.
/// </summary>
public class ChatManager : MonoBehaviour
{
	public MemoriesRoom room;
	public Text title;
	public Transform content;
	// Bubble templates: the other side's messages and the player's own (senderSide).
	public Text otherBubble;
	public Text ownBubble;

	public void Flush()
	{
		foreach (Transform bubble in content)
		{
			Destroy(bubble.gameObject);
		}
	}

	// Stories are numbered from 1, as SaveUtilities.LastStorySeen counts them.
	public void DisplayStory()
	{
		StoryAsset story = room.storyList[room.pendingStory - 1];
		title.text = ScriptLocalization.Get(story.titleLocId);
		foreach (StoryAsset.StoryElement element in story.elements)
		{
			Text bubble = Instantiate(element.senderSide ? ownBubble : otherBubble, content, false);
			bubble.text = ScriptLocalization.Get(element.elementLocId);
			bubble.gameObject.SetActive(true);
		}
	}
}
