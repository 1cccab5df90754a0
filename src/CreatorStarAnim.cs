/*
 * Plays a tap animation on a star placed in a 7 by 3 grid and destroys the star's object once the
 * animator reaches the dead state.
 */
using UnityEngine;

public class CreatorStarAnim : MonoBehaviour
{
   private Animator anim;
   private RectTransform rect;
   private int deadState = Animator.StringToHash("Base Layer.StarDead");


   void OnEnable() {
      anim = GetComponent<Animator>();
      rect = GetComponent<RectTransform>();
      anim.speed = 2f;
      anim.SetTrigger ("Tapped");
   }

   void Update()
   {
      if (anim.GetCurrentAnimatorStateInfo(0).fullPathHash == deadState)
      {
         Destroy(gameObject);
      }
   }

   public void SetPosition(int x, int y)
   {
      // Rows are flipped so that row 0 is the top; x=3, y=0 anchors to (3/7, 2/3)–(4/7, 1).
      y = 2 - y;
      Vector2 min = new Vector2(x/7f, y/3f);
      Vector2 max = new Vector2((x+1)/7f, (y+1)/3f);

      rect.anchorMax = max;
      rect.anchorMin = min;
      rect.anchoredPosition = Vector2.zero;
   }

   public void OnClick()
   {
   }
}
