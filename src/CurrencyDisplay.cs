/*
 * Shows the in-game currency as a whole number with space-separated thousands. It refreshes on
 * Start unless refreshOnStart is off.
 */
using UnityEngine;
using UnityEngine.UI;

public class CurrencyDisplay : MonoBehaviour {

	public Text currencyText;
	public bool refreshOnStart = true;

	public int value{get; private set;}
	
	// Use this for initialization
	void Start () {
		if(refreshOnStart)
			RefreshValue();
	}

	public void RefreshValue()
	{
		value = IngameCurrency.Instance.Currency;
		// For example, 1234567 becomes "1 234 567".
		currencyText.text = value.ToString( "n", new System.Globalization.NumberFormatInfo {
			NumberGroupSeparator = " ",
			NumberDecimalDigits = 0		
		});
	}
	
}
