using UnityEngine;

/// <summary>
/// A steered agent. Each frame it adds the force of the SteeringForceBase on its object to its
/// velocity, capped at maxSpeed, moves by that velocity and faces it.
/// </summary>
public class BoidBase : MonoBehaviour {

	public float enemyPanicDistance = 20f;
	public float maxSpeed = 5f;
	public Vector3 velocity = Vector3.zero;

	private SteeringForceBase steering;

	void Start() {
		steering = (SteeringForceBase)GetComponent(typeof(SteeringForceBase));
	}

	void Update() {
		if(!steering)
			return;
		velocity += steering.Calculate()*Time.deltaTime;
		if(velocity.magnitude > maxSpeed)
			velocity = velocity.normalized*maxSpeed;
		transform.position += velocity*Time.deltaTime;
		if(velocity != Vector3.zero)
			transform.rotation = Quaternion.LookRotation(velocity);
	}
}
