/*
 * An event handler that adds nothing to what it inherits from BaseEventHandler.
 */
using UnityEngine;

public class ShadowMonkEventHandler : BaseEventHandler
{

}
