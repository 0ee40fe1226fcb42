/*
 * Tests the rules directly: it calls hit, setAmmo, setSpeed and newRocket on the game's objects
 * and changes the game's tuning fields. It then runs frames and reads populations, ammo, tags and
 * sounds to see the result. Meshes and explosions are checked only after at least one frame has
 * run.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules that the cities, launchers, missiles and rockets add.
/// </summary>
public class RuleTests : GameTest
{
	[Fact]
	public void AHitTakesItsLossDownToZeroWhereTheWreckAndOneExplosionReplaceTheMesh()
	{
		run(frameSeconds);
		City city = boardCities()[0];
		// Four hits take 50 down to 10, so each hit takes 10. The fifth hit reaches 0 and the
		// sixth leaves it at 0, and one frame later the wreck has replaced the mesh.
		for (int hit = 0; hit < 4; hit++)
		{
			city.hit();
		}
		Assert.Equal(10, city.getPopulation());
		Assert.False(city.isDestroyed());
		city.hit();
		city.hit();
		run(frameSeconds);
		Assert.Equal(0, city.getPopulation());
		Assert.True(city.isDestroyed());
		Assert.Null(game.findChildGameObject(city.gameObject, "CityMesh"));
		Assert.NotNull(game.findChildGameObject(city.gameObject, "CityMeshDestroyed"));

		// With 15 ammo, one hit leaves the launcher standing and the second takes its ammo to 0.
		Launcher launcher = launchers().Last();
		launcher.setAmmo(15);
		launcher.hit();
		Assert.False(launcher.isDestroyed());
		launcher.hit();
		run(frameSeconds);
		Assert.Equal(0, launcher.getAmmo());
		Assert.True(launcher.isDestroyed());
		Assert.NotNull(game.findChildGameObject(launcher.gameObject, "LauncherMeshDestroyed"));
		// Only the two fatal hits leave explosions, one each, listed in the order the targets
		// fell.
		Assert.Equal(new[] { "CityExplosion(Clone)", "LauncherExplosion(Clone)" }, tagged("Explosion").Select(obj => obj.name));
	}

	[Fact]
	public void AnEmptyOrDestroyedLauncherDoesNotFire()
	{
		startWave();
		// Launcher 1 is empty, so D fires nothing. Launcher 0 is set to exactly one hit's loss and
		// then hit, so W fires nothing either.
		launchers()[1].setAmmo(0);
		press("D");
		launchers()[0].setAmmo(game.getAmmoHitLoss());
		launchers()[0].hit();
		press("W");
		Assert.Empty(tagged("Rocket"));
		Assert.DoesNotContain("Sound/Rocket", sounds());
	}

	[Fact]
	public void AMissileHitsItsTargetOnArrivalAndIsGone()
	{
		game.missileCountBase = 1;
		game.missileBaseSpeed = 1000.0f;
		startWave();
		runUntil(() => tagged("Missile").Length > 0, 4.0f);
		// Whatever the target, a missile's hit lowers the total of population and ammo by 10. At
		// speed 1000 the missile lands within a second.
		int standing = boardCities().Sum(city => city.getPopulation()) + launchers().Sum(launcher => launcher.getAmmo());
		runUntil(() => tagged("Missile").Length == 0, 1.0f);
		Assert.Equal(standing - 10, boardCities().Sum(city => city.getPopulation()) + launchers().Sum(launcher => launcher.getAmmo()));
		Assert.StartsWith("Sound/NearExplosion", sounds().Last());
		Assert.Equal("MissileExplosion(Clone)", tagged("Explosion").Single().name);
	}

	[Fact]
	public void EachMissileGoesToAStandingTargetOtherThanTheLastOnes()
	{
		game.missileCountBase = 60.0f;
		game.missileIntervalBase = 0.0f;
		startWave();
		// Five hits destroy every city except the first two, leaving two cities and four launchers
		// as possible targets.
		foreach (City city in boardCities().Skip(2))
		{
			for (int hit = 0; hit < 5; hit++)
			{
				city.hit();
			}
		}
		run(2.0f);
		GameObject[] targets = tagged("Missile").Select(missile => missile.GetComponent<Missile>().getTarget()).ToArray();
		// All 60 missiles aim at targets still standing, and no two consecutive missiles share a
		// target.
		Assert.Equal(60, targets.Length);
		Assert.All(targets, target => Assert.False(target.GetComponent<Target>().isDestroyed()));
		for (int i = 1; i < targets.Length; i++)
		{
			Assert.NotSame(targets[i - 1], targets[i]);
		}
	}

	[Fact]
	public void ARocketThatWillNotExplodePassesMissilesAndOneThatWillBlowsUpAtItsTarget()
	{
		startWave();
		runUntil(() => tagged("Missile").Length > 0, 4.0f);
		GameObject missile = tagged("Missile")[0];
		Vector3 through = missile.transform.position;
		// A rocket that will not explode flies from 50 above the missile to 50 below it. Within a
		// second the rocket is gone, the missile survives and no explosion appears.
		GameObject model = game.newRocket(through + new Vector3(0.0f, 50.0f, 0.0f), through + new Vector3(0.0f, -50.0f, 0.0f), false);
		run(1.0f);
		Assert.True(model == null);
		Assert.True(missile != null);
		Assert.Empty(tagged("Explosion"));

		Vector3 target = new Vector3(0.0f, 100.0f, 0.0f);
		// An exploding rocket ends exactly at its target, 50 units away, within half a second, and
		// it leaves the distant missile untouched.
		GameObject rocket = game.newRocket(new Vector3(0.0f, 50.0f, 0.0f), target, true);
		run(0.5f);
		Assert.True(rocket == null);
		Assert.Equal(target, tagged("Explosion").Single().transform.position);
		Assert.True(missile != null);
		Assert.StartsWith("Sound/Explode", sounds().Last());
	}

	[Fact]
	public void AMissileThatARocketTakesInTheFrameItLandsCountsOnce()
	{
		game.missileCountBase = 2.0f;
		game.missileBaseSpeed = 900.0f;
		game.rocketExplosionSize = 30.0f;
		startWave();
		runUntil(() => tagged("Missile").Length > 0, 4.0f);
		Missile first = tagged("Missile")[0].GetComponent<Missile>();
		first.setSpeed(100000.0f);
		Vector3 landing = first.getTarget().transform.position;
		// Rockets that wait at every city and launcher: the first missile moves before them and lands
		// in one frame; the second, 30 a frame, comes within their reach of 30 in the frame that it
		// lands, and the rocket there moves first.
		foreach (GameObject target in tagged("City").Concat(tagged("Launcher")))
		{
			game.newRocket(target.transform.position, target.transform.position + new Vector3(0.0f, 1000.0f, 0.0f), true).GetComponent<Rocket>().setSpeed(0.0f);
		}
		runUntil(() => screen().Contains("Complete!"), 8.0f);
		// Of the 16 waiting rockets, only the one at the second missile's landing point goes off,
		// so 15 remain, including the one at the first landing. The score counts that missile
		// once, as a single 25.
		Assert.Equal(15, tagged("Rocket").Length);
		Assert.Contains(tagged("Rocket"), rocket => Vector3.Distance(rocket.transform.position, landing) == 0.0f);
		Assert.Contains("Score:  " + (25 + 250 + boardCities().Sum(city => city.getPopulation()) + 3 * launchers().Sum(launcher => launcher.getAmmo())), screen());
	}
}
