/*
 * Shows either the Border or the NoBorder child through Status, hiding the other. Start looks both
 * children up, so Status must not be set before Start runs.
 */
using UnityEngine;

public class BorderScript : MonoBehaviour {

    bool status;
    GameObject border;
    GameObject noBorder;
    public bool Status
    {
        get { return status; }
        set
        {
            border.SetActive(value);
            noBorder.SetActive(!value);
            status = value;
        }
    }

	// Use this for initialization
	public void Start ()
	{
	    border = transform.FindChild("Border").gameObject;
	    noBorder = transform.FindChild("NoBorder").gameObject;
    }
	
}
