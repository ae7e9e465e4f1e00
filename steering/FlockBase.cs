using UnityEngine;
using System.Collections;

/// <summary>
/// Its transform is the flock centre. At Start it takes the boids under it as members and hands
/// itself to their IFlockMember behaviours.
/// </summary>
public class FlockBase : MonoBehaviour {

	public float viewDistance = 10f;

	private ArrayList members = new ArrayList();

	void Start() {
		Component[] boids = GetComponentsInChildren(typeof(BoidBase));
		for(int i=0;i < boids.Length;i++) {
			members.Add(boids[i]);
			Component[] flockMembers = boids[i].GetComponents(typeof(IFlockMember));
			for(int j=0;j < flockMembers.Length;j++)
				((IFlockMember)flockMembers[j]).SetFlock(this);
		}
	}

	/// <summary>
	/// The other members within viewDistance of boid.
	/// </summary>
	public ArrayList VisibleFriends(BoidBase boid) {
		ArrayList friends = new ArrayList();
		for(int i=0;i < members.Count;i++) {
			BoidBase friend = (BoidBase)members[i];
			if(friend && friend != boid && (friend.transform.position-boid.transform.position).magnitude < viewDistance)
				friends.Add(friend);
		}
		return friends;
	}
}
