// The scenes, built from code as their Unity scene files would hold them, and the screen drawn as
// text. Screen = world: board cell (row r, column c) is centred at (x0 + c + 0.5, -r - 0.5).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public partial class Game
{
	/// <summary>Where the unplaced ships of Classic wait, right of the board.</summary>
	static float[] dockX = { 12.5f, 14.5f, 16.5f, 18.5f, 13, 16, 19, 13.5f, 17.5f, 14 };
	static float[] dockY = { -6.5f, -6.5f, -6.5f, -6.5f, -4.5f, -4.5f, -4.5f, -2.5f, -2.5f, -0.5f };

	void Build(string scene)
	{
		loads++;
		buttons.Clear();
		panels.Clear();
		boards.Clear();
		waiting = new GameObject[0];
		guides = new GameObject[0];
		turnSign = null;
		black = null;
		if (scene == "StartScene")
		{
			StartController start = Make("StartController").AddComponent<StartController>();
			start.buttonPlayOffline = AddButton("PlayOffline", start.DoPlayOffline);
			start.buttonPlayOnline = AddButton("PlayOnline", start.DoPlayOnline);
			AddButton("Help", start.DoShowHelp);
			start.Instruction = Panel("Instruction");
			AddButton("CloseHelp", () => start.Instruction.SetActive(false), start.Instruction);
			AddButton("Leaderboard", start.DoShowLeaderboard);
			start.buttonSoundOff = AddButton("SoundOff", start.DoSoundOff);
			start.buttonSoundOn = AddButton("SoundOn", start.DoSoundOn);
			start.buttonSoundOn.SetActive(false);
			AddButton("Quit", start.DoQuit);
			GameObject music = Make("Music");
			music.AddComponent<SoundController>().music = music.AddComponent<AudioSource>();
		}
		else if (scene == "NumberOfPlayers")
		{
			NumberOfPlayersController players = Make("NumberOfPlayersController").AddComponent<NumberOfPlayersController>();
			AddButton("OnePlayer", players.DoOnePlayer);
			AddButton("TwoPlayers", players.DoTwoPlayers);
			AddButton("Back", players.DoBack);
		}
		else if (scene == "Online")
			Label("status", "Waiting for a rival");
		else if (scene == "Classic")
		{
			SetFormation formation = Make("SetFormation").AddComponent<SetFormation>();
			formation.xy = Lines(0);
			guides = new[] { Make("goodH"), Make("goodV"), Make("badH"), Make("badV") };
			formation.goodH = guides[0];
			formation.goodV = guides[1];
			formation.badH = guides[2];
			formation.badV = guides[3];
			formation.instruction = Panel("Instruction");
			AddButton("HideInstruction", formation.DoHideInstruction, formation.instruction);
			formation.black = black = Fade();
			GameObject d0 = Template("d0");
			waiting = formation.boat;
			for (int k = 0; k < 10; k++)
			{
				formation.boat[k] = Ship(k, dockX[k], dockY[k], true);
				DragAndDrop drag = formation.boat[k].AddComponent<DragAndDrop>();
				drag.xy = formation.xy;
				drag.goodH = guides[0];
				drag.goodV = guides[1];
				drag.badH = guides[2];
				drag.badV = guides[3];
				drag.d0 = d0;
			}
			AddButton("Back", formation.DoBack);
			AddButton("Next", formation.DoNext);
			AddButton("Rotate", formation.DoRotate);
			AddButton("Random", formation.DoRandom);
			boards.Add(new KeyValuePair<string, float>("fleet", 0));
		}
		else if (scene == "InGame")
		{
			GameController game = Make("GameController").AddComponent<GameController>();
			game.xy = Lines(0);
			game.xy2 = Lines(12);
			game.dieCross = Template("dieCross");
			game.miss = Template("miss");
			game.hittrue = Template("hittrue");
			game.turnSign = turnSign = Make("turnSign");
			for (int k = 0; k < 10; k++)
			{
				game.boat[k] = Ship(k, -20, 0, false);
				game.boat2[k] = Ship(k, -20, 0, false);
			}
			game.time = Label("time");
			game.turnText = Label("turnText");
			game.black = black = Fade();
			AddButton("Home", game.DoHome);
			boards.Add(new KeyValuePair<string, float>("own", 0));
			boards.Add(new KeyValuePair<string, float>("enemy", 12));
		}
		else if (scene == "Result")
		{
			ResultController result = Make("ResultController").AddComponent<ResultController>();
			result.text = Label("result");
			AddButton("Home", result.DoHome);
		}
	}

	static GameObject Make(string name, float x = 0, float y = 0, GameObject parent = null)
	{
		GameObject o = new GameObject(name);
		o.transform.position = new Vector3(x, y);
		if (parent != null)
			o.transform.parent = parent.transform;
		return o;
	}

	GameObject AddButton(string name, Action click, GameObject parent = null)
	{
		GameObject o = Make(name, 0, 0, parent);
		buttons.Add(new Button { name = name, obj = o, click = click });
		return o;
	}

	/// <summary>A panel, hidden until a script shows it.</summary>
	GameObject Panel(string name)
	{
		GameObject o = Make(name);
		o.SetActive(false);
		panels.Add(o);
		return o;
	}

	static Text Label(string name, string text = "")
	{
		Text label = Make(name).AddComponent<Text>();
		label.text = text;
		return label;
	}

	/// <summary>The black overlay the scripts fade in and out.</summary>
	static Image Fade()
	{
		GameObject o = Make("black");
		o.SetActive(false);
		return o.AddComponent<Image>();
	}

	/// <summary>A prefab: a template outside the scene, put in it by Instantiate.</summary>
	static GameObject Template(string name)
	{
		GameObject o = new GameObject(name);
		Engine.objects.Remove(o);
		return o;
	}

	/// <summary>A board's 11 grid lines; line c stands at (x0 + c, -c).</summary>
	static GameObject[] Lines(float x0)
	{
		return Enumerable.Range(0, 11).Select(c => Make("line" + c, x0 + c, -c)).ToArray();
	}

	/// <summary>Ship k, tagged with its index and as long as its size along x: 0-3 one cell, 4-6
	/// two, 7-8 three, 9 four.</summary>
	static GameObject Ship(int k, float x, float y, bool shown)
	{
		GameObject ship = Make("ship" + k, x, y);
		ship.tag = k.ToString();
		ship.AddComponent<Renderer>().enabled = shown;
		ship.AddComponent<BoxCollider2D>().size = new Vector2(k < 4 ? 1 : k < 7 ? 2 : k < 9 ? 3 : 4, 1);
		return ship;
	}

	/// <summary>The screen as lines of text.</summary>
	public List<string> Screen()
	{
		List<string> lines = new List<string>();
		lines.Add("scene: " + Engine.scenes[Application.loadedLevel] + " (" + Application.loadedLevel + ")");
		foreach (GameObject o in Engine.objects)
		{
			Text text = o.GetComponent<Text>();
			if (text != null && o.activeInHierarchy && text.text != "")
				lines.Add("text " + o.name + ": " + text.text);
		}
		foreach (GameObject panel in panels)
			if (panel.activeInHierarchy)
				lines.Add("panel " + panel.name);
		lines.Add("buttons: " + string.Join(" ", buttons.Where(b => b.obj.activeInHierarchy).Select(b => b.name)));
		foreach (KeyValuePair<string, float> board in boards)
			for (int r = 0; r < 10; r++)
				lines.Add(board.Key + " " + r + ": " + string.Join(" ", Enumerable.Range(0, 10).Select(c => Cell(board.Value + c + 0.5f, -r - 0.5f))));
		for (int k = 0; k < waiting.Length; k++)
			if (!SetFormation.inMap[k])
				lines.Add("waiting ship " + k + ": at (" + Number(waiting[k].transform.position.x) + ", " + Number(waiting[k].transform.position.y) + ")");
		string guide = Guides();
		if (guide != null)
			lines.Add(guide);
		if (turnSign != null)
			lines.Add("turn sign: turned " + turnSign.transform.rotation.eulerAngles.z);
		if (black != null && black.gameObject.activeInHierarchy)
			lines.Add("fade: " + Number(black.color.a));
		lines.Add("status: banner " + (Formation.banner == null ? "none" : Formation.banner.shown ? "shown" : "hidden")
			+ ", music " + (SoundController.Instance != null && SoundController.Instance.music.isPlaying ? "playing" : "paused")
			+ ", sound " + (AudioListener.pause ? "off" : "on"));
		return lines;
	}

	static string Number(float value)
	{
		return value.ToString("0.##", CultureInfo.InvariantCulture);
	}

	/// <summary>What shows at a cell: X a hit on a ship in sight, x a hit, o a miss, ~ water opened
	/// round a sunk ship, a digit the ship in sight, - a cell blocked for placing, . nothing.</summary>
	char Cell(float x, float y)
	{
		char ship = '.';
		string marks = "";
		foreach (GameObject o in Engine.objects)
		{
			if (!o.activeInHierarchy)
				continue;
			BoxCollider2D box = o.GetComponent<BoxCollider2D>();
			if (box != null)
			{
				if (o.renderer.enabled && box.OverlapPoint(new Vector2(x, y)))
					ship = o.tag[0];
			}
			else if (Math.Abs(o.transform.position.x - x) < 0.01 && Math.Abs(o.transform.position.y - y) < 0.01)
				marks += o.name;
		}
		if (marks.Contains("dieCross"))
			return ship == '.' ? 'x' : 'X';
		if (marks.Contains("miss"))
			return 'o';
		if (marks.Contains("hittrue"))
			return '~';
		if (ship != '.')
			return ship;
		return marks.Contains("d0") ? '-' : '.';
	}

	/// <summary>The placing guides in sight: goodH and badH run along a row, goodV and badV along a
	/// column.</summary>
	string Guides()
	{
		for (int g = 0; g < guides.Length; g += 2)
			if (guides[g].activeInHierarchy)
				return "guides: " + (g == 0 ? "good" : "bad") + " at row " + (int)Math.Floor(-guides[g].transform.position.y)
					+ ", column " + (int)Math.Floor(guides[g + 1].transform.position.x);
		return null;
	}
}
