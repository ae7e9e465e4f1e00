/*
 * Steers directly away from fleeTarget at maxSpeed. The static Flee is also used by
 * SteeringAvoidObstacles and always returns a vector of length maxSpeed, whatever the distance.
 */
using UnityEngine;

public class SteeringFlee : SteeringBase, IFlockTarget {
	
	public Transform fleeTarget;
	public float maxSpeed;
	
	public override string GetName() {
		return "Flee";
	}

	public override void OnStart() {

	}
	public void SetTarget(Transform target) {
		fleeTarget = target;
	}
	public Transform GetTarget() {
		return fleeTarget;
	}
	
	public static Vector3 Flee(Vector3 fleeTarget, Transform me, float maxSpeed) {
		Vector3 desiredVelocity = (me.position-fleeTarget).normalized * maxSpeed;
		Debug.DrawRay(me.position,desiredVelocity,Color.yellow);
		return desiredVelocity;
	}

	public override Vector3 CalculateForce() {
		if(!fleeTarget)	
			return Vector3.zero;
		return Flee(fleeTarget.position,transform,maxSpeed);
	}
	
}
