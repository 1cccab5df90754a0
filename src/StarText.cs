/*
 * Shows a grade sprite at a star for two seconds. Parenting it to the star without keeping world
 * position places it there, and reparenting it to the stars container keeps that spot after the
 * star is gone.
 */
using UnityEngine;
using System.Collections;

public class StarText : MonoBehaviour {
    public RectTransform rect;

    public void Init(ScoreGrade grade, StarScript star) {
        transform.SetParent(star.transform, false);
        transform.SetParent(GameUtilities.starsContainer.transform, true);
        GetComponent<UnityEngine.UI.Image>().sprite = GameUtilities.engine.scoreGrade[(int)grade];

        StartCoroutine(Destroy());
    }

    private IEnumerator Destroy() {
        yield return new WaitForSeconds(2f);
        Destroy(gameObject);
        yield return null;
    }
}
