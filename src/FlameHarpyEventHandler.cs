/*
 * Event handler subclass that adds no members to BaseEventHandler.
 */
using UnityEngine;

public class FlameHarpyEventHandler : BaseEventHandler
{
}
