using UnityEngine;
using UnityEngine.UI;

//Used to link two ScrollRects - used in Character Selector
public class ScrollRectLinker : MonoBehaviour {

    public ScrollRect master;
    public ScrollRect[] slaves;
    public bool horizontal;
    public bool vertical;

	//Sync the slaves with the master object
	public void UpdateMaster()
	{
        // A disabled axis is read as 0, but it is also never written, so that 0 goes unused.
        float h = horizontal ? master.horizontalNormalizedPosition : 0;
        float v = vertical ? master.verticalNormalizedPosition : 0;

        foreach(var scroll in slaves)
        {
            if(horizontal)
            {
                // Slaves follow at 95% of the master's position. For example, a master at 1.0 puts
                // them at 0.95, so they never reach their far end.
                scroll.horizontalNormalizedPosition = h * 0.95f;
            }
            if(vertical)
            {
                scroll.verticalNormalizedPosition = v * 0.95f;
            }
        }
	}
}
