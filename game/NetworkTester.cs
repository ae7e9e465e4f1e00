/*
 * Drawn every GUI pass when doConnectionTester is set: it asks Network.TestConnection for the
 * current status, shows a label for it and sets Network.useNat to match. doneProbingPublicIP
 * persists across calls, so the extra NAT probe for a blocked public port runs only once, until
 * the retest button clears it.
 */
using UnityEngine;

[System.Serializable]
/// <summary>
/// Network tester.
/// </summary>
public class NetworkTester : MonoBehaviour {
  bool filterNATHosts = false;
  bool doneProbingPublicIP = false;
  /// <summary>
  /// The port only appears in the label text.
  /// </summary>
  int serverPort = 38038;
  public bool doConnectionTester = false;

  // Gui
  public void OnGUI () {
    if (!doConnectionTester) return;
    
	  // Called on every GUI event, so the test status is polled repeatedly; it stays Undetermined
	  // while the test is still running.
	  ConnectionTesterStatus connectionTestResult = Network.TestConnection ();
  
    if (connectionTestResult == ConnectionTesterStatus.Error)
      GUILayout.Label ("Problem determining NAT capabilities");
    else if (connectionTestResult == ConnectionTesterStatus.Undetermined)
      GUILayout.Label ("Undetermined NAT capabilities");
    else if (connectionTestResult == ConnectionTesterStatus.PrivateIPNoNATPunchthrough) {
      GUILayout.Label ("Cannot do NAT punchthrough, " +
        "filtering NAT enabled hosts for client connections, " +
        "impossible to run a server.");
      filterNATHosts = true;
      // The other status branches also set useNat, so its value always follows the most recent
      // status shown.
      Network.useNat = false;
    }
    else if (connectionTestResult == ConnectionTesterStatus.PrivateIPHasNATPunchThrough) {
      if (doneProbingPublicIP)
        GUILayout.Label ("Non-connectable public IP address (port " + serverPort +
          " blocked), NAT punchthrough can circumvent the firewall.");
      else
        GUILayout.Label ("NAT punchthrough capable. " +
          "Enabling NAT punchthrough functionality.");
          
      Network.useNat = true;
    }
    else if (connectionTestResult == ConnectionTesterStatus.PublicIPIsConnectable) {
      GUILayout.Label ("Directly connectable public IP address.");
      Network.useNat = false;
    }else if (connectionTestResult == ConnectionTesterStatus.PublicIPPortBlocked) {
      GUILayout.Label ("Non-connectble public IP address (port " + serverPort +
        " blocked), running a server is impossible.");
      Network.useNat = false;
      // If no NAT punchthrough test has been performed on this public
      // IP, force a test
      if (!doneProbingPublicIP) {
        // The NAT probe starts only once; doneProbingPublicIP stays set until the retest button
        // clears it.
        connectionTestResult = Network.TestConnectionNAT ();
        doneProbingPublicIP = true;
      }
    }
    else if (connectionTestResult == ConnectionTesterStatus.PublicIPNoServerStarted) {
      GUILayout.Label ("Public IP address but server not initialized, " +
        "it must be started to check server accessibility.");
      Network.useNat = false;
    }
  
    if (GUILayout.Button ("Retest connection")) {
      Debug.Log ("Redoing connection test");
      doneProbingPublicIP = false;
      // Passing true forces a new test instead of reusing the cached result.
      connectionTestResult = Network.TestConnection (true);
    }
  }
}
