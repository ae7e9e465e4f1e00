/*
 * While the static WolfCamera.scentToggle is on, casts a ray each frame from the "Scent Camera"
 * along its forward axis, against the scent layer only, and shows the hit stamp's description in a
 * box at the top right. The text switches to "No Scent" only after holdDuration seconds pass
 * without any hit, so brief gaps between stamps do not make it flicker.
 */
using UnityEngine;

[System.Serializable]
public class RaycastForScents : MonoBehaviour {
  
  public float holdDuration = 1.0f;
  public GUISkin guiSkin;
  string scentText;
  public int windowWidth = 100;
  public int windowHeight = 50;
  public int screenMargin = 30;
  Rect windowRect;
  public bool doGUIStuff = false;
  GameObject scentCam;
  float maxDist;
  float holdTimer = 0;
  WolfCamera wolfCamera;

  public void SetWolfCamera (GameObject player) {
    wolfCamera = (WolfCamera)player.GetComponent(typeof(WolfCamera));
  }

  public void Start () {
    // Top-right corner: with a 1024-pixel-wide screen, width 100 and margin 30, the box starts at
    // x 894, y 30.
    windowRect = new Rect(Screen.width - windowWidth - screenMargin, screenMargin, windowWidth, windowHeight);
    scentCam = GameObject.Find("Scent Camera");    // needs to be found by name since we don't have a reference to it
    // The ray reaches as far as this camera can see.
    maxDist = ((Camera)scentCam.GetComponent(typeof(Camera))).farClipPlane;
  }

  public void Update () {
  
    // If we're in scent-mode...
    if (WolfCamera.scentToggle) {
      doGUIStuff = true;
      
      // Raycast for scents
      RaycastHit hit = new RaycastHit();  
      Vector3 lookHere = scentCam.transform.TransformDirection(Vector3.forward);
      if (Physics.Raycast(scentCam.transform.position, lookHere, out hit, maxDist, Layers.CreateInclusiveMask (Layers.scent))) {
        ScentInfo info = ((ScentInfo)hit.collider.GetComponent(typeof(ScentInfo)));
        if(info){
          scentText = info.GetDescriptionString ();
        }
        // The timer is refilled on every hit, even on a collider without a ScentInfo, which leaves
        // the previous text in place.
        holdTimer = holdDuration;
      } else {
        holdTimer -= Time.deltaTime;
        // With holdDuration 1 the last description stays for one second after the ray stops
        // hitting a stamp.
        if (holdTimer <= 0) {    // only show "no scent" once we've been "not seeing" a scent for the hold time
          scentText = "No Scent";
        }
      }           
    }
    else // we're not in scent-mode
      doGUIStuff = false;
  }
  
  public void OnGUI () {
    if (doGUIStuff) {
      GUI.skin = guiSkin;
      GUI.Box(windowRect, scentText);
    }
  }
}
