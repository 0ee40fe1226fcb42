// Stand-in for the Unity engine's scene objects (UnityEngine): Object, GameObject, Component,
// MonoBehaviour and Transform. Transforms nest by position only; rotation and scale stay local.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool removed = false;

		internal virtual bool isGone()
		{
			return removed;
		}

		/// <summary>
		/// A destroyed object compares equal to null, as in the engine.
		/// </summary>
		public static bool operator ==(Object a, Object b)
		{
			bool aGone = ReferenceEquals(a, null) || a.isGone();
			bool bGone = ReferenceEquals(b, null) || b.isGone();
			return (aGone || bGone) ? (aGone && bGone) : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			return (other is Object) && (this == (Object)other);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// Copies a GameObject with its children and components into the scene.
		/// </summary>
		public static Object Instantiate(Object original)
		{
			GameObject copy = ((GameObject)original).copy(null);
			copy.name = original.name + "(Clone)";
			return copy;
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0.0f);
		}

		/// <summary>
		/// Takes effect at the end of the frame in which t seconds of game time have passed.
		/// </summary>
		public static void Destroy(Object obj, float t)
		{
			if (obj is GameObject)
			{
				Host.destroyAfter((GameObject)obj, t);
			}
		}
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public Transform transform;
		internal bool activeSelf = true;
		private List<Component> components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			Host.scene.Add(this);
		}

		public bool activeInHierarchy
		{
			get { return activeSelf && (ReferenceEquals(transform.parent, null) || transform.parent.gameObject.activeInHierarchy); }
		}

		public ParticleSystem particleSystem
		{
			get { return GetComponent<ParticleSystem>(); }
		}

		public void SetActive(bool value)
		{
			activeSelf = value;
		}

		public T AddComponent<T>() where T : Component, new()
		{
			return (T)attach(new T());
		}

		public Component AddComponent(string className)
		{
			return attach((Component)Activator.CreateInstance(Type.GetType("UnityEngine." + className)));
		}

		private Component attach(Component component)
		{
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() where T : Component
		{
			return components.OfType<T>().FirstOrDefault();
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			return GetComponentsInChildren<T>().FirstOrDefault();
		}

		/// <summary>
		/// This object's, then each child's in turn, depth first.
		/// </summary>
		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return components.OfType<T>().Concat(transform.children.SelectMany(child => child.gameObject.GetComponentsInChildren<T>())).ToArray();
		}

		internal IEnumerable<Component> allComponents()
		{
			return components;
		}

		internal GameObject copy(Transform parent)
		{
			GameObject clone = (GameObject)MemberwiseClone();
			clone.components = new List<Component>();
			foreach (Component component in components)
			{
				clone.attach(component.copy());
			}
			clone.transform = clone.GetComponent<Transform>();
			clone.transform.children = new List<Transform>();
			clone.transform.setParent(parent);
			Host.scene.Add(clone);
			foreach (Transform child in transform.children)
			{
				child.gameObject.copy(clone.transform);
			}
			return clone;
		}

		/// <summary>
		/// The active scene object of that name, first created first.
		/// </summary>
		public static GameObject Find(string name)
		{
			return Host.activeObjects().FirstOrDefault(obj => obj.name == name);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Host.activeObjects().Where(obj => obj.tag == tag).ToArray();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		internal override bool isGone()
		{
			return removed || gameObject.removed;
		}

		internal virtual Component copy()
		{
			return (Component)MemberwiseClone();
		}
	}

	public class Behaviour : Component
	{
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started = false;

		internal override Component copy()
		{
			MonoBehaviour clone = (MonoBehaviour)base.copy();
			clone.started = false;
			return clone;
		}
	}

	public class Transform : Component
	{
		public Vector3 localPosition = Vector3.zero;
		public Vector3 localScale = Vector3.one;
		private Vector3 eulerAngles = Vector3.zero;
		private Transform parentTransform = null;
		internal List<Transform> children = new List<Transform>();

		/// <summary>
		/// Each angle is kept in 0..360, as the engine reports it.
		/// </summary>
		public Vector3 localEulerAngles
		{
			get { return eulerAngles; }
			set { eulerAngles = new Vector3(wrap(value.x), wrap(value.y), wrap(value.z)); }
		}

		public Quaternion rotation
		{
			get { return Quaternion.Euler(eulerAngles); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
		}

		public Vector3 position
		{
			get { return ReferenceEquals(parentTransform, null) ? localPosition : parentTransform.position + localPosition; }
			set { localPosition = ReferenceEquals(parentTransform, null) ? value : value - parentTransform.position; }
		}

		/// <summary>
		/// Setting it keeps the world position.
		/// </summary>
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 worldPosition = position;
				parentTransform?.children.Remove(this);
				setParent(value);
				position = worldPosition;
			}
		}

		internal void setParent(Transform newParent)
		{
			parentTransform = newParent;
			newParent?.children.Add(this);
		}

		/// <summary>
		/// Turns by angle radians about a local axis; the stand-in adds it to the Euler angles,
		/// which is exact for a turn about one axis.
		/// </summary>
		public void RotateAroundLocal(Vector3 axis, float angle)
		{
			localEulerAngles = eulerAngles + axis * (angle / Mathf.Deg2Rad);
		}

		private static float wrap(float angle)
		{
			angle %= 360.0f;
			return angle < 0.0f ? angle + 360.0f : angle;
		}
	}
}
