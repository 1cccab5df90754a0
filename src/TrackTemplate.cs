/*
 * Plain data holder for one track entry: JSON, list position, genre, duration, purchase state,
 * artwork and link.
 */
using UnityEngine;
using SimpleJSON;

public class TrackTemplate
{
	public int initNumber;
    public JSONNode json;
	public int position;
	public string genre;
    public string duration;
    public bool isBought;
    public bool artworkLocal;
    public string artworkPath;
	public string contributor;
    public string iTuneslink;
}
