using System.Collections;
using UnityEngine;

/// <summary>
/// Scrolling list of the library: rows are children of dataZone.
/// </summary>
public class TrackLists : MonoBehaviour
{
    public CreatorLibrary ui;
    public GameObject noInternet;
    public GameObject loadingGO;
    public GameObject dataZone;
    public float elementHeight = 100;

    public void setDataRectSize(int count)
    {
        RectTransform rect = dataZone.GetComponent<RectTransform>();
        if (rect != null)
        {
            rect.sizeDelta = new Vector2(rect.sizeDelta.x, count * elementHeight);
        }
    }

    public void emptyScrollRectData()
    {
        foreach (Transform child in dataZone.transform)
        {
            Destroy(child.gameObject);
        }
        setDataRectSize(0);
    }

    /// <summary>
    /// Shows the one track whose id is given.
    /// </summary>
    public IEnumerator GetOneTrack(string trackId)
    {
        emptyScrollRectData();
        loadingGO.SetActive(true);
        noInternet.SetActive(!SocialInitialization.isInternet());
        yield return null;
        loadingGO.SetActive(false);
    }
}
