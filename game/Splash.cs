/*
 * Shows the title screen: Awake fits the logo to the screen height, starts the theme music so it
 * keeps playing across scene loads, finds the wolf customization window and prepares the shared
 * LoadSaveGame window. OnGUI then draws, each frame while doGUIStuff is set, a row of menu
 * buttons, a quit button and the dateText label. It also draws the load window while
 * LoadSaveGame.selectLoadFile is set. Choosing a new single-player or multiplayer game hides this
 * screen through ToggleGUI(false) and hands control to CustomizeWolfWindow, with isMultiplayer set
 * to match.
 */
using System;

[System.Serializable]
public class Splash : UnityEngine.MonoBehaviour
{
    public UnityEngine.TextAsset dateText;

    public UnityEngine.GUISkin guiSkin;

    /// <summary>
    /// Taken from this object's own GUITexture in Awake; both OnGUI and ToggleGUI switch its
    /// visibility.
    /// </summary>
    private UnityEngine.GUITexture logoGraphic;

    public MultiplayerWindow multiplayer;

    public CustomizeWolfWindow customize;

    /// <summary>
    /// While false, OnGUI draws nothing and stops re-enabling the logo, so the screen stays hidden
    /// until ToggleGUI is called with true.
    /// </summary>
    public bool doGUIStuff = true;
    private int buttonWidth = 160;
    private UnityEngine.Rect loadSaveWindowRect = new UnityEngine.Rect();
    /// <summary>
    /// Size of the load/save window; Awake passes it to LoadSaveGame.dimensions and centers the
    /// window rect from it.
    /// </summary>
    private UnityEngine.Vector2 loadSaveWidthHeight = new UnityEngine.Vector2(550f, 350f);
    private string loadSaveTitle;

    public void Awake()
    {
        this.logoGraphic = (UnityEngine.GUITexture)base.GetComponent(typeof(UnityEngine.GUITexture));
        // Scales the logo to full screen height while keeping its aspect ratio. An inset of
        // 1024x512 on a 768-high screen gives logoWidth 1536, so the inset becomes x -768, y -384,
        // 1536 wide, 767 high.
        int logoWidth = (int)(this.logoGraphic.pixelInset.width / this.logoGraphic.pixelInset.height * UnityEngine.Screen.height);
        this.logoGraphic.pixelInset = new UnityEngine.Rect((float)(logoWidth * -1 / 2), (float)(UnityEngine.Screen.height * -1 / 2), (float)logoWidth, (float)(UnityEngine.Screen.height - 1));
        UnityEngine.GameObject themeMusic = UnityEngine.GameObject.Find("Theme-Music");
        themeMusic.audio.volume = UnityEngine.PlayerPrefs.GetFloat("Music Volume", 0.8f);
        themeMusic.audio.Play();
        // DontDestroyOnLoad keeps the music object alive, so the theme goes on playing after the
        // scene changes; the volume above falls back to 0.8 when no Music Volume preference is
        // stored.
        UnityEngine.Object.DontDestroyOnLoad(themeMusic);
        this.multiplayer = ((MultiplayerWindow)base.GetComponent(typeof(MultiplayerWindow)));
        // GameObject.Find returns null when no WolfPlayer object exists, and the GetComponent call
        // on it would then throw.
        this.customize = (CustomizeWolfWindow)UnityEngine.GameObject.Find("WolfPlayer").GetComponent("CustomizeWolfWindow");
        LoadSaveGame.Init();
        LoadSaveGame.dimensions = this.loadSaveWidthHeight;
        // Centers the window horizontally and puts its middle 40 pixels below the screen center;
        // on 1024x768 this gives x 237, y 249, 550 by 350.
        this.loadSaveWindowRect = new UnityEngine.Rect(
                    UnityEngine.Screen.width / 2 - this.loadSaveWidthHeight.x / 2,
                    UnityEngine.Screen.height / 2 + 40 - this.loadSaveWidthHeight.y / 2,
                    this.loadSaveWidthHeight.x, this.loadSaveWidthHeight.y);
        print(this.dateText.text);
    }

    public void ToggleGUI(object show)
    {
        // show must hold a bool; any other type throws InvalidCastException.
        this.doGUIStuff = (bool)show;
        this.logoGraphic.enabled = (bool)show;
    }

    public void OnGUI()
    {
        if (this.doGUIStuff)
        {
            // Re-enabled every frame while the menu shows, undoing any earlier hide.
            this.logoGraphic.enabled = true;
            UnityEngine.GUI.skin=guiSkin;
            // The load window is drawn only while the flag raised by the LOAD SAVED GAME button
            // stays true, and window 1 is then pushed in front of the buttons.
            if(LoadSaveGame.selectLoadFile)
            {
                this.loadSaveTitle = LoadSaveGame.selectLoadFile ? "Load Game" : "Save Game";
                this.loadSaveWindowRect = UnityEngine.GUI.Window(1, this.loadSaveWindowRect, new UnityEngine.GUI.WindowFunction(LoadSaveGame.WindowFunction), this.loadSaveTitle);
                UnityEngine.GUI.BringWindowToFront(1);
            }
            // The button area ends 10 pixels above the bottom of the screen; on 1024x768 it starts
            // at x 247 and y about 529, and is 505 wide and about 229 high.
            UnityEngine.GUILayout.BeginArea(new UnityEngine.Rect(UnityEngine.Screen.width / 2 - this.buttonWidth * 1.5f - 25, UnityEngine.Screen.height - UnityEngine.Screen.height * .20f - 85, 25f + this.buttonWidth*3, UnityEngine.Screen.height * .20f +75));
			
            UnityEngine.GUILayout.BeginHorizontal();
            UnityEngine.GUILayout.FlexibleSpace();
            if (UnityEngine.GUILayout.Button("NEW SINGLE PLAYER", "button_flex", UnityEngine.GUILayout.Height(40), UnityEngine.GUILayout.Width(this.buttonWidth)))
            {
                // Hides this menu and its logo before the customization window opens, so both are
                // not drawn together.
                this.ToggleGUI(false);
                this.customize.isMultiplayer = false;
				this.customize.ToggleGUI();
            }
            UnityEngine.GUILayout.FlexibleSpace();
            if (UnityEngine.GUILayout.Button("LOAD SAVED GAME", "button_flex", UnityEngine.GUILayout.Height(40), UnityEngine.GUILayout.Width(this.buttonWidth)))
            {
                LoadSaveGame.selectLoadFile = true;
                // Raising the flag makes the next OnGUI draw the load window; the file names are
                // cached at the moment of the click.
                LoadSaveGame.CacheFilenames();
            }
            UnityEngine.GUILayout.FlexibleSpace();
            if (UnityEngine.GUILayout.Button("MULTIPLAYER", "button_flex", UnityEngine.GUILayout.Height(40), UnityEngine.GUILayout.Width(this.buttonWidth)))
            {
                this.ToggleGUI(false);
                this.customize.isMultiplayer = true;
                this.customize.ToggleGUI();
            }
            UnityEngine.GUILayout.FlexibleSpace();
            UnityEngine.GUILayout.EndHorizontal();
            UnityEngine.GUILayout.Space(6);
            UnityEngine.GUILayout.BeginHorizontal();
            UnityEngine.GUILayout.FlexibleSpace();
            if (UnityEngine.GUILayout.Button("QUIT", "button_flex", UnityEngine.GUILayout.Height(30), UnityEngine.GUILayout.Width(80)))
            {
                UnityEngine.Application.Quit();
            }
            UnityEngine.GUILayout.FlexibleSpace();
            UnityEngine.GUILayout.EndHorizontal();
            UnityEngine.GUILayout.FlexibleSpace();
			// Shows the same dateText that Awake printed to the log, below the buttons.
			UnityEngine.GUILayout.Label(dateText.text, "label_centered_white");
            UnityEngine.GUILayout.EndArea();
        }
    }

    public void Main()
    {

    }
}
