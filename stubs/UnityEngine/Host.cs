// Stand-in for the Unity player loop: the stand-in's own entry for a host, not engine API. It
// keeps the scene and runs its frames.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public static class Host
	{
		internal static List<GameObject> scene = new List<GameObject>();
		private static List<(GameObject obj, float seconds)> pendingDestroys = new List<(GameObject obj, float seconds)>();

		/// <summary>
		/// Empties the world and sets the screen size.
		/// </summary>
		public static void reset(int screenWidth, int screenHeight)
		{
			scene.Clear();
			pendingDestroys.Clear();
			Resources.clear();
			AudioSource.played.Clear();
			GUI.labels.Clear();
			Input.endFrame();
			Time.timeScale = 1.0f;
			AudioListener.pause = false;
			Screen.width = screenWidth;
			Screen.height = screenHeight;
		}

		internal static IEnumerable<GameObject> activeObjects()
		{
			return scene.Where(obj => obj.activeInHierarchy);
		}

		private static List<T> activeComponents<T>()
		{
			return activeObjects().SelectMany(obj => obj.allComponents()).OfType<T>().ToList();
		}

		/// <summary>
		/// One frame of the given seconds: Start where due, Update, OnGUI, particle systems, then
		/// the destroys that are due.
		/// </summary>
		public static void frame(float seconds)
		{
			Time.deltaTime = seconds * Time.timeScale;
			List<MonoBehaviour> behaviours = activeComponents<MonoBehaviour>();
			foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started))
			{
				behaviour.started = true;
				send(behaviour, "Start");
			}
			foreach (MonoBehaviour behaviour in behaviours)
			{
				send(behaviour, "Update");
			}
			GUI.labels.Clear();
			GUI.matrix = Matrix4x4.identity;
			sendMessage("OnGUI");
			foreach (ParticleSystem particles in activeComponents<ParticleSystem>())
			{
				particles.time += Time.deltaTime;
			}
			Input.endFrame();
			pendingDestroys = pendingDestroys.Select(pending => (pending.obj, pending.seconds - Time.deltaTime)).ToList();
			foreach ((GameObject obj, float seconds) due in pendingDestroys.Where(pending => pending.seconds <= 0.0f).ToList())
			{
				pendingDestroys.Remove(due);
				remove(due.obj);
			}
		}

		/// <summary>
		/// Calls the named message method, private ones too, on every active behaviour that has it.
		/// </summary>
		public static void sendMessage(string message)
		{
			foreach (MonoBehaviour behaviour in activeComponents<MonoBehaviour>())
			{
				send(behaviour, message);
			}
		}

		private static void send(MonoBehaviour behaviour, string message)
		{
			for (Type type = behaviour.GetType(); type != null; type = type.BaseType)
			{
				MethodInfo method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
				if (method != null)
				{
					try
					{
						method.Invoke(behaviour, null);
					}
					catch (TargetInvocationException e)
					{
						ExceptionDispatchInfo.Capture(e.InnerException).Throw();
					}
					return;
				}
			}
		}

		internal static void destroyAfter(GameObject obj, float seconds)
		{
			pendingDestroys.Add((obj, seconds));
		}

		internal static void remove(GameObject obj)
		{
			obj.removed = true;
			scene.Remove(obj);
			obj.transform.parent?.children.Remove(obj.transform);
			foreach (Transform child in obj.transform.children.ToList())
			{
				remove(child.gameObject);
			}
		}
	}
}
