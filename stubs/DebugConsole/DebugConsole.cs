// Replacement for the in-game debug console asset: named commands with a usage line each, a command
// line split into words and handed to its command, and the history of entered lines that the up
// and down keys walk through. Replies go to the log (Debug.Log). Written from the game's calls only.
using System;
using System.Collections.Generic;
using UnityEngine;

public class DebugConsole
{
	/// <summary>A command's handler; it gets the words after the command's name.</summary>
	public delegate void CommandHandler(string[] args);

	static DebugConsole instance;

	readonly Dictionary<string, KeyValuePair<CommandHandler, string>> commands = new Dictionary<string, KeyValuePair<CommandHandler, string>>();
	readonly List<string> history = new List<string>();
	// Where the up and down keys are in the history; history.Count is past the last line.
	int historyIndex;

	public static DebugConsole Instance
	{
		get
		{
			if (instance == null)
				instance = new DebugConsole();
			return instance;
		}
	}

	/// <summary>Adds or replaces the command of that name.</summary>
	public void AddToCommandDictionary(string name, CommandHandler handler, string usage)
	{
		commands[name] = new KeyValuePair<CommandHandler, string>(handler, usage);
	}

	/// <summary>
	/// Runs a line: its first word names the command, the other words are its arguments. The line
	/// joins the history. An unknown command logs the commands there are with their usage.
	/// </summary>
	public void EnterCommand(string line)
	{
		history.Add(line);
		historyIndex = history.Count;
		string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return;
		KeyValuePair<CommandHandler, string> command;
		if (!commands.TryGetValue(words[0], out command))
		{
			List<string> known = new List<string>();
			foreach (KeyValuePair<string, KeyValuePair<CommandHandler, string>> entry in commands)
				known.Add(entry.Key + " (" + entry.Value.Value + ")");
			Debug.Log("Unknown command: " + words[0] + ". Commands: " + string.Join(", ", known));
			return;
		}
		Debug.Log("> " + line);
		string[] args = new string[words.Length - 1];
		Array.Copy(words, 1, args, 0, args.Length);
		command.Key(args);
	}

	/// <summary>The line before the one last shown (the last line first); the first line stays.</summary>
	public string PreviousCommand()
	{
		if (history.Count == 0)
			return string.Empty;
		historyIndex = Math.Max(historyIndex - 1, 0);
		return history[historyIndex];
	}

	/// <summary>The line after the one last shown; past the last line, an empty line.</summary>
	public string NextCommand()
	{
		historyIndex = Math.Min(historyIndex + 1, history.Count);
		return historyIndex < history.Count ? history[historyIndex] : string.Empty;
	}
}
