/*
 * Holds one stamp's descriptor and time laid. Its lifetime is the maxEnergy of scentGFX's particle
 * emitter, and CheckScentAge destroys its own GameObject and returns true once that lifetime has
 * passed or the renderer is gone.
 */
using UnityEngine;

[System.Serializable]
public class ScentInfo : MonoBehaviour {
  public string descriptor;
  public float timeLaid;
  public ParticleRenderer scentGFX;
  
  public string GetDescriptionString () {
    // An expired stamp returns an empty string and is destroyed as a side effect.
    if(CheckScentAge())
      return(string.Empty);
    else {
      return (descriptor + "\n" + GetAgeString ());
    }
  }

  public string GetAgeString () {
    int minutesAgo;
    // Truncates to whole minutes: 119 seconds gives 1, which reads "1 Minute Ago".
    minutesAgo = (int)((Time.time - timeLaid) / 60);
    if (minutesAgo <= 0) {
      return "Just Now";
    } else if (minutesAgo == 1) {
      return "1 Minute Ago";
    } else if (minutesAgo < 60) {
      return minutesAgo + " Minutes Ago";
    } else if (minutesAgo < 2*60) {
      return "1 Hour Ago";
    } else {
      // Integer division: 150 minutes reads "2 Hours Ago".
      return minutesAgo/60 + " Hours Ago";
    }
  }
  
  // called by the scent controller to make sure that this scent is still valid.
  public bool CheckScentAge (){
    // With timeLaid 100 and maxEnergy 30, the stamp expires once Time.time passes 130.
    if(scentGFX && timeLaid + scentGFX.particleEmitter.maxEnergy < Time.time){
      // it's kill time (mu hu hu)
      Destroy(this.gameObject);
      return true;
    }
    else if (!scentGFX) { // or it used to be with fhe living, but it's gone..
      Destroy(this.gameObject);
      return true;
    }
    
    return false;
  }
}
