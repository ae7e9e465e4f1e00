using UnityEngine;

/// <summary>
/// A steering behaviour that needs its flock, handed to it by FlockBase at Start.
/// </summary>
public interface IFlockMember {
	void SetFlock(FlockBase flock);
	FlockBase GetFlock();
}
