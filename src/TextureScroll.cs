/*
 * Scrolls the shared material's main texture vertically, wrapping into 0 to 1, so all users of
 * that material move together.
 */
using UnityEngine;

public class TextureScroll : MonoBehaviour {

    public static float speed = .5f;

    private float scroll;
    private Material mat;
    public float speedFactor = 1;

    void Awake() {
        mat = GetComponent<Renderer>().sharedMaterial;
    }
    void Update() {
        scroll = Mathf.Repeat(scroll + Time.deltaTime * speed * speedFactor, 1);
        mat.SetTextureOffset("_MainTex", new Vector2(0, scroll));
    }
}
