// Stand-in for the Unity engine: time, input, levels, stored preferences, physics, sound, the
// Android device and the Social API, with only the members the game's scripts call.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public enum KeyCode
	{
		Escape = 27
	}

	public static class Input
	{
		/// <summary>Stand-in only: the keys and the mouse button the host holds down.</summary>
		public static List<KeyCode> held = new List<KeyCode>();
		public static bool mouseHeld = false;
		internal static bool mouseWasHeld = false;
		public static Vector3 mousePosition;

		public static bool GetKey(KeyCode key)
		{
			return held.Contains(key);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return mouseHeld && !mouseWasHeld;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return !mouseHeld && mouseWasHeld;
		}
	}

	/// <summary>Simulated time: every frame is deltaTime long.</summary>
	public static class Time
	{
		public static float time = 0;
		public static float deltaTime = 1 / 30f;
	}

	public static class Application
	{
		public static int loadedLevel = 0;

		/// <summary>The level loads at the end of the frame.</summary>
		public static void LoadLevel(string name)
		{
			Engine.pendingLevel = name;
		}
	}

	/// <summary>Kept in memory.</summary>
	public static class PlayerPrefs
	{
		/// <summary>Stand-in only: the stored values, for the host's prefs command.</summary>
		public static SortedDictionary<string, int> stored = new SortedDictionary<string, int>();

		public static bool HasKey(string key)
		{
			return stored.ContainsKey(key);
		}

		public static int GetInt(string key)
		{
			int value;
			return stored.TryGetValue(key, out value) ? value : 0;
		}

		public static void SetInt(string key, int value)
		{
			stored[key] = value;
		}
	}

	public static class Random
	{
		static System.Random random = new System.Random();

		/// <summary>max is excluded.</summary>
		public static int Range(int min, int max)
		{
			return random.Next(min, max);
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
	}

	public static class Physics2D
	{
		/// <summary>With a zero direction the ray is a point: the first active collider holding it.</summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
		{
			RaycastHit2D hit = new RaycastHit2D();
			foreach (GameObject o in Engine.objects)
			{
				Collider2D c = o.GetComponent<Collider2D>();
				if (c != null && !o.destroyed && o.activeInHierarchy && c.OverlapPoint(origin))
				{
					hit.collider = c;
					break;
				}
			}
			return hit;
		}
	}

	public class WaitForSeconds
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public static class AudioListener
	{
		public static bool pause = false;
	}

	public static class Handheld
	{
		public static void Vibrate()
		{
			Engine.Record("[device] vibrate");
		}
	}

	/// <summary>No Java runs here: the one call the game makes, the activity's moveTaskToBack, is
	/// recorded as the app going to the background.</summary>
	public class AndroidJavaObject : IDisposable
	{
		public T Call<T>(string methodName, params object[] args)
		{
			Engine.Record("[device] app sent to the background (" + methodName + ")");
			return (T)(object)true;
		}

		public void Dispose()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className)
		{
		}

		public T GetStatic<T>(string fieldName)
		{
			return (T)(object)new AndroidJavaObject();
		}
	}

	/// <summary>Hands on to the platform a plugin made active.</summary>
	public static class Social
	{
		public static ISocialPlatform Active = null;

		public static void ShowLeaderboardUI()
		{
			Active.ShowLeaderboardUI();
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ISocialPlatform
	{
		void ShowLeaderboardUI();
	}
}
