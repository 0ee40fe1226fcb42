using System;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Loads the scene for each test and drives it as the start does: frames of 1/30 s, keys, the
/// mouse and the controller.
/// </summary>
public abstract class GameTest
{
	protected const float frameSeconds = 1.0f / 30.0f;
	protected GameBrain game;

	protected GameTest()
	{
		Scene.load();
		game = GameObject.Find("GameBrain").GetComponent<GameBrain>();
	}

	protected static void run(float seconds)
	{
		for (int frame = (int)Math.Round(seconds / frameSeconds); frame > 0; frame--)
		{
			Host.frame(frameSeconds);
		}
	}

	/// <summary>
	/// Runs frames until the condition holds; returns the game time that took.
	/// </summary>
	protected static float runUntil(Func<bool> condition, float limit)
	{
		float waited = 0.0f;
		while (!condition())
		{
			Assert.True(waited < limit, "still waiting after " + limit + " s");
			Host.frame(frameSeconds);
			waited += Time.deltaTime;
		}
		return waited;
	}

	protected static void press(string key)
	{
		Input.pressKey(key);
		run(2 * frameSeconds);
	}

	protected static string screen()
	{
		return string.Join("\n", GUI.labels.Select(label => label.text));
	}

	protected static string[] sounds()
	{
		return AudioSource.played.Select(source => source.clip.name).ToArray();
	}

	protected static GameObject[] tagged(string tag)
	{
		return GameObject.FindGameObjectsWithTag(tag);
	}

	protected static City[] boardCities()
	{
		return tagged("City").Select(obj => obj.GetComponent<City>()).Where(city => city.getPopulation() != 1).ToArray();
	}

	protected static Launcher[] launchers()
	{
		return tagged("Launcher").Select(obj => obj.GetComponent<Launcher>()).ToArray();
	}

	/// <summary>
	/// Fire three times from attract mode, to the banner of wave 1.
	/// </summary>
	protected static void startWaveBanner()
	{
		run(frameSeconds);
		press("W");
		press("W");
		press("W");
		runUntil(() => screen().Contains("Get  Ready!"), 1.0f);
	}

	protected static void startWave()
	{
		startWaveBanner();
		runUntil(() => !screen().Contains("Get  Ready!"), 4.0f);
	}

	/// <summary>
	/// Turns the view with the mouse to look along direction.
	/// </summary>
	protected void aim(Vector3 direction)
	{
		Vector3 view = Camera.main.transform.localEulerAngles;
		float yaw = (float)(Math.Atan2(direction.x, direction.z) * 180.0 / Math.PI + 360.0) % 360.0f;
		float pitch = (float)(Math.Asin(direction.y / direction.magnitude) * 180.0 / Math.PI);
		float currentPitch = (view.x > 180.0f) ? 360.0f - view.x : -view.x;
		Input.moveMouse((yaw - view.y) / game.mouseSensitivityX, (pitch - currentPitch) / game.mouseSensitivityY);
		run(frameSeconds);
	}
}
