/*
 * Derives from BaseEventHandler and adds or overrides nothing.
 */
using UnityEngine;


public class BaronFootEventHandler : BaseEventHandler
{
}
