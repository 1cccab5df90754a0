/*
 * Keeps the start-color alpha of each listed particle system equal to the product of the two
 * canvas groups' alphas.
 */
using UnityEngine;

public class MaterialColorSwitch : MonoBehaviour {
    public CanvasGroup canvasGroup;
    public CanvasGroup canvasGroup2;
    public ParticleSystem[] ps;
    float last;

    void Start () 
    {
        // -1 cannot equal a product of canvas alphas, so the first Update applies the alpha.
        last = -1;
    }
	// Update is called once per frame
	void Update () {

        if(canvasGroup.alpha * canvasGroup2.alpha != last) {
            float alpha = canvasGroup.alpha * canvasGroup2.alpha;
            foreach(ParticleSystem p in ps) {
                Color c = p.startColor;
                c.a = alpha;
                p.startColor = c;
            }
            last = alpha;
        }
	}
}
