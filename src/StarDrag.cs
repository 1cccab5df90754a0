/*
 * Lets the user move or delete one star marker on the timeline, bound by setIndexAndSC to a slot
 * in the static lists of StarsCreator. In star mode a drag follows the pointer with a placement
 * bar. On release the star is re-added through addStar at the time under its x position, or
 * dropped if it lies outside every zone, and a CreatorAction is recorded. The old slot is then set
 * to time and position -1 and this object destroyed, so the indices held by other stars stay
 * valid.
 */
using UnityEngine;
using UnityEngine.UI;

class StarDrag : MonoBehaviour
{

    // reference to the sounds
    private SoundWaveform gameZone;

    // reference to the UI
    private CreatorUI uiInterface;

    private Vector3 initialPosition;

    private int index;

    private StarsCreator sc;

    private float originalTime;

    public void setIndexAndSC(int i, StarsCreator stc)
    {
        index = i;
        sc = stc;
    }

    void OnEnable()
    {
        gameZone = FindObjectOfType<SoundWaveform>();
        uiInterface = FindObjectOfType<CreatorUI>();
    }

    public void beginDrag()
    {
        if (uiInterface.isInStarMode() && !uiInterface.isInDeleteMode())
        {
            initialPosition = this.transform.position;
            this.transform.position = Input.mousePosition;
            uiInterface.placementBar.gameObject.SetActive(true);
            uiInterface.placementBar.transform.position = new Vector3(Input.mousePosition.x, uiInterface.placementBar.transform.position.y, uiInterface.placementBar.transform.position.z);
            // Kept for the CreatorAction recorded in endDrag.
            originalTime = StarsCreator.timeOfStars[index];
        }
    }

    public void drag()
    {
        if (uiInterface.isInStarMode() && !uiInterface.isInDeleteMode())
        {
            this.transform.position = Input.mousePosition;
            uiInterface.placementBar.transform.position = new Vector3(Input.mousePosition.x, uiInterface.placementBar.transform.position.y, uiInterface.placementBar.transform.position.z);
        }
    }

    public void endDrag()
    {
        if (uiInterface.isInStarMode() && !uiInterface.isInDeleteMode())
        {
            
            // These local coordinates match the ones addStar uses, so x converts back to a time
            // and y is checked against the zones.
            if (gameZone.nbZone(this.transform.localPosition.y) != -1)
            {
                StarDrag star = sc.addStar(gameZone.getTimeByPosition(this.transform.localPosition.x), StarsCreator.posOfStars[index], StarsCreator.durationOfStars[index], StarsCreator.finishOfStars[index]);
                
                uiInterface.addAction(new CreatorAction(star, originalTime, 0));


            }
            else {
                uiInterface.addAction(new CreatorAction((StarDrag)null, originalTime, StarsCreator.posOfStars[index]));
            }
            uiInterface.placementBar.gameObject.SetActive(false);
            StarsCreator.timeOfStars[index] = -1.0f;
            StarsCreator.posOfStars[index] = -1;
            DestroyImmediate(this.gameObject);
        }
    }
    public void OnMouseDown()
    {
        // Deleting also leaves a -1 slot instead of removing it, so indices stay valid; no
        // CreatorAction is recorded here.
        if (uiInterface.isInDeleteMode())
        {
            StarsCreator.timeOfStars[index] = -1.0f;
            StarsCreator.posOfStars[index] = -1;
            DestroyImmediate(this.gameObject);
        }

    }

    public int getIndex()
    {
        return index;
    }


}
