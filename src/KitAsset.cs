using UnityEngine;

/// <summary>
/// One visual theme kept in an asset bundle: road, border and background textures, the element lists the
/// spawner picks from, colour and background animations, dust, fog, curvature and road shapes.
/// </summary>
public class KitAsset : ScriptableObject
{
    public Texture ritual, roadLeft, roadCenter, roadRight, borderLeft, borderRight, noBorderLeft, noBorderRight, layerClose, layerFar, background;

    public KitElementAsset[] obstaclesFrontSmall, obstaclesFrontMedium, obstaclesFrontLarge, obstaclesBackSmall, obstaclesBackMedium, obstaclesMoving;
    public KitElementAsset[] scenerySmall, sceneryLarge, sceneryMoving, giantElement;

    public TextAsset metaData;
    public float transitionDuration = 2.2f;

    public string colorAnimation, colorAnimCreator;
    public string animatorBackground, animatorClose, animatorFar;
    public string animatorBackgroundCreator, animatorCloseCreator, animatorFarCreator;

    public Color dustColor = Color.white;
    public float dustSize = 1;
    public Color fogColor = Color.white;
    public float fogStart, fogEnd;
    // x = Z, y = X, z = border curvature.
    public Vector3 curvature = new Vector3(0.0015f, 0, 0.002f);

    public RoadConfig roadCenterConf, roadLeftConf, roadRightConf, borderLeftConf, borderRightConf, noBorderLeftConf, noBorderRightConf;
}
