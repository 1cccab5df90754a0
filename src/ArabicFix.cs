/*
 * On start, mirrors each target text's left-side alignment (upper, middle or lower) to the
 * matching right-side anchor when the active language reads right to left; centered and right
 * alignments are left unchanged.
 */
using UnityEngine;
using I2.Loc;

public class ArabicFix : MonoBehaviour {
    public UnityEngine.UI.Text[] targets;

    void Start() {
        foreach (var target in targets) {
            if (target.alignment == TextAnchor.UpperLeft) {
                target.alignment = LocalizationManager.IsRight2Left ? TextAnchor.UpperRight : TextAnchor.UpperLeft;
            }
            else if (target.alignment == TextAnchor.MiddleLeft) {
                target.alignment = LocalizationManager.IsRight2Left ? TextAnchor.MiddleRight : TextAnchor.MiddleLeft;
            }
            else if (target.alignment == TextAnchor.LowerLeft) {
                target.alignment = LocalizationManager.IsRight2Left ? TextAnchor.LowerRight : TextAnchor.LowerLeft;
            }
        }
    }
}
