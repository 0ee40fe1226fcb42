// Stand-in for the Unity engine's services (UnityEngine): time, screen, input, camera, assets,
// audio, particles and lines. There is no renderer or sound device: each keeps its state for the
// host to read.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime = 0.0f;
		public static float timeScale = 1.0f;
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
		public static bool lockCursor = false;
		public static bool showCursor = true;
	}

	public enum KeyCode
	{
		A,
		D,
		S,
		W,
		Escape
	}

	/// <summary>
	/// What the host presses counts for the next frame only.
	/// </summary>
	public static class Input
	{
		private static HashSet<string> keysDown = new HashSet<string>();
		private static Dictionary<string, float> axes = new Dictionary<string, float>();

		public static bool GetKeyDown(KeyCode key)
		{
			return GetKeyDown(key.ToString());
		}

		public static bool GetKeyDown(string name)
		{
			return keysDown.Contains(name);
		}

		public static float GetAxis(string axisName)
		{
			return axes.TryGetValue(axisName, out float value) ? value : 0.0f;
		}

		/// <summary>
		/// Host: a key by its KeyCode name ("W", "Escape") or its character ("=").
		/// </summary>
		public static void pressKey(string name)
		{
			keysDown.Add(name);
		}

		public static void moveMouse(float x, float y)
		{
			axes["Mouse X"] = x;
			axes["Mouse Y"] = y;
		}

		internal static void endFrame()
		{
			keysDown.Clear();
			axes.Clear();
		}
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60.0f;

		/// <summary>
		/// The active camera tagged MainCamera.
		/// </summary>
		public static Camera main
		{
			get { return GameObject.FindGameObjectsWithTag("MainCamera").Select(obj => obj.GetComponent<Camera>()).FirstOrDefault(camera => camera != null); }
		}

		/// <summary>
		/// World units per pixel at a depth of 1.
		/// </summary>
		private float unitsPerPixel()
		{
			return Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2.0f) / (Screen.height / 2.0f);
		}

		/// <summary>
		/// A screen point in pixels, y up, and its depth in front of the camera.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float scale = unitsPerPixel() * p.z;
			Vector3 local = new Vector3((p.x - Screen.width / 2.0f) * scale, (p.y - Screen.height / 2.0f) * scale, p.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float scale = 1.0f / (unitsPerPixel() * local.z);
			return new Vector3(Screen.width / 2.0f + local.x * scale, Screen.height / 2.0f + local.y * scale, local.z);
		}
	}

	/// <summary>
	/// The assets that the host registers by path; prefabs stay out of the scene.
	/// </summary>
	public static class Resources
	{
		private static Dictionary<string, Object> assets = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			return assets.TryGetValue(path, out Object asset) ? asset : null;
		}

		public static void add(string path, Object asset)
		{
			assets[path] = asset;
			if (asset is GameObject)
			{
				Transform[] parts = ((GameObject)asset).GetComponentsInChildren<Transform>();
				Host.scene.RemoveAll(obj => parts.Contains(obj.transform));
			}
		}

		internal static void clear()
		{
			assets.Clear();
		}
	}

	public static class Application
	{
		/// <summary>
		/// With no renderer, the shot is a blank PNG of the screen's size.
		/// </summary>
		public static void CaptureScreenshot(string filename)
		{
			MemoryStream pixels = new MemoryStream();
			using (ZLibStream zlib = new ZLibStream(pixels, CompressionLevel.Fastest, true))
			{
				byte[] row = new byte[1 + Screen.width * 3];
				for (int y = 0; y < Screen.height; y++)
				{
					zlib.Write(row);
				}
			}
			byte[] header = new byte[13];
			BinaryPrimitives.WriteInt32BigEndian(header, Screen.width);
			BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), Screen.height);
			header[8] = 8;
			header[9] = 2;
			using (FileStream png = File.Create(filename))
			{
				png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
				writeChunk(png, "IHDR", header);
				writeChunk(png, "IDAT", pixels.ToArray());
				writeChunk(png, "IEND", new byte[0]);
			}
		}

		private static void writeChunk(Stream png, string type, byte[] data)
		{
			byte[] body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
			uint crc = 0xFFFFFFFF;
			foreach (byte b in body)
			{
				crc ^= b;
				for (int bit = 0; bit < 8; bit++)
				{
					crc = ((crc & 1) != 0) ? (0xEDB88320 ^ (crc >> 1)) : (crc >> 1);
				}
			}
			byte[] number = new byte[4];
			BinaryPrimitives.WriteInt32BigEndian(number, data.Length);
			png.Write(number);
			png.Write(body);
			BinaryPrimitives.WriteUInt32BigEndian(number, ~crc);
			png.Write(number);
		}
	}

	public class AudioClip : Object
	{
		public float length;

		public AudioClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}
	}

	public enum AudioRolloffMode
	{
		Logarithmic,
		Linear
	}

	public static class AudioListener
	{
		public static bool pause = false;
	}

	/// <summary>
	/// Plays nothing; each source that starts is listed in played, in order.
	/// </summary>
	public class AudioSource : Behaviour
	{
		public static List<AudioSource> played = new List<AudioSource>();
		public AudioClip clip;
		public float volume = 1.0f;
		public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;
		public bool isPlaying = false;

		public void Play()
		{
			isPlaying = true;
			played.Add(this);
		}

		public void Stop()
		{
			isPlaying = false;
		}
	}

	/// <summary>
	/// Plays from its creation for duration seconds of game time, or until stopped if it loops.
	/// </summary>
	public class ParticleSystem : Component
	{
		public float duration = 3.0f;
		public bool loop = false;
		internal float time = 0.0f;
		private bool stopped = false;

		public bool isPlaying
		{
			get { return !stopped && (loop || time < duration); }
		}

		public void Stop()
		{
			stopped = true;
		}
	}

	public class Shader : Object
	{
		public static Shader Find(string name)
		{
			return new Shader { name = name };
		}
	}

	public class Material : Object
	{
		public Shader shader;

		public Material(Shader shader)
		{
			this.shader = shader;
		}
	}

	public class LineRenderer : Component
	{
		public Material material;
		public bool useWorldSpace = true;
		public float startWidth;
		public float endWidth;
		public Color startColor;
		public Color endColor;
		public Vector3[] positions = new Vector3[0];

		public void SetWidth(float start, float end)
		{
			startWidth = start;
			endWidth = end;
		}

		public void SetColors(Color start, Color end)
		{
			startColor = start;
			endColor = end;
		}

		public void SetVertexCount(int count)
		{
			System.Array.Resize(ref positions, count);
		}

		public void SetPosition(int index, Vector3 position)
		{
			positions[index] = position;
		}
	}

	public class Font : Object
	{
	}

	public class Texture2D : Object
	{
	}
}
