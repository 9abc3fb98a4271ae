/*
 * Reads a replay from a text file with one value per line. The header gives the seed, the input
 * rate, the frame count, the enemy count and one name per enemy. Then each frame gives its input
 * block, the player's state and one state block per enemy, in the order the names were listed. A
 * vector or quaternion sits on a single line as space-separated floats. The state classes copy
 * themselves with CreateCopy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The input of one replay frame: the move stick's touch and which buttons were held.
/// </summary>
[Serializable]
public class GameReplayInput
{
	public Vector3 MoveGuiTouch;
	public bool MoveHold;
	public bool AttackHold;
	public bool StrongAttackHold;
	/// <summary>
	/// ReadFromFile reads one line per slot for each frame, so changing this length changes the
	/// file layout it expects.
	/// </summary>
	public bool[] SpecialHold = new bool[5];

	/// <summary>
	/// Adds the buttons held in another input of the same frame to this one's.
	/// </summary>
	public void AddPressedButtons(GameReplayInput other)
	{
		MoveHold |= other.MoveHold;
		AttackHold |= other.AttackHold;
		StrongAttackHold |= other.StrongAttackHold;
		// Bounded by both lengths, so arrays of different sizes merge over the shorter one and no
		// index goes out of range.
		for (int i = 0; i < SpecialHold.Length && i < other.SpecialHold.Length; ++i)
		{
			SpecialHold[i] |= other.SpecialHold[i];
		}
	}
}

[Serializable]
public class GameReplayPlayerState
{
	public float Health;
	public float Mana;
	public int AiStateId;
	public Vector3 Position;
	public Quaternion Rotation = Quaternion.identity;

	public GameReplayPlayerState CreateCopy()
	{
		// Every field is a value type, so this shallow copy shares nothing with the original.
		return (GameReplayPlayerState)MemberwiseClone();
	}
}

[Serializable]
public class GameReplayEnemyState
{
	public float Health;
	public int AiStateId;
	public Vector3 Position;
	public Quaternion Rotation = Quaternion.identity;

	public GameReplayEnemyState CreateCopy()
	{
		return (GameReplayEnemyState)MemberwiseClone();
	}
}

[Serializable]
public class GameReplayEnemy
{
	public string Name;
	public List<GameReplayEnemyState> States = new List<GameReplayEnemyState>();
}

/// <summary>
/// A recorded run: the random seed, the input rate, and per frame the input, the player's state and
/// each recorded enemy's state. ReadFromFile reads what GameReplayRecorder.SaveReplayToFile writes.
/// </summary>
[Serializable]
public class GameReplay
{
	public int RandomSeed;
	/// <summary>
	/// Only a default; ReadFromFile overwrites it with the file's second line.
	/// </summary>
	public int InputFps = 30;
	public List<GameReplayInput> Inputs = new List<GameReplayInput>();
	public List<GameReplayPlayerState> PlayerStates = new List<GameReplayPlayerState>();
	public List<GameReplayEnemy> Enemies = new List<GameReplayEnemy>();

	public int NumFrames
	{
		// ReadFromFile adds one player state and one state per enemy for each input, so in a read
		// replay this also counts those lists' entries.
		get { return Inputs.Count; }
	}

	public int NumEnemies
	{
		get { return Enemies.Count; }
	}

	public static GameReplay ReadFromFile(string path)
	{
		GameReplay replay = new GameReplay();
		using (StreamReader reader = File.OpenText(path))
		{
			replay.RandomSeed = int.Parse(reader.ReadLine());
			replay.InputFps = int.Parse(reader.ReadLine());
			int numFrames = int.Parse(reader.ReadLine());
			int numEnemies = int.Parse(reader.ReadLine());
			// The order of these names sets the order of the enemy state blocks inside every
			// frame.
			for (int i = 0; i < numEnemies; ++i)
			{
				GameReplayEnemy enemy = new GameReplayEnemy();
				enemy.Name = reader.ReadLine();
				replay.Enemies.Add(enemy);
			}
			for (int frame = 0; frame < numFrames; ++frame)
			{
				GameReplayInput input = new GameReplayInput();
				input.MoveGuiTouch = ReadVector3(reader);
				// The file lists attack, strong attack, then move, which is not the field order;
				// bool.Parse throws on any text other than true or false.
				input.AttackHold = bool.Parse(reader.ReadLine());
				input.StrongAttackHold = bool.Parse(reader.ReadLine());
				input.MoveHold = bool.Parse(reader.ReadLine());
				for (int i = 0; i < input.SpecialHold.Length; ++i)
				{
					input.SpecialHold[i] = bool.Parse(reader.ReadLine());
				}
				replay.Inputs.Add(input);

				GameReplayPlayerState player = new GameReplayPlayerState();
				player.Health = float.Parse(reader.ReadLine());
				player.Mana = float.Parse(reader.ReadLine());
				player.AiStateId = int.Parse(reader.ReadLine());
				player.Position = ReadVector3(reader);
				player.Rotation = ReadQuaternion(reader);
				replay.PlayerStates.Add(player);

				foreach (GameReplayEnemy enemy in replay.Enemies)
				{
					GameReplayEnemyState state = new GameReplayEnemyState();
					state.Health = float.Parse(reader.ReadLine());
					state.AiStateId = int.Parse(reader.ReadLine());
					state.Position = ReadVector3(reader);
					state.Rotation = ReadQuaternion(reader);
					enemy.States.Add(state);
				}
			}
		}
		return replay;
	}

	private static float[] ReadFloats(StreamReader reader)
	{
		// Splits on single spaces with the current culture, so "1 2.5 0" gives [1, 2.5, 0], while
		// a doubled space yields an empty entry that float.Parse throws on.
		return Array.ConvertAll(reader.ReadLine().Split(' '), float.Parse);
	}

	private static Vector3 ReadVector3(StreamReader reader)
	{
		float[] v = ReadFloats(reader);
		return new Vector3(v[0], v[1], v[2]);
	}

	private static Quaternion ReadQuaternion(StreamReader reader)
	{
		float[] v = ReadFloats(reader);
		// Components are read as x, y, z, w, so the line "0 0 0 1" is the identity rotation.
		return new Quaternion(v[0], v[1], v[2], v[3]);
	}
}
