/*
 * Represents one SoundCloud search result row. It stores the track id and shows the title, author
 * and a formatted length, and it exposes the use and preview buttons for SoundCloudSelect to wire.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundCloudSearchResult : MonoBehaviour
{
    public Text title;
    public Text author;
    public Button use;
    private string resultID;
    public Text duration;
    public Button preview;
    public Image previewImage;

    // result initialization
    public void initialize(string id, string trackTitle, string auth, string musicLength)
    {
        resultID = id;
        title.text = trackTitle;
        author.text = auth;

        // Process the music length
        int seconds = int.Parse(musicLength) / 1000;
        int minutes = 0;
        while (seconds >= 60)
        {
            minutes++;
            seconds -= 60;
        }
        duration.text = minutes + ":" + (seconds < 10 ? "0" + seconds : seconds + "");
    }

    public Button getMyPreviewButton()
    {
        return preview;
    }

    public Button getMyUseButton()
    {
        return use;
    }

    public string getID()
    {
        return resultID;
    }

    public Image getPreviewImage()
    {
        return previewImage;
    }
}
