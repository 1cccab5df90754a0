using UnityEngine;

public class LoadingAnimation : MonoBehaviour
{

    /// <summary>
    /// Degrees per frame, so the spin speed follows the frame rate; negative turns clockwise.
    /// </summary>
    public static float rotationSpeed = -3f;
    // Update is called once per frame
    void Update()
    {
        transform.Rotate(new Vector3(0, 0, 1), rotationSpeed);
    }
}
