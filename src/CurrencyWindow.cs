/*
 * A window that the back button hides, then runs an optional callback for, then destroys.
 */
using System;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class CurrencyWindow : MonoBehaviour {
    public CurrencyDisplay currencyDisplay;
    public Action callbackMethod;
    void Start()
    {
        if (currencyDisplay == null)
        {

        }
    }

    /// <summary>
    /// The window is deactivated before the callback runs and destroyed only afterward.
    /// </summary>
    public void BackButton()
    {
        gameObject.SetActive(false);
        if (callbackMethod != null)
        {
            callbackMethod();
        }
        Destroy(gameObject);
    }

    public void BuyItem(int dust)
    {
    
    }
    public void BuyItem(string item)
    {
    }
    public System.Collections.IEnumerator TryBuyItem(string item)
    {
        yield return null;
    }

}
