/*
 * Plays the game through the shared base class the way a player would, by loading the scene,
 * running fixed 1/30 s frames and pressing keys or controller buttons. It then reads back what the
 * player would see and hear: label text, played clip names, tagged objects and camera angles.
 * Timings are checked by taking the game time that runUntil returns and testing it against a range
 * around the expected delay, because time only advances in whole frames. Several tests change the
 * game's public tuning fields before starting a wave, and their later checks depend on those
 * values.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// One test a job of the game, as the player meets it.
/// </summary>
public class JobTests : GameTest
{
	[Fact]
	public void StartFindsTheSceneHidesTheMenusAndEntersAttractMode()
	{
		// Find returns only active objects, so the menus and the crosshair must be looked up
		// before the first frame hides them; after that frame they are checked through these kept
		// references.
		GameObject pauseMenu = GameObject.Find("PauseMenu");
		GameObject touchUI = GameObject.Find("MobileUI");
		GameObject crosshair = GameObject.Find("Crosshair");
		run(frameSeconds);

		Assert.Same(game, GameBrain.instance);
		Assert.False(pauseMenu.activeInHierarchy);
		Assert.False(touchUI.activeInHierarchy);
		Assert.False(crosshair.activeInHierarchy);
		Assert.True(Screen.lockCursor);
		Assert.False(Screen.showCursor);
		string[] arms = { "Top", "Right", "Bottom", "Left" };
		Color[] colours = { Color.yellow, Color.red, Color.green, Color.blue };
		// Each crosshair arm carries the colour of one launcher's line, in the same order that the
		// attract-board check uses.
		for (int arm = 0; arm < 4; arm++)
		{
			Assert.Equal(colours[arm], game.findChildGameObject(crosshair, arms[arm]).GetComponent<LineRenderer>().endColor);
		}
		Assert.Contains("S.D.I.  3D", screen());
	}

	[Fact]
	public void AttractModeTurnsOverAFreshBoardAndCyclesItsPages()
	{
		run(frameSeconds);
		// boardCities leaves out the city with population 1, which is the model shown on the
		// directive page; the other 12 start at 50 each.
		Assert.Equal(12, boardCities().Count(city => city.getPopulation() == 50));
		Color[] colours = { Color.yellow, Color.red, Color.green, Color.blue };
		LineRenderer[] lines = tagged("Launcher").Select(obj => obj.GetComponent<LineRenderer>()).Where(line => line != null).ToArray();
		Assert.Equal(colours, lines.Select(line => line.endColor));
		Assert.All(lines, line => Assert.Equal(0.0f, line.positions[0].x));

		bool blinkOn = false;
		bool blinkOff = false;
		// Thirty frames make one second of game time, long enough to see the start prompt both
		// shown and hidden.
		for (int frame = 0; frame < 30; frame++)
		{
			run(frameSeconds);
			Assert.Contains("Copyright 2013", screen());
			blinkOn |= screen().Contains("Press  Fire  to  Start!");
			blinkOff |= !screen().Contains("Press  Fire  to  Start!");
		}
		Assert.True(blinkOn && blinkOff);
		// Yaw is wrapped into 0..360, so a view turned a little below zero reads between 355 and
		// 357.
		Assert.InRange(Camera.main.transform.localEulerAngles.y, 355.0f, 357.0f);

		// Each page is timed from the one before it: the directive page comes after 4.5 to 6.5 s,
		// the credits 11.5 to 13.5 s later, and the title 5.5 to 6.5 s after that.
		Assert.InRange(runUntil(() => screen().Contains("Mission Directive"), 7.0f), 4.5f, 6.5f);
		run(frameSeconds);
		GameObject model = tagged("City").First(obj => obj.GetComponent<City>().getPopulation() == 1);
		Assert.InRange(Vector3.Distance(model.transform.position, Camera.main.transform.position), 4.0f, 6.0f);
		// The model city's population of 1 is never drawn as a label.
		Assert.DoesNotContain(GUI.labels, label => label.text == "1");
		Assert.InRange(runUntil(() => screen().StartsWith("CREDITS"), 14.0f), 11.5f, 13.5f);
		Assert.InRange(runUntil(() => screen().Contains("S.D.I.  3D"), 7.0f), 5.5f, 6.5f);
	}

	[Fact]
	public void FireStartsAGameThroughItsTwoPagesToWaveOne()
	{
		run(frameSeconds);
		// A city from the attract board is kept to show that Fire replaces the board: once
		// destroyed it compares equal to null, and a fresh 12 cities at 50 stand in its place.
		GameObject attractCity = boardCities()[0].gameObject;
		press("W");
		Assert.Contains("Music/DST-DFear", sounds());
		Assert.True(attractCity == null);
		Assert.Equal(12, boardCities().Count(city => city.getPopulation() == 50));
		Assert.Contains("Mission Directive", screen());

		// Holding Y does not turn the page; the page changes only when the button is released.
		OuyaInput.setButton(OuyaButton.Y, true);
		run(0.5f);
		Assert.DoesNotContain("Detailed  Instructions", screen());
		OuyaInput.setButton(OuyaButton.Y, false);
		run(2 * frameSeconds);
		Assert.Contains("Detailed  Instructions", screen());

		press("W");
		runUntil(() => screen().Contains("Wave  1.   Get  Ready!"), 0.5f);
	}

	[Fact]
	public void AWaveStartsWithTheSirenAndThreeSecondsToGetReady()
	{
		startWaveBanner();
		Assert.Equal("Sound/AirRaidSiren", sounds().Last());
		float yaw = Camera.main.transform.localEulerAngles.y;
		// A mouse move of -1 turns the yaw 5 degrees left within one frame, so each mouse unit is
		// worth 5 degrees; aim divides by the game's sensitivity to get units in the same way.
		Input.moveMouse(-1.0f, 0.0f);
		run(frameSeconds);
		Assert.Equal(yaw - 5.0f, Camera.main.transform.localEulerAngles.y, 3);
		// The banner holds for about three seconds. Afterwards the crosshair, which is hidden in
		// attract mode, is active again, because Find only sees active objects.
		Assert.InRange(runUntil(() => !screen().Contains("Get  Ready!"), 4.0f), 2.5f, 3.5f);
		Assert.True(GameObject.Find("Crosshair") != null);
	}

	[Fact]
	public void MissilesComeAtIntervalsUpToTheWavesCount()
	{
		startWave();
		// The first missile comes about 3 s into the wave. It enters at height 500, directly above
		// a city or launcher (its x and z match), and covers about 20 units in the next second.
		Assert.InRange(runUntil(() => tagged("Missile").Length > 0, 4.0f), 2.5f, 3.5f);
		Assert.Contains("Music/DST-BlazeOn", sounds());
		Transform missile = tagged("Missile")[0].transform;
		Vector3 entry = missile.position;
		Assert.Equal(500.0f, entry.y);
		Assert.Contains(tagged("City").Concat(tagged("Launcher")), obj => (obj.transform.position.x == entry.x) && (obj.transform.position.z == entry.z));
		run(1.0f);
		Assert.InRange(Vector3.Distance(entry, missile.position), 19.0f, 21.0f);

		// Fifteen seconds after the first missile, five are in flight, and four more seconds add
		// none, so wave 1 holds five missiles.
		run(14.0f);
		Assert.Equal(5, tagged("Missile").Length);
		run(4.0f);
		Assert.Equal(5, tagged("Missile").Length);
	}

	[Fact]
	public void TheMouseAndTheStickTurnTheViewAndTheCrosshairFollows()
	{
		startWave();
		Transform view = Camera.main.transform;
		float yaw = view.localEulerAngles.y;
		// A mouse y of 2 pitches the view up 10 degrees, which reads as 350 because upward pitch
		// is stored as 360 minus the angle (aim uses the same rule). A large upward move stops at
		// 270, straight up, and a large downward move stops at 10, ten degrees below level. One
		// frame of full right stick then turns the view 5 degrees back, from yaw-15 to yaw-10.
		Input.moveMouse(-3.0f, 2.0f);
		run(frameSeconds);
		Assert.Equal(yaw - 15.0f, view.localEulerAngles.y, 3);
		Assert.Equal(350.0f, view.localEulerAngles.x, 3);
		Input.moveMouse(0.0f, 100.0f);
		run(frameSeconds);
		Assert.Equal(270.0f, view.localEulerAngles.x, 3);
		Input.moveMouse(0.0f, -100.0f);
		run(frameSeconds);
		Assert.Equal(10.0f, view.localEulerAngles.x, 3);
		OuyaInput.setLeftStick(new Vector2(1.0f, 0.0f));
		run(frameSeconds);
		OuyaInput.setLeftStick(Vector2.zero);
		Assert.Equal(yaw - 10.0f, view.localEulerAngles.y, 3);

		// The crosshair sits 30 units ahead along the view and shares the view's yaw.
		Transform crosshair = GameObject.Find("Crosshair").transform;
		Assert.InRange(Vector3.Distance(crosshair.position, view.position + view.forward * 30.0f), 0.0f, 0.01f);
		Assert.Equal(view.localEulerAngles.y, crosshair.localEulerAngles.y, 3);
	}

	[Fact]
	public void ARocketFiredAtAMissileDestroysItAndScores()
	{
		// A count base of 1 gives this wave a single missile, so destroying it completes the wave.
		game.missileCountBase = 1;
		startWave();
		runUntil(() => tagged("Missile").Length > 0, 4.0f);
		GameObject missile = tagged("Missile")[0];
		Vector3 centre = Camera.main.transform.position;
		runUntil(() => Vector3.Distance(missile.transform.position, centre) < 400.0f, 20.0f);
		Vector3 before = missile.transform.position;
		run(frameSeconds);
		// The missile's velocity is estimated from its movement over one frame.
		Vector3 velocity = (missile.transform.position - before) * (1.0f / frameSeconds);

		// The rocket flies from the launcher to the point at range 500 along the view: aim so that
		// the missile, where it will be, lies on that path.
		Vector3 launcher = tagged("Launcher")[0].transform.position;
		// Three passes refine the meeting point. Each pass moves the missile ahead by the rocket's
		// flight time from the launcher to the previous estimate, plus four frames for the aim and
		// the press.
		Vector3 meet = missile.transform.position;
		for (int i = 0; i < 3; i++)
		{
			meet = missile.transform.position + velocity * (Vector3.Distance(meet, launcher) / game.rocketSpeed + 4 * frameSeconds);
		}
		// This solves |start + path·s| = maximum range for s. Here a, b and c are the quadratic's
		// coefficients and the larger root is taken; when the launcher lies inside the range, c is
		// negative and that root is positive. aim then looks from the centre towards this point at
		// full range.
		Vector3 path = meet - launcher;
		Vector3 start = launcher - centre;
		float a = path.x * path.x + path.y * path.y + path.z * path.z;
		float b = 2.0f * (start.x * path.x + start.y * path.y + start.z * path.z);
		float c = start.magnitude * start.magnitude - game.getMaximumRange() * game.getMaximumRange();
		aim(start + path * ((-b + (float)Math.Sqrt(b * b - 4.0f * a * c)) / (2.0f * a)));

		press("W");
		// W fires from the first launcher, which takes its ammo from 50 to 49.
		Assert.Equal(49, launchers()[0].getAmmo());
		Assert.Single(tagged("Rocket"));
		Assert.Equal("Sound/Rocket", sounds().Last());
		runUntil(() => missile == null, 4.0f);
		runUntil(() => screen().Contains("Complete!"), 2.0f);
		// The score is 25 for the hit plus the wave bonus: 250, plus 50 for each of the 12 cities,
		// plus 3 per rocket left in the four launchers (49 + 3×50). That gives 25 + 250 + 600 +
		// 597 = 1472.
		Assert.Contains("Score:  " + (25 + 250 + 12 * 50 + 3 * (49 + 3 * 50)), screen());
	}

	[Fact]
	public void ATargetUnderAttackShowsItsCountAndBlinkingTicksAtTheEdgeWhenOutOfView()
	{
		game.missileCountBase = 1;
		startWave();
		runUntil(() => tagged("Missile").Length > 0, 4.0f);
		Vector3 toTarget = tagged("Missile")[0].GetComponent<Missile>().getTarget().transform.position - Camera.main.transform.position;
		aim(toTarget);
		for (int frame = 0; frame < 30; frame++)
		{
			run(frameSeconds);
			// Each frame, the target's count of 50 must be drawn in HUD style, centred within 1 of
			// x 640. The alert-style labels must be > then < while the half-second timer is on,
			// and absent while it is off, so the ticks blink.
			Assert.Contains(GUI.labels, label => (label.text == "50") && (label.style == game.getHUDStyle()) && (Math.Abs(label.rect.x + label.rect.width / 2 - 640.0f) < 1.0f));
			string[] ticks = GUI.labels.Where(label => label.style == game.getHUDAlertStyle()).Select(label => label.text).ToArray();
			Assert.Equal(game.getHalfSecondTimerOn() ? new[] { ">", "<" } : new string[0], ticks);
		}

		// Turned 120 degrees to the right, the target is behind on the left.
		aim(new Vector3(-0.5f * toTarget.x + 0.866f * toTarget.z, 0.0f, -0.866f * toTarget.x - 0.5f * toTarget.z));
		runUntil(() => game.getHalfSecondTimerOn(), 1.0f);
		// Once the timer is on, the < tick is drawn at the left edge, x 0.
		Assert.Contains(GUI.labels, label => (label.text == "<") && (label.style == game.getHUDAlertStyle()) && (label.rect.x == 0.0f));
	}

	[Fact]
	public void AClearedWaveAddsItsBonusAndFireStartsTheNextWithLaunchersRefilled()
	{
		startWave();
		aim(new Vector3(0.0f, 1.0f, 0.0f));
		press("W");
		// The wave is left to play out until five near-explosion sounds have played, one for each
		// of wave 1's missiles.
		runUntil(() => sounds().Count(sound => sound.StartsWith("Sound/NearExplosion")) == 5, 60.0f);
		// No missile was shot down, so the score is only the bonus: 250, plus the surviving
		// populations, plus 3 per remaining rocket.
		int bonus = 250 + boardCities().Sum(city => city.getPopulation()) + 3 * launchers().Sum(launcher => launcher.getAmmo());
		Assert.InRange(runUntil(() => screen().Contains("Wave  1  Complete!"), 2.0f), 0.8f, 1.2f);
		Assert.Contains("Score:  " + bonus + "\n\nPress  Fire.", screen());
		bool blinkOn = false;
		bool blinkOff = false;
		for (int frame = 0; frame < 30; frame++)
		{
			run(frameSeconds);
			blinkOn |= screen().Contains("Congratulations!");
			blinkOff |= !screen().Contains("Congratulations!");
		}
		Assert.True(blinkOn && blinkOff);

		press("W");
		runUntil(() => screen().Contains("Wave  2.   Get  Ready!"), 0.5f);
		runUntil(() => sounds().Contains("Music/DST-BossRide"), 4.0f);
		// Every launcher still standing is refilled to 50 for wave 2.
		Assert.All(launchers().Where(launcher => !launcher.isDestroyed()), launcher => Assert.Equal(50, launcher.getAmmo()));
	}

	[Fact]
	public void WhenNoCityStandsTheGameIsOverAndAttractModeFollows()
	{
		// With a population of 10, one hit destroys a city, and 100 fast missiles with no interval
		// bring the game down within the 30 s allowed.
		game.cityPopulation = 10;
		game.missileCountBase = 100.0f;
		game.missileIntervalBase = 0.0f;
		game.missileBaseSpeed = 1000.0f;
		startWave();
		aim(new Vector3(0.0f, 1.0f, 0.0f));
		press("W");
		runUntil(() => screen().Contains("GAME  OVER"), 30.0f);
		Assert.Matches(new Regex("Final Score:  [0-9]+"), screen());
		// Game over clears every missile and rocket. The attract board that returns is built with
		// the changed population of 10, with all 12 cities standing.
		Assert.Empty(tagged("Missile"));
		Assert.Empty(tagged("Rocket"));
		Assert.InRange(runUntil(() => screen().Contains("S.D.I.  3D"), 7.0f), 5.5f, 6.5f);
		Assert.Equal(12, boardCities().Count(city => (city.getPopulation() == 10) && !city.isDestroyed()));
	}

	[Fact]
	public void EscapePausesAndTheMenuButtonResumes()
	{
		startWaveBanner();
		press("Escape");
		Assert.Equal(0.0f, Time.timeScale);
		Assert.True(AudioListener.pause);
		Assert.False(Screen.lockCursor);
		Assert.True(Screen.showCursor);
		Assert.True(GameObject.Find("PauseMenu") != null);
		Assert.Empty(GUI.labels);
		// Five seconds of frames pass while paused.
		run(5.0f);

		// The banner lasts about 3 s, yet it still shows after resuming, so no game time passed
		// during the five paused seconds.
		OuyaInput.menuButtonUp();
		run(frameSeconds);
		Assert.Equal(1.0f, Time.timeScale);
		Assert.False(AudioListener.pause);
		Assert.True(Screen.lockCursor);
		Assert.True(GameObject.Find("PauseMenu") == null);
		Assert.Contains("Get  Ready!", screen());
	}

	[Fact]
	public void EqualsWritesAScreenshot()
	{
		run(frameSeconds);
		// Deleting the file first ensures the read checks the file this keypress writes, not one
		// left from an earlier run.
		File.Delete("SDI3D-shot.png");
		press("=");
		byte[] png = File.ReadAllBytes("SDI3D-shot.png");
		Assert.Equal(new byte[] { 137, 80, 78, 71 }, png.Take(4));
		Assert.Equal(new byte[] { 0, 0, 5, 0, 0, 0, 2, 208 }, png.Skip(16).Take(8));
	}

	[Fact]
	public void ExplosionsAreSweptWhenTheyStopOrAfterTheLimit()
	{
		// The rocket explosion ends by itself and is swept between 2.5 and 3.5 s. The missile
		// explosion, set to loop, never ends, so it is swept only at the limit, between 9.5 and
		// 10.5 s.
		run(frameSeconds);
		GameObject ending = game.newRocketExplosion(Vector3.zero);
		GameObject looping = game.newMissileExplosion(Vector3.zero);
		looping.particleSystem.loop = true;
		run(2.5f);
		Assert.True(ending != null);
		run(1.0f);
		Assert.True(ending == null);
		run(6.0f);
		Assert.True(looping != null);
		run(1.0f);
		Assert.True(looping == null);
	}
}
