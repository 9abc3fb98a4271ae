/*
 * A boss-specific event handler that adds nothing to BaseEventHandler.
 */
using UnityEngine;

public class ShadowBishopEventHandler : BaseEventHandler
{		
}
