/*
 * Stub component whose drag and pointer handlers are empty; only DebugEvent acts, logging text
 * with unscaled time under a prefix.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DummyStar : MonoBehaviour {

    public string prefix;

    // Use this for initialization
    void Start () {

    }
	
	// Update is called once per frame
	void Update () {
		
	}

    #region Drag

    public void beginDrag(){}
    public void drag(){}
    public void endDrag(){}
    #endregion

    #region Pointer
    public void OnMouseDown() {
    }
    public void PointerUp(){
    }

    public void PointerDown(){
    }
    #endregion

    #region Event
    public void DebugEvent(string text) {
        // Arguments map by index, so prefix prints first, then text, then time, e.g. "A -
        // Event:click [3.2]".
        Debug.Log(string.Format("{2} - Event:{0} [{1}]", text, Time.unscaledTime, prefix));
    }
    #endregion
}
