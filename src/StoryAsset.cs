/*
 * Holds localization ids for a title, a pending message and elements with sender-side flags, plus
 * music and month numbers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class StoryAsset : ScriptableObject
{
	[Serializable]
	public class StoryElement
	{
		public string elementLocId;
		public bool senderSide;
	}

	[SerializeField] public List<StoryElement> elements;
	public string titleLocId;
	public string pendingMessaceLocId;
    public int musicNumber;
    public int numberOfMonths = 1;
    public int startingMonth = 1;
}
