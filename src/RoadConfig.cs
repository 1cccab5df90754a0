using System;
using UnityEngine;

/// <summary>
/// Shape and texture settings of one road or border strip of a kit.
/// </summary>
[Serializable]
public class RoadConfig
{
    [Serializable]
    public class CurvePreset
    {
        // Ten slopes of the side road profile.
        public float[] curve = new float[10];
    }

    public float tilt;
    public CurvePreset[] curvePresets = { new CurvePreset() };
    public Vector2 tiling = new Vector2(1, 7.5f);
    public float speedFactor = 1;
    public Vector3 scale = Vector3.one;
    public Vector3 offset;
    public Vector3[] scalePreset = new Vector3[0];
}
