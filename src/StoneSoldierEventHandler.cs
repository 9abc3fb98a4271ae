/*
 * Event handler for the stone soldier that adds nothing to BaseEventHandler.
 */
using UnityEngine;

public class StoneSoldierEventHandler : BaseEventHandler {

}
