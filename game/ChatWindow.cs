using UnityEngine;
using System.Collections;

/// <summary>
/// The multiplayer chat: the lines the game prints, under the game's name, and a message field.
/// While the field has the keyboard, chatActive holds the game's keys back; Return sends the
/// message, filtered by the lexicon, to every player, whose chat prints it after the sender's wolf
/// name. It shows in networked games.
/// </summary>
public class ChatWindow:MonoBehaviour {
	public static bool chatActive = false;
	public static ChatWindow main;
	public GUISkin guiSkin;
	public bool doGUIStuff = false;
	public int maxLines = 8;
	public string[] killStrings = new string[] { "<", ">", "\\" }; // characters taken out of the words sent
	public string[] endings = new string[] { "ing", "ed", "s" }; // endings the lexicon looks past
	Rect windowRect = new Rect(10, 10, 400, 200);
	string gameName = "Chat";
	ArrayList lines = new ArrayList();
	string message = string.Empty;

	public void Awake() {
		main = this;
	}

	public void Start() {
		doGUIStuff = NetworkController.main.doNetworking;
		if (Lexicon.killStrings == null)
			Lexicon.PopulateKillStrings(killStrings);
	}

	public void println(string line) {
		lines.Add(line);
		if (lines.Count > maxLines)
			lines.RemoveAt(0);
	}

	public void SetGameName(string name) {
		gameName = name;
	}

	public void OnGUI() {
		if (doGUIStuff) {
			GUI.skin = guiSkin;
			windowRect = GUI.Window(12, windowRect, WindowFunction, gameName);
		}
	}

	public void WindowFunction(int windowID) {
		for (int i = 0; i < lines.Count; i++)
			GUILayout.Label((string)lines[i], "small_text");
		GUI.SetNextControlName("Chat");
		message = GUILayout.TextField(message);
		chatActive = GUI.GetNameOfFocusedControl() == "Chat";
		if (chatActive && Event.current.type == EventType.KeyUp && Event.current.keyCode == KeyCode.Return) {
			Event.current.Use();
			if (message.Trim() != string.Empty)
				networkView.RPC("ChatMessage", RPCMode.All, NetworkController.localWolfName, Lexicon.Filter(message, endings));
			message = string.Empty;
			GUI.FocusControl(string.Empty);
		}
	}

	[RPC]
	public void ChatMessage(string wolfName, string text) {
		println(wolfName + ": " + text);
	}
}
