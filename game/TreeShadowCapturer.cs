/*
 * Start runs as a coroutine that steps "The Camera" over a 10 by 10 grid spaced 200 units apart
 * and saves a screenshot at each cell into a folder per row, waiting half a second between shots
 * so each frame can render. It first raises the terrain's full-detail tree count so trees draw at
 * full detail.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class TreeShadowCapturer : MonoBehaviour {
  
  // Attach really huge trees into a long tree prefab
  // Put all but the main camera into an inactivated GO and
  // grab the main camera and disable it in the inspector.
  // Add a white sphere with a mesh of a radius of 0.01 into
  // the white box that won't but illuminated by the point light
  // to light the scene.
  
  string path = string.Empty;
  public string baseName = "WolfQuest_Tree_Shadow_Tile";
  public string folder = "Tree_Shadow_Tiles";
  string filename = string.Empty;
  GameObject cam;
  string foldername;


  // Use this for initialization
  public IEnumerator Start () {
  
    // Make sure all trees render at max detail in editor so renders look right
    (Object.FindObjectOfType(typeof(Terrain)) as Terrain).treeMaximumFullLODCount = 1000;
    
    // Get the camera
    cam = GameObject.Find ("The Camera");
    
    // Modify name to folder it, if relevant
    baseName = path + baseName + "_";
    
    print ("Starting tile set");
    
    // Center on one tile, capture that tile
    for (int i=0; i < 10; i++) {   // rows
    
      // Create a new folder for next row
      foldername = folder + "_row" + i;
      // Created relative to the working directory; an existing folder is left as it is.
      System.IO.Directory.CreateDirectory(foldername);
      
      for (int j=0; j < 10; j++){   // columns
      
        // Calculate position
        int targetZ;
        // Cell centers run 100, 300, up to 1900 on each axis.
        targetZ = 100 + i * 200;
        cam.transform.position = new Vector3(cam.transform.position.x,
          cam.transform.position.y, targetZ);
        
        int targetX;
        targetX = 100 + j * 200;
        cam.transform.position = new Vector3(targetX, cam.transform.position.y,
          cam.transform.position.z);

        // baseName already ends in "_", so names come out as "...Tile__row0_column0.png".
        filename = baseName + "_row" + i + "_column" + j + ".png";
        print("Tile: " + filename);
        // The screenshot is written at the end of the frame, which is why the wait below follows
        // each capture.
        Application.CaptureScreenshot(foldername + "/" + filename);
        
        // Give it some time to render
        yield return new WaitForSeconds(0.5f);
      }
    }

    print ("Tile set finished");
  }
}
