/*
 * Keeps a list of every registered ScentInfo stamp and shows stamps only while the "Scent Camera"
 * object is active. Update switches all stamps whenever that state changes, AddScent gives each
 * new stamp the current state, and CheckScents runs every half second to drop expired or destroyed
 * stamps and apply the state again. The list is untyped, so each element is cast to ScentInfo
 * before use.
 */
using UnityEngine;

[System.Serializable]
public class ScentController : MonoBehaviour {
  float scentCheckInterval = 0.5f;
  bool wasActive = false;
  UnityScript.Lang.Array allScents;
  GameObject camObject;
  
  public void Awake () {
    allScents = new UnityScript.Lang.Array ();
    camObject = GameObject.Find("Scent Camera"); // needs to be found by name since it is a child and can't be universally referenced
    // The first check runs after half a second, then every half second.
    InvokeRepeating ("CheckScents", scentCheckInterval, scentCheckInterval);
  }

  public void Update () {
    // Comparing against the last seen state means SetScentsActive runs only when the camera
    // switches on or off.
    if (camObject.active != wasActive) {
      SetScentsActive (camObject.active);
      wasActive = camObject.active;
    }
  }

  public void AddScent (ScentInfo scent) {
    // Make sure this scent is active if we're in scent mode
    scent.gameObject.active = camObject.active;

    // Add to the list of scents
    allScents.Add (scent);
  }
  
  // This function is called to turn the scent GO set on and off for scent mode
  public void SetScentsActive (bool act) {
    for(int i = 0; i < allScents.length; i++){
      // A destroyed Unity object tests false here, which is how removed stamps are detected.
      if((ScentInfo)allScents[i]){
        // make sure it's not too old
        ((ScentInfo)allScents[i]).CheckScentAge();
      }
      // Destroy takes effect later in the frame, so a stamp that just expired above still passes
      // this test and stays listed until a later pass.
      if((ScentInfo)allScents[i]){
        // toggle the game object active-ness
        // activate the game object this way to avoid "boxing" errors. Not quite sure what those are...
        // my best guess is that using unity script to access stuff either gives you a copy of what
        // you get access to or a copy reference... which was causing the proble on the initial turn on
        // of a bunch of deleted wildlife objects.  Pretty lame actually...
        ((ScentInfo)allScents[i]).gameObject.active = act;
      }
      else {
        // it's deleted, don't bother with it
        allScents.RemoveAt(i--);
      }
    }
  }
  
  public void CheckScents () {
    // Check for out of date scents
    // sometimes scent objects are deleted by GoLive and we don't know about it... like we can't
    // check for null in that instance (really sucks).  We'll just have to clean them all out periodically.
    bool isActive = camObject.active;
    for(int i = 0; i < allScents.length; i++){
      // Axe it if its old
      if((ScentInfo)allScents[i] && ((ScentInfo)allScents[i]).CheckScentAge()){
        // CheckScentAge has already scheduled the object's destruction, so the entry is removed at
        // once.
        allScents.RemoveAt(i--);
      } else if ((ScentInfo)allScents[i]) {
        // if the camera is active and scentgfx is too, turn this scent on since it's new
        // if scentgfx is off, ignore it
        ((ScentInfo)allScents[i]).gameObject.active = isActive;
      }
    }
  }
}
