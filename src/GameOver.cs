using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game-over screen with the score reached; its buttons (continue, retry, skip to the score screen) answer
/// only while it is not disabled, which the engine sets when it hides the screen.
/// </summary>
public class GameOver : MonoBehaviour
{
    public bool disabled = true;
    public CanvasGroup group;
    public Text scoreText;

    public void Init()
    {
        disabled = false;
        scoreText.text = GameUtilities.engine.score.ScoreValue.ToString();
    }

    void Update()
    {
        group.interactable = !disabled;
    }
}
