/*
 * Checks game rules apart from the menus: action zones, carcass food through its RPC handlers,
 * slow graphics detection, HUD messages, the Timer and scent ages. Each test builds objects by
 * hand in World.Empty or World.InGame, steps frames with Engine.Frames or host.Run, and reads the
 * results back. At 50 frames per second, as the Timer test shows, frame counts map to seconds.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class RuleTests
{
	[Fact]
	public void ActionZonesNameThemselvesAndReportLifeAndHotpoint()
	{
		World.Empty();
		var deer = new GameObject("Deer");
		deer.transform.position = new Vector3(5, 0, 5);
		var phys = deer.AddComponent<Physiology>();
		var zoneObject = new GameObject("Deer Zone");
		zoneObject.AddComponent<SphereCollider>();
		var zone = zoneObject.AddComponent<ActionZone>();
		zone.target = deer;
		var hidden = new GameObject("Hidden Zone").AddComponent<ActionZone>();
		hidden.activeAtStart = false;
		Engine.Frames(1);
		Assert.Equal("Deer Zone", zone.zoneName);
		// With no zone name set, the zone takes its object's name and logs why; both zones, active
		// or not, move to the action-zones layer.
		Assert.Contains("Deer Zone's ActionZone does not have a zone name; using gameObject.name instead.", Engine.log);
		Assert.Equal(Layers.actionZones, zoneObject.layer);
		Assert.False(hidden.gameObject.active);
		Assert.Equal(Layers.actionZones, hidden.gameObject.layer);
		// Action names are matched case-sensitively.
		Assert.True(zone.actionIsAvailable("Greet"));
		Assert.False(zone.actionIsAvailable("greet"));
		phys.Damage(25);
		// 25 damage leaves a lifebar of 0.75, and the hotpoint sits 1.5 above the target.
		Assert.Equal(0.75f, zone.getLifebarValue());
		Assert.Equal(new Vector3(5, 1.5f, 5), zone.getUIHotpoint());
		zone.target = null;
		// Without a target the lifebar is 0, and the hotpoint is (0,1,0) for this zone at the
		// origin.
		Assert.Equal(0, zone.getLifebarValue());
		Assert.Equal(new Vector3(0, 1, 0), zone.getUIHotpoint());
		zone.OnObjectInaccessible();
		// Removal takes effect after a frame and takes the collider with the zone.
		Engine.Frames(1);
		Assert.Null(zoneObject.GetComponent<ActionZone>());
		Assert.Null(zoneObject.GetComponent<Collider>());
	}

	[Fact]
	public void NetworkedCarcassesSendTheirFoodAndRemovalByRpc()
	{
		var host = World.InGame();
		MissionFSM.main.PlaceCarcass(new Vector3(1010, 0, 1010), 50);
		host.Run("frames 1");
		var carcass = (Carcass)Object.FindObjectOfType(typeof(Carcass));
		NetworkController.main.doNetworking = true;
		var id = carcass.networkView.viewID;
		// 50 food minus 10 eaten is 40. The handler called with the carcass's own view id takes 15
		// more, down to 25; one called with a default id is ignored.
		carcass.Eat(10);
		Assert.Equal(40, carcass.foodPoints);
		carcass.ReduceNetworkPoints(id, 15);
		Assert.Equal(25, carcass.foodPoints);
		carcass.SetNetworkPoints(new NetworkViewID(), 99);
		Assert.Equal(25, carcass.foodPoints);
		carcass.RemoveFromScene();
		// A second removal must not fail; networking is switched off again before the asserts.
		carcass.RemoveFromScene();
		host.Run("frames 1");
		NetworkController.main.doNetworking = false;
		Assert.Null(Object.FindObjectOfType(typeof(Carcass)));
		Assert.Null(GameObject.Find("Elk Carcass(Clone)"));
	}

	static bool Slow(string vendor, string name, bool shader = true, bool assigned = true)
	{
		Engine.GraphicsDeviceVendor = vendor;
		Engine.GraphicsDeviceName = name;
		Engine.ShaderSupported = shader;
		// Level 98 holds only the checker; assigned false leaves its shader unset.
		Engine.RegisterLevel(98, () => new GameObject("Graphics Check").AddComponent<DetermineSlowGraphicsCards>().shaderDetectFragmentPrograms = assigned ? new Shader() : null);
		Engine.Start(98);
		// The device statics are reset before isSlow is read, so the answer is the one the level's
		// checker stored.
		Engine.GraphicsDeviceVendor = "Stand-in";
		Engine.GraphicsDeviceName = "Stand-in Graphics";
		Engine.ShaderSupported = true;
		return DetermineSlowGraphicsCards.isSlow();
	}

	[Fact]
	public void SlowCardsAreFoundByVendorAndModelOrAnUnsupportedShader()
	{
		Assert.True(Slow("Intel", "Intel(R) GMA 950"));
		Assert.True(Slow("Intel", "Mobile Intel 945 Express"));
		Assert.False(Slow("Intel", "Intel HD 2945"));
		Assert.True(Slow("NVIDIA Corporation", "GeForce FX 5200"));
		// Vendor and model must both match: a GeForce name under an Intel vendor is not slow.
		Assert.False(Slow("Intel", "GeForce FX 5200"));
		Assert.True(Slow("ATI Technologies", "Radeon X300 SE"));
		Assert.False(Slow("NVIDIA Corporation", "GeForce GTX 480"));
		// A missing shader, or no shader support, makes any card slow.
		Assert.True(Slow("Intel", "Intel(R) GMA 950", true, false));
		Assert.True(Slow("NVIDIA Corporation", "GeForce GTX 480", false));
		Assert.Contains("Old graphics card detected", Engine.log);
	}

	[Fact]
	public void MessengerKeepsTheLastLinesAndClearsThemAfterTheDelay()
	{
		var host = World.InGame();
		// Of six posts, only the last five are kept.
		for (int i = 1; i <= 6; i++) Messenger.Post("line " + i);
		host.Run("frames 1");
		Assert.Contains("(hud) Messages: line 2 / line 3 / line 4 / line 5 / line 6 / ", Engine.screen);
		// After 400 frames, about 8 seconds, the messages are cleared.
		host.Run("frames 400");
		Assert.DoesNotContain(Engine.screen, l => l.StartsWith("(hud) Messages"));
	}

	[Fact]
	public void TimerPausesResumesSetsAndResets()
	{
		World.Empty();
		var timer = new Timer();
		Engine.Frames(50);
		// 50 frames give one second.
		Assert.Equal(1f, timer.ReadTime(), 3);
		timer.Pause();
		Engine.Frames(50);
		Assert.Equal(1f, timer.ReadTime(), 3);
		timer.SetTime(5);
		Assert.Equal(5f, timer.ReadTime(), 3);
		timer.Start();
		Engine.Frames(25);
		// Resumed from 5, 25 frames add 0.5.
		Assert.Equal(5.5f, timer.ReadTime(), 3);
		timer.Reset();
		Assert.Equal(0f, timer.ReadTime(), 3);
	}

	[Fact]
	public void ScentAgesReadInMinutesAndHours()
	{
		World.Empty();
		// Starting at four hours keeps timeLaid positive for the three-hour case: 14400 − 10800 =
		// 3600.
		Engine.time = 4 * 3600;
		var scent = new GameObject("Scent").AddComponent<ScentInfo>();
		string Age(float secondsAgo) { scent.timeLaid = Time.time - secondsAgo; return scent.GetAgeString(); }
		Assert.Equal("Just Now", Age(59));
		Assert.Equal("1 Minute Ago", Age(61));
		Assert.Equal("30 Minutes Ago", Age(30 * 60));
		// Ages round down: 119 minutes reads as 1 Hour.
		Assert.Equal("1 Hour Ago", Age(119 * 60));
		Assert.Equal("3 Hours Ago", Age(3 * 3600));
		Assert.True(scent.CheckScentAge());
	}
}
