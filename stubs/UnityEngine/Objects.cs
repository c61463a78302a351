// Stand-in for the Unity engine: objects, components and the UI pieces the game's scripts use,
// with only the members they call.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		public static Object Instantiate(Object original)
		{
			// Copies only name, tag, position, rotation and scale onto a new object that has only
			// a Transform, and throws for anything but a GameObject. Unity clones every component
			// and child of any Object.
			GameObject source = (GameObject)original;
			GameObject copy = new GameObject(source.name + "(Clone)");
			copy.tag = source.tag;
			copy.transform.position = source.transform.position;
			copy.transform.rotation = source.transform.rotation;
			copy.transform.localScale = source.transform.localScale;
			return copy;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject copy = (GameObject)Instantiate(original);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return copy;
		}

		public static void Destroy(GameObject obj)
		{
			// Only sets a flag, which FindObjectOfType then skips; the object stays in
			// Engine.objects. Unity removes a destroyed object from the scene.
			obj.destroyed = true;
		}

		public static void DontDestroyOnLoad(GameObject target)
		{
			target.kept = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject o in Engine.objects)
				if (!o.destroyed && o.activeInHierarchy)
					foreach (Component c in o.components)
						if (type.IsInstanceOfType(c))
							return c;
			return null;
		}
	}

	/// <summary>A new GameObject joins the loaded scene, active.</summary>
	public class GameObject : Object
	{
		public string tag = "Untagged";
		public Transform transform;
		internal bool destroyed = false, kept = false;
		internal List<Component> components = new List<Component>();
		bool active = true;

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		public bool activeInHierarchy
		{
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			active = value;
		}

		public Renderer renderer
		{
			get { return GetComponent<Renderer>(); }
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			if (component is MonoBehaviour)
				Engine.Added(component as MonoBehaviour);
			return component;
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in components)
				if (c is T)
					return (T)c;
			return null;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public string tag
		{
			get { return gameObject.tag; }
		}
	}

	public class MonoBehaviour : Component
	{
		internal bool started = false;

		/// <summary>Runs the named method of this script up to its first yield, then on from
		/// frame to frame.</summary>
		public void StartCoroutine(string methodName)
		{
			Engine.StartRoutine(this, (IEnumerator)Engine.Call(this, methodName));
		}
	}

	/// <summary>rotation is a turn about z, kept in 0..360; the game is flat.</summary>
	public class Transform : Component
	{
		public Vector3 position;
		public Vector3 localScale = new Vector3(1, 1, 1);
		public Transform parent;
		float angle;

		public Quaternion rotation
		{
			get { return new Quaternion { eulerAngles = new Vector3(0, 0, angle) }; }
			set { angle = value.eulerAngles.z; }
		}

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			// Ignores the x and y angles and wraps z into 0..360; Unity turns the object about all
			// three axes.
			angle = ((angle + zAngle) % 360 + 360) % 360;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
	}

	public abstract class Collider2D : Component
	{
		public abstract bool OverlapPoint(Vector2 point);
	}

	/// <summary>A box of size centred on the object, turned with it.</summary>
	public class BoxCollider2D : Collider2D
	{
		public Vector2 size;

		public override bool OverlapPoint(Vector2 point)
		{
			double turn = -transform.rotation.eulerAngles.z * Math.PI / 180;
			double dx = point.x - transform.position.x, dy = point.y - transform.position.y;
			double x = dx * Math.Cos(turn) - dy * Math.Sin(turn), y = dx * Math.Sin(turn) + dy * Math.Cos(turn);
			return Math.Abs(x) <= size.x / 2 && Math.Abs(y) <= size.y / 2;
		}
	}

	public class AudioSource : Component
	{
		public bool isPlaying = false;

		public void Play()
		{
			isPlaying = true;
		}

		public void Pause()
		{
			isPlaying = false;
		}
	}

	/// <summary>Screen and world coordinates are the same.</summary>
	public class Camera
	{
		public static Camera main = new Camera();

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return position;
		}
	}
}

namespace UnityEngine.UI
{
	public class Text : Component
	{
		public string text = "";
	}

	public class Image : Component
	{
		public Color color;
	}
}
