/*
 * Returns a direction that changes every wanderUpdateInterval seconds to the current forward
 * turned by a random angle within ±45° about the up axis, plus random tilts about X and Z when not
 * constrained to the ground. Between changes the same vector is returned, with unit length because
 * forward has unit length.
 */
using UnityEngine;

public class SteeringWander : SteeringBase {
	
	private float lastWanderTime = 0;
	private Vector3 wanderVector = Vector3.zero;
	public float wanderUpdateInterval = 1f;
	public bool constrainToGround = true;
	
	public override string GetName() {
		return "Wander";
	}

	public override void OnStart() {

	}

	public override Vector3 CalculateForce() {
		float wanderRange = 45f;
		if(Time.time - lastWanderTime > wanderUpdateInterval) {
			if(debug)
				print("Update wander vector");
			wanderVector = Quaternion.AngleAxis(Random.Range(-wanderRange,wanderRange),Vector3.up) * transform.forward;
			if(!constrainToGround) {
				wanderVector = Quaternion.AngleAxis(Random.Range(-wanderRange,wanderRange),Vector3.right) * wanderVector;
				wanderVector = Quaternion.AngleAxis(Random.Range(-wanderRange,wanderRange),Vector3.forward) * wanderVector;
			}
			lastWanderTime = Time.time;
		}
		if(debug)
			Debug.DrawRay(transform.position,wanderVector*steeringWeight,Color.blue);
			
		return wanderVector;
	}
}
