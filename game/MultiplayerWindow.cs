/*
 * Builds the multiplayer menu window with buttons to start or join an open or private game, and
 * prepares the word lists before the menu is used. On Start it finds its sibling windows and
 * centres itself. It then loads the bad-word list and the lexicon into Lexicon, taking them from a
 * downloaded asset bundle when one arrives in time and from the built-in text assets otherwise.
 * ToggleGUI shows or hides the window, and each button hands control to another window.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class MultiplayerWindow : MonoBehaviour
{
	public GUISkin guiSkin;

	public int windowWidth;

	public int windowHeight;

	private Rect windowRect;

	public int buttonWidth;

	public int buttonVSpace;

	public bool doGUIStuff;

	public StartMultiplayerWindow startWindow;

	public JoinMultiplayerWindow joinWindow;

	public Splash splash;

	public int screenMargin;

	public TextAsset lexicon;

	public TextAsset badWords;

	public string lexiconURL;

	public float downloadTimeout;

	public bool useLocalWords;

	public MultiplayerWindow()
	{
		windowWidth = 450;
		windowHeight = 300;
		windowRect = new Rect(20f, 20f, 200f, 500f);
		buttonWidth = 140;
		buttonVSpace = 2;
		doGUIStuff = false;
		screenMargin = 30;
		lexiconURL = "http://content.example/assets/WQ_MP.unity3d";
		downloadTimeout = 10f;
		useLocalWords = false;
	}

	public virtual void Start()
	{
		startWindow = (StartMultiplayerWindow)GetComponent(typeof(StartMultiplayerWindow));
		joinWindow = (JoinMultiplayerWindow)GetComponent(typeof(JoinMultiplayerWindow));
		splash = (Splash)GetComponent(typeof(Splash));
		// Integer division centres the window; on a 1280x720 screen the 450x300 window starts at
		// (415, 210).
		windowRect = checked(new Rect((float)((Screen.width - windowWidth) / 2), (float)((Screen.height - windowHeight) / 2), (float)windowWidth, (float)windowHeight));
		FetchOnlineWords();
	}

	/// <summary>
	/// The loop checks isDone over and over without yielding, so the caller waits until the
	/// download ends or downloadTimeout seconds of real time pass.
	/// </summary>
	public virtual void FetchOnlineWords()
	{
		TextAsset wordList = null;
		WWW download = new WWW(lexiconURL);
		float startTime = Time.realtimeSinceStartup;
		while (!download.isDone)
		{
			// Keeps polling until the timeout passes; after that both lists come from the built-in
			// assets and the download result is ignored.
			if (!(Time.realtimeSinceStartup > startTime + downloadTimeout))
			{
				continue;
			}
			Lexicon.PopulateBadWords(badWords.text);
			Lexicon.Populate(lexicon.text);
			Debug.Log("Lexicon download stalled");
			Debug.Log("Using built-in words");
			return;
		}
		// A download error, or useLocalWords set in the Inspector, makes the method use the
		// built-in words even if the download worked.
		if (download.error != null || useLocalWords)
		{
			Lexicon.PopulateBadWords(badWords.text);
			Lexicon.Populate(lexicon.text);
			Debug.Log(download.error);
			Debug.Log("Using built-in words");
			return;
		}
		AssetBundle assetBundle = download.assetBundle;
		// Each list falls back on its own: a bundle missing "badwords" still lets the lexicon come
		// from the bundle, and the other way round.
		if (assetBundle)
		{
			wordList = (TextAsset)assetBundle.Load("badwords", typeof(TextAsset));
		}
		if (wordList)
		{
			Lexicon.PopulateBadWords(wordList.text);
			Debug.Log("Using online bad words");
		}
		else
		{
			Lexicon.PopulateBadWords(badWords.text);
			Debug.Log("Bad words not found -- using built-in bad words");
		}
		if (assetBundle)
		{
			// This load replaces the bad-words asset in wordList, so the lexicon check below never
			// sees it.
			wordList = (TextAsset)assetBundle.Load("lexicon", typeof(TextAsset));
		}
		if (wordList)
		{
			Lexicon.Populate(wordList.text);
			Debug.Log("Using online lexicon");
		}
		else
		{
			Lexicon.Populate(lexicon.text);
			Debug.Log("Lexicon not found -- using built-in lexicon");
		}
	}

	public virtual void ToggleGUI()
	{
		doGUIStuff = !doGUIStuff;
	}

	public virtual void OnGUI()
	{
		if (doGUIStuff)
		{
			GUI.skin = guiSkin;
			// Window ID 9 is focused and raised every frame while the menu is shown, so it stays
			// on top of other GUI windows.
			windowRect = GUI.Window(9, windowRect, new GUI.WindowFunction(WindowFunction), "Multiplayer Games");
			GUI.FocusWindow(9);
			GUI.BringWindowToFront(9);
		}
	}

	public virtual void WindowFunction(int windowID)
	{
		if (windowID != 9)
		{
			return;
		}
		GUILayout.Space(30f);
		GUILayout.BeginHorizontal();
		GUILayout.BeginVertical();
		GUILayout.Label("Start New Game", "centered_label");
		GUILayout.Space((float)buttonVSpace);
		if (GUILayout.Button("New Open Game", new GUILayoutOption[1]
		{
			GUILayout.Width((float)buttonWidth)
		}))
		{
			// The flag passed to Open selects a private game when true and an open game when
			// false; this window then hides itself.
			startWindow.Open(false);
			ToggleGUI();
		}
		if (GUILayout.Button("New Private Game", new GUILayoutOption[1]
		{
			GUILayout.Width((float)buttonWidth)
		}))
		{
			startWindow.Open(true);
			ToggleGUI();
		}
		GUILayout.EndVertical();
		GUILayout.FlexibleSpace();
		GUILayout.BeginVertical();
		GUILayout.Label("Join a Game", "centered_label");
		GUILayout.Space((float)buttonVSpace);
		if (GUILayout.Button("Join Open Game", new GUILayoutOption[1]
		{
			GUILayout.Width((float)buttonWidth)
		}))
		{
			joinWindow.Open(false);
			ToggleGUI();
		}
		if (GUILayout.Button("Join Private Game", new GUILayoutOption[1]
		{
			GUILayout.Width((float)buttonWidth)
		}))
		{
			joinWindow.Open(true);
			ToggleGUI();
		}
		GUILayout.EndVertical();
		GUILayout.EndHorizontal();
		GUILayout.Space((float)checked(buttonVSpace * 2));
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		// Escape counts only on key release. Use consumes the event so no other GUI code handles
		// it in the same frame.
		if (GUILayout.Button("Back to Start Menu") || (Event.current.keyCode == KeyCode.Escape && Event.current.type == EventType.KeyUp))
		{
			Event.current.Use();
			ToggleGUI();
			splash.ToggleGUI(true);
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
	}

	public virtual void Main()
	{
	}
}
