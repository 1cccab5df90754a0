/*
 * Records one editor action as a set of flags plus the data that describes it, and callers tell
 * the kinds apart through the is… getters. Each constructor fills every field for one kind of
 * action. The kinds are a created or moved object with its previous position, a batch of dust
 * times, a star created or removed, a star with an original time and position, and an event.
 */
using UnityEngine;
using System.Collections.Generic;

class CreatorAction
{
   private GameObject actionObj;
   private Vector3 actionOldPosition = Vector3.zero;
   private bool actionCreation;
   private bool actionIsStar;
   private bool actionIsDust;
   private List<float> listOfDust;
   private bool actionDestruction;
   private float actionStarOriTime;
   private int actionStarPos;
   private Event actionEvent;

   /// <summary>
   /// Object action: oldPosition is where the object was before the action, and creation tells
   /// whether the object was added.
   /// </summary>
   public CreatorAction(GameObject go, Vector3 oldPosition, bool creation)
   {
      actionObj = go;
      actionOldPosition = oldPosition;
      actionCreation = creation;
      actionIsStar = false;
      actionIsDust = false;
      listOfDust = null;
      actionStarOriTime = 0.0f;
      actionDestruction = false;
      actionStarPos = 0;
      actionEvent = null;
   }

   /// <summary>
   /// Dust action, always counted as a creation; the list of dust times is stored by reference, so
   /// callers pass their own copy.
   /// </summary>
   public CreatorAction( List<float> dust )
   {
      actionObj = null;
      actionOldPosition = Vector3.zero;
      actionCreation = true;
      actionIsStar = false;
      actionIsDust = true;
      listOfDust = dust;
      actionStarOriTime = 0.0f;
      actionDestruction = false;
      actionStarPos = 0;
      actionEvent = null;
   }

   public CreatorAction( StarDrag sd, bool creation )
   {
      actionObj = sd.gameObject;
      actionOldPosition = Vector3.zero;
      actionCreation = creation;
      actionIsStar = true;
      actionIsDust = false;
      listOfDust = null;
      actionStarOriTime = 0.0f;
      actionDestruction = false;
      actionStarPos = 0;
      actionEvent = null;
   }

   /// <summary>
   /// A null star makes this a destruction with no object; originalTime and pos are stored either
   /// way.
   /// </summary>
   public CreatorAction( StarDrag newStar, float originalTime, int pos = 0 )
   {
      actionObj = newStar == null ? null : newStar.gameObject;
      actionOldPosition = Vector3.zero;
      actionCreation = false;
      actionIsStar = true;
      actionIsDust = false;
      listOfDust = null;
      actionStarOriTime = originalTime;
      actionDestruction = newStar == null;
      actionStarPos = pos;
      actionEvent = null;
   }

   /// <summary>
   /// The event is copied with new Event(e), so later changes to the caller's event do not alter
   /// the recorded one.
   /// </summary>
   public CreatorAction( Event e )
   {
      actionObj = null;
      actionOldPosition = Vector3.zero;
      actionCreation = false;
      actionIsStar = false;
      actionIsDust = false;
      listOfDust = null;
      actionStarOriTime = 0.0f;
      actionDestruction = true;
      actionStarPos = 0;
      actionEvent = new Event(e);
   }

   public CreatorAction( CreatorAction cpy )
   {
      actionObj = cpy.actionObj;
      actionOldPosition  = cpy.actionOldPosition;
      actionCreation = cpy.actionCreation;
      actionIsStar = cpy.actionIsStar;
      actionIsDust = cpy.actionIsDust;
      actionDestruction = cpy.actionDestruction;
      actionStarPos = cpy.actionStarPos;
      actionEvent = cpy.actionEvent;
   }

   public Event getEvent()
   {
      return actionEvent;
   }

   public GameObject getObject()
   {
      return actionObj;
   }

   public Vector3 getOldPosition()
   {
      return actionOldPosition;
   }

   public bool isCreation()
   {
      return actionCreation;
   }

   public bool isStar()
   {
      return actionIsStar;
   }

   public bool isDust()
   {
      return actionIsDust;
   }

   public List<float> getListOfCreatedDust() 
   {
      return listOfDust;
   }

   /// <summary>
   /// Looks up the StarDrag component on each call; it needs a non-null object, so it suits only
   /// star actions that carry one.
   /// </summary>
   public StarDrag getStarDrag()
   {
      return actionObj.GetComponent<StarDrag>();
   }

   public float getStarOriTime()
   {
      return actionStarOriTime;
   }

   public bool isDestruction()
   {
      return actionDestruction;
   }

   public int getStarPos()
   {
      return actionStarPos;
   }
}
