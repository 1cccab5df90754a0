/*
 * Draws three stacked buttons through Unity's immediate-mode GUI; each click forwards one static
 * call to musicManager, and no state is kept here.
 */
using UnityEngine;

public class iOSMusicGUI : MonoBehaviour 
{
    
    void Start() 
    {
    }
    
    void Update() 
    {
        
        
    }

    void OnGUI()
    {
        // Subtracting half the 250-pixel width centres each button, e.g. x is 195 on a 640-wide
        // screen.
        if(GUI.Button(new Rect(Screen.width / 2 - 125, 10, 250, 50), "Open iOS Music and Play \nwith native audio player"))
        {
            musicManager.showMusicLibrary();
        }
        if(GUI.Button(new Rect(Screen.width / 2 - 125, 60, 250, 50), "Play / Pause (native audio player)"))
        {
            musicManager.playPause();
        }
        if(GUI.Button(new Rect(Screen.width / 2 - 125, 110, 250, 50), "Open iOS Music and Play \nwith AudioSource"))
        {
            musicManager.loadAudioClip();
        }
    }
}
