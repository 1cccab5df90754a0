/*
 * Hands off from the editor to gameplay. The play methods write the start offset, share flag,
 * difficulty and optional record flag into LoadSceneHelper. A coroutine then saves the level,
 * waits for the save to finish, adds title and author data and loads the Gameplay scene.
 */
using UnityEngine;
using System.Collections;
using I2.Loc;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CreatorPlayMenu : MonoBehaviour
{
   public Toggle[] whenToggles;
   public Toggle[] modeToggles;
   public Toggle record;
   private CreatorUI ui;
	
   void OnEnable ()
   {
      ui = GameObject.FindObjectOfType<CreatorUI>();
   }

   /// <summary>
   /// Starting mid-song stores the current playback time as the offset and turns sharing off; only
   /// a run from the start allows it.
   /// </summary>
   public void PlayTrack(bool fromStart)
   {
      if (record.isOn)
      {
         LoadSceneHelper.Instance.Add ("record", true);
      }
      
      LoadSceneHelper.Instance.Add("musicoffset", (fromStart?0:ui.musicPlayer.time));
      LoadSceneHelper.Instance.Add("CanShare", fromStart);
      LoadSceneHelper.Instance.Add("difficulty", GameDifficulty.UserNormal);

      StartCoroutine(corountionePlay());
   }

   public void play()
   {
      if(whenToggles[0].isOn)
      {
         LoadSceneHelper.Instance.Add("musicoffset",0f);
         LoadSceneHelper.Instance.Add("CanShare", true);
      }
      else
      {
         // The second toggle starts at the play head; otherwise play starts 10 seconds earlier,
         // clamped at 0, so at 4 s it starts from the beginning.
         LoadSceneHelper.Instance.Data["musicoffset"]= (whenToggles[1].isOn?ui.musicPlayer.time:Mathf.Max(0,ui.musicPlayer.time-10));  
         LoadSceneHelper.Instance.Add("CanShare", false);
      }
      // Any mode other than the second toggle falls back to normal difficulty.
      if(modeToggles[0].isOn)
         LoadSceneHelper.Instance.Add("difficulty", GameDifficulty.UserNormal);
      else if(modeToggles[1].isOn)
         LoadSceneHelper.Instance.Add("difficulty", GameDifficulty.UserHard);
      else
         LoadSceneHelper.Instance.Add("difficulty", GameDifficulty.UserNormal);
      if( record.isOn )
         LoadSceneHelper.Instance.Add("record",true);
      StartCoroutine(corountionePlay());
   }

   public void cancel()
   {
      gameObject.SetActive(false);
   }

   IEnumerator corountionePlay()
   {
      StartCoroutine(ui.loadSave.save());
      ui.savePopUp.SetActive(true);
      // Polls once per frame while the save popup is shown, so the scene does not change before
      // the level is written.
      while(!ui.loadSave.isSaveFinished())
      {
         yield return new WaitForEndOfFrame();
      }
      ui.savePopUp.SetActive(false);
      LoadSceneHelper.Instance.Add("title", "<b>"+ui.songTitle.text+"</b>\nBuilding Level");
      LoadSceneHelper.Instance.Add("editor", true);
	  LoadSceneHelper.Instance.Add("trackauthor", (string) LoadSceneHelper.Instance.GetData("Remote_Name", string.Empty));
      // Fades to the scene when a ScreenFade exists, otherwise loads it at once.
      if(ScreenFade.Instance != null)
      {
         ScreenFade.Instance.SetText(ui.songTitle.text, ScriptLocalization.Get("GAMEPLAY_BUILDING"));
          ScreenFade.Instance.FadeIn(0.5f, "Gameplay");
      }
      else
         SceneManager.LoadScene("Gameplay");
   }
}
