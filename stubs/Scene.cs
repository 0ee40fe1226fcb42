// Stand-in for the game's Unity scene and its Resources folder (editor assets, not written here):
// the objects that GameBrain finds by name, and the prefabs, font, texture and sounds that it
// loads by path. Meshes, the font, the texture and the sounds are blank placeholders.
using UnityEngine;

public static class Scene
{
	public static void load()
	{
		Host.reset(1280, 720);

		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.transform.position = new Vector3(0.0f, 5.0f, 0.0f);

		GameObject crosshair = new GameObject("Crosshair");
		foreach (string arm in new string[] { "Top", "Right", "Bottom", "Left" })
		{
			GameObject line = new GameObject(arm);
			line.AddComponent<LineRenderer>();
			line.transform.parent = crosshair.transform;
		}
		new GameObject("PauseMenu");
		new GameObject("MobileUI");
		new GameObject("Sun").transform.position = new Vector3(0.0f, 5000.0f, 2000.0f);

		prefab("City", "City", "CityMesh").AddComponent<City>();
		prefab("Launcher", "Launcher", "LauncherMesh").AddComponent<Launcher>();
		GameObject missile = prefab("Missile", "Missile", null);
		missile.AddComponent<Missile>();
		missile.AddComponent<ParticleSystem>().loop = true;
		GameObject rocket = prefab("Rocket", "Rocket", null);
		rocket.AddComponent<Rocket>();
		rocket.AddComponent<ParticleSystem>().loop = true;
		foreach (string explosion in new string[] { "CityExplosion", "LauncherExplosion", "MissileExplosion", "RocketExplosion" })
		{
			GameObject effect = prefab(explosion, "Explosion", null);
			effect.AddComponent<ParticleSystem>();
			effect.AddComponent<ExplosionSweeper>();
		}
		prefab("CityMeshDestroyed", "Untagged", null);
		prefab("LauncherMeshDestroyed", "Untagged", null);

		Resources.add("charlie_dotted", new Font());
		Resources.add("MenuBackground", new Texture2D());
		foreach (string sound in new string[] { "Sound/AirRaidSiren", "Sound/Rocket", "Sound/NearExplosionA", "Sound/NearExplosionB", "Sound/Explode1", "Sound/Explode2", "Sound/Explode3", "Sound/Explode4", "Sound/Explode5" })
		{
			Resources.add(sound, new AudioClip(sound, 3.0f));
		}
		foreach (string music in new string[] { "Music/DST-DFear", "Music/DST-BlazeOn", "Music/DST-BossRide", "Music/DST-CreepAlong", "Music/DST-DarkFuture", "Music/DST-Darko(Boss)", "Music/DST-DarkSeid" })
		{
			Resources.add(music, new AudioClip(music, 60.0f));
		}

		new GameObject("GameBrain").AddComponent<GameBrain>();
	}

	/// <summary>
	/// A prefab registered under path, with a child of that name where a mesh is named.
	/// </summary>
	private static GameObject prefab(string path, string tag, string mesh)
	{
		GameObject obj = new GameObject(path);
		obj.tag = tag;
		if (mesh != null)
		{
			new GameObject(mesh).transform.parent = obj.transform;
		}
		Resources.add(path, obj);
		return obj;
	}
}
