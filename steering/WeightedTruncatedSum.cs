/*
 * Adds the weighted force of every enabled behavior, then shortens the sum to maxForce if it is
 * longer; e.g. a sum of length 300 becomes 250 in the same direction.
 */
using UnityEngine;

public class WeightedTruncatedSum : SteeringForceBase {
	
	public float maxForce = 250f;

	public override Vector3 Calculate() {
		Vector3 force = Vector3.zero;
		for(int i=0;i < behaviors.Count;i++) {
			SteeringBase cBehavior = (SteeringBase)behaviors[i];
			if(!cBehavior.enabled)
				continue;
			force += cBehavior.CalculateForce()*cBehavior.GetWeight();
		}
		if(force.magnitude > maxForce)
			force = force.normalized * maxForce;
		return force;
	}
	
}
