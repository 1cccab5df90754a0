/*
 * Groups customization items into named categories and finds an item by uid across all of them.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class CustomizationGlobal : ScriptableObject {
	
	[System.Serializable]
	public class CustomizationCategory
	{
		public string name;
		public List<CustomizationItem> items;
		public Sprite sprite;

		private List<CustomizationItem> dummy = new List<CustomizationItem>();

		public List<CustomizationItem> Items
		{
			get
			{
				// When "nocusto" is 1, every category returns the empty dummy list, so GetItem
				// finds nothing.
				if(PlayerPrefsSerializer.GetInt("nocusto", 0) == 1)
				{
					return dummy;
				}
				else
				{
					return items;
				}
			}
		}
	}
	
	public List<CustomizationCategory> categories;

	public CustomizationItem GetItem(string uid)
	{
		foreach(CustomizationCategory category in categories)
		{
			foreach(CustomizationItem item in category.Items)
			{
				if(item.uid == uid)
				{
					return item;
				}
			}
		}
		// The first match wins, and a uid found in no category returns null.
		return null;
	}
}
