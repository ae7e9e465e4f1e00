using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using StandIn;
using UnityEngine;

/// <summary>
/// The host's commands: frames N, click TEXT, set N VALUE, key KEYCODE down|up, button NAME [down|up],
/// axis NAME VALUE, mouse X Y, quit. Each input command takes effect in one frame, and a second
/// frame draws the screen that follows from it.
/// </summary>
public class Host
{
	List<string> shown = new List<string>();

	public bool Quit { get { return Engine.quit; } }

	public string Begin(int level = 0)
	{
		Levels.Register();
		Engine.Start(level);
		Engine.Frame();
		return Report();
	}

	public string Execute(string command)
	{
		string[] words = command.Trim().Split(' ', 2);
		string rest = words.Length > 1 ? words[1] : string.Empty;
		try
		{
			switch (words[0])
			{
				case "frames": Engine.Frames(int.Parse(rest)); break;
				case "click": Engine.Click(rest); Engine.Frames(2); break;
				case "set": var nv = rest.Split(' ', 2); Engine.Set(int.Parse(nv[0]), nv.Length > 1 ? nv[1] : string.Empty); Engine.Frames(2); break;
				case "key": var kd = rest.Split(' '); Engine.Key(Enum.Parse<KeyCode>(kd[0], true), kd[1] == "down"); Engine.Frames(2); break;
				case "button": if (rest.EndsWith(" down") || rest.EndsWith(" up")) Engine.Hold(rest.Substring(0, rest.LastIndexOf(' ')), rest.EndsWith(" down")); else Engine.Button(rest); Engine.Frames(2); break;
				case "axis": var av = rest.Split(' '); Engine.Axis(av[0], float.Parse(av[1], CultureInfo.InvariantCulture)); Engine.Frames(2); break;
				case "mouse": var xy = rest.Split(' '); Engine.Mouse(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture)); Engine.Frames(2); break;
				case "quit": Application.Quit(); break;
				case "": break;
				default: return "unknown command: " + words[0] + "\n";
			}
		}
		catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
		{
			return "bad command: " + command + "\n";
		}
		return Report();
	}

	/// <summary>The screen when it changed, then the log lines since the last report.</summary>
	string Report()
	{
		var output = new StringBuilder();
		if (!Engine.screen.SequenceEqual(shown))
		{
			shown = Engine.screen;
			output.Append("--- screen ---\n");
			foreach (string line in shown) output.Append(line).Append('\n');
		}
		foreach (string line in Engine.log) output.Append("log: ").Append(line).Append('\n');
		Engine.log.Clear();
		if (Engine.quit) output.Append("(quit)\n");
		return output.ToString();
	}
}
