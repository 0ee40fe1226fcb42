/*
 * Runs a text-driven session against the stub engine. Scene.load has to run first because it
 * resets the host and builds the scene; after that, each command feeds input and then steps one or
 * more frames through runFrame. runFrame is the only code that advances gameTime, prints new
 * sounds and prints changes to the joined GUI label texts, and it keeps its progress in the three
 * static fields. A command with bad input prints the usage line, and the loop carries on.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Does the Unity player's part: loads the scene, then runs frames of 1/30 s of game time on the
/// commands read from standard input, printing the GUI's texts when they change and each sound as
/// it starts.
/// </summary>
public static class Program
{
	/// <summary>
	/// Host.frame multiplies this by Time.timeScale, so while the game sets the scale to 0,
	/// gameTime stands still.
	/// </summary>
	private const float frameSeconds = 1.0f / 30.0f;
	private const string usage = "commands: wait S | key W|A|S|D|Escape|= | mouse DX DY | button O|U|Y|A|SYSTEM|START | stick X Y | menu | look | quit";
	private static float gameTime = 0.0f;
	private static string lastScreen = "";
	/// <summary>
	/// The number of AudioSource.played entries already printed, so each sound is reported once.
	/// </summary>
	private static int soundsHeard = 0;

	public static void Main()
	{
		Scene.load();
		// One frame before any input, so Start runs and the first screen gets printed.
		runFrame();
		string line;
		while (((line = Console.ReadLine()) != null) && (line.Trim() != "quit"))
		{
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			// A missing word raises IndexOutOfRangeException, a bad number raises FormatException,
			// and an unknown command, key or button name raises ArgumentException; each prints
			// usage, and frames already run stay run.
			try
			{
				if (words.Length > 0)
				{
					runCommand(words);
				}
			}
			catch (Exception e) when ((e is FormatException) || (e is ArgumentException) || (e is IndexOutOfRangeException))
			{
				Console.WriteLine(usage);
			}
		}
	}

	private static void runCommand(string[] words)
	{
		switch (words[0])
		{
		case "wait":
			// Whole frames, rounded: wait 1 gives 1/(1/30) = 30 frames, and wait 0.01 gives 0.3,
			// which rounds to none.
			for (int frame = (int)Math.Round(number(words[1]) / frameSeconds); frame > 0; frame--)
			{
				runFrame();
			}
			break;
		case "key":
			if (!new string[] { "W", "A", "S", "D", "Escape", "=" }.Contains(words[1]))
			{
				throw new ArgumentException(words[1]);
			}
			Input.pressKey(words[1]);
			// The key lasts only the first of these frames, because Input.endFrame clears it; the
			// second frame runs with it released.
			runFrame();
			runFrame();
			break;
		case "mouse":
			Input.moveMouse(number(words[1]), number(words[2]));
			runFrame();
			break;
		case "button":
			// Button names are case-sensitive, as written in OuyaButton.
			OuyaButton button = Enum.Parse<OuyaButton>(words[1]);
			OuyaInput.setButton(button, true);
			runFrame();
			OuyaInput.setButton(button, false);
			runFrame();
			break;
		case "stick":
			// Runs no frame; the stick stays where it is put until the next stick command.
			OuyaInput.setLeftStick(new Vector2(number(words[1]), number(words[2])));
			break;
		case "menu":
			OuyaInput.menuButtonUp();
			runFrame();
			break;
		case "look":
			look();
			break;
		default:
			throw new ArgumentException(words[0]);
		}
	}

	private static float number(string word)
	{
		return float.Parse(word, CultureInfo.InvariantCulture);
	}

	private static void runFrame()
	{
		Host.frame(frameSeconds);
		gameTime += Time.deltaTime;
		foreach (AudioSource source in AudioSource.played.Skip(soundsHeard))
		{
			print("sound: " + source.clip.name);
		}
		soundsHeard = AudioSource.played.Count;
		// Labels are trimmed, and line breaks with their surrounding spaces become " / ", so
		// "Score\n 10" reads "Score / 10"; repeated texts are shown once.
		string screen = string.Join("  ||  ", GUI.labels.Select(label => Regex.Replace(label.text.Trim(), @"\s*\n\s*", " / ")).Distinct());
		if (screen != lastScreen)
		{
			print("screen: " + screen);
			lastScreen = screen;
		}
	}

	/// <summary>
	/// What the 3D view would show, as text.
	/// </summary>
	private static void look()
	{
		Vector3 view = Camera.main.transform.localEulerAngles;
		// Pitch is positive upward: an x angle of 350 prints pitch 10, and an x angle of 10 prints
		// pitch -10.
		print(string.Format(CultureInfo.InvariantCulture, "camera: pitch {0:0.#}, yaw {1:0.#}", (view.x > 180.0f) ? 360.0f - view.x : -view.x, view.y));
		foreach (string tag in new string[] { "City", "Launcher", "Missile", "Rocket", "Explosion" })
		{
			foreach (GameObject obj in GameObject.FindGameObjectsWithTag(tag))
			{
				Vector3 p = obj.transform.position;
				string what = string.Format(CultureInfo.InvariantCulture, "  {0} at ({1:0}, {2:0}, {3:0})", tag, p.x, p.y, p.z);
				City city = obj.GetComponentInChildren<City>();
				Launcher launcher = obj.GetComponentInChildren<Launcher>();
				if (city != null)
				{
					what += ": " + city.getPopulation() + " people" + (city.isDestroyed() ? ", destroyed" : "");
				}
				if (launcher != null)
				{
					what += ": " + launcher.getAmmo() + " ammo" + (launcher.isDestroyed() ? ", destroyed" : "");
				}
				Console.WriteLine(what);
			}
		}
	}

	private static void print(string text)
	{
		// Game time is right-aligned in 7 characters, as in "[   1.00]".
		Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[{0,7:0.00}] {1}", gameTime, text));
	}
}
