/*
 * Searches SoundCloud each time this panel is enabled; SoundCloudSelect.soundCloudSearch switches
 * the panel off and on to start this. Results from any earlier search are destroyed first. Up to
 * 25 tracks are then queried through the shared SoundCloudSelect.scc, and one row is built for
 * each streamable result. The rows are placed by hand inside the data container, and
 * SoundCloudSelect wires their buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SoundCloudSearch : MonoBehaviour
{
    public SoundCloudSearchResult prefabSCReasult;
    public InputField soundtrackSearchInput;
    public RectTransform data;
    public RectTransform dataScrollbar;
    private SoundCloudSelect UI;

    void OnEnable()
    {
        // delete older result
        SoundCloudSearchResult[] old = FindObjectsOfType<SoundCloudSearchResult>();
        foreach(SoundCloudSearchResult sr in old)
        {
            // DestroyImmediate removes the old rows before any new ones are added under the same
            // parent.
            DestroyImmediate(sr.gameObject);
        }

        // An empty query still clears the old results, but starts no new search.
        if (soundtrackSearchInput.text.Length <= 0)
            return;

        UI = FindObjectOfType<SoundCloudSelect>();
        SimpleJSON.JSONNode json = (SoundCloudSelect.scc).searchTracks(soundtrackSearchInput.text, 25);

        if(json == null)
            return;

        int count = 0;

        // Resize the table
        data.sizeDelta = new Vector2(0, json.AsArray.Count * prefabSCReasult.GetComponent<LayoutElement>().preferredHeight - dataScrollbar.sizeDelta.y);
        dataScrollbar.GetComponent<Scrollbar>().value = 1;

        for (int i=0; i < json.AsArray.Count; i++)
        {
            SoundCloudSearchResult newOb = null;
            try
            {
                bool streamable = ((string)json[i]["streamable"]).CompareTo("true") == 0;

                if (streamable)
                {
                    newOb = Instantiate(prefabSCReasult);
                    newOb.transform.SetParent(data.transform, false);
                    newOb.initialize((string)json[i]["id"], (string)json[i]["title"], "Not yet", (string)json[i]["duration"]);
                    newOb.transform.name = "SoundCloud result " + count;
                    // Each row is centred in its own slot below the top: count 0 sits at -0.5h,
                    // count 1 at -1.5h, count 2 at -2.5h.
                    newOb.GetComponent<RectTransform>().anchoredPosition = new Vector2(
                        newOb.GetComponent<RectTransform>().anchoredPosition.x,
                        -(count + count + 1) * newOb.GetComponent<RectTransform>().rect.height * 0.5f);

                    UI.setButtonToFunctions(newOb);


                    count++;
                }
            }
            catch
            {
                // A malformed result, such as a non-numeric duration that makes initialize throw,
                // removes the half-built row. count is not advanced, so the next row takes over
                // that slot.
                if (newOb != null)
                    Destroy(newOb.gameObject);
            }

        }

        GetComponent<ScrollRect>().verticalScrollbar.value = 0;
        data.anchoredPosition = new Vector2(data.anchoredPosition.x, - data.rect.height * 0.5f);
    }
}
