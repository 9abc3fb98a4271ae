/*
 * Runs one command on a CinemaObject when the clip starts: enable it, disable it, destroy its
 * GameObject, or send it a named message. None does nothing. Every update reports the clip
 * finished. OnResetClip calls Object.Reset after the base reset.
 */
using System;
using UnityEngine;

[System.Serializable]
public class CinemaObjectCommandClip : CinemaClipBase
{
    public enum CommandType
    {
        None,
        EnableObject,
        DisableObject,
        DestroyObject,
        SendMessage
    }

    public CinemaObject Object = new CinemaObject();
    public CommandType Command = CommandType.None;
    public string Message = string.Empty;

    static CinemaObjectCommandClip()
    {
        CinemaClipDescriptor descriptor = CreateDescriptor<CinemaObjectCommandClip>();
        descriptor.UiName = "Object Command";
        descriptor.Tooltip = "Executes a game object command";
        CinemaClipRegistry.RegisterClipType(descriptor);
    }
	
	protected override void OnStartClip(CinemaMode mode)
	{
		switch (Command)
		{
			case CommandType.EnableObject:
				EnableObject();
				break;
			case CommandType.DisableObject:
				DisableObject();
				break;
			case CommandType.DestroyObject:
				DestroyObject();
				break;
			case CommandType.SendMessage:
				SendMessage();
				break;
		}
	}
	
	protected override void OnResetClip()
	{
		base.OnResetClip();
		
		Object.Reset();
	}
	
	protected override bool OnUpdateClip(CinemaMode mode)
	{
		// Always reports finished, so the clip's whole effect is the single command run in
		// OnStartClip.
		bool ret = true;
		
		return ret;
	}
	
	void EnableObject()
	{
		Object.Enable();
	}
	
	void DisableObject()
	{
		Object.Disable();
	}
	
	void DestroyObject()
	{
		GameObject objectToDestroy = Object.GameObject;
		// A null GameObject is skipped silently.
		if (objectToDestroy != null)
			GameObject.Destroy(objectToDestroy);
	}
	
	void SendMessage()
	{
		GameObject receiver = Object.GameObject;
		// Message is used as the method name for Unity's SendMessage; with default options, Unity
		// logs an error if no component has that method.
		if (receiver != null)
			receiver.SendMessage(Message);
	}
}
