/*
 * Runs one connection test when a caller asks for it, and sets statusString, serverOK and
 * Network.useNat from the result. An Undetermined status means the test is still running, so the
 * caller has to call again until a final status comes back. skipTest bypasses the test altogether
 * and leaves serverOK unchanged.
 */
using UnityEngine;

[System.Serializable]
public class ServerConnectionTester : MonoBehaviour {
  bool filterNATHosts = false;
  int serverPort = 38038;
  ConnectionTesterStatus connectionStatus;
  public bool serverOK = false;
  public string statusString = string.Empty;
  
  public bool skipTest = false;

  
  public void TestConnectionAndSetNAT (bool retest) {
  
    if (skipTest) {
      statusString = "not testing";
      return;
    }

    statusString = "Network connection test in progress...";
    // Reset on every call, so only the branches below can set it true.
    serverOK = false;
	  // With retest true a new test is forced; otherwise a cached result may be returned.
	  connectionStatus = Network.TestConnection (retest);
    
    if (connectionStatus == ConnectionTesterStatus.Error) {
      statusString = "Problem determining NAT capabilities";
      Debug.Log (statusString);
    }
    else if (connectionStatus == ConnectionTesterStatus.Undetermined) {
      // Not final; serverOK stays false until a later call gets a conclusive status.
      statusString = "Network connection test in progress...";
      Debug.Log (statusString);
    }
    else if (connectionStatus == ConnectionTesterStatus.PublicIPIsConnectable) {
      statusString = "Directly connectable public IP address.";
      Network.useNat = false;
      serverOK = true;
      Debug.Log (statusString);
    }
    else if (connectionStatus == ConnectionTesterStatus.PublicIPNoServerStarted) {
      statusString = "Public IP address but test server not initialized. Your game may still work.";
      Network.useNat = false;
      // Counted as OK even though no test server answered.
      serverOK = true;
      Debug.Log (statusString);
    }
    else if (connectionStatus == ConnectionTesterStatus.PublicIPPortBlocked) {
      statusString = "Non-connectble public IP address (port " + serverPort +
        " blocked), open the port to run a server.";     
      Network.useNat = false;
      Debug.Log (statusString);
    }
    else if (connectionStatus == ConnectionTesterStatus.PrivateIPNoNATPunchthrough) {
      statusString = "Cannot do NAT punchthrough, " +
        "impossible to run a server.";
      // Set here but not read anywhere in this class.
      filterNATHosts = true;
      Network.useNat = false;
      Debug.Log (statusString);
    }
    else if (connectionStatus == ConnectionTesterStatus.PrivateIPHasNATPunchThrough) {
      statusString = "NAT punchthrough capable. " +
          "Enabling NAT punchthrough functionality.";
      Network.useNat = true;
      serverOK = true;
      Debug.Log (statusString);
    }
  }
}
