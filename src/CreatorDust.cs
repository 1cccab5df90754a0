/*
 * Lets the user lay down or erase dust markers along a song's timeline while it plays, and drag
 * the marker cursor vertically. Update samples the playback time in fixed steps. In adding mode it
 * stores the cursor's height ratio for each step in the time-to-value dust map and spawns an image
 * on the timeline. In deleting mode it clears the steps the play head passes. The switch methods
 * toggle these modes and recolour the UI, and leaving adding mode hands that pass's times to
 * CreatorUI as one action; the drag methods set a target height that Update chases through moving.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

class CreatorDust : MonoBehaviour
{
   public SoundWaveform musicScroll;
   public AudioSource musicPlayer;
   public float dustCaptationFrequencySec = 0.05f;
   public Image prefabDustImage;
   public RectTransform soundWave;
   public RawImage playBar;
   public Image arrowUp;
   public Image arrowDown;
   private bool addingDustMode;
   private float previousAddedDustTime;
   /// <summary>
   /// Maps a dust time in seconds to its vertical value; deleteDustTimeInterval sets erased entries
   /// to -1.
   /// </summary>
   private Dictionary<float,float> dust = new Dictionary<float,float>();
   /// <summary>
   /// Times added during the current adding pass; cleared when the mode starts and copied into a
   /// CreatorAction when it ends.
   /// </summary>
   private List<float> createdDust = new List<float>();
   private bool oneDustOnTwo = true;
   private CreatorUI uiInterface;
   private bool deletingDustMode;
   private Color baseColor = Color.white;
   /// <summary>
   /// Target y for the cursor in screen coordinates; 0 means no target, so Update skips moving.
   /// </summary>
   private float goal;
	
   void OnEnable ()
   {
      previousAddedDustTime = 0.0f;
      addingDustMode = false;
      uiInterface = GameObject.FindObjectOfType<CreatorUI>();
      deletingDustMode = false;
      baseColor = playBar.color;
   }

   void Update ()
   {
      if( addingDustMode && uiInterface.isInPreview() == true )
      {
         // A step is taken only once playback has passed it. Example: with a 0.05 s step and music
         // at 2.0 s when the mode starts, previousAddedDustTime is 1.95, so the first step is at
         // 2.0 s.
         if( previousAddedDustTime + dustCaptationFrequencySec <= musicPlayer.time )
         {
            float nextTime = previousAddedDustTime + dustCaptationFrequencySec;
            float nextX = musicScroll.getXPositionByTime(nextTime);
            // Clears dust after this step up to the next one before writing, so recording over
            // existing dust replaces it.
            deleteDustTimeInterval(nextTime,nextTime+dustCaptationFrequencySec);
            if(!dust.ContainsKey(nextTime))
            {
               dust.Add(nextTime,musicScroll.ratioPosition(gameObject.transform.position.y,gameObject.GetComponent<RectTransform>().rect.height));
               createdDust.Add(nextTime);
            }
            else
               dust[nextTime] = musicScroll.ratioPosition(gameObject.transform.position.y,gameObject.GetComponent<RectTransform>().rect.height);
            // previousAddedDustTime advances only on passes that spawn an image, so each step is
            // written on two passes (the second overwrites the stored value) before the next step
            // begins.
            if( oneDustOnTwo )
            {
               Image clone = GameObject.Instantiate(prefabDustImage);
               clone.transform.SetParent(uiInterface.DustZone.transform); 
               clone.gameObject.tag = "Dust";
               clone.transform.position = new Vector3(0,gameObject.transform.position.y,0);
               clone.GetComponent<RectTransform>().localPosition = new Vector3(nextX,clone.GetComponent<RectTransform>().localPosition.y,0);
               previousAddedDustTime = nextTime;
            }
            oneDustOnTwo = !oneDustOnTwo;
         }
      }
      else if( deletingDustMode && uiInterface.isInPreview() == true )
      {
         // Erases at most one step per frame, trailing the play head.
         if( previousAddedDustTime + dustCaptationFrequencySec <= musicPlayer.time )
         {
            float nextTime = previousAddedDustTime + dustCaptationFrequencySec;
            deleteDustTimeInterval(previousAddedDustTime,nextTime);
            previousAddedDustTime = nextTime;
         }
      }
      if( goal != 0.0f )
         moving();
   }

   public void addDust(Event e, bool display = true)
   {
      // A time already in the map is shifted by 1 ms, so two events at the same time each get a
      // key.
      if(dust.ContainsKey(e.getTime()/1000.0f))
         dust.Add(e.getTime()/1000.0f+0.001f,e.getZone());
      else
         dust.Add(e.getTime()/1000.0f,e.getZone());
      if (display)
      {
         Image clone = GameObject.Instantiate (prefabDustImage);
         clone.transform.SetParent (uiInterface.DustZone.transform, false);
         clone.gameObject.tag = "Dust";
         // Sets the world y from the event's zone first, then replaces the local x with the
         // timeline position while keeping the local y that the world position produced.
         clone.transform.position = new Vector3 (0, musicScroll.zonePositionF (e.getZone (), gameObject.GetComponent<RectTransform> ().rect.height), 0);
         clone.GetComponent<RectTransform> ().localPosition = new Vector3 (musicScroll.getXPositionByTime (e.getTime () / 1000.0f), clone.GetComponent<RectTransform> ().localPosition.y, 0);
      }
   }

   void moving()
   {
      float speed = 0.0f;
      float dataHeight = musicScroll.data.rect.height;
      // Speed in units per second scales with the data panel's height: full height when more than
      // 15 units away, a fifth of it between 5 and 15, and within 5 the cursor snaps to the goal
      // and the goal is cleared. Example: with height 300 and 20 units below the goal, it moves up
      // at 300 per second.
      float dist = Mathf.Abs(goal - gameObject.transform.position.y);

      if(dist > 5.0f)
      {
         if(dist < 15.0f)
            speed = goal < gameObject.transform.position.y ? -(dataHeight*0.2f) : (dataHeight*0.2f);
         else
            speed = goal < gameObject.transform.position.y ? -(dataHeight) : (dataHeight);
      }
      else
      {
         gameObject.transform.position = new Vector3(gameObject.transform.position.x,goal,gameObject.transform.position.z);
         speed = 0.0f;
         goal = 0.0f;
      }

      speed = Mathf.Clamp(speed,-dataHeight,dataHeight);
      gameObject.transform.Translate(0,speed*Time.deltaTime,0);	
   }
  
   void deleteDustTimeInterval(float beg, float end)
   {
      List<float> clear = new List<float>();
      foreach(float d in dust.Keys)
      {
         if(d > beg && d <= end)
            clear.Add(d);
      }
      // Matching entries keep their keys with value -1 instead of being removed.
      foreach(float d in clear)
         dust[d] = -1;
      GameObject[] dustImages = GameObject.FindGameObjectsWithTag("Dust");
      float begX = musicScroll.getXPositionByTime(beg);
      float endX = musicScroll.getXPositionByTime(end);
      // Every dust image whose local x lies between the two step positions, ends included, is
      // destroyed at once.
      foreach(GameObject go in dustImages)
      {
         if(go.transform.localPosition.x >= begX)
            if(go.transform.localPosition.x <= endX)
               DestroyImmediate(go);
      }
   }

   public void switchAddingDustMode()
   {
      if(addingDustMode)
      {
         addingDustMode = false;
         deletingDustMode = false;
         playBar.color = baseColor;
         // The list is copied, so clearing createdDust on the next pass does not change the
         // recorded action.
         uiInterface.addAction(new CreatorAction(new List<float>(createdDust)));
         gameObject.GetComponent<Image>().color = Color.white;
         arrowUp.color = Color.white;
         arrowDown.color = Color.white;
      }
      else
      {
         // Starts 0.05 s behind the play head, so with the default 0.05 s step the first sampled
         // step is the current time.
         previousAddedDustTime = musicPlayer.time-0.05f;
         addingDustMode = true;
         deletingDustMode = false;
         playBar.color = Color.yellow;
         createdDust.Clear();
         gameObject.GetComponent<Image>().color = Color.yellow;
         arrowUp.color = Color.yellow;
         arrowDown.color = Color.yellow;
      }
   }

   public void switchDeletingDustMode()
   {
      if(deletingDustMode)
      {
         addingDustMode = false;
         deletingDustMode = false;
         playBar.color = baseColor;
         gameObject.GetComponent<Image>().color = Color.white;
         arrowUp.color = Color.white;
         arrowDown.color = Color.white;
      }
      else
      {
         previousAddedDustTime = musicPlayer.time-0.05f;
         addingDustMode = false;
         deletingDustMode = true;
         playBar.color = Color.red;
         gameObject.GetComponent<Image>().color = Color.red;
         arrowUp.color = Color.red;
         arrowDown.color = Color.red;
      }
   }

   public Dictionary<float,float> getDust()
   {
      return dust;
   }

   public void beginDrag()
   {
      goal = Input.mousePosition.y;
   }

   public void drag()
   {
      // Accepts the mouse only inside the waveform's vertical extent, centred on its position;
      // outside it, the previous goal stays.
      float minY = musicScroll.transform.position.y - musicScroll.getRealDataHeight() * 0.5f;
      float maxY = musicScroll.transform.position.y + musicScroll.getRealDataHeight() * 0.5f;
      if(Input.mousePosition.y >= minY)
         if(Input.mousePosition.y <= maxY)
            goal = Input.mousePosition.y;
   }

   public void endDrag()
   {
      // Clearing the goal stops moving on the next Update and leaves the cursor where it is.
      goal = 0.0f;
   }
}
