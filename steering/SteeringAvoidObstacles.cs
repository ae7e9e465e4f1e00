/*
 * Keeps one grid of 20-unit cells over the active terrain, shared by all agents, that lists
 * obstacle points per cell: terrain trees, objects tagged "Obstacle", and contact points from
 * collisions with the outer fence. Capsule colliders exist only in cells where some agent
 * currently stands. UpdateColliders counts the users of each cell and builds or destroys colliders
 * as agents cross cell edges. Every 0.1 s, CalculateForce picks the nearest point ahead in the
 * agent's own cell and returns a flee force from it while it lies within 10 units. The static grid
 * is filled by the first agent's OnStart, so that must run before any CalculateForce.
 */
using UnityEngine;
using System.Collections;

public class SteeringAvoidObstacles : SteeringBase {
	/// <summary>
	/// Tree prototype indices whose instances are left out of the grid, so they get neither
	/// colliders nor avoidance.
	/// </summary>
	private static int[] ignoreTreeIndices = {3, 5};
	/// <summary>
	/// Obstacles farther than this many units are neither chosen nor kept as the one to avoid.
	/// </summary>
	private float forwardSensorRange = 10f;
	/// <summary>
	/// Length of the flee force returned while avoiding.
	/// </summary>
	public float maxSpeed = 1f;
	
	/// <summary>
	/// Terrain data read once by the first agent's OnStart; its size scales normalized tree
	/// positions into world units.
	/// </summary>
	private static TerrainData tdata;
	/// <summary>
	/// One grid cell. trees holds world positions of every obstacle point in the cell, whatever its
	/// source; colliders holds the GameObjects built from those points while the cell is in use;
	/// useCount is the number of agents whose last update placed them in the cell.
	/// </summary>
	private struct navCell {
		public ArrayList trees;
		public ArrayList colliders;
		public int useCount;
	}
	/// <summary>
	/// Static, so all agents share one grid and one set of colliders. Because navCell is a struct,
	/// fields are always written through navMesh[x,y] directly; assigning to a local copy would
	/// leave the grid unchanged.
	/// </summary>
	private static navCell[,] navMesh;
	/// <summary>
	/// Text built by the debug drawing in CalculateForce and shown by OnGUI.
	/// </summary>
	private string debugText;
	private bool debugNavMesh = false;
	/// <summary>
	/// Set when any agent adds a fence point; the next agent to run a full CalculateForce clears it
	/// after rerunning UpdateColliders for its own cell.
	/// </summary>
	private static bool navDirty = false;
	
	/// <summary>
	/// Fence contact points this agent recorded during its current fence contact; used only to keep
	/// new points spaced apart, and cleared when the contact ends.
	/// </summary>
	private ArrayList wallCache = new ArrayList();
	private float wallCacheSpacing = 1f;
	private int maxWallCache = 20;
	
	/// <summary>
	/// Obstacle point currently being avoided; Vector3.zero means none, the same value
	/// ClosestObstacleInFront returns when it finds nothing.
	/// </summary>
	private Vector3 currentObstacleToAvoid = new Vector3();
	
	public override string GetName() {
		return "AvoidObstacles";
	}

	/// <summary>
	/// Shows the debug text in a 100 by 256 box at the top left of the screen, only in the editor
	/// and only on objects whose name starts with "Wolf".
	/// </summary>
	private void OnGUI() {
		if(name.StartsWith("Wolf") && Application.isEditor) {
			Rect labelRect = new Rect(0,0,100,256);
			GUI.Label(labelRect,debugText);
		}
	}

	/// <summary>
	/// Returns false when p is within wallCacheSpacing (1 unit) of a point this agent cached or of
	/// any point already in cell n, so repeated contacts at the same spot add no new points.
	/// </summary>
	private bool CachePointClear(Vector3 p, Vector2 n) {
		for(int i=0;i < wallCache.Count;i++) {
			Vector3 offset = p - (Vector3)wallCache[i];
			if(offset.magnitude < wallCacheSpacing)
				return false;
		}
		
		ArrayList cellPoints = navMesh[(int)n.x,(int)n.y].trees;
		if(cellPoints != null) {
			for(int i=0;i < cellPoints.Count;i++)
				if((p - (Vector3)cellPoints[i]).magnitude < wallCacheSpacing) return false;
		}
		return true;
	}

	private void OnCollisionEnter(Collision coll) {
		// Only contacts with objects on the Obstacles layer whose parent is named "Outer fence 2k"
		// are recorded.
		if((LayerMask.LayerToName(coll.gameObject.layer) == "Obstacles") && (coll.transform.parent.name == "Outer fence 2k")) {
			for(int cIdx = 0;cIdx < coll.contacts.Length;cIdx++) {
				Vector2 nCoord = NavCoordFromWorldPosition(coll.contacts[cIdx].point);
			
				// Each contact point is moved 0.2 units against its contact normal and placed 0.5
				// below the agent's position; UpdateColliders later raises the capsule from that
				// height.
				Vector3 vToAdd = coll.contacts[cIdx].point - coll.contacts[cIdx].normal*0.2f;
				vToAdd.y = transform.position.y-0.5f;
				if(CachePointClear(vToAdd,nCoord)) {
					// Marks the grid as changed so colliders get rebuilt with the new point.
					navDirty = true;

					if(navMesh[(int)nCoord.x,(int)nCoord.y].trees == null)
						navMesh[(int)nCoord.x,(int)nCoord.y].trees = new ArrayList();
					navMesh[(int)nCoord.x,(int)nCoord.y].trees.Add(vToAdd);
				
					// wallCache stops growing once it holds more than maxWallCache points, but new
					// points still go into the grid.
					if(wallCache.Count <= maxWallCache) wallCache.Add(vToAdd);
				}
			}
		}
	}

	/// <summary>
	/// Same recording as OnCollisionEnter, repeated on every physics step the contact lasts, so
	/// points accumulate along the fence as the agent slides.
	/// </summary>
	private void OnCollisionStay(Collision coll) {
		if((LayerMask.LayerToName(coll.gameObject.layer) == "Obstacles") && (coll.transform.parent.name == "Outer fence 2k")) {
			for(int cIdx = 0;cIdx < coll.contacts.Length;cIdx++) {
				Vector2 nCoord = NavCoordFromWorldPosition(coll.contacts[cIdx].point);
			
				Vector3 vToAdd = coll.contacts[cIdx].point - coll.contacts[cIdx].normal*0.2f;
				vToAdd.y = transform.position.y-0.5f;
				if(CachePointClear(vToAdd,nCoord)) {
					navDirty = true;

					if(navMesh[(int)nCoord.x,(int)nCoord.y].trees == null)
						navMesh[(int)nCoord.x,(int)nCoord.y].trees = new ArrayList();
					navMesh[(int)nCoord.x,(int)nCoord.y].trees.Add(vToAdd);
				
					if(wallCache.Count <= maxWallCache) {
					wallCache.Add(vToAdd);
					
					}
				}
			}
		}
	}

	private void OnCollisionExit(Collision coll) {
		if((LayerMask.LayerToName(coll.gameObject.layer) == "Obstacles") && (coll.transform.parent.name == "Outer fence 2k")) {
			// Only the spacing cache is cleared; points already added to the grid stay there.
			wallCache.Clear();
		}
	}
	
	/// <summary>
	/// Tree positions are normalized to 0..1 of the terrain size; e.g. x 0.5 on a 500-unit terrain
	/// gives 0.5*500/20 = 12.5, truncated to column 12.
	/// </summary>
	private Vector2 NavCoordFromTerrainPosition(Vector3 tpos) {
		Vector2 ret = new Vector2((int)(tpos.x*tdata.size.x/cellSize),(int)(tpos.z*tdata.size.z/cellSize));
		return ret;
	}
	private Vector2 NavCoordFromWorldPosition(Vector3 wpos) {
		// Takes the terrain to sit at the world origin; one cell spans cellSize (20) world units.
		Vector2 ret = new Vector2((int)(wpos.x/cellSize),(int)(wpos.z/cellSize));
		return ret;
	}
	
	/// <summary>
	/// Scales a normalized terrain position to world units without adding the terrain's own
	/// position.
	/// </summary>
	private Vector3 TerrainToWorld(Vector3 tpos) {
		Vector3 ret = new Vector3(tpos.x*tdata.size.x,tpos.y*tdata.size.y,tpos.z*tdata.size.z);
		return ret;
	}
	
	/// <summary>
	/// Cell edge length in world units.
	/// </summary>
	private int cellSize = 20;
	
	/*
	Global Start
	*/
	public override void OnStart() {
		// Nav Cache
		if(navMesh == null) {
			// Only the first agent to start builds the grid; later agents find navMesh already set
			// and skip this block.
			tdata = Terrain.activeTerrain.terrainData;
			TreeInstance[] ti = tdata.treeInstances;

			// One more cell than size/cellSize on each axis; e.g. a 500-unit side gives 26 cells,
			// so a point exactly on the far edge, at 500/20 = 25, still has a cell.
			navMesh = new navCell[(int)(tdata.size.x/cellSize+1),(int)(tdata.size.z/cellSize+1)];
				
			// Get any legacy navigable obstacles placed as gameobjects in the scene
			GameObject[] sceneObstacles = GameObject.FindGameObjectsWithTag("Obstacle");
			
			if(debugNavMesh) {
				print("Found "+sceneObstacles.Length+" generic obstacles for navmesh");
				print("Terrain size: "+tdata.size);
				print("Navmesh size: "+navMesh.GetLength(0)+", "+navMesh.GetLength(1));
			}
			
			// Handle any terrain trees, skipping ignored prototypes
			for(int i = 0;i < ti.Length;i++) {
				TreeInstance t = ti[i];
				bool include = true;
				for(int j=0;j < ignoreTreeIndices.Length;j++)
					if(t.prototypeIndex == ignoreTreeIndices[j]) include = false;
					
				if(include) {
					Vector2 nCoord = (NavCoordFromTerrainPosition(t.position));
					
					if(navMesh[(int)nCoord.x,(int)nCoord.y].trees == null)
						navMesh[(int)nCoord.x,(int)nCoord.y].trees = new ArrayList();
					
					navMesh[(int)nCoord.x,(int)nCoord.y].trees.Add(TerrainToWorld(t.position));
					navMesh[(int)nCoord.x,(int)nCoord.y].useCount = 0;
				}			
			}

			// Add any game object Tag "Obstacle" obstacles to NavMesh
			for(int i=0;i < sceneObstacles.Length;i++) {
				GameObject ob = sceneObstacles[i];
				// Tagged objects use their world position directly, with no terrain scaling.
				Vector2 nCoord = (NavCoordFromWorldPosition(ob.transform.position));
				
				if(navMesh[(int)nCoord.x,(int)nCoord.y].trees == null)
					navMesh[(int)nCoord.x,(int)nCoord.y].trees = new ArrayList();
				
				navMesh[(int)nCoord.x,(int)nCoord.y].trees.Add(ob.transform.position);
				navMesh[(int)nCoord.x,(int)nCoord.y].useCount = 0;
			}
		}
	}

	private Rect NavBoundsFromWorldPosition(Vector3 wpos) {
		Vector2 nCoord = NavCoordFromWorldPosition(wpos);
		Rect ret = new Rect(nCoord.x*cellSize,nCoord.y*cellSize,cellSize,cellSize);
		return ret;
	}
	
	private Rect NavBoundsFromNavPosition(Vector2 npos) {
		Rect ret = new Rect(npos.x*cellSize,npos.y*cellSize,cellSize,cellSize);
		return ret;
	}

	/// <summary>
	/// True when t lies strictly within 90 degrees of the agent's forward direction; a point
	/// exactly to the side counts as not in front.
	/// </summary>
	public bool TargetInFront(Vector3 t) {
		Vector3 toTarget = t - transform.position;
		if(Vector3.Dot(transform.TransformDirection(Vector3.forward),toTarget) > 0f) 
			return true;
		return false;
	}
	
	/// <summary>
	/// Releases this agent's hold on its last cell, but only when that cell has colliders; the last
	/// user's release destroys them.
	/// </summary>
	private void Death() {
		UpdateColliders(new Vector2(-1,-1),lastNavCoord);
	}

	/// <summary>
	/// Positions before the grid's near edges or beyond its far edges have no cell.
	/// </summary>
	private static bool InGrid(Vector2 n) {
		return n.x >= 0 && n.y >= 0 && (int)n.x < navMesh.GetLength(0) && (int)n.y < navMesh.GetLength(1);
	}

	/// <summary>
	/// Returns the nearest point that is in front and nearer than 999 units, or Vector3.zero when
	/// no point qualifies.
	/// </summary>
	private Vector3 ClosestObstacleInFront(ArrayList trees) {
		Vector3 closestObstacle = Vector3.zero;
		float closestDistanceToObstacle = 999f;
		for(int i=0;i < trees.Count;i++) {
			Vector3 currentTreeOrRock = (Vector3)trees[i];
			float distanceToCurrentTreeOrRock = (transform.position-currentTreeOrRock).magnitude;
			if(distanceToCurrentTreeOrRock < closestDistanceToObstacle && TargetInFront(currentTreeOrRock)) {
				closestDistanceToObstacle = distanceToCurrentTreeOrRock;
				closestObstacle = currentTreeOrRock;
			}
		}
		
		return closestObstacle;
	}
	private float DistanceTo(Vector3 pos, Vector3 targ) {
		return (pos-targ).magnitude;
	}
	
	/// <summary>
	/// Reference counting: a cell's colliders are made when its count reaches 1 and destroyed when
	/// it drops to 0. When enterCoord and leaveCoord are the same cell, the two steps cancel unless
	/// this agent is the only user, in which case colliders are rebuilt with any new points.
	/// </summary>
	private static void UpdateColliders(Vector2 enterCoord, Vector2 leaveCoord) {
		// Destroy last cell, in this case our actual position becomes dead
		ArrayList removeList = InGrid(leaveCoord) ? navMesh[(int)leaveCoord.x,(int)leaveCoord.y].colliders : null;
		ArrayList addList = InGrid(enterCoord) ? navMesh[(int)enterCoord.x,(int)enterCoord.y].trees : null;
		// The count drops only when the cell being left has colliders and rises only when the cell
		// being entered has points, so cells with no obstacle points keep a count of 0.
		if(removeList != null) {
			navMesh[(int)leaveCoord.x,(int)leaveCoord.y].useCount--;
			// Clamped so the count never goes below 0.
			if(navMesh[(int)leaveCoord.x,(int)leaveCoord.y].useCount < 0) 
				navMesh[(int)leaveCoord.x,(int)leaveCoord.y].useCount = 0;
				
			if(navMesh[(int)leaveCoord.x,(int)leaveCoord.y].useCount == 0) {
				for(int i=0;i < removeList.Count;i++) {
					if(removeList[i] != null)
						GameObject.Destroy((GameObject)removeList[i]);
				}
				// Clearing the list lets the next entering agent build fresh colliders from the
				// current points.
				navMesh[(int)leaveCoord.x,(int)leaveCoord.y].colliders = null;
			}
		}
		
		if(addList != null) {
			navMesh[(int)enterCoord.x,(int)enterCoord.y].useCount++;
			// Only the first user builds colliders; later users just raise the count.
			if(navMesh[(int)enterCoord.x,(int)enterCoord.y].useCount == 1) {
				for(int i=0;i < addList.Count;i++) {
					GameObject newCollider = new GameObject();
					newCollider.AddComponent("CapsuleCollider");
					newCollider.transform.position = (Vector3)addList[i];
					newCollider.name = "Treecollider";
					((CapsuleCollider)newCollider.collider).direction = 1; // Y-axis
					((CapsuleCollider)newCollider.collider).height = 10;
					((CapsuleCollider)newCollider.collider).radius = 0.3f;
					// Raised 3 units; with height 10 along Y, the capsule spans from 2 below the
					// stored point to 8 above it.
					newCollider.transform.position = new Vector3(newCollider.transform.position.x,newCollider.transform.position.y+3f,newCollider.transform.position.z); // offset 
					
					if(navMesh[(int)enterCoord.x,(int)enterCoord.y].colliders == null)
						navMesh[(int)enterCoord.x,(int)enterCoord.y].colliders = new ArrayList();
						
					navMesh[(int)enterCoord.x,(int)enterCoord.y].colliders.Add(newCollider);
				}
			}
		}
	}
	
	// Starts outside the grid, so an agent's first update releases no cell.
	private Vector2 lastNavCoord = new Vector2(-1,-1);
	/// <summary>
	/// Seconds left until the next full recompute.
	/// </summary>
	private float timeUntilUpdate = 0f;
	private float updateInterval = 0.1f;
	private Vector3 lastForce = Vector3.zero;
	
	/*
	Agent Loop - Per Behavior CalculateForce
	*/
	public override Vector3 CalculateForce() {
		// Recomputes at most every updateInterval (0.1 s); between runs the last force is
		// returned.
		if((timeUntilUpdate -= Time.deltaTime) > 0) return lastForce;
		Vector3 returnVector = Vector3.zero;
				
		Vector2 navCoord = NavCoordFromWorldPosition(transform.position);
		// Runs on a change of cell or after new fence points. navDirty is cleared for every agent
		// by whichever agent runs this first.
		if(navCoord != lastNavCoord || navDirty) {
			UpdateColliders(navCoord,lastNavCoord);
			navDirty = false;
		}
		int treeCount = 0;
		// A treeCount of -1 marks a position outside the grid.
		if(InGrid(navCoord) && navMesh[(int)navCoord.x,(int)navCoord.y].trees != null) {
			treeCount = navMesh[(int)navCoord.x,(int)navCoord.y].trees.Count;
		} else if(!InGrid(navCoord)) {
			// Outside navigable bounds
			treeCount = -1;
		}
		Vector3 vObstacle = Vector3.zero;
		// Only points in the agent's own cell are searched, so an obstacle just across a cell edge
		// is not seen until the agent enters that cell.
		if(treeCount > 0)
			vObstacle = ClosestObstacleInFront(navMesh[(int)navCoord.x,(int)navCoord.y].trees);


		// While currentObstacleToAvoid is zero, this is the distance to the world origin; it only
		// matters once an obstacle is set below.
		float distToObstacle = DistanceTo(transform.position,currentObstacleToAvoid);
		// An obstacle that is now behind the agent or beyond 10 units is dropped.
		if((!TargetInFront(currentObstacleToAvoid)) || (distToObstacle > forwardSensorRange)) {
			currentObstacleToAvoid = Vector3.zero;
		}
		// A newly found point replaces the current one only if none is set or the new one is
		// nearer; e.g. with the current one 8 units away, a new one at 5 replaces it and one at 9
		// does not.
		if(vObstacle != Vector3.zero) {
			// Handle case where we have no current target, free to clobber it
			if(currentObstacleToAvoid == Vector3.zero || (DistanceTo(transform.position,vObstacle) < distToObstacle)) {
				currentObstacleToAvoid  = vObstacle;
				distToObstacle = DistanceTo(transform.position,currentObstacleToAvoid);
			}
		}
		
		// We are now in the front of an obstacle
		if(currentObstacleToAvoid != Vector3.zero	&&	distToObstacle < forwardSensorRange) {
			// Flee gives a vector of length maxSpeed pointing from the obstacle to the agent, the
			// same at 2 units as at 9.
			returnVector = SteeringFlee.Flee(currentObstacleToAvoid,transform,maxSpeed);
		}
			
		/*
		Draw navmesh cells
		*/
		if(debugNavMesh) {
			// Outlines the agent's cell at the agent's own height.
			Rect myNavBounds = NavBoundsFromNavPosition(navCoord);
			float curheight = transform.position.y;
			Debug.DrawLine(new Vector3(myNavBounds.x,curheight,myNavBounds.y), new Vector3(myNavBounds.x+myNavBounds.width,curheight,myNavBounds.y));
			Debug.DrawLine(new Vector3(myNavBounds.x+myNavBounds.width,curheight,myNavBounds.y), new Vector3(myNavBounds.x + myNavBounds.width,curheight,myNavBounds.y+myNavBounds.height));
			Debug.DrawLine(new Vector3(myNavBounds.x+myNavBounds.width,curheight,myNavBounds.y+myNavBounds.height), new Vector3(myNavBounds.x,curheight,myNavBounds.y + myNavBounds.height));
			Debug.DrawLine(new Vector3(myNavBounds.x,curheight,myNavBounds.y+myNavBounds.height), new Vector3(myNavBounds.x,curheight,myNavBounds.y));
			
			debugText = "Mx: "+(int)navCoord.x+", My: "+(int)navCoord.y+"  Trees in cell: "+treeCount+", divisions: "+cellSize+" closest: "+(int)distToObstacle;
		
			if(currentObstacleToAvoid != Vector3.zero && distToObstacle < forwardSensorRange)
				Debug.DrawLine(transform.position,currentObstacleToAvoid,Color.red);
		}
		
		// Stores the result and the cell, so the next 0.1 s of calls return this force and the
		// next change of cell is detected.
		timeUntilUpdate = updateInterval;
		lastForce = returnVector;
		lastNavCoord = navCoord;
		return returnVector;
	}
}
