/*
 * Declares a boss event handler that adds nothing to BaseEventHandler.
 */
using UnityEngine;

public class WarlordFroreEventHandler : BaseEventHandler
{
}
