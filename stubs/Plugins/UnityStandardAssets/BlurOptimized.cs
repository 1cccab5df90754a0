// Stand-in for the Standard Assets image effect BlurOptimized: its settings only; nothing is drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BlurOptimized : MonoBehaviour
    {
        [Range(0f, 10f)] public float blurSize = 3f;
    }
}
