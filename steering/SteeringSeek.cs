/*
 * Steers toward target. SEEK, the default since behavior starts at 0, moves at full maxSpeed;
 * ARRIVE slows near the target and stops inside arriveDistance. With no target it returns zero.
 */
using UnityEngine;

public class SteeringSeek : SteeringBase, IFlockTarget {
	
	public Transform target;
	private SeekBehavior behavior;
	
	public float maxSpeed = 1f;
	
	private float arriveDistance = 1f;	// should be set to > eq to spread radius
	private float slowDistance = 15f;		// should be set to > eq to vel/s(steeringForceBase)?
	
	public override string GetName() {
		return "Seek";
	}

	public override void OnStart() {

	}
	public void SetTarget(Transform target) {
		this.target = target;
	}
	public Transform GetTarget() {
		return target;
	}
	public void SetBehavior(SeekBehavior beh) {
		behavior = beh;
	}
	
	public static Vector3 Seek(Vector3 seekPosition, Transform me, float maxSpeed) {
		Vector3 desiredVelocity = (seekPosition-me.position).normalized * maxSpeed;
		return desiredVelocity;		
	}
	
	/// <summary>
	/// Returns zero inside arriveDistance, full maxSpeed beyond slowDistance and a linear speed in
	/// between, always scaled by 0.07; e.g. maxSpeed 1 at 7.5 of 15 units gives speed 0.5, returned
	/// as a vector of length 0.035.
	/// </summary>
	public static Vector3 Arrive(Transform seekTarget, BoidBase me, float maxSpeed, float arriveDistance, float slowDistance) {
		Vector3 desiredVelocity = Vector3.zero;
		
		Vector3 toTarget = seekTarget.position - me.transform.position;
		
		float dist = toTarget.magnitude;
		float speed = 1f;
		
		if(dist < arriveDistance)
			return Vector3.zero;
		
		if(dist > slowDistance) {
			Debug.DrawRay(me.transform.position,Vector3.up*10f,Color.red);
			speed = maxSpeed;
		}
		else {
			speed = maxSpeed * dist/slowDistance;
			Debug.DrawRay(me.transform.position,Vector3.up*speed,Color.yellow);
		}
		
		Vector3 intentionVector = toTarget;
		intentionVector = intentionVector.normalized * speed;
		desiredVelocity = intentionVector;
		desiredVelocity*=0.07f;
		
		return desiredVelocity;
	}

	public override Vector3 CalculateForce() {
		Vector3 returnVector = Vector3.zero;
		if(!target)	
			return returnVector;
		
		switch(behavior) {
			case SeekBehavior.SEEK:
				returnVector = Seek(target.position, transform, maxSpeed);
				break;
			case SeekBehavior.ARRIVE:
				// Arrive reads the transform of the BoidBase cached by SteeringBase.Start.
				returnVector = Arrive(target, boid, maxSpeed, arriveDistance, slowDistance);
				break;
		}
		
		if(debug)
			Debug.DrawRay(transform.position,returnVector,Color.blue);
			
		return returnVector;
	}
}
