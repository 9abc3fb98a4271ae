using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays the QuickTimeEvent components registered under it one after another in PlayOrder, starting
/// from zero.
/// </summary>
public class QuickTimeEventManager : MonoBehaviour
{
 public delegate void CallbackFn() ;
 
 public CallbackFn mSuccessCallback = null ;
 public CallbackFn mFailureCallback = null ;
 
 //Current active quick time event
 private int mCurrentQuickTimeEventIndex;
 private QuickTimeEvent mCurrentQuickTimeEvent;
 
 //Save all the quick time events in the current game object
 private Dictionary<int,QuickTimeEvent> mQuickTimeEventTable = new Dictionary<int,QuickTimeEvent>();
 
 private void Start()
 {
  Reset();
 }
 
 //Initialize the manager for a new QTE action
 private void OnEnable()
 {
  Reset();
 }
 
 public void Play()
 {
  Reset();
  NextQTE();
 }
 
 //Reset all the data in current manager
 private void Reset()
 {  
  mCurrentQuickTimeEventIndex = 0;
 }
 
 private bool NextQTE()
 {
  // The post-increment moves the index on even if no event exists there; a gap in the play orders
  // ends the chain at that gap.
  if( mQuickTimeEventTable.TryGetValue(mCurrentQuickTimeEventIndex++ , out mCurrentQuickTimeEvent) )
  {
   mCurrentQuickTimeEvent.enabled = true;
   return true;
  }
  return false;
 }
 
 private void QTESuccess()
 {
  //If there are still queued quick time events, move onto the next one
  if( (NextQTE()) == false )
  {
   //At this point , all the Quick Time has been clicked correctly by player
   mSuccessCallback();
  }
 }
 
 /// <summary>
 /// Any single failure ends the whole chain right away; the remaining events are never enabled.
 /// </summary>
 private void QTEFailure()
 {
  //At this stage, a quick time event end up in failure, we gonna move to failure state
  mFailureCallback();
 }
 
 private void RegisterQuickTimeEventMassage(QuickTimeEvent qtEvent)
 {
  //Before we register a new quick time event to the table, we need to see if there is another one with the same order in it
  //The name of the other QuickTimeEvent can be used to generate a better error message.
  QuickTimeEvent otherQTEvent = null;
  // A duplicate play order is logged and dropped, so the first component registered with that
  // order stays.
  if ( mQuickTimeEventTable.TryGetValue(qtEvent.PlayOrder , out otherQTEvent) )
  {
   Debug.LogError("Another QTE with name: " + otherQTEvent.name + " was set with the same play order number!Multiple QuickTimeEvent components with the same order number are not allowed!"  );
  }
  else
  {
   qtEvent.mFailureCallback = QTEFailure;
   qtEvent.mSuccessCallback = QTESuccess;
   //At the begining we don't enable the Quick Time Event.
   qtEvent.enabled = false;
   mQuickTimeEventTable.Add(qtEvent.PlayOrder , qtEvent);
  }
 }
}
