/*
 * While the scrollbar is held, shows the time its position stands for in the clip as minutes and
 * seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreatorTimer : MonoBehaviour
{
   public AudioSource music;
   public Scrollbar scrollbar;
   public GameObject panel;
   private Text timerText;

   void Awake ()
   {
      timerText = GetComponent<Text>();
   }

   public void onDown()
   {
      panel.SetActive(true);
      updateTimer();
   }

   public void onValueChanged()
   {
      if(panel.activeInHierarchy)
         updateTimer();
   }

   public void onUp()
   {
      panel.SetActive(false);
   }

   private void updateTimer()
   {
      // Whole seconds into the clip at the scrollbar's fraction: a 200 s clip at 0.5 gives 100 s,
      // shown as "1:40", and 65 s shows as "1:05".
      float sec = Mathf.Floor(((music.clip.length) * scrollbar.value));
      float min = 0;
      while(sec >= 60.0f)
      {
         min++;
         sec-=60;
      }
      timerText.text = min.ToString()+":"+((sec<10)?"0"+sec.ToString():sec.ToString());
   }
}
