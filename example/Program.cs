using System;

/// <summary>
/// The start: builds the title screen, then runs one command a line from standard input and prints
/// what changed on the screen and every log line.
/// </summary>
public static class Program
{
	public static void Main()
	{
		var host = new Host();
		Console.Write(host.Begin());
		string line;
		while (!host.Quit && (line = Console.ReadLine()) != null)
			Console.Write(host.Execute(line));
	}
}
