/*
 * Steers at maxSpeed toward either the flock's transform or, by default, the average position of
 * the friends the flock reports as visible to this boid; with no flock it returns zero.
 */
using UnityEngine;
using System.Collections;

public class SteeringCohesion : SteeringBase, IFlockMember {
	
	private FlockBase flock;
	private ArrayList visibleFriends;
	
	public bool cohesionTargetsFlockCenter = false;

	public float maxSpeed = 1f;

	public override string GetName() {
		return "Cohesion";
	}

	public override void OnStart() {

	}
	public void SetFlock(FlockBase flock) {
		this.flock = flock;
	}
	public FlockBase GetFlock() {
		return flock;
	}

	// Local cohesion vector approach
	public override Vector3 CalculateForce() {
		if(!flock)
			return Vector3.zero;
		
		Vector3 returnVector = Vector3.zero;
		
		// New concept, cohesion can be local like cluster instead of everyone toward center
		if(cohesionTargetsFlockCenter) {
			returnVector = SteeringSeek.Seek(flock.transform.position,transform,maxSpeed);
		
		} else {
		
			visibleFriends = flock.VisibleFriends(boid);
			
			// Safety check
			int validFriends = 0;
			for(int i = 0; i < visibleFriends.Count; i++) {
				if(visibleFriends[i] != null)
					validFriends++;
			}
			
			// When every entry is null or the list is empty, the boid seeks the flock's position
			// instead.
			if(validFriends != 0) {
				Vector3 avgFriendPos = Vector3.zero;
				for(int i=0;i < visibleFriends.Count;i++) {
					if(visibleFriends[i] != null && (BoidBase)(visibleFriends[i]) != null) {
						avgFriendPos = avgFriendPos + ((BoidBase)(visibleFriends[i])).transform.position;
					}
				}
				// E.g. friends at (0,0,0) and (4,0,2) average to (2,0,1).
				avgFriendPos /= validFriends; // avg them
				
				returnVector = SteeringSeek.Seek(avgFriendPos,transform,maxSpeed);
			}
			else {
				returnVector = SteeringSeek.Seek(flock.transform.position,transform,maxSpeed);
			}
		}
		
		if(debug)
			Debug.DrawRay(transform.position,returnVector*steeringWeight,Color.yellow);
		return returnVector;
	}
	

}
