/*
 * Event handler subclass that adds no members of its own to BaseEventHandler.
 */
using UnityEngine;

public class LadyTombreEventHandler : BaseEventHandler
{
    #region callbacks
    #endregion
}
