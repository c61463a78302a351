using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;
using Xunit;

// One game runs at a time: the engine and the game keep their state in statics.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the program as a new process would and drives it through the host's commands.</summary>
static class Play
{
	public static Game Launch()
	{
		string said;
		return Launch(out said);
	}

	/// <summary>Every static of the engine and of the game's assembly back to its first value (cleared,
	/// then their static constructors run again), then the host's start.</summary>
	public static Game Launch(out string said)
	{
		foreach (Type type in typeof(Engine).Assembly.GetTypes().Concat(typeof(Formation).Assembly.GetTypes()))
		{
			if (type.ContainsGenericParameters)
				continue;
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (!field.IsLiteral && !field.IsInitOnly)
					field.SetValue(null, null);
			if (type.TypeInitializer == null)
				continue;
			DynamicMethod rerun = new DynamicMethod("rerun", null, Type.EmptyTypes, type.Module, true);
			ILGenerator il = rerun.GetILGenerator();
			il.Emit(OpCodes.Call, type.TypeInitializer);
			il.Emit(OpCodes.Ret);
			rerun.Invoke(null, null);
		}
		Game game = new Game();
		said = game.Launch();
		return game;
	}

	/// <summary>Runs the commands in turn; what they printed, together.</summary>
	public static string Go(this Game game, params string[] commands)
	{
		return string.Concat(commands.Select(game.Run));
	}

	/// <summary>A click at the centre of a cell of the board whose first grid line stands at x0.</summary>
	public static string Shoot(this Game game, int row, int column, float x0)
	{
		return game.Run(string.Format(CultureInfo.InvariantCulture, "click {0} {1}", x0 + column + 0.5f, -row - 0.5f));
	}

	/// <summary>The named board's ten rows as the screen shows them, one character a cell.</summary>
	public static string[] Rows(this Game game, string board)
	{
		return game.Screen().Where(l => l.StartsWith(board + " ")).Select(l => l.Substring(board.Length + 4).Replace(" ", "")).ToArray();
	}

	public static char At(this Game game, string board, int row, int column)
	{
		return game.Rows(board)[row][column];
	}

	public static bool Shows(this Game game, string line)
	{
		return game.Screen().Contains(line);
	}

	/// <summary>Clicks every ship cell of the map while the battle lasts, then lets the result load;
	/// what that printed.</summary>
	public static string SinkAll(this Game game, int[,] map, float x0)
	{
		string said = "";
		for (int r = 0; r < 10; r++)
			for (int c = 0; c < 10; c++)
				if (map[r, c] > 0 && Application.loadedLevel == 4)
					said += game.Shoot(r, c, x0);
		return said + game.Run("wait 1");
	}
}
