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
    public void initialize(string id, string t, string auth, string musicLength)
    {
        resultID = id;
        title.text = t;
        author.text = auth;

        // Process the music length
        int timeSplitter = int.Parse(musicLength) / 1000;
        int minutes = 0;
        while (timeSplitter >= 60)
        {
            minutes++;
            timeSplitter -= 60;
        }
        duration.text = minutes + ":" + (timeSplitter < 10 ? "0" + timeSplitter : timeSplitter + "");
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
