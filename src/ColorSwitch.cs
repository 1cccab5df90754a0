using UnityEngine;

/// <summary>
/// Global tint of a kit: the animator's colour animation drives c and zensavikFactor.
/// </summary>
public class ColorSwitch : MonoBehaviour
{
    public Animator animator;
    public Color c = Color.white;
    public float zensavikFactor;

    public void PlayAnim(string animName)
    {
        animator.Play(animName, -1, 0);
    }
}
