// The program's start. It plays Unity's part for the game's scripts: it builds each scene from
// code, wired as the Unity scene would be, runs the engine stand-in's frames, turns commands into
// input and draws the screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GooglePlayGames;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;
using UnityEngine.UI;

public partial class Game
{
	/// <summary>Frames run after each command, half a second, so loads and short animations settle.</summary>
	const int Settle = 15;

	class Button
	{
		public string name;
		public GameObject obj;
		public Action click;
	}

	List<Button> buttons = new List<Button>();
	List<GameObject> panels = new List<GameObject>();
	/// <summary>Each board's name and the x of its first grid line.</summary>
	List<KeyValuePair<string, float>> boards = new List<KeyValuePair<string, float>>();
	GameObject[] waiting = new GameObject[0];
	GameObject[] guides = new GameObject[0];
	GameObject turnSign;
	Image black;
	int loads = 0;

	public Game()
	{
		Engine.scenes = new[] { "StartScene", "NumberOfPlayers", "Online", "Classic", "InGame", "Result" };
		Engine.build = Build;
	}

	/// <summary>Loads StartScene and tells what happened and what the screen shows.</summary>
	public string Launch()
	{
		Engine.Load("StartScene");
		Frames(Settle);
		return Actions() + Text(Screen());
	}

	/// <summary>Carries out one command line and tells what changed.</summary>
	public string Run(string line)
	{
		string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return "";
		List<string> before = Screen();
		int loaded = loads;
		string said = "";
		switch (words[0])
		{
			case "show":
				return Text(Screen());
			case "prefs":
				return Text(PlayerPrefs.stored.Select(p => p.Key + " = " + p.Value));
			case "press":
				if (!Press(words[1]))
					return "no visible button " + words[1] + "\n";
				break;
			case "click":
				Mouse(Point(words, 1), true);
				Mouse(Point(words, 1), false);
				break;
			case "drag":
				said = Drag(Point(words, 1), Point(words, 3));
				break;
			case "key":
				if (words[1] != "escape")
					return "only escape is a key here\n";
				if (PlayGamesPlatform.Instance.RealTime.BackKey())
					break;
				Input.held.Add(KeyCode.Escape);
				Engine.Frame();
				Input.held.Remove(KeyCode.Escape);
				break;
			case "wait":
				Frames((int)Math.Round(Number(words[1]) / Time.deltaTime));
				break;
			case "rival":
				said = Rival(words[1], words.Length > 2 ? line.Substring(line.IndexOf(words[1]) + words[1].Length).Trim() : "");
				break;
			case "leaderboard":
				PlayGamesPlatform.Instance.playerScore = long.Parse(words[1]);
				break;
			default:
				return "unknown command " + words[0] + "\n";
		}
		Frames(Settle);
		return said + Actions() + Changes(before, loaded);
	}

	/// <summary>The OnClick of a visible button of the scene.</summary>
	public bool Press(string name)
	{
		Button button = buttons.Find(b => b.name == name && b.obj.activeInHierarchy);
		if (button == null)
			return false;
		button.click();
		return true;
	}

	public void Frames(int count)
	{
		for (int i = 0; i < count; i++)
			Engine.Frame();
	}

	void Mouse(Vector3 at, bool held)
	{
		Input.mousePosition = at;
		Input.mouseHeld = held;
		Engine.Frame();
	}

	/// <summary>Down at from, moved over four frames, up at to; tells the guides seen before the drop.</summary>
	string Drag(Vector3 from, Vector3 to)
	{
		Mouse(from, true);
		for (int i = 1; i <= 4; i++)
			Mouse(new Vector3(from.x + (to.x - from.x) * i / 4, from.y + (to.y - from.y) * i / 4), true);
		string seen = Guides() ?? "no guides";
		Mouse(to, false);
		return "while dragging: " + seen + "\n";
	}

	string Rival(string act, string rest)
	{
		RealTimeMultiplayerClient room = PlayGamesPlatform.Instance.RealTime;
		bool done = act == "join" ? room.RivalJoin(rest) : act == "say" ? room.RivalSay(rest) : act == "leave" && room.RivalLeave();
		return done ? "" : "no room for the rival to " + act + "\n";
	}

	static float Number(string text)
	{
		return float.Parse(text, CultureInfo.InvariantCulture);
	}

	static Vector3 Point(string[] words, int at)
	{
		return new Vector3(Number(words[at]), Number(words[at + 1]));
	}

	string Actions()
	{
		string lines = Text(Engine.actions);
		Engine.actions.Clear();
		return lines;
	}

	/// <summary>After a scene load the whole screen, else the lines that changed; a line whose
	/// part before ':' has no new line is told as gone.</summary>
	string Changes(List<string> before, int loaded)
	{
		List<string> after = Screen();
		if (loaded != loads)
			return Text(after);
		List<string> added = after.Where(l => !before.Contains(l)).ToList();
		IEnumerable<string> gone = before.Where(l => !after.Contains(l) && !added.Any(a => Key(a) == Key(l)));
		return Text(added.Concat(gone.Select(l => "gone: " + l)));
	}

	static string Text(IEnumerable<string> lines)
	{
		return string.Join("", lines.Select(l => l + "\n"));
	}

	static string Key(string line)
	{
		int colon = line.IndexOf(':');
		return colon < 0 ? line : line.Substring(0, colon);
	}
}
