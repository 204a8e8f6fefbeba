// Runs the host's scene and commands for a test, on a prefs file of its own, and keeps what it printed.
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public class Play
{
	public readonly string prefs = Path.GetTempFileName();
	public readonly StringBuilder output = new StringBuilder();
	public GameHost host;

	public Play(params string[] args) { Start(args); }

	// A new start of the game on the same prefs file.
	public Play Start(params string[] args)
	{
		Engine.output = line => output.AppendLine(line);
		host = new GameHost(args.Concat(new[] { "--prefs", prefs }).ToArray());
		return this;
	}

	public string Run(params string[] lines)
	{
		output.Clear();
		foreach (string line in lines) host.Run(line);
		return output.ToString();
	}
}
