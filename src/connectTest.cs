/*
 * Shows Google Play connection results and state changes in two UI texts, and toggles the
 * connection through its public Connect method. Start subscribes to both static events after a
 * two-second wait, and OnDestroy unsubscribes them so the handlers no longer fire on the destroyed
 * object.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class connectTest : MonoBehaviour {
	
	public Text textResult;
	public Text textResult2;

	public IEnumerator Start()
	{
		// Subscribing only after two seconds means that any connection events raised before then
		// never reach these handlers.
		yield return new WaitForSeconds (2);
		GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;
		GooglePlayConnection.ActionConnectionStateChanged += ActionConnectionStateChanged;
	}

	void OnDestroy()
	{
		GooglePlayConnection.ActionConnectionResultReceived -= ActionConnectionResultReceived;
		GooglePlayConnection.ActionConnectionStateChanged -= ActionConnectionStateChanged;
	}

	void ActionConnectionStateChanged (GPConnectionState state) {
		textResult2.text = "state " + state.ToString();
	}

	void ActionConnectionResultReceived(GooglePlayConnectionResult result) {
		// On failure, the text shows the numeric code carried by the result.
		if(result.IsSuccess) {
			textResult.text = "Connected";
			Debug.Log ("Connected!");
		} else {
			textResult.text = "Cnnection failed with code: " + result.code.ToString();
		}
	}

	public void Connect () {
		if(GooglePlayConnection.Instance.IsConnected) {
			GooglePlayConnection.Instance.Disconnect();
		} else {
			// Connect is called only from STATE_DISCONNECTED, so a call made while connecting or
			// unconfigured does nothing.
			if(GooglePlayConnection.State == GPConnectionState.STATE_DISCONNECTED) {
				GooglePlayConnection.Instance.Connect();
			}
		}
	}
}
