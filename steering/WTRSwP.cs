/*
 * Combines behaviors by priority. Start sorts them lowest priority first, and Calculate adds each
 * weighted force in that order to a running total whose length is capped at maxForce, stopping as
 * soon as no room is left.
 */
using UnityEngine;

public class WTRSwP : SteeringForceBase {

	public float maxForce = 250f;
	private Vector3 steeringForceAccumulator = Vector3.zero;

	private void ListBehaviors() {
		for(int i=0;i < behaviors.Count;i++)
			print( ((SteeringBase)behaviors[i]).GetName() + " (pri: "+((SteeringBase)behaviors[i]).GetPriority()+")" );
	}
	
	
	private void PrioritizeBehaviors() {
		behaviors.Sort();
	}
	
	void Start () {
		// base.Start must fill behaviors before they are sorted.
		base.Start();
		PrioritizeBehaviors();
	}
	
	
	/// <summary>
	/// Adds the whole force if it fits under maxForce, otherwise only its direction scaled to the
	/// room left; e.g. with a total of length 200, a force of 80 and maxForce 250, it adds 50.
	/// Returns false once the total is already full.
	/// </summary>
	private bool AccumulateForce(Vector3 forceToAdd) {
		float magSoFar = steeringForceAccumulator.magnitude;
		
		float remainingMag = (maxForce - magSoFar);
		if(remainingMag <= 0.0) return false;
		
		float toAdd = forceToAdd.magnitude;
		if(toAdd < remainingMag)
			steeringForceAccumulator += forceToAdd;
		else	// Not enough room left, add only as much as we can to maintain magnitude
			steeringForceAccumulator += (forceToAdd.normalized * remainingMag);
		
		return true;
	}
	
	public override Vector3 Calculate() {
		
		steeringForceAccumulator = Vector3.zero;
		Vector3 force;
		
		for(int i=0; i < behaviors.Count; i++) {
			SteeringBase cBehavior = (SteeringBase)behaviors[i];
			force = cBehavior.CalculateForce() * cBehavior.GetWeight();
			if(!AccumulateForce(force))
				return steeringForceAccumulator;

		}
		
		return steeringForceAccumulator;
	}
}
