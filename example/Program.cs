using System;

/// <summary>
/// The start: builds the title screen (or the level given as the argument), then runs one command a
/// line from standard input and prints what changed on the screen and every log line.
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		var host = new Host();
		Console.Write(host.Begin(args.Length > 0 ? int.Parse(args[0]) : 0));
		string line;
		while (!host.Quit && (line = Console.ReadLine()) != null)
			Console.Write(host.Execute(line));
	}
}
