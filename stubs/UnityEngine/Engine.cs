// Stand-in for the Unity engine, the part Unity keeps to itself: the live objects, the frame loop
// (Awake, Start, Update, coroutines, OnLevelWasLoaded, level loads at the end of the frame) and a
// record of what the device and the services were asked to do. Engine is stand-in only: the host
// and the tests call it to play Unity's part; the game's scripts never do.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>Scene names in build order; a scene's index is Application.loadedLevel.</summary>
		public static string[] scenes = new string[0];
		/// <summary>Makes the named scene's objects, wired as the scene file would wire them.</summary>
		public static Action<string> build = null;
		/// <summary>Live objects: the scene's and those kept by DontDestroyOnLoad.</summary>
		public static List<GameObject> objects = new List<GameObject>();
		/// <summary>Device and service actions, each a line, waiting for the host to print them.</summary>
		public static List<string> actions = new List<string>();

		internal static string pendingLevel = null;
		static int frame = 0;
		static bool building = false;
		static List<MonoBehaviour> waking = new List<MonoBehaviour>();
		static List<Routine> routines = new List<Routine>();

		class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator body;
			public int frame;
			public float until;
		}

		public static void Record(string line)
		{
			actions.Add(line);
		}

		/// <summary>Loads a scene now: what DontDestroyOnLoad did not keep goes, the new scene is
		/// built, its scripts wake, then every script hears OnLevelWasLoaded.</summary>
		public static void Load(string scene)
		{
			pendingLevel = null;
			foreach (GameObject o in objects)
				if (!o.kept)
					o.destroyed = true;
			Purge();
			Application.loadedLevel = Array.IndexOf(scenes, scene);
			building = true;
			build(scene);
			building = false;
			List<MonoBehaviour> woken = waking;
			waking = new List<MonoBehaviour>();
			foreach (MonoBehaviour b in woken)
				if (!b.gameObject.destroyed)
					Call(b, "Awake");
			foreach (MonoBehaviour b in Behaviours())
				Call(b, "OnLevelWasLoaded", Application.loadedLevel);
		}

		/// <summary>One frame of Time.deltaTime: Start where due, Update, coroutines, then the
		/// destroyed objects go and a requested level loads.</summary>
		public static void Frame()
		{
			frame++;
			Time.time = frame * Time.deltaTime;
			foreach (MonoBehaviour b in Behaviours())
			{
				if (!b.started && !b.gameObject.destroyed)
				{
					b.started = true;
					Call(b, "Start");
				}
			}
			foreach (MonoBehaviour b in Behaviours())
				if (b.started && !b.gameObject.destroyed)
					Call(b, "Update");
			foreach (Routine r in routines.ToArray())
				if (r.frame < frame && Time.time >= r.until && !r.owner.gameObject.destroyed)
					Step(r);
			Input.mouseWasHeld = Input.mouseHeld;
			Purge();
			if (pendingLevel != null)
				Load(pendingLevel);
		}

		internal static void Added(MonoBehaviour behaviour)
		{
			if (building)
				waking.Add(behaviour);
			else
				Call(behaviour, "Awake");
		}

		internal static void StartRoutine(MonoBehaviour owner, IEnumerator body)
		{
			Routine r = new Routine { owner = owner, body = body };
			routines.Add(r);
			Step(r);
		}

		static void Step(Routine r)
		{
			if (!r.body.MoveNext())
			{
				routines.Remove(r);
				return;
			}
			WaitForSeconds wait = r.body.Current as WaitForSeconds;
			r.frame = frame;
			r.until = wait == null ? 0 : Time.time + wait.seconds;
		}

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> found = new List<MonoBehaviour>();
			foreach (GameObject o in objects.ToArray())
				if (!o.destroyed && o.activeInHierarchy)
					foreach (Component c in o.components)
						if (c is MonoBehaviour)
							found.Add((MonoBehaviour)c);
			return found;
		}

		static void Purge()
		{
			objects.RemoveAll(o => o.destroyed);
			routines.RemoveAll(r => r.owner.gameObject.destroyed);
		}

		internal static object Call(MonoBehaviour b, string method, params object[] args)
		{
			MethodInfo m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			return m == null ? null : m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args.Length == 0 ? null : args, null);
		}
	}
}
