/*
 * Presents a modal "Game Settings" window and applies its choices to the main camera, the scene's
 * terrain, the sun light and any water objects. Start reads saved preferences and scene objects,
 * then applies the per-level tables through SettingsByQualityLevel and SetShadows. SetWolf must
 * run before the window is drawn, because the steering slider reads playerControl. While
 * doGUIStuff is set, WindowFunction reads every control each GUI event but applies changes only
 * when GUI.changed; "Done" writes the choices to PlayerPrefs and hands control back to the
 * OptionsMenu. Each six-entry table is indexed by quality level, from Fastest at 0 to Fantastic at
 * 5.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class QualityMenu : MonoBehaviour
{
	/// <summary>
	/// Camera far clip plane for each quality level. Entry 5 (3000) is also the upper limit of the
	/// draw distance slider. Every table must hold at least six entries, because
	/// SettingsByQualityLevel reads index 5.
	/// </summary>
	public float[] drawDistances;

	/// <summary>
	/// Terrain tree distance for each level. Moving the draw slider replaces this value with the
	/// chosen far clip distance.
	/// </summary>
	public float[] treeDrawDistances;

	public float[] treeFadeLengths;

	public float[] treeBillboardDistances;

	/// <summary>
	/// Grass (detail object) distance for each level. Entry 5 (100) is also the upper limit of the
	/// grass slider.
	/// </summary>
	public float[] detailDrawDistances;

	/// <summary>
	/// Written to terrain basemapDistance, so a larger value keeps full splat texturing further
	/// out.
	/// </summary>
	public float[] splatDrawDistances;

	/// <summary>
	/// Written to treeMaximumFullLODCount for each level.
	/// </summary>
	public int[] maxTreeCounts;

	/// <summary>
	/// Terrain heightmapPixelError for each level. Values fall as quality rises, from 80 at Fastest
	/// to 5 at Fantastic.
	/// </summary>
	public float[] pixelErrors;

	public GUISkin guiSkin;

	/// <summary>
	/// Used with windowHeight in Start to centre the window, which replaces the initial windowRect.
	/// </summary>
	public int windowWidth = 500;

	public int windowHeight = 300;

	private Rect windowRect = new Rect(20f, 20f, 500f, 300f);

	public int buttonHeight = 26;

	public int buttonVSpace = 7;

	/// <summary>
	/// Start overwrites this public field with the OptionsMenu on the same GameObject.
	/// </summary>
	public OptionsMenu mainMenu;

	public AveragedFPS fpsCounter;

	/// <summary>
	/// Set by other code to open the window and cleared by "Done".
	/// </summary>
	public bool doGUIStuff;

	/// <summary>
	/// Terrain lightmap used while shadows are on; lightMapTreeShadows below is used while they are
	/// off.
	/// </summary>
	public Texture2D lightMap;

	public Texture2D lightMapTreeShadows;

	private Terrain theTerrain;

	private MusicFSM volumeControl;

	/// <summary>
	/// Last volume applied to MusicFSM. newVol holds this frame's slider value and is compared
	/// against it.
	/// </summary>
	private float volumeSetting = 0.5f;

	private float newVol;

	private QuestAlert dialogs;

	private float newSteerScale;

	/// <summary>
	/// Working steering value. It is loaded in SetWolf and pushed to the wolf only on "Done".
	/// </summary>
	private float steerScale;

	private PlayerControlState playerControl;

	/// <summary>
	/// drawDist and detailDist hold this frame's slider results until the GUI.changed block applies
	/// them.
	/// </summary>
	private float drawDist;

	private float detailDist;

	public bool hideHUD;

	/// <summary>
	/// This frame's toggle value, compared against hideHUD so that only a real flip is acted on.
	/// </summary>
	private bool newhideHUD;

	/// <summary>
	/// Listed in QualityLevel order, so a toolbar index casts directly to the enum value.
	/// </summary>
	private string[] qualityStrings;

	private QualityLevel userQualitySetting;

	/// <summary>
	/// Player's shadow preference. It is forced false on slow cards and whenever the level is below
	/// Good.
	/// </summary>
	public bool shadowsEnabled;

	public QualityMenu()
	{
		drawDistances = new float[]{500f, 800f, 1000f, 1500f, 2000f, 3000f};
		treeDrawDistances = new float[]{250f, 500f, 1000f, 1500f, 2000f, 2000f};
		treeFadeLengths = new float[]{0f, 2f, 5f, 10f, 15f, 20f};
		treeBillboardDistances = new float[]{0f, 20f, 35f, 50f, 75f, 100f};
		detailDrawDistances = new float[]{0f, 10f, 25f, 50f, 75f, 100f};
		splatDrawDistances = new float[]{2f, 10f, 20f, 50f, 150f, 300f};
		maxTreeCounts = new int[]{10, 25, 50, 75, 100, 200};
		pixelErrors = new float[]{80f, 60f, 40f, 20f, 10f, 5f};
		qualityStrings = new string[]{"Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic"};
		// Captures the level in effect when the component is constructed. WindowFunction
		// overwrites it each frame from the toolbar.
		userQualitySetting = QualitySettings.currentLevel;
	}

	public void Start()
	{
		((WolfMeters)FindObjectOfType(typeof(WolfMeters))).RegisterListener(gameObject);
		theTerrain = (Terrain)FindObjectOfType(typeof(Terrain));
		mainMenu = (OptionsMenu)GetComponent(typeof(OptionsMenu));
		fpsCounter = (AveragedFPS)GetComponent(typeof(AveragedFPS));
		volumeControl = (MusicFSM)FindObjectOfType(typeof(MusicFSM));
		// Both volume fields start equal, so no volume change is applied until the slider actually
		// moves.
		volumeSetting = volumeControl.GetVolume();
		newVol = volumeSetting;
		dialogs = (QuestAlert)FindObjectOfType(typeof(QuestAlert));
		// Centres the window with integer division before the cast. For example, a 1024×768 screen
		// with a 500×300 window gives x 262 and y 234.
		windowRect = new Rect((float)((Screen.width - windowWidth) / 2), (float)((Screen.height - windowHeight) / 2), (float)windowWidth, (float)windowHeight);
		// Boolean preferences are stored as the strings that Done writes. Only an exact "True"
		// counts as on, and any other value counts as off.
		string prefValue = PlayerPrefs.GetString("Show FPS", "False");
		if (prefValue == "True")
		{
			fpsCounter.enabled = true;
		}
		else
		{
			fpsCounter.enabled = false;
		}
		prefValue = PlayerPrefs.GetString("Show Tutorials", "True");
		if (prefValue == "True")
		{
			dialogs.showTutorials = true;
		}
		else
		{
			dialogs.showTutorials = false;
		}
		prefValue = PlayerPrefs.GetString("Enable Shadows", "False");
		if (prefValue == "True")
		{
			shadowsEnabled = true;
		}
		else
		{
			shadowsEnabled = false;
		}
		// Applies the level tables first. At Good and above this already calls SetShadows with the
		// loaded preference.
		SettingsByQualityLevel();
		if (DetermineSlowGraphicsCards.isSlow())
		{
			// On slow cards this swaps in terrain data loaded from Resources and turns shadows
			// off. The swap happens before the final SetShadows, so the lightmap is assigned to
			// the new terrain data.
			theTerrain.terrainData = (TerrainData)Resources.Load("Terrain Amethyst Mountain 4 splat");
			shadowsEnabled = false;
			LevelData.SetGrayscaleCapable(false);
		}
		else
		{
			LevelData.SetGrayscaleCapable(true);
		}
		// Runs last so that the slow-card override replaces whatever SettingsByQualityLevel
		// applied.
		SetShadows(shadowsEnabled);
	}

	public void SetWolf(GameObject theWolf)
	{
		playerControl = (PlayerControlState)theWolf.GetComponent(typeof(PlayerControlState));
		// Falls back to the wolf's default rotation scale when nothing is saved. The value is not
		// applied to the wolf until "Done".
		steerScale = PlayerPrefs.GetFloat("Steering Scale", playerControl.GetDefaultRotationScale());
	}

	public void OnGUI()
	{
		if (doGUIStuff)
		{
			GUI.skin = guiSkin;
			// Window id 6 must match the check in WindowFunction. Focusing the window and bringing
			// it to the front on every event keeps it above other windows.
			windowRect = GUI.Window(6, windowRect, WindowFunction, "Game Settings");
			GUI.FocusWindow(6);
			GUI.BringWindowToFront(6);
			// Tells the OptionsMenu that a child window is open; "Done" clears it.
			mainMenu.childOpen = true;
		}
	}

	public void WindowFunction(int windowID)
	{
		if (windowID == 6)
		{
			GUILayout.Space(30f);
			// The toolbar is seeded from the live level each frame, so it always shows the level
			// actually in effect. A new choice is applied only in the GUI.changed block.
			userQualitySetting = (UnityEngine.QualityLevel)GUILayout.Toolbar((int)QualitySettings.currentLevel, qualityStrings);
			GUILayout.Space((float)buttonVSpace);

			// Draw/ Shadow
			GUILayout.BeginHorizontal();

			GUILayout.BeginVertical();
			GUILayout.Label("Terrain & Tree Draw Distance: " + Mathf.Round(Camera.main.farClipPlane) + "m");
			GUILayout.BeginHorizontal();
			GUILayout.Label("Near");
			// Seeded from the live far clip plane, so drawDist differs from it only after a drag.
			// The range is 100 to 3000.
			drawDist = GUILayout.HorizontalSlider(Camera.main.farClipPlane, 100f, drawDistances[5], new GUILayoutOption[]
			{
				GUILayout.Width(225f)
			});
			GUILayout.Label("Far");
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.Space((float)buttonVSpace);
			GUILayout.Label("Grass Draw Distance: " + Mathf.Round(theTerrain.detailObjectDistance) + "m");
			GUILayout.BeginHorizontal();
			GUILayout.Label("Near");
			detailDist = GUILayout.HorizontalSlider(theTerrain.detailObjectDistance, 0f, detailDrawDistances[5], new GUILayoutOption[]
			{
				GUILayout.Width(225f)
			});
			GUILayout.Label("Far");
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.EndVertical();

			// Shadows
			GUILayout.BeginVertical();
			GUILayout.FlexibleSpace();
			// The shadow toggle appears only on fast cards at Good, Beautiful or Fantastic. In
			// every other case the preference is cleared every frame, so that state is what "Done"
			// saves.
			if (!DetermineSlowGraphicsCards.isSlow()
			    && (QualitySettings.currentLevel == UnityEngine.QualityLevel.Good
			    || QualitySettings.currentLevel == UnityEngine.QualityLevel.Beautiful
			    || QualitySettings.currentLevel == UnityEngine.QualityLevel.Fantastic))
			{
				shadowsEnabled = GUILayout.Toggle(shadowsEnabled, "Enable Shadows", new GUILayoutOption[]
				{
					GUILayout.Height((float)mainMenu.buttonHeight)
				});
			}
			else
			{
				shadowsEnabled = false;
			}
			GUILayout.FlexibleSpace();
			GUILayout.EndVertical();

			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			// End draw/shadow

			// Music volume.
			GUILayout.Label("Music Volume:");
			GUILayout.BeginHorizontal();
			GUILayout.Label("Off");
			// Seeded from volumeSetting rather than newVol. The slider therefore shows the last
			// applied volume.
			newVol = GUILayout.HorizontalSlider(volumeSetting, 0f, 1f, new GUILayoutOption[]
			{
				GUILayout.Width(300f)
			});
			GUILayout.Label("Full");
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.Space((float)buttonVSpace);
			// End volume

			// Wolf steering sensitivity.
			GUILayout.Label("Wolf Steering Speed Sensitivity (Mouse & Keys):");
			GUILayout.BeginHorizontal();
			GUILayout.Label("Slow");
			// Limits come from the wolf. Reset restores the wolf's default on the slider only; the
			// wolf still changes only on "Done".
			steerScale = GUILayout.HorizontalSlider(steerScale, playerControl.GetMinRotationScale(), playerControl.GetMaxRotationScale(), new GUILayoutOption[]
			{
				GUILayout.Width(300f)
			});
			GUILayout.Label("Fast");
			GUILayout.FlexibleSpace();
			if (GUILayout.Button("Reset", new GUILayoutOption[]
			{
				GUILayout.Width(60f)
			}))
			{
				steerScale = playerControl.GetDefaultRotationScale();
			}
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.Space((float)buttonVSpace);
			// End wolf sensitivity

			// Framerate
			GUILayout.BeginHorizontal();
			// Enabling or disabling the AveragedFPS component takes effect at once. Only the
			// saving waits for "Done".
			fpsCounter.enabled = GUILayout.Toggle(fpsCounter.enabled, "Show Framerate", new GUILayoutOption[]
			{
				GUILayout.Height((float)mainMenu.buttonHeight)
			});
			GUILayout.Space(40f);
			// End framerate

			// Tutorials
			dialogs.showTutorials = GUILayout.Toggle(dialogs.showTutorials, "Show Tutorials", new GUILayoutOption[]
			{
				GUILayout.Height((float)mainMenu.buttonHeight)
			});
			GUILayout.Space(40f);
			// End tutorials

			newhideHUD = GUILayout.Toggle(hideHUD, "Hide HUD", new GUILayoutOption[]
			{
				GUILayout.Height((float)mainMenu.buttonHeight)
			});
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.Space((float)buttonVSpace);

			// Button
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			// Return on key release counts the same as clicking "Done".
			if (GUILayout.Button("Done", new GUILayoutOption[]
			{
				GUILayout.Width(60f)
			}) || (Event.current.keyCode == KeyCode.Return && Event.current.type == EventType.KeyUp))
			{
				// Marks the event as used, so the same Return release is not acted on again by
				// other GUI code in this pass.
				Event.current.Use();
				playerControl.SetRotationScale(steerScale);
				PlayerPrefs.SetFloat("Steering Scale", steerScale);
				PlayerPrefs.SetFloat("Music Volume", volumeSetting);
				PlayerPrefs.SetString("Show FPS", string.Empty + fpsCounter.enabled);
				PlayerPrefs.SetString("Enable Shadows", string.Empty + shadowsEnabled);
				PlayerPrefs.SetString("Show Tutorials", string.Empty + dialogs.showTutorials);
				// Passes the tutorial setting back to the OptionsMenu.
				mainMenu.hintWasOn = dialogs.showTutorials;
				// Closes this window and reopens the main options menu.
				doGUIStuff = false;
				mainMenu.childOpen = false;
				mainMenu.doGUIStuff = true;
			}
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.Space(5f);
			// End button

			if (GUI.changed)
			{
				SetShadows(shadowsEnabled);
				if (newhideHUD != hideHUD)
				{
					// Turning the HUD back on also sets the menu's hudWasOn flag.
					if (!newhideHUD)
					{
						mainMenu.hudWasOn = true;
					}
					hideHUD = newhideHUD;
				}
				if (newVol != volumeSetting)
				{
					volumeControl.SetVolume(newVol);
					volumeSetting = newVol;
				}
				if (drawDist != Camera.main.farClipPlane)
				{
					// The one slider moves the camera and the tree distance together, which
					// overrides treeDrawDistances.
					Camera.main.farClipPlane = drawDist;
					theTerrain.treeDistance = drawDist;
				}
				if (detailDist != theTerrain.detailObjectDistance)
				{
					theTerrain.detailObjectDistance = detailDist;
				}
				// A new level reapplies the whole table and discards slider-set distances. For
				// example, picking "Good" (index 3) sets far clip to 1500 and grass to 50.
				if (userQualitySetting != QualitySettings.currentLevel)
				{
					QualitySettings.currentLevel = userQualitySetting;
					SettingsByQualityLevel();
				}
			}
		}
	}

	/// <summary>
	/// Copies the entries at the current level's index from every table onto the camera and
	/// terrain. heightmapMaximumLOD is 1 at Fastest and Fast, and 0 above them. Water is Simple at
	/// levels 0–1, Reflective at 2–3 and Refractive at 4–5. For example, Beautiful (index 4) gives
	/// far clip 2000, tree distance 2000, grass 75, pixel error 10 and 100 full-LOD trees.
	/// </summary>
	public void SettingsByQualityLevel()
	{
		object waters = null;
		// Water is optional. With no "Water Features" object, waters stays null and the water loops
		// are skipped.
		if (GameObject.Find("Water Features"))
		{
			waters = GameObject.Find("Water Features").GetComponentsInChildren(typeof(Water));
		}
		var level = QualitySettings.currentLevel;
		if (level == UnityEngine.QualityLevel.Fastest)
		{
			Camera.main.farClipPlane = this.drawDistances[0];
			theTerrain.treeDistance = this.treeDrawDistances[0];
			theTerrain.treeBillboardDistance = this.treeBillboardDistances[0];
			theTerrain.treeCrossFadeLength = this.treeFadeLengths[0];
			theTerrain.detailObjectDistance = this.detailDrawDistances[0];
			theTerrain.basemapDistance = this.splatDrawDistances[0];
			theTerrain.heightmapMaximumLOD = 1;
			theTerrain.heightmapPixelError = this.pixelErrors[0];
			theTerrain.treeMaximumFullLODCount = this.maxTreeCounts[0];
			if (RuntimeServices.ToBool(waters))
			{
				IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(waters);
				while (enumerator.MoveNext())
				{
					Water water = (Water)RuntimeServices.Coerce(enumerator.Current, typeof(Water));
					water.m_WaterMode = Water.WaterMode.Simple;
					UnityRuntimeServices.Update(enumerator, water);
				}
			}
			// The three lowest levels switch shadows off without clearing the player's preference.
			SetShadows(false);
		}
		else if (level == UnityEngine.QualityLevel.Fast)
		{
			Camera.main.farClipPlane = this.drawDistances[1];
			theTerrain.treeDistance = this.treeDrawDistances[1];
			theTerrain.treeBillboardDistance = this.treeBillboardDistances[1];
			theTerrain.treeCrossFadeLength = this.treeFadeLengths[1];
			theTerrain.detailObjectDistance = this.detailDrawDistances[1];
			theTerrain.basemapDistance = this.splatDrawDistances[1];
			theTerrain.heightmapMaximumLOD = 1;
			theTerrain.heightmapPixelError = this.pixelErrors[1];
			theTerrain.treeMaximumFullLODCount = this.maxTreeCounts[1];
			if (RuntimeServices.ToBool(waters))
			{
				IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(waters);
				while (enumerator.MoveNext())
				{
					Water water = (Water)RuntimeServices.Coerce(enumerator.Current, typeof(Water));
					water.m_WaterMode = Water.WaterMode.Simple;
					UnityRuntimeServices.Update(enumerator, water);
				}
			}
			SetShadows(false);
		}
		else if (level == UnityEngine.QualityLevel.Simple)
		{
			Camera.main.farClipPlane = this.drawDistances[2];
			theTerrain.treeDistance = this.treeDrawDistances[2];
			theTerrain.treeBillboardDistance = this.treeBillboardDistances[2];
			theTerrain.treeCrossFadeLength = this.treeFadeLengths[2];
			theTerrain.detailObjectDistance = this.detailDrawDistances[2];
			theTerrain.basemapDistance = this.splatDrawDistances[2];
			theTerrain.heightmapMaximumLOD = 0;
			theTerrain.heightmapPixelError = this.pixelErrors[2];
			theTerrain.treeMaximumFullLODCount = this.maxTreeCounts[2];
			if (RuntimeServices.ToBool(waters))
			{
				IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(waters);
				while (enumerator.MoveNext())
				{
					Water water = (Water)RuntimeServices.Coerce(enumerator.Current, typeof(Water));
					water.m_WaterMode = Water.WaterMode.Reflective;
					UnityRuntimeServices.Update(enumerator, water);
				}
			}
			SetShadows(false);
		}
		else if (level == UnityEngine.QualityLevel.Good)
		{
			Camera.main.farClipPlane = this.drawDistances[3];
			theTerrain.treeDistance = this.treeDrawDistances[3];
			theTerrain.treeBillboardDistance = this.treeBillboardDistances[3];
			theTerrain.treeCrossFadeLength = this.treeFadeLengths[3];
			theTerrain.detailObjectDistance = this.detailDrawDistances[3];
			theTerrain.basemapDistance = this.splatDrawDistances[3];
			theTerrain.heightmapMaximumLOD = 0;
			theTerrain.heightmapPixelError = this.pixelErrors[3];
			theTerrain.treeMaximumFullLODCount = this.maxTreeCounts[3];
			if (RuntimeServices.ToBool(waters))
			{
				IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(waters);
				while (enumerator.MoveNext())
				{
					Water water = (Water)RuntimeServices.Coerce(enumerator.Current, typeof(Water));
					water.m_WaterMode = Water.WaterMode.Reflective;
					UnityRuntimeServices.Update(enumerator, water);
				}
			}
			// From Good upward, shadows follow the stored preference.
			SetShadows(shadowsEnabled);
		}
		else if (level == UnityEngine.QualityLevel.Beautiful)
		{
			Camera.main.farClipPlane = this.drawDistances[4];
			theTerrain.treeDistance = this.treeDrawDistances[4];
			theTerrain.treeBillboardDistance = this.treeBillboardDistances[4];
			theTerrain.treeCrossFadeLength = this.treeFadeLengths[4];
			theTerrain.detailObjectDistance = this.detailDrawDistances[4];
			theTerrain.basemapDistance = this.splatDrawDistances[4];
			theTerrain.heightmapMaximumLOD = 0;
			theTerrain.heightmapPixelError = this.pixelErrors[4];
			theTerrain.treeMaximumFullLODCount = this.maxTreeCounts[4];
			if (RuntimeServices.ToBool(waters))
			{
				IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(waters);
				while (enumerator.MoveNext())
				{
					Water water = (Water)RuntimeServices.Coerce(enumerator.Current, typeof(Water));
					water.m_WaterMode = Water.WaterMode.Refractive;
					UnityRuntimeServices.Update(enumerator, water);
				}
			}
			SetShadows(shadowsEnabled);
		}
		else if (level == UnityEngine.QualityLevel.Fantastic)
		{
			Camera.main.farClipPlane = this.drawDistances[5];
			theTerrain.treeDistance = this.treeDrawDistances[5];
			theTerrain.treeBillboardDistance = this.treeBillboardDistances[5];
			theTerrain.treeCrossFadeLength = this.treeFadeLengths[5];
			theTerrain.detailObjectDistance = this.detailDrawDistances[5];
			theTerrain.basemapDistance = this.splatDrawDistances[5];
			theTerrain.heightmapMaximumLOD = 0;
			theTerrain.heightmapPixelError = this.pixelErrors[5];
			theTerrain.treeMaximumFullLODCount = this.maxTreeCounts[5];
			if (RuntimeServices.ToBool(waters))
			{
				IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(waters);
				while (enumerator.MoveNext())
				{
					Water water = (Water)RuntimeServices.Coerce(enumerator.Current, typeof(Water));
					water.m_WaterMode = Water.WaterMode.Refractive;
					UnityRuntimeServices.Update(enumerator, water);
				}
			}
			SetShadows(shadowsEnabled);
		}
	}

	public void SetShadows(bool enableShadows)
	{
		// The sun is looked up by name on every call, so a missing "Sun single light" object makes
		// this throw.
		Light light = (Light)GameObject.Find("Sun single light").GetComponent(typeof(Light));
		if (enableShadows)
		{
			// Shadows on uses pixel terrain lighting, soft shadows from a pixel-lit sun, and the
			// lightMap texture.
			theTerrain.lighting = TerrainLighting.Pixel;
			light.shadows = LightShadows.Soft;
			light.renderMode = LightRenderMode.ForcePixel;
			theTerrain.terrainData.lightmap = this.lightMap;
		}
		else
		{
			// Shadows off uses lightmapped terrain, a vertex-lit sun with no shadows, and the
			// lightMapTreeShadows texture.
			theTerrain.lighting = TerrainLighting.Lightmap;
			light.shadows = LightShadows.None;
			light.renderMode = LightRenderMode.ForceVertex;
			theTerrain.terrainData.lightmap = this.lightMapTreeShadows;
		}
	}

	public void Main()
	{
	}
}
