/*
 * The render jobs of the example, then the rules of the render and visual tuning controllers.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class RenderJobsTests
{
	static int CountNamed(Transform t, string name)
	{
		int n = t.name == name ? 1 : 0;
		foreach (Transform c in t) n += CountNamed(c, name);
		return n;
	}

	/// <summary>1 or 0 for each named part being shown.</summary>
	static string Shown(AIT_SharedRefs car, params string[] names)
	{
		// A name that RecursiveFindTransform cannot find makes the lookup return null, so the
		// gameObject access throws instead of yielding "0"; every name passed must exist on the
		// car.
		return string.Concat(names.Select(n => car.RenderC.RecursiveFindTransform(n).gameObject.activeSelf ? "1" : "0"));
	}

	static string Rates(ParticleSystem[] slots)
	{
		// Formats only the first two slots as "a/b", so the array must hold at least two systems.
		return slots[0].emissionRate + "/" + slots[1].emissionRate;
	}

	[Theory]
	[InlineData(0, false, typeof(Cubemap))]
	[InlineData(3, true, typeof(RenderTexture))]
	public void RenderController_SetsUpByQuality(int quality, bool full, Type reflection)
	{
		// Reset comes first and the quality level is set before PlayerAndRival builds the cars, so
		// the controllers read it while setting up; at level 0 neither shadow projector clones nor
		// lens lights appear and reflections use a Cubemap, while level 3 adds both and uses a
		// RenderTexture.
		Scenes.Reset();
		Configuration.Data.GraphicsQualityLevel = quality;
		AIT_SharedRefs[] cars = Scenes.PlayerAndRival();
		Assert.Equal(full, CountNamed(cars[0].transform, "ShadowProjector(Clone)") > 0);
		Assert.Equal(full, cars[0].transform.FindChild("Body").FindChild("LensLights").gameObject.activeSelf);
		foreach (AIT_SharedRefs car in cars)
			Assert.IsType(reflection, car.VisTunC.GetCurrentBody().renderer.material.GetTexture("_Cube"));
		// Two nitro exhaust clones are expected at both quality levels.
		Assert.Equal(2, CountNamed(cars[0].transform, "ExhaustNitro(Clone)"));
		cars[0].RenderC.SwitchNitroParticles(true);
		Assert.True(cars[0].VisTunC.ExhaustsParent.FindChild("ExhaustNitro(Clone)").particleEmitter.emit);
		cars[0].RenderC.SwitchBottomColliderState(true);
		// Unity's Vector3.ToString prints two decimals, so this compares the centre of mass after
		// the bottom collider is switched on.
		Assert.Equal("(0.00, 0.70, 0.00)", cars[0].rigidbody.centerOfMass.ToString());
	}

	[Fact]
	public void VisualTuning_FromSavedTuningAndRestartData()
	{
		Scenes.Reset();
		// The restart flag and rival data are set before the cars are built so the rival reads
		// ColorN 2 and BodyKitN 1 instead of picking its own.
		StaticRaceController.AfterRestart = true;
		StaticRaceController.AR_RivalData = new AfterRestartRivalData { ColorN = 2, BodyKitN = 1 };
		CarTuning tuning = Configuration.GetTuning("Player");
		tuning.Kit = 1;
		tuning.Colors = new[] { new PaintInfo { _Color = new Color(0.2f, 0.3f, 0.9f), MatType = PaintMaterialTypeE.Metallic },
			new PaintInfo { _Color = new Color(0.4f, 0.4f, 0.4f), MatType = PaintMaterialTypeE.Matt } };
		tuning.Spoiler = new SpoilerInfo { ResId = 2, LengthAdjust = 0.25f, HeightAdjust = -0.1f };
		tuning.Neon = new NeonInfo { ResId = 2, LampColor = new Color(0, 1, 1), Flicker = 1.5f };
		AIT_SharedRefs[] cars = Scenes.PlayerAndRival();
		AIT_VisualTuningController tun = cars[0].VisTunC, rival = cars[1].VisTunC;
		Material body = tun.GetCurrentBody().renderer.material;
		// The first paint's Metallic type selects the body material and the second paint's Matt
		// type selects the disk material, with disks on layer 9.
		Assert.Equal("kit01_body PaintMetallic", tun.GetCurrentBody().name + " " + body.name);
		Assert.False((bool)tun.BodyKitsGO[0]);
		Assert.Equal(new Color(0.2f, 0.3f, 0.9f), body.color);
		Assert.Equal("DiskMatt 9", tun.DisksGO[0].renderer.material.name + " " + tun.DisksGO[0].layer);
		Transform spoiler = tun.RecursiveFindTransform("sp2(Clone)");
		// Length adjust 0.25 shows as z 1.25 and height adjust -0.1 as y 0.9, while x stays at 1.
		Assert.Equal("(1.00, 0.90, 1.25)", spoiler.localScale.ToString());
		// The spoiler shares the body's material instance, so repainting the body recolours it as
		// well.
		Assert.Same(body, spoiler.renderer.material);
		Assert.True(tun.NeonParent != null);
		Assert.Equal(new Color(0, 1, 0), rival.GetCurrentBody().renderer.material.color);
		Assert.Equal("kit01_body", rival.GetCurrentBody().name);
		Assert.False((bool)rival.BodyKitsGO[0]);
		Assert.Null(rival.NeonParent);
		// Building from restart data leaves the stored indices at 2/1.
		Assert.Equal("2/1", StaticRaceController.AR_RivalData.ColorN + "/" + StaticRaceController.AR_RivalData.BodyKitN);
	}

	[Theory]
	[InlineData(3f, "00000")]
	[InlineData(-12f, "01000")]
	[InlineData(12f, "10000")]
	[InlineData(-30f, "01101")]
	[InlineData(30f, "10110")]
	public void YawBand_PicksCameraMode(float yaw, string shown)
	{
		Scenes.Reset();
		AIT_SharedRefs player = Scenes.PlayerAndRival()[0];
		// A camera mode must be set before the yaw takes effect; without one, SetYawAngle leaves
		// all parts shown.
		player.RenderC.SetCameraMode(-1);
		player.RenderC.SetYawAngle(yaw);
		AIT_VisualTuningController tun = player.VisTunC;
		// Digits are TireFL, TireFR, FrontElements, brake 0, brake 1: yaw 3 hides all five, ±12
		// shows one front tyre, and ±30 also shows FrontElements and one brake, mirrored by sign.
		Assert.Equal(shown, Shown(player, "TireFL", "TireFR", "FrontElements")
			+ (tun.BrakesGO[0].activeSelf ? "1" : "0") + (tun.BrakesGO[1].activeSelf ? "1" : "0"));
	}

	[Fact]
	public void YawAngle_IgnoredUntilCameraModeSet()
	{
		Scenes.Reset();
		AIT_SharedRefs player = Scenes.PlayerAndRival()[0];
		player.RenderC.SetYawAngle(3);
		Assert.Equal("111", Shown(player, "TireFL", "TireFR", "FrontElements"));
	}

	[Fact]
	public void Rival_HidesDetailBeyondThirtyUnits()
	{
		Scenes.Reset();
		AIT_SharedRefs rival = Scenes.PlayerAndRival()[1];
		// 30.5 units hides driver, front elements and brake, while exactly 30 shows them, so the
		// cut-off is inclusive at 30; each move needs one Engine.Step for the controller to
		// recheck distance.
		rival.transform.position = new Vector3(0, 0, 30.5f);
		Engine.Step(0.02f);
		Assert.Equal("000", Shown(rival, "driver", "FrontElements", "Brake"));
		rival.transform.position = new Vector3(0, 0, 30);
		Engine.Step(0.02f);
		Assert.Equal("111", Shown(rival, "driver", "FrontElements", "Brake"));
	}

	[Theory]
	[InlineData(0, "10/10", "10/10", false)]
	[InlineData(1, "50/50", "15/15", true)]
	[InlineData(3, "100/100", "30/30", true)]
	public void BurnoutRates_ScaleByQuality(int quality, string burnout, string smoke, bool shown)
	{
		// With intensity 2, burnout rates go 10, 50, 100 and smoke 10, 15, 30 at quality 0, 1, 3,
		// and at quality 0 the second burnout slot stays inactive.
		Scenes.Reset();
		Configuration.Data.GraphicsQualityLevel = quality;
		AIT_SharedRefs player = Scenes.PlayerAndRival()[0];
		player.RenderC.SwitchBurnoutPaticles(true);
		player.RenderC.SetBurnoutParticlesIntensity(2);
		ParticleSystem[] burn = Scenes.Particles(player, "Burnout");
		Assert.Equal(burnout, Rates(burn));
		Assert.Equal(smoke, Rates(Scenes.Particles(player, "TireSmoke")));
		Assert.Equal(shown, burn[1].gameObject.activeSelf);
	}

	[Theory]
	[InlineData(1, "False/True", "100/50")]
	[InlineData(-1, "True/False", "50/50")]
	[InlineData(0, "True/False", "100/100")]
	public void BurnoutHideMode_StopsOneSlotAndGatesRates(int mode, string emitting, string rates)
	{
		Scenes.Reset();
		AIT_SharedRefs player = Scenes.PlayerAndRival()[0];
		player.RenderC.SwitchBurnoutPaticles(true);
		player.RenderC.SetBurnoutParticlesIntensity(2);
		// The hide mode is applied between two intensity changes: mode 1 stops slot 0 and only
		// slot 1 takes the new rate 50, mode -1 stops slot 1 yet both take 50, and mode 0 stops
		// slot 1 and both keep 100.
		player.RenderC.SetBurnoutHideMode(mode);
		player.RenderC.SetBurnoutParticlesIntensity(1);
		ParticleSystem[] burn = Scenes.Particles(player, "Burnout");
		Assert.Equal(emitting, burn[0].enableEmission + "/" + burn[1].enableEmission);
		Assert.Equal(rates, Rates(burn));
	}

	[Fact]
	public void BurnoutOff_HidesObjectsAfterThreeSeconds()
	{
		Scenes.Reset();
		AIT_SharedRefs player = Scenes.PlayerAndRival()[0];
		player.RenderC.SwitchBurnoutPaticles(true);
		player.RenderC.SwitchBurnoutPaticles(false);
		ParticleSystem[] burn = Scenes.Particles(player, "Burnout");
		// 140 steps of 0.02 s is 2.8 s, still active; 20 more reach 3.2 s, by which time the
		// burnout objects are hidden.
		Scenes.Steps(140, 0.02f);
		Assert.True(burn[1].gameObject.activeSelf);
		Scenes.Steps(20, 0.02f);
		Assert.False(burn[1].gameObject.activeSelf);
	}

	[Theory]
	[InlineData(1, 15f)]
	[InlineData(2, 30f)]
	[InlineData(3, 60f)]
	public void DriftRate_ScalesByQuality(int quality, float rate)
	{
		Scenes.Reset();
		Configuration.Data.GraphicsQualityLevel = quality;
		AIT_SharedRefs player = Scenes.PlayerAndRival()[0];
		// A requested rate of 30 becomes 15, 30 and 60 at quality 1, 2 and 3.
		player.RenderC.SetDriftParticlesRate(30);
		Assert.Equal(rate, Scenes.Particles(player, "DriftParticles(Clone)")[0].emissionRate);
	}

	[Fact]
	public void RecursiveFind_MissReturnsNull()
	{
		Scenes.Reset();
		// A miss returns null rather than throwing, which is why Shown needs names that exist.
		Assert.Null(Scenes.PlayerAndRival()[0].RenderC.RecursiveFindTransform("NoSuchPart"));
	}

	[Theory]
	[InlineData(0, 0.3339f, 0.3357f, 0.09f, 0f, 2.46f)]
	[InlineData(2, 0.2903f, 0.2919f, 0.088f, 0.0018f, 2.14f)]
	public void Disks_NamedAndSizedForTyreType(int profile, float x, float y, float z, float offset, float brakeX)
	{
		Scenes.Reset();
		// DiskID 3 selects mesh Disk03 and the profile selects tyre mesh Tire(profile + 1);
		// profile 2 gives a smaller disk, a 0.0018 x offset and a narrower brake than profile 0,
		// all compared to four decimals.
		Configuration.GetTuning("Player").Disks = new DefWheelData { DiskID = 3, Profile = profile };
		AIT_VisualTuningController tun = Scenes.PlayerAndRival()[0].VisTunC;
		Transform disk = tun.DisksGO[0].transform;
		Assert.Equal("Disk Disk03 Tire" + (profile + 1), disk.name + " " + disk.GetComponent<MeshFilter>().mesh.name + " " + tun.WheelsGO[0].GetComponent<MeshFilter>().mesh.name);
		Assert.Equal(x, disk.localScale.x, 4);
		Assert.Equal(y, disk.localScale.y, 4);
		Assert.Equal(z, disk.localScale.z, 4);
		Assert.Equal(offset, disk.localPosition.x, 4);
		Assert.Equal(brakeX, tun.BrakesGO[0].transform.localScale.x, 4);
	}

	[Theory]
	[InlineData(1, -0.85f)]
	[InlineData(2, -0.8f)]
	public void WheelLayout_FollowsKitElseStandard(int kit, float x)
	{
		Scenes.Reset();
		Configuration.GetTuning("Player").Kit = kit;
		// The scene is built by hand so a kit02 body with its own material can be added under Body
		// before the race starts; kit 1 places wheelFL at x -0.85 and kit 2 at -0.8.
		Scenes.MainCamera();
		AIT_SharedRefs car = Scenes.Car("Player", false, Vector3.zero);
		GameObject kit02 = Scenes.Child(car.transform.FindChild("Body"), "kit02", Vector3.zero);
		Scenes.Child(kit02.transform, "kit02_body", Vector3.zero, typeof(MeshRenderer)).renderer.material = new Material("kit02_paint", "_Cube");
		Scenes.Race(car);
		Engine.Step(0.02f);
		Assert.Equal("kit0" + kit + "_body", car.VisTunC.GetCurrentBody().name);
		Assert.Equal(x, car.VisTunC.RecursiveFindTransform("wheelFL").localPosition.x, 4);
	}

	[Theory]
	[InlineData(0.25f, -0.03f, 1f)]
	[InlineData(0.75f, 0.05f, 2f)]
	public void SavedSuspension_SetsRideHeightAndTilt(float dist, float height, float tilt)
	{
		Scenes.Reset();
		// Distance 0.25 lowers the body container to -0.03 with a 1 degree tilt, while 0.75 raises
		// it to 0.05 with a 2 degree tilt.
		Configuration.GetTuning("Player").Suspension = new SuspensionInfo { SuspensionDistance = dist, MassPointPercent = 1 };
		AIT_VisualTuningController tun = Scenes.PlayerAndRival()[0].VisTunC;
		Assert.Equal(height, tun.BodyContainer.localPosition.y, 4);
		Assert.Equal(tilt, tun.BodyContainer.eulerAngles.x, 4);
	}

	[Fact]
	public void SuspensionOverride_RampsAndStopsAtTarget()
	{
		Scenes.Reset();
		Configuration.GetTuning("Player").Suspension = new SuspensionInfo { SuspensionDistance = 0.75f, MassPointPercent = 0.5f };
		AIT_VisualTuningController tun = Scenes.PlayerAndRival()[0].VisTunC;
		// The override moves the body gradually: 25 steps (0.5 s) reach 0.07, and 50 further steps
		// end at 0.1, which holds once reached.
		tun.OverrideUserSuspensionDistance(1);
		Scenes.Steps(25, 0.02f);
		Assert.Equal(0.07f, tun.BodyContainer.localPosition.y, 4);
		Scenes.Steps(50, 0.02f);
		Assert.Equal(0.1f, tun.BodyContainer.localPosition.y, 4);
	}

	[Fact]
	public void Neon_FadesDownThenUpOverItsPeriod()
	{
		Scenes.Reset();
		Configuration.GetTuning("Player").Neon = new NeonInfo { ResId = 2, LampColor = new Color(0, 1, 1), Flicker = 1.5f };
		AIT_VisualTuningController tun = Scenes.PlayerAndRival()[0].VisTunC;
		// ResId 2 selects the Lamp2 texture for the neon renderers.
		Assert.Equal("Lamp2", tun.NeonRenders[0].material.GetTexture("_MainTex").name);
		Scenes.Steps(3, 0.25f);
		// After 0.75 s the alpha, 0.8 at full, has faded part way through the 1.5 s flicker
		// period.
		Assert.Equal(0.8f * (1 - 0.77f / 1.5f), tun.NeonColor.a, 4);
		Scenes.Steps(4, 0.25f);
		// At 1.75 s the alpha rises again, 0.25 s into the next period, giving 0.8 × 0.25 / 1.5.
		Assert.Equal(0.8f * 0.25f / 1.5f, tun.NeonColor.a, 4);
		// Each lamp renderer takes the neon RGB with the current faded alpha.
		Assert.Equal(new Color(0, 1, 1, tun.NeonColor.a), tun.NeonRenders[3].material.color);
	}

	[Fact]
	public void Rival_WithoutRestart_StoresItsPick()
	{
		Scenes.Reset();
		// Without AfterRestart the rival picks its own colour and kit and stores them in
		// AR_RivalData; the test checks the car against the stored indices, and 1 - BodyKitN
		// relies on there being exactly two kits.
		AIT_VisualTuningController rival = Scenes.PlayerAndRival()[1].VisTunC;
		AfterRestartRivalData data = StaticRaceController.AR_RivalData;
		Color[] colors = GameObject.Find("MenuController").GetComponent<MenuController>().StandartRivalColors;
		Assert.Equal(colors[data.ColorN], rival.GetCurrentBody().renderer.material.color);
		Assert.True((bool)rival.BodyKitsGO[data.BodyKitN]);
		Assert.False((bool)rival.BodyKitsGO[1 - data.BodyKitN]);
	}
}
