using System;
using UnityEngine;

/// <summary>
/// The master list of kits: which bundle and asset path hold each kit number.
/// </summary>
public class ListKitBundle : ScriptableObject
{
    [Serializable]
    public class KitBundleInfo
    {
        public int kitNumber;
        public string bundleName;
        public string internalPath;
    }

    public KitBundleInfo[] kits = new KitBundleInfo[0];
}
