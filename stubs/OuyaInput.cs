// Stand-in for the console's controller input plug-in (a device, not rebuilt here). No controller
// is attached: the host sets what player 1 holds and where the left stick is, UpdateControllers
// takes that state for the frame, and the host sends the console's menu button.
using System.Collections.Generic;
using UnityEngine;

public enum OuyaButton
{
	O,
	U,
	Y,
	A,
	SYSTEM,
	START
}

public enum OuyaJoystick
{
	LeftStick
}

public enum OuyaPlayer
{
	P01
}

public enum DeadzoneType
{
	CircularClip
}

public enum EditorWorkPlatform
{
}

/// <summary>
/// In the order of the rows of GameBrain.controllerColors, which it indexes.
/// </summary>
public enum OuyaControllerType
{
	Unknown,
	None,
	Ouya,
	XBox360,
	PS3,
	Joytron,
	Nyko,
	uRage,
	GameStick
}

public static class OuyaInput
{
	private static HashSet<OuyaButton> hostButtons = new HashSet<OuyaButton>();
	private static HashSet<OuyaButton> buttons = new HashSet<OuyaButton>();
	private static Vector2 hostLeftStick = Vector2.zero;
	private static Vector2 leftStick = Vector2.zero;

	public static void UpdateControllers()
	{
		buttons = new HashSet<OuyaButton>(hostButtons);
		leftStick = hostLeftStick;
	}

	public static bool GetButton(OuyaButton button, OuyaPlayer player)
	{
		return buttons.Contains(button);
	}

	public static Vector2 GetJoystick(OuyaJoystick joystick, OuyaPlayer player)
	{
		return leftStick;
	}

	/// <summary>
	/// Host: player 1 holds or lets go of a button.
	/// </summary>
	public static void setButton(OuyaButton button, bool held)
	{
		if (held)
		{
			hostButtons.Add(button);
		}
		else
		{
			hostButtons.Remove(button);
		}
	}

	public static void setLeftStick(Vector2 position)
	{
		hostLeftStick = position;
	}

	/// <summary>
	/// Host: the console's menu button, sent as the OuyaMenuButtonUp message.
	/// </summary>
	public static void menuButtonUp()
	{
		Host.sendMessage("OuyaMenuButtonUp");
	}
}
