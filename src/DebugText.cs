/*
 * Displays the persistent data path in this object's UI Text at startup.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugText : MonoBehaviour 
{
	void Start () 
    {
        GetComponent<Text>().text = Application.persistentDataPath;
	}
}
