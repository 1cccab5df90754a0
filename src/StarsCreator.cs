/*
 * Keeps every star as one entry across four static parallel lists (time, zone, duration, finish),
 * shared by all instances and read through the static getters. addStar and starClick append to all
 * four lists together, spawn a StarDrag marker placed horizontally at the star's time, and give it
 * its list index. Entries are never removed here; StarDrag marks removed ones with time and
 * position -1.
 */
using UnityEngine;
using System.Collections.Generic;

class StarsCreator : MonoBehaviour
{

    //Time of the stars
    public static List<float> timeOfStars = new List<float>();

    public static List<int> posOfStars = new List<int>();

    public static List<int> durationOfStars = new List<int>();

    public static List<int> finishOfStars = new List<int>();

    //Reference to the sounds
    public AudioSource musicPlayer;

    // reference to the star animation
    public CreatorStarAnim starPrefab;

    //Sound waveform creator (gameZone)
    public SoundWaveform soundwaveScript;

    public StarDrag prefabStarHereImage;

    public RectTransform data;

    public GameObject starsParent;

    private CreatorUI uiInterface;

    private float partWidth;
    private float partHeight;

    private RectTransform myRectTransform;

    void OnEnable()
    {
        myRectTransform = GetComponent<RectTransform>();
        // Seven columns across the screen and three rows in this object's height, used by
        // getPosByZone.
        partWidth = Screen.width / 7.0f;
        partHeight = myRectTransform.rect.height / 3.0f;
        uiInterface = FindObjectOfType<CreatorUI>();
    }



    //Function called when we add a star
    public StarDrag addStar(float time, int zone, int duration, int finish)
    {
        timeOfStars.Add(time);
        posOfStars.Add(zone);
        durationOfStars.Add(duration);
        finishOfStars.Add(finish);
        Vector2 pos = getPosByZone(zone);
		StarDrag star = Instantiate(prefabStarHereImage);
        star.transform.SetParent(starsParent.transform, false);
        star.gameObject.tag = "Star";
        star.GetComponent<RectTransform>().localPosition = new Vector3(soundwaveScript.getXPositionByTime(time), star.GetComponent<RectTransform>().localPosition.y, star.GetComponent<RectTransform>().localPosition.z);
        // This is the index of the entries just appended; the lists only grow, so it stays valid.
        star.setIndexAndSC(timeOfStars.Count - 1, this);
        return star;
    }

    public void starClick(int zone)
    {
        float t = musicPlayer.time;
        timeOfStars.Add(t);
        posOfStars.Add(zone);
		// Stars placed by a click at the current playback time get duration 0 and finish 1.
		durationOfStars.Add(0);
		finishOfStars.Add(1);
        StarDrag star = Instantiate(prefabStarHereImage);
        star.transform.SetParent(starsParent.transform, false);
        star.gameObject.tag = "Star";
        star.GetComponent<RectTransform>().localPosition = new Vector3(soundwaveScript.getXPositionByTime(t), star.GetComponent<RectTransform>().localPosition.y, star.GetComponent<RectTransform>().localPosition.z);
        star.setIndexAndSC(timeOfStars.Count - 1, this);


        uiInterface.addAction(new CreatorAction(star, true));
    }

    public Vector2 getPosByZone(int z)
    {
        float posx = 0;
        float posy = 0;
        // There are three rows: zones 13 and up sit one row below this object, zones 6 to 12 level
        // with it, and zones 0 to 5 one row above. The top row skips column 3, so zones 3 to 5 use
        // columns 4 to 6. Example: with partWidth 200, zone 4 gives x 1000, zone 8 gives 400 and
        // zone 14 gives 200.
        if (z > 12)
        {
            posy = this.transform.position.y - partHeight;
            posx = partWidth * (z - 13);
        }
        else if (z > 5)
        {
            posy = this.transform.position.y;
            posx = partWidth * (z - 6);
        }
        else
        {
            posy = this.transform.position.y + partHeight;
            posx = z > 2 ? partWidth * (z + 1) : partWidth * z;
        }
        return new Vector2(posx, posy);
    }

    public static List<float> getListOfStarsTime()
    {
        // Returns the shared list itself, so any change a caller makes affects every star.
        return timeOfStars;
    }

    public static List<int> getListOfStarsPosition()
    {
        return posOfStars;
    }

    public static List<int> getListOfStarsDuration()
    {
        return durationOfStars;
    }

    public static List<int> getListOfStarsFinish()
    {
        return finishOfStars;
    }

}
