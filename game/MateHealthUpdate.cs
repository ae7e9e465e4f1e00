/*
 * Passes this object's Physiology health fraction to the scene's WolfMeters at Start, and any
 * later value given to SetHealthPercentage.
 */
using UnityEngine;

[System.Serializable]
public class MateHealthUpdate : MonoBehaviour {
	WolfMeters meters;
	public void Start () {
		meters = (WolfMeters)FindObjectOfType(typeof(WolfMeters));
		SetHealthPercentage(((Physiology)gameObject.GetComponent(typeof(Physiology))).getHealthFraction());		
	}
		
	public void SetHealthPercentage(object percent) {
		// Skips the update when Start found no WolfMeters or has not run yet.
		if(!meters)
			return;
		
		meters.SetStatusAlpha(percent);
	}
		
	
}//MateHealthUpdate
