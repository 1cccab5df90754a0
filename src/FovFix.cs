using UnityEngine;

// Works in editor too thanks to [ExecuteInEditMode]
[ExecuteInEditMode()]
public class FovFix : MonoBehaviour
{
    Camera cam;
    /// <summary>
    /// 16:9 is the aspect at which desiredFov is used unchanged.
    /// </summary>
    public float normalRatio = 1.77777777f;
    public float desiredFov = 60.0f;

    // Use this for initialization
    void Start()
    {
        cam = GetComponent<Camera>();
        // Scales vertical FOV inversely with aspect: at 4:3 (1.333), 60 * 1.778 / 1.333 gives 80.
        cam.fieldOfView = desiredFov * normalRatio / ((float)cam.pixelWidth / cam.pixelHeight);
    }

    // Update is called once per frame
    void Update()
    {
        // Recomputed every frame so resizes and rotation are followed, in the editor too.
        cam.fieldOfView = desiredFov * normalRatio / ((float)cam.pixelWidth / cam.pixelHeight);
    }
}
