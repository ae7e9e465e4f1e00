/*
 * Runs a Unity IMGUI window where the player sets a wolf's name, pelt, colour, sex and three stat
 * sliders, and shows the choices on the spinning wolf model. Each frame the controls write into
 * the new* fields. UpdateUI then checks them against the selected* fields, applies the stat rules,
 * and changes the pelt texture, colour and scale on the model. ToggleGUI opens the window, first
 * loading any saved wolf from PlayerPrefs through getPrefs. Play or Join saves through setPrefs,
 * then hands off to the multiplayer window or loads the main level.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class CustomizeWolfWindow : MonoBehaviour
{
    public GUISkin guiSkin;

    public int windowWidth;

    public int screenMargin;

    private Rect windowRect;

    public int windowHeight;

    public int buttonVSpace;

    public bool doGUIStuff;

    public Texture2D[] sizeIcons;

    /// <summary>
    /// Total pool shared by strength, stamina and speed. With the default 1.5 and each stat at 0.5,
    /// the pool is exactly used up.
    /// </summary>
    public float totalBonus;

    private WolfPelts pelts;

    private Transform wolf;

    private Splash splash;

    public MultiplayerWindow multiplayer;

    public bool isMultiplayer;

    /// <summary>
    /// Set when the window opens, so WindowFunction moves keyboard focus to an empty name field
    /// once and then clears it.
    /// </summary>
    private bool focus;

    /// <summary>
    /// Degrees per second of turning around the up axis, applied in FixedUpdate.
    /// </summary>
    public float spinSpeedScale;

    public bool spin;

    private int selectedPelt;

    private string[] sexStrings;

    public float maleScale;

    /// <summary>
    /// Subtracted from the wolf's scale and from the strength ceiling. At 0.1, a female wolf is
    /// smaller and her strength is capped at 0.9.
    /// </summary>
    public float femaleScale;

    private float statScale;

    private int selectedSex;

    private int selectedSize;

    private int newSize;

    /// <summary>
    /// Holds maleScale or femaleScale for the current sex. It is set only when the sex changes or
    /// prefs are loaded.
    /// </summary>
    private float sexScale;

    private Vector2 scrollPosition;

    /// <summary>
    /// Each selected* field holds the accepted value. Each new* partner holds what its control
    /// returned this frame. UpdateUI compares the two to see which control moved.
    /// </summary>
    private float selectedGray;

    private float newGray;

    private float newTint;

    private float selectedTint;

    private float newStrength;

    private float selectedStrength;

    private float newStamina;

    private float selectedStamina;

    private float newSpeed;

    private float selectedSpeed;

    private int newPelt;

    private int newSex;

    private float newScale;

    private Color newGrayColor;

    private Color newTintColor;

    private string wolfName;

    private bool sexChanged;

    /// <summary>
    /// Button label prefix, set to "Save Wolf &amp; " after any edit and cleared when the window
    /// opens.
    /// </summary>
    private string btnText;

    private string saveString;

    public CustomizeWolfWindow()
    {
        windowWidth = 500;
        screenMargin = 30;
        windowHeight = 700;
        buttonVSpace = 7;
        doGUIStuff = false;
        totalBonus = 1.5f;
        isMultiplayer = false;
        focus = false;
        spinSpeedScale = 1f;
        spin = true;
        selectedPelt = 0;
        sexStrings = new string[2]
        {
            "Male",
            "Female"
        };
        maleScale = 0f;
        femaleScale = 0.1f;
        statScale = 1f;
        selectedSex = 0;
        selectedSize = 1;
        newSize = 1;
        sexScale = 0f;
        selectedGray = 25f;
        newGray = 25f;
        newTint = 50f;
        selectedTint = 50f;
        newStrength = 0.5f;
        selectedStrength = 0.5f;
        newStamina = 0.5f;
        selectedStamina = 0.5f;
        newSpeed = 0.5f;
        selectedSpeed = 0.5f;
        newPelt = 0;
        newSex = 0;
        newScale = 1f;
        wolfName = string.Empty;
        sexChanged = false;
        saveString = string.Empty;
    }

    /// <summary>
    /// Needs a "Logo" object carrying MultiplayerWindow and Splash, a WolfPelts component below
    /// this object, and a child named "Wolf". On a 1024-pixel-wide screen the width limit is
    /// 0.8*1024/2-30 = 379, which replaces the default 500.
    /// </summary>
    public void Start()
    {
        Time.timeScale = 1f;
        multiplayer = (MultiplayerWindow)GameObject.Find("Logo").GetComponent(typeof(MultiplayerWindow));
        splash = (Splash)GameObject.Find("Logo").GetComponent("Splash");
        pelts = (WolfPelts)transform.GetComponentInChildren(typeof(WolfPelts));
        int sizeLimit = Screen.height - 2 * screenMargin;
        if (sizeLimit < windowHeight)
        {
            windowHeight = sizeLimit;
        }
        sizeLimit = (int)(0.8f * (float)Screen.width / 2f - (float)screenMargin);
        if (sizeLimit < windowWidth)
        {
            windowWidth = sizeLimit;
        }
        // Places the window at the left margin and centres it vertically.
        windowRect = new Rect(screenMargin, (Screen.height - windowHeight) / 2, windowWidth, windowHeight);
        wolf = transform.Find("Wolf");
    }

    /// <summary>
    /// Opening loads saved prefs only when a non-empty name was stored, so a first run keeps the
    /// defaults. It also clears saveString, so the button starts as plain "Play Game".
    /// </summary>
    public void ToggleGUI()
    {
        if (!doGUIStuff)
        {
            if (PlayerPrefs.GetString("Wolf Name", string.Empty) != string.Empty)
            {
                getPrefs();
            }
            saveString = string.Empty;
            focus = true;
        }
        else
        {
            focus = false;
        }
        doGUIStuff = !doGUIStuff;
    }

    public void FixedUpdate()
    {
        if (spin)
        {
            transform.Rotate(Vector3.up * Time.fixedDeltaTime * spinSpeedScale);
        }
    }

    /// <summary>
    /// While the window is shown it is forced into focus and to the front every frame, so window 3
    /// keeps input over other windows.
    /// </summary>
    public void OnGUI()
    {
        GUI.skin = guiSkin;
        if (doGUIStuff)
        {
            windowRect = GUI.Window(3, windowRect, new GUI.WindowFunction(WindowFunction), "Customize Your Wolf");
            GUI.FocusWindow(3);
            GUI.BringWindowToFront(3);
        }
    }

    public void WindowFunction(int windowID)
    {
        if (windowID != 3)
        {
            return;
        }
        // Cleared first so that the check at the end reflects only this window's controls.
        GUI.changed = false;
        GUILayout.Space(30f);
        GUILayout.BeginHorizontal();
        GUILayout.Label("Wolf Name:");
        GUILayout.Space(10f);
        GUI.SetNextControlName("NameText");
        // Limits the name to 8 characters.
        wolfName = GUILayout.TextField(wolfName, 8, new GUILayoutOption[1]
        {
            GUILayout.Width(90f)
        });
        if (focus && wolfName == string.Empty)
        {
            GUI.FocusControl("NameText");
            focus = false;
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.Space(15f);
        GUILayout.BeginHorizontal();
        // Each pelt button is as tall as it is wide. For example, with 480 usable pixels and 6
        // thumbnails, each button is 80 high.
        newPelt = GUILayout.Toolbar(selectedPelt, pelts.GetThumbs(), "pelt_icon", new GUILayoutOption[2]
        {
            GUILayout.Height((float)((windowWidth - 2 * guiSkin.window.padding.left) / pelts.GetThumbs().Length)),
            GUILayout.Width((float)(windowWidth - 2 * guiSkin.window.padding.left))
        });
        GUILayout.EndHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.BeginHorizontal(new GUILayoutOption[3]
        {
            GUILayout.ExpandHeight(true),
            GUILayout.MaxHeight(60f),
            GUILayout.MinHeight(25f)
        });
        // The 1 to 99 range of this slider and the tint slider becomes the pixel column that
        // UpdateUI samples from the ramp textures.
        newGray = GUILayout.HorizontalSlider(selectedGray, 1f, 99f, "grayramp_horizontalslider", "ramp_horizontalsliderthumb");
        GUILayout.Space((float)buttonVSpace);
        newTint = GUILayout.HorizontalSlider(selectedTint, 1f, 99f, "tintramp_horizontalslider", "ramp_horizontalsliderthumb");
        GUILayout.EndHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.Label("Stat Bonus", "centered_label");
        GUILayout.BeginHorizontal(new GUILayoutOption[3]
        {
            GUILayout.ExpandHeight(true),
            GUILayout.MaxHeight(180f),
            GUILayout.MinHeight(50f)
        });
        GUILayout.FlexibleSpace();
        GUILayout.BeginVertical();
        // The top value is 1 and the bottom 0, so dragging up raises the stat. The label shows it
        // shifted by 0.5, so the default reads 0.0 and the range is -0.5 to +0.5.
        newStrength = GUILayout.VerticalSlider(selectedStrength, 1f, 0f);
        GUILayout.Label("Strength\n" + string.Format("{0:0.0}", selectedStrength - 0.5f), "centered_label");
        GUILayout.EndVertical();
        GUILayout.FlexibleSpace();
        GUILayout.BeginVertical();
        newStamina = GUILayout.VerticalSlider(selectedStamina, 1f, 0f);
        GUILayout.Label("Stamina\n" + string.Format("{0:0.0}", selectedStamina - 0.5f), "centered_label");
        GUILayout.EndVertical();
        GUILayout.FlexibleSpace();
        GUILayout.BeginVertical();
        newSpeed = GUILayout.VerticalSlider(selectedSpeed, 1f, 0f);
        GUILayout.Label("Speed\n" + string.Format("{0:0.0}", selectedSpeed - 0.5f), "centered_label");
        GUILayout.EndVertical();
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.Space((float)buttonVSpace);
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        // Resets only the selected values. The sliders are drawn from selected*, so they jump back
        // to the middle on the next repaint.
        if (GUILayout.Button("Reset Bonus"))
        {
            selectedStrength = 0.5f;
            selectedStamina = 0.5f;
            selectedSpeed = 0.5f;
        }
        GUILayout.FlexibleSpace();
        newSex = GUILayout.Toolbar(selectedSex, sexStrings, new GUILayoutOption[1]
        {
            GUILayout.Width(160f)
        });
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.Space((float)buttonVSpace);
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        // Escape on key-up works like the button. Use() consumes the event so other GUI code
        // doesn't react to it again.
        if (GUILayout.Button("Go Back") || (Event.current.keyCode == KeyCode.Escape && Event.current.type == EventType.KeyUp))
        {
            Event.current.Use();
            ToggleGUI();
            splash.ToggleGUI(true);
        }
        GUILayout.FlexibleSpace();
        btnText = ((!isMultiplayer) ? (saveString + "Play Game") : (saveString + "Join Game"));
        if (GUILayout.Button(btnText) || (Event.current.keyCode == KeyCode.Return && Event.current.type == EventType.KeyUp))
        {
            Event.current.Use();
            // Runs UpdateUI first so the values saved below reflect this frame's control
            // positions.
            UpdateUI();
            if (wolfName == string.Empty)
            {
                // An empty name is filled with a placeholder and nothing is saved, so the player
                // must press again.
                wolfName = "*NONAME*";
            }
            else if (wolfName == Lexicon.FilteredName(wolfName))
            {
                setPrefs();
                if (isMultiplayer)
                {
                    ToggleGUI();
                    multiplayer.ToggleGUI();
                }
                else
                {
                    ToggleGUI();
                    // Calls ShowAlert by name on whatever QuestAlert object is found, passing 4,
                    // before the single-player level loads.
                    UnityRuntimeServices.Invoke(UnityEngine.Object.FindObjectOfType(typeof(QuestAlert)), "ShowAlert", new object[1]
                    {
                        4
                    }, typeof(MonoBehaviour));
                    Application.LoadLevel(NetworkController.mainGameLevel);
                }
            }
            else
            {
                wolfName = Lexicon.FilteredName(wolfName);
            }
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        if (GUI.changed)
        {
            // Any edit this frame marks the wolf as unsaved in the button label and applies the
            // change to the model.
            saveString = "Save Wolf & ";
            UpdateUI();
        }
    }

    public void UpdateUI()
    {
        // The pelt texture is swapped only on change, but the colour below is recomputed on every
        // call.
        if (selectedPelt != newPelt)
        {
            pelts.SetPeltTexture(newPelt, wolf);
            selectedPelt = newPelt;
        }
        if (selectedGray != newGray)
        {
            selectedGray = newGray;
        }
        if (selectedTint != newTint)
        {
            selectedTint = newTint;
        }
        // Reads row 1 of the tint ramp at column selectedTint and of the gray ramp at column
        // selectedGray. Multiplying them component by component darkens the tint by the gray
        // shade.
        newTintColor = guiSkin.customStyles[8].normal.background.GetPixel((int)selectedTint, 1);
        newGrayColor = guiSkin.customStyles[1].normal.background.GetPixel((int)selectedGray, 1);
        newTintColor *= newGrayColor;
        pelts.SetPeltColor(newTintColor, wolf);
        if (selectedSex != newSex)
        {
            switch (newSex)
            {
                case 0:
                    sexScale = maleScale;
                    break;
                case 1:
                    sexScale = femaleScale;
                    break;
            }
            selectedSex = newSex;
            // sexChanged lets the strength branch below re-clamp strength when the wolf becomes
            // female, even if the slider didn't move.
            sexChanged = true;
        }
        else
        {
            sexChanged = false;
        }
        // Strength 0.5 gives scale 1.0, and male strength 1.0 gives 1.1. Female strength 0.5 gives
        // 0.9. This uses newStrength clamped as below.
        float clampedStrength = Mathf.Clamp(newStrength, 0f, 1f - sexScale);
        newScale = (clampedStrength - 0.5f) * 0.2f + 1f - sexScale;
        transform.localScale = new Vector3(newScale, newScale, newScale);
        // What stamina and speed may share. At the defaults it is 1.5-0.5 = 1.0, which keeps
        // strength, stamina and speed summing to totalBonus.
        float staminaSpeedBudget = totalBonus - clampedStrength;
        // Only one of the three branches runs per call, with strength first. So a frame where
        // several sliders moved applies only the highest-priority change.
        if (selectedStrength != newStrength || (sexChanged && selectedSex != 0))
        {
            newStrength = Mathf.Clamp(newStrength, 0f, 1f - sexScale);
            float strengthDelta = newStrength - selectedStrength;
            // The strength change is taken from the other two stats. If stamina is not pinned at 0
            // or 1, speed absorbs half. Then, if speed is still inside (0,1), stamina absorbs
            // half, and otherwise the whole change. For example, raising strength from 0.5 to 0.7
            // gives a change of 0.2, so speed and stamina each drop to 0.4, matching the 0.8
            // budget.
            if (newStamina < 1f && newStamina > 0f)
            {
                newSpeed -= strengthDelta / 2f;
            }
            else
            {
                newSpeed -= strengthDelta;
            }
            if (newSpeed < 1f && newSpeed > 0f)
            {
                newStamina -= strengthDelta / 2f;
            }
            else
            {
                newStamina -= strengthDelta;
            }
            // The new stamina and speed are kept only if they fit the budget. Strength is accepted
            // either way.
            if (!(newSpeed + newStamina > staminaSpeedBudget))
            {
                selectedStamina = newStamina;
                selectedSpeed = newSpeed;
            }
            selectedStrength = newStrength;
            selectedSpeed = Mathf.Clamp(selectedSpeed, 0f, 1f);
            selectedStamina = Mathf.Clamp(selectedStamina, 0f, 1f);
        }
        else if (selectedStamina != newStamina)
        {
            // Speed takes whatever the budget leaves after stamina. When speed is pinned at 1,
            // stamina is kept at least budget-1 so speed can't pass 1. When speed is at 0, stamina
            // is capped at the budget. For example, with budget 1.0, stamina 0.3 gives speed 0.7.
            if (newSpeed >= 1f)
            {
                selectedStamina = Mathf.Clamp(newStamina, staminaSpeedBudget - 1f, 1f);
            }
            else if (newSpeed <= 0f)
            {
                selectedStamina = Mathf.Clamp(newStamina, 0f, staminaSpeedBudget);
            }
            else
            {
                selectedStamina = newStamina;
            }
            selectedSpeed = staminaSpeedBudget - selectedStamina;
        }
        else if (selectedSpeed != newSpeed)
        {
            // Mirrors the stamina branch with the roles of speed and stamina swapped.
            if (newStamina >= 1f)
            {
                selectedSpeed = Mathf.Clamp(newSpeed, staminaSpeedBudget - 1f, 1f);
            }
            else if (newStamina <= 0f)
            {
                selectedSpeed = Mathf.Clamp(newSpeed, 0f, staminaSpeedBudget);
            }
            else
            {
                selectedSpeed = newSpeed;
            }
            selectedStamina = staminaSpeedBudget - selectedSpeed;
        }
        // Final clamp that keeps both stats in 0..1 whichever branch ran.
        selectedSpeed = Mathf.Clamp(selectedSpeed, 0f, 1f);
        selectedStamina = Mathf.Clamp(selectedStamina, 0f, 1f);
    }

    /// <summary>
    /// Saves the filtered name and also publishes it to NetworkController. The stored colour is the
    /// mixed tint, alongside the two slider positions. Stats are clamped to 0..1, and Size is the
    /// scale computed by the last UpdateUI.
    /// </summary>
    public void setPrefs()
    {
        wolfName = Lexicon.FilteredName(wolfName);
        PlayerPrefs.SetString("Wolf Name", wolfName);
        NetworkController.localWolfName = wolfName;
        PlayerPrefs.SetInt("Wolf Sex", selectedSex);
        PlayerPrefs.SetInt("Wolf Tint", (int)selectedTint);
        PlayerPrefs.SetInt("Wolf Gray", (int)selectedGray);
        PlayerPrefs.SetFloat("Wolf Pelt R", newTintColor.r);
        PlayerPrefs.SetFloat("Wolf Pelt G", newTintColor.g);
        PlayerPrefs.SetFloat("Wolf Pelt B", newTintColor.b);
        PlayerPrefs.SetInt("Wolf Pelt Number", selectedPelt);
        PlayerPrefs.SetFloat("Wolf Speed", Mathf.Clamp(selectedSpeed, 0f, 1f));
        PlayerPrefs.SetFloat("Wolf Strength", Mathf.Clamp(selectedStrength, 0f, 1f));
        PlayerPrefs.SetFloat("Wolf Stamina", Mathf.Clamp(selectedStamina, 0f, 1f));
        PlayerPrefs.SetFloat("Wolf Size", newScale);
    }

    /// <summary>
    /// Applies the saved colour directly instead of sampling the ramps again. The scale is rebuilt
    /// from the stored strength, not from the stored Size. Copying selected* into new* at the end
    /// keeps the next UpdateUI from treating the loaded values as edits.
    /// </summary>
    public void getPrefs()
    {
        Color color = default(Color);
        wolfName = Lexicon.FilteredName(PlayerPrefs.GetString("Wolf Name"));
        NetworkController.localWolfName = wolfName;
        selectedSex = PlayerPrefs.GetInt("Wolf Sex");
        color.r = PlayerPrefs.GetFloat("Wolf Pelt R");
        color.g = PlayerPrefs.GetFloat("Wolf Pelt G");
        color.b = PlayerPrefs.GetFloat("Wolf Pelt B");
        selectedPelt = PlayerPrefs.GetInt("Wolf Pelt Number");
        selectedSpeed = PlayerPrefs.GetFloat("Wolf Speed");
        selectedStrength = PlayerPrefs.GetFloat("Wolf Strength");
        selectedStamina = PlayerPrefs.GetFloat("Wolf Stamina");
        selectedTint = PlayerPrefs.GetInt("Wolf Tint");
        selectedGray = PlayerPrefs.GetInt("Wolf Gray");
        // Only sex values 0 and 1 update sexScale. Any other stored value leaves the previous
        // sexScale in place.
        switch (selectedSex)
        {
            case 0:
                sexScale = maleScale;
                break;
            case 1:
                sexScale = femaleScale;
                break;
        }
        newScale = (selectedStrength - 0.5f) * 0.2f + 1f - sexScale;
        transform.localScale = new Vector3(newScale, newScale, newScale);
        pelts.SetPeltTexture(selectedPelt, wolf);
        pelts.SetPeltColor(color, wolf);
        newPelt = selectedPelt;
        newSpeed = selectedSpeed;
        newStamina = selectedStamina;
        newStrength = selectedStrength;
        newTint = selectedTint;
        newGray = selectedGray;
    }

    public void Main()
    {
    }
}
