// Stand-in for Ultimate Mobile's UM_ShareUtility (share sheet): records each share with the image as PNG bytes.
using System.Collections.Generic;
using UnityEngine;

public class UM_ShareUtility
{
    public class SharedMedia
    {
        public string title;
        public string text;
        /// <summary>The texture's PNG bytes, taken at share time (null when no texture was given).</summary>
        public byte[] png;
    }

    /// <summary>Test hook: every share, in order.</summary>
    public static readonly List<SharedMedia> Shares = new List<SharedMedia>();

    public static SharedMedia Last
    {
        get { return Shares.Count > 0 ? Shares[Shares.Count - 1] : null; }
    }

    public static void ShareMedia(string caption, string message, Texture2D texture = null)
    {
        Shares.Add(new SharedMedia
        {
            title = caption,
            text = message,
            png = texture != null ? texture.EncodeToPNG() : null
        });
    }
}
