/*
 * Pushes away from each visible friend by a vector of length 1/distance and returns their sum;
 * e.g. a friend 2 units away adds 0.5 and one 0.5 units away adds 2. Returns zero with no flock.
 */
using UnityEngine;
using System.Collections;

public class SteeringSeparation : SteeringBase, IFlockMember {
	
	private FlockBase flock;
	private ArrayList visibleFriends;
	
	public override string GetName() {
		return "Separation";
	}

	public override void OnStart() {

	}
	public void SetFlock(FlockBase flock) {
		this.flock = flock;
	}
	public FlockBase GetFlock() {
		return flock;
	}

	// Local separation vector approach, could extend ArrayList quite a bit but leaving it promiscous for now
	public override Vector3 CalculateForce() {
		if(!flock)
			return Vector3.zero;
		
		Vector3 returnVector = Vector3.zero;
		
		visibleFriends = flock.VisibleFriends(boid);
		
		for(int i=0;i < visibleFriends.Count;i++) {
			BoidBase visibleFriend = (BoidBase)visibleFriends[i];
			if(visibleFriend != null && visibleFriend != this) {
				Vector3 fromFriend = transform.position - visibleFriend.transform.position;
				// normalized divided by magnitude gives direction over distance, so nearer friends
				// push harder.
				returnVector = returnVector + (fromFriend.normalized/fromFriend.magnitude);
			}
		}
		
		
		if(debug)
			Debug.DrawRay(transform.position,returnVector*steeringWeight,Color.black);
		return returnVector;
	}
}
