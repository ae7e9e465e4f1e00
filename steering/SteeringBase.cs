/*
 * Base for every steering behavior. Start caches the BoidBase on the same GameObject into boid,
 * then calls the subclass's OnStart, so boid is already set when OnStart runs.
 */
using UnityEngine;

public abstract class SteeringBase : MonoBehaviour, System.IComparable {

	protected int priority = 0;
	protected float steeringWeight = 1f;

	protected BoidBase boid;
	
	public bool debug = false;
	
	void Start() {
		boid = (BoidBase)GetComponent(typeof(BoidBase));
		OnStart();
	}
	
	public abstract Vector3 CalculateForce();
	public abstract string GetName();
	public abstract void OnStart();
	
	/// <summary>
	/// Sorting an ArrayList of behaviors with this comparison puts the lowest priority first.
	/// </summary>
	public int CompareTo(System.Object x) {
		SteeringBase other = (SteeringBase)x;
		if(priority > other.priority) return 1;
		if(priority < other.priority) return -1;
		return 0;
	}
	
	public int GetPriority() {
		return priority;
	}
	public void SetPriority(int priority) {
		this.priority = priority;
	}

	public float GetWeight() {
		return steeringWeight;
	}
	public void SetWeight(float weight) {
		steeringWeight = weight;
	}

}
