/*
 * Flees from scene objects of the creature types ticked in enemyTypes. The enemy list is rebuilt
 * at start and about every 3 s. Each CalculateForce checks every listed enemy against
 * boid.enemyPanicDistance, sends OnEnemyDetected to this GameObject, and grows a flee vector that
 * is kept and returned on every call until no enemy is in range.
 */
using UnityEngine;
using System.Collections;

public class SteeringFleeEnemies : SteeringBase, IFlockTarget, IFlockMember {
	/// <summary>
	/// Checkboxes shown in the inspector; each true field adds every scene object with that
	/// component to the enemy list.
	/// </summary>
	[System.Serializable]
	public class EnemyTypes {
		public bool WolfFSM;
		public bool CoyoteFSM;
		public bool ElkFSM;
		public bool HareFSM;
		public bool GrizzlyFSM;
	};
	
	
	public EnemyTypes enemyTypes = new EnemyTypes();
	
	public FlockBase flock;
	private Transform enemy;
	private bool enemySighted;
	
	public float maxSpeed = 1f;
	
	private Vector3 currentFleeVector = Vector3.zero;
	/// <summary>
	/// Minimum seconds between additions to the flee vector.
	/// </summary>
	private float updateFleeInterval = 0.5f;
	
	private float updateCounter;

	private float updateInterval = 3f;
	/// <summary>
	/// Transforms found by the last UpdateEnemies; entries for destroyed objects test false and are
	/// skipped.
	/// </summary>
	private ArrayList enemies;
		
	private float nextUpdateTime;
	private float nextEnemyReminderAt;
	
	public override void OnStart() {
		UpdateEnemies();
	}

	/// <summary>
	/// Rebuilds the list from scratch, so new enemies appear and removed ones drop out at the next
	/// rescan.
	/// </summary>
	public void UpdateEnemies() {
		enemies = new ArrayList();
		
		Object[] thisScenesEnemies;
		
		if(enemyTypes.WolfFSM) {
			thisScenesEnemies = Object.FindObjectsOfType(typeof(WolfFSM));
			for(int i=0;i < thisScenesEnemies.Length;i++)
				enemies.Add( ((WolfFSM)thisScenesEnemies[i]).transform );
		}
		if(enemyTypes.CoyoteFSM) {
			thisScenesEnemies = Object.FindObjectsOfType(typeof(CoyoteFSM));
			for(int i=0;i < thisScenesEnemies.Length;i++)
				enemies.Add( ((CoyoteFSM)thisScenesEnemies[i]).transform );
		}
		if(enemyTypes.ElkFSM) {
			thisScenesEnemies = Object.FindObjectsOfType(typeof(ElkFSM));
			for(int i=0;i < thisScenesEnemies.Length;i++)
				enemies.Add( ((ElkFSM)thisScenesEnemies[i]).transform );
		}
		if(enemyTypes.HareFSM) {
			thisScenesEnemies = Object.FindObjectsOfType(typeof(HareFSM));
			for(int i=0;i < thisScenesEnemies.Length;i++)
				enemies.Add( ((HareFSM)thisScenesEnemies[i]).transform );
		}
		if(enemyTypes.GrizzlyFSM) {
			thisScenesEnemies = Object.FindObjectsOfType(typeof(GrizzlyFSM));
			for(int i=0;i < thisScenesEnemies.Length;i++)
				enemies.Add( ((GrizzlyFSM)thisScenesEnemies[i]).transform );
		}		
	}
	
	public override string GetName() {
		return "FleeEnemies";
	}

	public void SetTarget(Transform target) {
		enemy = target;
	}
	public Transform GetTarget() {
		return enemy;
	}
	
	public void SetFlock(FlockBase flock) {
		this.flock = flock;
	}
	public FlockBase GetFlock() {
		return flock;
	}

	public override Vector3 CalculateForce() {
		// updateCounter adds up frame times; once it passes 3 s, the list is rescanned and the
		// counter restarts at 0.
		if(updateCounter > updateInterval) {
			UpdateEnemies();
			updateCounter = 0;
		} else {
			updateCounter += Time.deltaTime;
		}
		
		bool fleeing = false;	// anything end up needing flee vector, if not, clear vector
		for(int i=0;i < enemies.Count;i++) {
			// The enemy field doubles as the loop variable, so after a call GetTarget returns the
			// last list entry.
			enemy = (Transform)enemies[i];
			if(!enemy) 
				continue;
			Vector3 distanceToEnemy = enemy.position - transform.position;
			if(distanceToEnemy.magnitude < boid.enemyPanicDistance) {
				fleeing = true;
				// Sends the message on first sighting and then at most once every 2 s while an
				// enemy stays in range.
				if( !enemySighted || (nextEnemyReminderAt < Time.time) ) {
					SendMessage("OnEnemyDetected",enemy);
					enemySighted = true;
					nextEnemyReminderAt = Time.time + 2f;
				}
				
				// nextUpdateTime is shared by all enemies, so one push is added per 0.5 s window.
				// The vector is never reset while fleeing: after three pushes straight away from
				// one enemy, its length is 3 × maxSpeed.
				if(Time.time > nextUpdateTime) {
					currentFleeVector = currentFleeVector + ((transform.position - enemy.position).normalized*maxSpeed);
					nextUpdateTime = Time.time + updateFleeInterval;
				}
			}
		}
		// Clearing as soon as no enemy is in range lets the next sighting send a message at once.
		if(enemySighted && !fleeing) {
			enemySighted = false;
			currentFleeVector = Vector3.zero;
		}
		if(debug)
			Debug.DrawRay(transform.position,currentFleeVector*steeringWeight,Color.red);
		return currentFleeVector;
	}
}
