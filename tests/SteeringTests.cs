/*
 * Tests each steering behaviour and the combiners that sum them. Agents come from World.Agent with
 * the listed behaviour types and targets from World.Point, and forces are read by calling
 * CalculateForce or Calculate directly once a frame has run. Combiners add behaviour forces by
 * weight or priority and cap the total at maxForce, and BoidBase turns the result into a velocity
 * capped at maxSpeed.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class SteeringTests
{
	[Fact]
	public void HerdMovesTogetherTowardItsTarget()
	{
		World.Empty();
		var herd = new GameObject("Herd").AddComponent<FlockBase>();
		var target = World.Point(new Vector3(0, 0, 100));
		var elk = new[] { -2, 0, 2 }.Select(x =>
		{
			var g = World.Agent("Elk", new Vector3(x, 0, 0), typeof(SteeringSeek), typeof(SteeringCohesion), typeof(SteeringSeparation), typeof(WTRSwP));
			g.transform.parent = herd.transform;
			g.GetComponent<SteeringSeek>().SetTarget(target);
			return g;
		}).ToList();
		// 300 frames is about six seconds; each elk must have moved between 5 and 100 along z
		// while keeping its speed at or under 5.
		Engine.Frames(300);
		foreach (var g in elk)
		{
			Assert.InRange(g.transform.position.z, 5f, 100f);
			Assert.True(g.GetComponent<BoidBase>().velocity.magnitude <= 5.0001f);
		}
	}

	[Fact]
	public void SeekRunsAtMaxSpeedAndArriveSlowsThenStops()
	{
		World.Empty();
		var seek = World.Agent("Seeker", Vector3.zero, typeof(SteeringSeek)).GetComponent<SteeringSeek>();
		seek.maxSpeed = 2;
		var target = World.Point(new Vector3(0, 0, 30));
		Engine.Frames(1);
		// Without a target, seek returns zero.
		Assert.Equal(Vector3.zero, seek.CalculateForce());
		seek.SetTarget(target);
		// Seek pulls toward the target at maxSpeed, giving (0,0,2).
		World.Near(new Vector3(0, 0, 2), seek.CalculateForce());
		seek.SetBehavior(SeekBehavior.ARRIVE);
		// Arrive scales the pull down: at distance 30 it is 2 × 0.07 along z, at 7.5 it halves to
		// 1 × 0.07, and at 0.5 it is zero.
		World.Near(new Vector3(0, 0, 2 * 0.07f), seek.CalculateForce());
		target.position = new Vector3(0, 0, 7.5f);
		World.Near(new Vector3(0, 0, 1 * 0.07f), seek.CalculateForce());
		target.position = new Vector3(0, 0, 0.5f);
		Assert.Equal(Vector3.zero, seek.CalculateForce());
	}

	[Fact]
	public void FleeRunsAwayAtMaxSpeed()
	{
		World.Empty();
		var flee = World.Agent("Prey", Vector3.zero, typeof(SteeringFlee)).GetComponent<SteeringFlee>();
		flee.maxSpeed = 3;
		Engine.Frames(1);
		Assert.Equal(Vector3.zero, flee.CalculateForce());
		flee.SetTarget(World.Point(new Vector3(4, 0, 0)));
		// The target sits at x 4, so flee pushes at maxSpeed 3 along −x.
		World.Near(new Vector3(-3, 0, 0), flee.CalculateForce());
	}

	[Fact]
	public void CohesionSeeksVisibleFriendsOrTheFlockCentre()
	{
		World.Empty();
		var flock = new GameObject("Flock").AddComponent<FlockBase>();
		flock.transform.position = new Vector3(0, 0, -50);
		GameObject Member(Vector3 p)
		{
			var g = World.Agent("Member", p, typeof(SteeringCohesion));
			g.transform.parent = flock.transform;
			return g;
		}
		// The friends at (4,0,0) and (0,0,8) average to (2,0,4), whose direction is (0.4472, 0,
		// 0.8944).
		var cohesion = Member(Vector3.zero).GetComponent<SteeringCohesion>();
		Member(new Vector3(4, 0, 0));
		var far = Member(new Vector3(0, 0, 8));
		Engine.Frames(1);
		Assert.Same(flock, cohesion.GetFlock());
		World.Near(new Vector3(0.4472f, 0, 0.8944f), cohesion.CalculateForce());
		// At z 30 the far member is out of view, leaving (4,0,0) and the direction +x.
		far.transform.position = new Vector3(0, 0, 30);
		World.Near(new Vector3(1, 0, 0), cohesion.CalculateForce());
		// With view distance 1 no friend is visible, so cohesion heads for the flock centre at z
		// −50, giving −z.
		flock.viewDistance = 1;
		World.Near(new Vector3(0, 0, -1), cohesion.CalculateForce());
		flock.viewDistance = 10;
		// With this flag the centre is chosen even when friends are visible.
		cohesion.cohesionTargetsFlockCenter = true;
		World.Near(new Vector3(0, 0, -1), cohesion.CalculateForce());
	}

	[Fact]
	public void SeparationPushesOneOverDistanceFromEachVisibleFriend()
	{
		World.Empty();
		var flock = new GameObject("Flock").AddComponent<FlockBase>();
		var separation = World.Agent("Member", Vector3.zero, typeof(SteeringSeparation)).GetComponent<SteeringSeparation>();
		separation.transform.parent = flock.transform;
		// These plain agents need only be flock members to be seen.
		World.Agent("Left", new Vector3(-2, 0, 0)).transform.parent = flock.transform;
		World.Agent("Front", new Vector3(0, 0, 0.5f)).transform.parent = flock.transform;
		World.Agent("Far", new Vector3(50, 0, 0)).transform.parent = flock.transform;
		Engine.Frames(1);
		// Left, at distance 2, pushes +x by 1/2; Front, at 0.5, pushes −z by 1/0.5 = 2; Far, at
		// 50, is unseen. The sum is (0.5, 0, −2).
		World.Near(new Vector3(0.5f, 0, -2), separation.CalculateForce());
	}

	[Fact]
	public void WanderHoldsAHeadingWithin45DegreesOfForward()
	{
		World.Empty();
		// A fixed seed makes the wander headings repeatable.
		UnityEngine.Random.seed = 7;
		var wander = World.Agent("Wanderer", Vector3.zero, typeof(SteeringWander)).GetComponent<SteeringWander>();
		// Turned 90 degrees, the agent faces +x, so a dot product of at least 0.7071, the cosine
		// of 45 degrees, keeps the heading within 45 degrees of forward.
		wander.transform.rotation = Quaternion.Euler(0, 90, 0);
		Engine.Frames(60);
		var heading = wander.CalculateForce();
		Assert.InRange(Vector3.Dot(heading, Vector3.right), 0.7071f, 1.0001f);
		Assert.Equal(0f, heading.y);
		Engine.Frames(10);
		// The heading holds for 10 more frames and has changed 60 frames after that.
		Assert.Equal(heading, wander.CalculateForce());
		Engine.Frames(60);
		Assert.NotEqual(heading, wander.CalculateForce());
	}

	[Fact]
	public void FleeEnemiesFleesTickedTypesInsidePanicDistance()
	{
		World.Empty();
		var wolf = new GameObject("Wolf");
		wolf.AddComponent<WolfFSM>();
		wolf.transform.position = new Vector3(0, 0, 40);
		// The coyote is closer, but its type is not ticked, so it is ignored.
		new GameObject("Coyote").AddComponent<CoyoteFSM>().transform.position = new Vector3(5, 0, 0);
		var elk = World.Agent("Elk", Vector3.zero, typeof(SteeringFleeEnemies), typeof(ElkFSM));
		var flee = elk.GetComponent<SteeringFleeEnemies>();
		flee.enemyTypes.WolfFSM = true;
		flee.maxSpeed = 2;
		Engine.Frames(1);
		// At 40 the wolf is outside panic distance: no force and no threat. At 10 the elk flees at
		// maxSpeed 2 along −z and records the wolf as its threat.
		Assert.Equal(Vector3.zero, flee.CalculateForce());
		Assert.Null(elk.GetComponent<ElkFSM>().threat);
		wolf.transform.position = new Vector3(0, 0, 10);
		World.Near(new Vector3(0, 0, -2), flee.CalculateForce());
		Assert.Same(wolf.transform, elk.GetComponent<ElkFSM>().threat);
		wolf.transform.position = new Vector3(0, 0, 40);
		Assert.Equal(Vector3.zero, flee.CalculateForce());
	}

	/// <summary>
	/// Returns the result of the seventh call in a row.
	/// </summary>
	static Vector3 Avoid(SteeringAvoidObstacles avoid)
	{
		Vector3 force = Vector3.zero;
		for (int i = 0; i < 7; i++) force = avoid.CalculateForce();
		return force;
	}

	static int TreeColliders()
	{
		return Object.FindObjectsOfType(typeof(CapsuleCollider)).Count(c => c.name == "Treecollider");
	}

	[Fact]
	public void AvoidObstaclesFleesTheNearestGridPointInFrontAndLearnsTheFence()
	{
		World.Empty();
		// The static navMesh field is cleared by reflection, so this test builds its grid from its
		// own scene.
		typeof(SteeringAvoidObstacles).GetField("navMesh", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		var terrain = new GameObject("Terrain").AddComponent<Terrain>();
		// Tree positions are written as world coordinates divided by 2000: (25,30) and (24,27).
		terrain.terrainData = new TerrainData { treeInstances = new[] {
			new TreeInstance { position = new Vector3(25 / 2000f, 0, 30 / 2000f) },
			new TreeInstance { position = new Vector3(24 / 2000f, 0, 27 / 2000f), prototypeIndex = 3 } } };
		new GameObject("Rock") { tag = "Obstacle" }.transform.position = new Vector3(35, 0, 35);
		var fence = new GameObject("Outer fence 2k");
		// The fence's Back part is a 100-by-1 box on layer 9 at z 60; the walker at z 59.3 stands
		// against it with its own collider and rigidbody.
		var back = new GameObject("Back") { layer = 9 };
		back.transform.parent = fence.transform;
		back.transform.position = new Vector3(50, 0, 60);
		back.AddComponent<BoxCollider>().size = new Vector3(100, 4, 1);
		var avoid = World.Agent("Elk", new Vector3(25, 0, 25), typeof(SteeringAvoidObstacles)).GetComponent<SteeringAvoidObstacles>();
		var walker = World.Agent("Elk", new Vector3(50, 0, 59.3f), typeof(SteeringAvoidObstacles), typeof(CapsuleCollider), typeof(Rigidbody));
		Engine.Frames(1);

		// From (25,25) the avoider flees along −z and two tree colliders appear; from (35,27) the
		// rock at (35,35) gives −z as well.
		World.Near(new Vector3(0, 0, -1), Avoid(avoid));
		Assert.Equal(2, TreeColliders());
		avoid.transform.position = new Vector3(35, 0, 27);
		World.Near(new Vector3(0, 0, -1), Avoid(avoid));
		// Far from any obstacle the force is zero, and after a frame the tree colliders are gone;
		// a point outside the area, at z 2100, also gives zero.
		avoid.transform.position = new Vector3(105, 0, 105);
		Assert.Equal(Vector3.zero, Avoid(avoid));
		Engine.Frames(1);
		Assert.Equal(0, TreeColliders());
		avoid.transform.position = new Vector3(-30, 0, 2100);
		Assert.Equal(Vector3.zero, Avoid(avoid));

		// Against the fence, the walker learns a unit push pointing mostly along −z.
		var learned = Avoid(walker.GetComponent<SteeringAvoidObstacles>());
		Assert.InRange(learned.z, -1f, -0.5f);
		Assert.InRange(learned.magnitude, 0.999f, 1.001f);
	}

	[Fact]
	public void WTRSwPAddsByPriorityUntilMaxForceIsSpent()
	{
		World.Empty();
		var elk = World.Agent("Elk", Vector3.zero, typeof(SteeringFleeEnemies), typeof(SteeringWander), typeof(SteeringFlee), typeof(SteeringSeek), typeof(ElkFSM), typeof(WTRSwP));
		elk.GetComponent<BoidBase>().maxSpeed = 0;
		new GameObject("Wolf").AddComponent<WolfFSM>().transform.position = new Vector3(0, 0, 5);
		var enemies = elk.GetComponent<SteeringFleeEnemies>();
		enemies.enemyTypes.WolfFSM = true;
		enemies.SetPriority(3);
		elk.GetComponent<SteeringWander>().SetPriority(2);
		var flee = elk.GetComponent<SteeringFlee>();
		flee.SetPriority(1);
		flee.maxSpeed = 200;
		flee.SetTarget(World.Point(new Vector3(0, 0, -10)));
		var seek = elk.GetComponent<SteeringSeek>();
		seek.maxSpeed = 100;
		seek.SetTarget(World.Point(new Vector3(0, 0, 10)));
		Engine.Frames(1);
		// The prioritised total comes to 250 along z, and fleeing enemies sets no threat here.
		World.Near(new Vector3(0, 0, 250), elk.GetComponent<WTRSwP>().Calculate());
		Assert.Null(elk.GetComponent<ElkFSM>().threat);
	}

	[Fact]
	public void WeightedTruncatedSumSkipsDisabledBehavioursAndClampsTheTotal()
	{
		World.Empty();
		var g = World.Agent("Elk", Vector3.zero, typeof(SteeringSeek), typeof(SteeringFlee), typeof(WeightedTruncatedSum));
		g.GetComponent<BoidBase>().maxSpeed = 0;
		var seek = g.GetComponent<SteeringSeek>();
		seek.maxSpeed = 200;
		seek.SetTarget(World.Point(new Vector3(0, 0, 10)));
		var flee = g.GetComponent<SteeringFlee>();
		flee.maxSpeed = 200;
		flee.SetTarget(World.Point(new Vector3(10, 0, 0)));
		flee.SetWeight(0.5f);
		var sum = g.GetComponent<WeightedTruncatedSum>();
		Engine.Frames(1);
		// Seek gives (0,0,200), and flee from x 10 gives (−200,0,0), halved by weight 0.5. Their
		// sum (−100,0,200) has length 223.6068.
		World.Near(new Vector3(-100, 0, 200).normalized * 223.6068f, sum.Calculate(), 0.01f);
		// maxForce 150 scales that sum down to length 150 and keeps its direction.
		sum.maxForce = 150;
		World.Near(new Vector3(-100, 0, 200).normalized * 150, sum.Calculate(), 0.01f);
		// The disabled flee is skipped, leaving seek's 200 clamped to 150.
		flee.enabled = false;
		World.Near(new Vector3(0, 0, 150), sum.Calculate(), 0.01f);
	}

	[Fact]
	public void BoidMovesByItsCombinerCappedAtMaxSpeedAndFacesItsVelocity()
	{
		World.Empty();
		var g = World.Agent("Elk", Vector3.zero, typeof(SteeringSeek), typeof(WeightedTruncatedSum));
		var seek = g.GetComponent<SteeringSeek>();
		seek.maxSpeed = 100;
		seek.SetTarget(World.Point(new Vector3(100, 0, 0)));
		var boid = g.GetComponent<BoidBase>();
		boid.maxSpeed = 5;
		Engine.Frames(1);
		// One frame lasts 0.02 seconds (50 per second), so a force of 100 gives a velocity of 2
		// and a move of 2 × 0.02 = 0.04.
		World.Near(new Vector3(2, 0, 0), boid.velocity);
		World.Near(new Vector3(0.04f, 0, 0), g.transform.position);
		Engine.Frames(50);
		// After 50 more frames the speed is capped at maxSpeed 5, and the agent faces along its
		// velocity.
		World.Near(new Vector3(5, 0, 0), boid.velocity);
		World.Near(Vector3.right, g.transform.forward);
	}
}
