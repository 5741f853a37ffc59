/*
 * Tests for the race-side jobs of the example and the rules of the scripts behind them: the
 * sensor controls, the road fork trigger, air drag and the car cameras. Each test builds its scene
 * the way example/Program.cs does, steps frames and sends the messages the engine would send.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Helpers shared by the race tests: vector comparison with a tolerance, a simulated trigger entry
/// and the path database lookup.
/// </summary>
static class RaceJobsScene
{
	/// <summary>
	/// Compares component by component to the given number of decimal places, since rotations and
	/// scales leave small float errors. Three places is the default.
	/// </summary>
	public static void AssertVec(Vector3 expected, Vector3 actual, int precision = 3)
	{
		Assert.Equal(expected.x, actual.x, precision);
		Assert.Equal(expected.y, actual.y, precision);
		Assert.Equal(expected.z, actual.z, precision);
	}

	/// <summary>
	/// Sends what the engine sends on overlap: OnTriggerEnter with the BoxCollider of the car's
	/// child named Collider. Engine.Call passes it only to a handler with one parameter. A car
	/// without that child throws.
	/// </summary>
	public static void Enter(GameObject trigger, AIT_SharedRefs car)
	{
		trigger.SendMessage("OnTriggerEnter", car.transform.FindChild("Collider").GetComponent<BoxCollider>());
	}

	/// <summary>
	/// The database sits on Main Camera. GameObject.Find skips inactive objects, so an inactive
	/// camera makes the lookup throw.
	/// </summary>
	public static AIT_PathDatabase PathDB()
	{
		return GameObject.Find("Main Camera").GetComponent<AIT_PathDatabase>();
	}
}

public class RaceJobsExampleTests
{
	[Fact]
	public void SensorButtonsDriveAccelAndSteerAndReload()
	{
		Scenes.Reset();
		// The five buttons are made after loading level 3, so the first Step starts their
		// receivers along with the level's scripts.
		Application.LoadLevel(3);
		TestAITSensorController sensors = Scenes.MainCamera().GetComponent<TestAITSensorController>();
		foreach (string button in new[] { "GasPedal", "BrakePedal", "LeftSteerArrow", "RightSteerArrow", "ReloadLevel" })
			new GameObject(button, typeof(AITSensorReceiver));
		Engine.Step(0.1f);
		CodeStage.AdvancedFPSCounter.AFPSCounter fps = GameObject.Find("Advanced FPS Counter").GetComponent<CodeStage.AdvancedFPSCounter.AFPSCounter>();
		Assert.True(fps.enabled);

		// Press toggles each named button, so repeating Gas and Right below releases them while
		// Brake and Left go down. Five 0.1 s frames at 1 per second give 0.5.
		Scenes.Press("GasPedal", "RightSteerArrow");
		Scenes.Steps(5, 0.1f);
		Assert.Equal(0.5f, sensors.Accel, 4);
		Assert.Equal(0.5f, sensors.Steer, 4);

		Scenes.Press("GasPedal", "RightSteerArrow", "BrakePedal", "LeftSteerArrow");
		Scenes.Steps(10, 0.1f);
		// One second later steering has crossed from 0.5 to -0.5 at 1 per second. Accel has gone
		// past -0.5 and is held at the -1 end.
		Assert.Equal(-1f, sensors.Accel, 4);
		Assert.Equal(-0.5f, sensors.Steer, 4);

		Scenes.Press("BrakePedal", "LeftSteerArrow");
		Scenes.Steps(3, 0.1f);
		// With everything released, both values return toward zero by 0.1 per frame: -1 → -0.7 and
		// -0.5 → -0.2 over three frames.
		Assert.Equal(-0.7f, sensors.Accel, 4);
		Assert.Equal(-0.2f, sensors.Steer, 4);

		Scenes.Press("ReloadLevel");
		Assert.Equal(0, Application.loadedLevel);
		Assert.False(fps.enabled);
	}

	[Fact]
	public void CarEnteringForkAlongJoinsCrossroadAndAcrossLeavesIt()
	{
		Scenes.Reset();
		AIT_SharedRefs car;
		AIT_CrossroadController crossroad;
		AIT_WayFork fork = Scenes.Fork(out car, out crossroad);

		RaceJobsScene.Enter(fork.gameObject, car);
		Assert.Same(fork, RaceJobsScene.PathDB().CarForks[car.transform]);
		Assert.Equal(new[] { car.transform }, crossroad.Cars);

		// Turned 90° from the fork, the second entry takes the car back out of the crossroad.
		car.transform.eulerAngles = new Vector3(0, 90, 0);
		RaceJobsScene.Enter(fork.gameObject, car);
		Assert.Empty(crossroad.Cars);
	}

	[Fact]
	public void AirDragPushesAgainstMovingBodyAndStopsAtRest()
	{
		Scenes.Reset();
		Rigidbody body = new GameObject("Car", typeof(Rigidbody), typeof(CarDynamics), typeof(AerodynamicResistance)).GetComponent<Rigidbody>();
		AerodynamicResistance drag = body.GetComponent<AerodynamicResistance>();
		body.velocity = new Vector3(10, 0, 0);
		Engine.Step(0.02f);
		Assert.Equal(33.444f, drag.dragForce, 3);
		// The force on the body is the drag's size pointed against the velocity, here along -x. At
		// rest, dragForce is expected to be exactly zero.
		RaceJobsScene.AssertVec(new Vector3(-33.444f, 0, 0), body.force);

		body.velocity = Vector3.zero;
		Engine.Step(0.02f);
		Assert.Equal(0f, drag.dragForce);
	}

	[Fact]
	public void AxisControllerReadsAxesAndShiftsOncePerPress()
	{
		Scenes.Reset();
		AxisCarController axis = new GameObject("Car", typeof(Drivetrain), typeof(AxisCarController)).GetComponent<AxisCarController>();
		Input.Axes["Horizontal"] = -1;
		Input.Axes["Throttle"] = 1;
		Input.Axes["Brake"] = 0.5f;
		Input.Axes["Handbrake"] = 0.25f;
		Input.Axes["Clutch"] = 0.75f;
		Input.ButtonsDown.Add("ShiftUp");
		Engine.Step(0.02f);
		// Each axis is copied as read, with Horizontal feeding steering.
		Assert.Equal(new[] { 1f, 0.5f, -1f, 0.25f, 0.75f }, new[] { axis.throttle, axis.brake, axis.steering, axis.handbrake, axis.clutch });
		Assert.Equal(1, axis.drivetrain.gear);

		// Engine.Step clears ButtonsDown after each frame, so the ShiftUp press is seen in one
		// frame only and the gear stays at 1.
		Engine.Step(0.02f);
		Assert.Equal(1, axis.drivetrain.gear);

		Input.ButtonsDown.Add("ShiftDown");
		Engine.Step(0.02f);
		Assert.Equal(0, axis.drivetrain.gear);
	}

	[Fact]
	public void BlobShadowHangsAboveParentFacingDownAlongItsHeading()
	{
		Scenes.Reset();
		GameObject parent = new GameObject("Car");
		Transform blob = Scenes.Child(parent.transform, "Blob", Vector3.zero, typeof(BlobShadowController)).transform;
		parent.transform.position = new Vector3(5, 1, 2);
		parent.transform.eulerAngles = new Vector3(0, 90, 0);
		Engine.Step(0.02f);
		// The shadow keeps the parent's x and z. Its up vector follows the 90° heading, which is
		// world +x, while it faces straight down.
		RaceJobsScene.AssertVec(new Vector3(5, 9.246965f, 2), blob.position);
		RaceJobsScene.AssertVec(new Vector3(0, -1, 0), blob.forward);
		RaceJobsScene.AssertVec(new Vector3(1, 0, 0), blob.up);
	}

	[Fact]
	public void CarCamerasChaseOrbitMountRetargetAndPassYaw()
	{
		Scenes.Reset();
		AIT_SharedRefs[] cars = Scenes.PlayerAndRival();
		CarCameras cams = GameObject.Find("Main Camera").GetComponent<CarCameras>();
		Transform cam = cams.transform;
		// Before any switch, the chase view sits at (0, 2.5, -10).
		RaceJobsScene.AssertVec(new Vector3(0, 2.5f, -10), cam.position);

		cams.SwitchFreeCamera();
		Input.MouseButtons[0] = true;
		Input.mousePosition = new Vector3(500, 500, 0);
		Input.Axes["Mouse X"] = 3;
		Input.Axes["Mouse Y"] = -2;
		Engine.Step(0.02f);
		Input.MouseButtons[0] = false;
		Input.Axes["Mouse ScrollWheel"] = 1;
		// One frame of left-button drag turns the orbit. Then 50 frames of scroll wheel leave the
		// distance at 4.
		Scenes.Steps(50, 0.02f);
		Assert.Equal(4f, cams.distance);
		RaceJobsScene.AssertVec(new Vector3(-2.17f, 1.37f, -3.07f), cam.position, 2);

		Input.Axes["Mouse ScrollWheel"] = 0;
		cams.SetCamera(1);
		Engine.Step(0.02f);
		RaceJobsScene.AssertVec(new Vector3(0, 0.4f, 2.2f), cam.position);

		cams.ChangeTarget(cars[1].transform);
		Engine.Step(0.02f);
		RaceJobsScene.AssertVec(new Vector3(3, 0, 10), cam.position);

		cams.ChangeTarget(cars[0].transform);
		// Mode -1 is expected to hide the front-left tire while the front-right stays shown. The
		// 30° heading reaches the camera as -30° of yaw.
		cars[0].RenderC.SetCameraMode(-1);
		cars[0].transform.eulerAngles = new Vector3(0, 30, 0);
		Engine.Step(0.02f);
		Assert.Equal(-30f, cams.yawAngle, 3);
		Assert.False(cars[0].RenderC.RecursiveFindTransform("TireFL").gameObject.activeSelf);
		Assert.True(cars[0].RenderC.RecursiveFindTransform("TireFR").gameObject.activeSelf);
	}

	[Fact]
	public void SteerTriggerHandsItsCurveToTheCarsInput()
	{
		Scenes.Reset();
		AIT_SharedRefs car = Scenes.Car("Player", false, Vector3.zero);
		SteerTrigger steer = new GameObject("SteerZone", typeof(BoxCollider), typeof(SteerTrigger)).GetComponent<SteerTrigger>();
		steer.SteerCurve = new AnimationCurve();
		RaceJobsScene.Enter(steer.gameObject, car);
		// The trigger hands over the same curve instance, not a copy.
		Assert.Same(steer.SteerCurve, car.InputC.SteerCurve);
	}

	[Theory]
	[InlineData(GameModeE.Race, "FrontSpotLight(Clone)", "FrontSpotLightStudio(Clone)")]
	[InlineData(GameModeE.Studio, "FrontSpotLightStudio(Clone)", "FrontSpotLight(Clone)")]
	public void AddBlobsAddsShadowLightsAndQuieterRivalSound(GameModeE mode, string light, string other)
	{
		Scenes.Reset();
		Configuration.Mode = mode;
		AIT_SharedRefs car = Scenes.Car("Rival", true, Vector3.zero);
		SoundController sound = car.gameObject.AddComponent<SoundController>();
		TestAddBlobs blobs = car.gameObject.AddComponent<TestAddBlobs>();
		blobs.SoundEnable = blobs.RivalCar = true;
		Engine.Step(0.02f);

		// The mode picks which spotlight prefab is added. Two copies are expected at x -0.7 and
		// 0.7, and the other prefab must not appear.
		Transform blob = car.transform.FindChild("CarShadowBlob(Clone)");
		RaceJobsScene.AssertVec(new Vector3(0, 0.03f, 0), blob.localPosition);
		Assert.Equal(90f, blob.localEulerAngles.y, 3);
		Assert.Equal(10, blob.gameObject.layer);
		System.Collections.Generic.List<float> xs = new System.Collections.Generic.List<float>();
		foreach (Transform t in car.transform.FindChild("Body").FindChild("LensLights"))
		{
			Assert.NotEqual(other, t.name);
			if (t.name != light) continue;
			xs.Add(t.localPosition.x);
			RaceJobsScene.AssertVec(new Vector3(t.localPosition.x, 0.6f, 2), t.localPosition);
		}
		Assert.Equal(new[] { -0.7f, 0.7f }, xs);
		Assert.Equal("EngineSound", sound.engineThrottle.name);
		Assert.Equal(0.9f, sound.engineThrottlePitchFactor);
		Assert.Equal(1 / 1.7f, sound.SoundLevel, 5);
	}

	[Fact]
	public void LoaderLoadsLevelOneAfterTenSeconds()
	{
		Scenes.Reset();
		Application.LoadLevel(0);
		new GameObject("Loader", typeof(TestLoadScene));
		// 100 steps of 0.1f do not sum to exactly 10 in float arithmetic. The test therefore
		// checks 9.9 s and 10.1 s rather than the boundary itself.
		Scenes.Steps(99, 0.1f);
		Assert.Equal(0, Application.loadedLevel);
		Scenes.Steps(2, 0.1f);
		Assert.Equal(1, Application.loadedLevel);
	}
}

/// <summary>
/// These tests drive the sensor controller directly through SharedHandler, where a second call with
/// a name releases what the first pressed.
/// </summary>
public class RaceJobsSensorRuleTests
{
	static TestAITSensorController Sensors()
	{
		TestAITSensorController sensors = Scenes.MainCamera().GetComponent<TestAITSensorController>();
		// One frame first, so Start runs on the level's scripts before any button is handled.
		Engine.Step(0.1f);
		return sensors;
	}

	/// <summary>Released after 0.05 or 0.5 s: a 0.1 s decay either crosses zero and snaps to it, or just shrinks.</summary>
	[Theory]
	[InlineData(1, 0f)]
	[InlineData(10, 0.4f)]
	public void ReleasedInputsDecayAndSnapToZeroInsteadOfCrossingIt(int heldFrames, float expected)
	{
		Scenes.Reset();
		TestAITSensorController sensors = Sensors();
		sensors.SharedHandler("GasPedal");
		sensors.SharedHandler("LeftSteerArrow");
		// Worked numbers for the doc comment: 0.05 s held gives 0.05, and a 0.1 s decay would
		// reach -0.05, so the value snaps to 0. 0.5 s held gives 0.5, which decays to 0.4. Left
		// steering is the negative side.
		Scenes.Steps(heldFrames, 0.05f);
		sensors.SharedHandler("GasPedal");
		sensors.SharedHandler("LeftSteerArrow");
		Engine.Step(0.1f);
		Assert.Equal(expected, sensors.Accel, 5);
		Assert.Equal(-expected, sensors.Steer, 5);
	}

	[Fact]
	public void HeldInputsStopAtOneSoTheReverseStartsFromThere()
	{
		Scenes.Reset();
		TestAITSensorController sensors = Sensors();
		sensors.SharedHandler("GasPedal");
		sensors.SharedHandler("RightSteerArrow");
		Scenes.Steps(15, 0.1f);
		Assert.Equal(1f, sensors.Accel);
		Assert.Equal(1f, sensors.Steer);
		sensors.SharedHandler("GasPedal");
		sensors.SharedHandler("RightSteerArrow");
		sensors.SharedHandler("BrakePedal");
		sensors.SharedHandler("LeftSteerArrow");
		// Over 0.3 s, accel falls from 1 to 0.4, 2 per second, while steering falls from 1 to 0.7,
		// 1 per second.
		Scenes.Steps(3, 0.1f);
		Assert.Equal(0.4f, sensors.Accel, 4);
		Assert.Equal(0.7f, sensors.Steer, 4);
	}
}

/// <summary>
/// Each test builds the fork scene with Scenes.Fork and enters it once, checking both the path
/// database and the crossroad's car list.
/// </summary>
public class RaceJobsForkRuleTests
{
	/// <summary>A car already in the crossroad enters the fork turned by the given heading.</summary>
	[Theory]
	[InlineData(29.5f, true)]
	[InlineData(-29.5f, true)]
	[InlineData(30.5f, false)]
	public void OnlyCarsWithin30DegreesOfTheForkTakeIt(float heading, bool along)
	{
		Scenes.Reset();
		AIT_SharedRefs car;
		AIT_CrossroadController crossroad;
		AIT_WayFork fork = Scenes.Fork(out car, out crossroad);
		// The car is put in the crossroad first, so a turned entry can be seen to take it out
		// again.
		crossroad.EnterToCrossroad(car.transform);
		car.transform.eulerAngles = new Vector3(0, heading, 0);
		RaceJobsScene.Enter(fork.gameObject, car);
		Assert.Equal(along, RaceJobsScene.PathDB().CarForks.ContainsKey(car.transform));
		Assert.Equal(along ? 1 : 0, crossroad.Cars.Count);
	}

	[Fact]
	public void NegativeZDirectionReversesTheForksForward()
	{
		Scenes.Reset();
		AIT_SharedRefs car;
		AIT_CrossroadController crossroad;
		AIT_WayFork fork = Scenes.Fork(out car, out crossroad);
		fork.ZDirection = -1;
		// A ZDirection of -1 turns the fork's forward around, so a car heading 180° counts as
		// going along it.
		car.transform.eulerAngles = new Vector3(0, 180, 0);
		RaceJobsScene.Enter(fork.gameObject, car);
		Assert.Same(fork, RaceJobsScene.PathDB().CarForks[car.transform]);
		Assert.Single(crossroad.Cars);
	}
}

/// <summary>
/// Cx, area and air density are set to round values so the expected force can be worked by hand.
/// </summary>
public class RaceJobsDragRuleTests
{
	/// <summary>Cx 0.5, area 2, density 1: 0.5·0.5·2·1·v²; below v² 0.001 there is no drag.</summary>
	[Theory]
	[InlineData(0f, 3f, 4f, 12.5f)]
	[InlineData(0.03f, 0f, 0f, 0f)]
	public void DragIsHalfCxAreaDensitySpeedSquaredAgainstVelocity(float vx, float vy, float vz, float expected)
	{
		Scenes.Reset();
		GameObject car = new GameObject("Car", typeof(Rigidbody), typeof(CarDynamics), typeof(AerodynamicResistance));
		AerodynamicResistance drag = car.GetComponent<AerodynamicResistance>();
		drag.Cx = 0.5f;
		drag.Area = 2;
		car.GetComponent<CarDynamics>().airDensity = 1;
		Rigidbody body = car.GetComponent<Rigidbody>();
		// (0, 3, 4) has speed 5 and v² 25, so 0.5 × 0.5 × 2 × 1 × 25 = 12.5. (0.03, 0, 0) has v²
		// 0.0009, under the 0.001 floor, so the expected force is 0.
		body.velocity = new Vector3(vx, vy, vz);
		Engine.Step(0.02f);
		Assert.Equal(expected, drag.dragForce, 4);
		RaceJobsScene.AssertVec(-expected * body.velocity.normalized, body.force);
	}
}

/// <summary>
/// Camera tests build both cars with Scenes.PlayerAndRival and read yaw and pitch back from
/// CarCameras.
/// </summary>
public class RaceJobsCameraRuleTests
{
	/// <summary>
	/// Orbit seeded at the given pitch, dragged by Mouse Y (3° per unit); a 0.1 s frame completes
	/// the slerp, so the camera shows the clamped pitch: 8..80, after taking one turn off past 360.
	/// </summary>
	[Theory]
	[InlineData(14f, 3f, 8f)]
	[InlineData(14f, -30f, 80f)]
	[InlineData(350f, -10f, 20f)]
	public void OrbitPitchIsWrappedThenClampedTo8To80(float seed, float mouseY, float expected)
	{
		Scenes.Reset();
		Scenes.PlayerAndRival();
		CarCameras cams = GameObject.Find("Main Camera").GetComponent<CarCameras>();
		cams.transform.eulerAngles = new Vector3(seed, 0, 0);
		cams.SetFreeCamera();
		Input.MouseButtons[0] = true;
		Input.mousePosition = new Vector3(500, 500, 0);
		// Pitch minus 3 × Mouse Y: 14 − 9 = 5 → 8; 14 + 90 = 104 → 80; 350 is taken as -10, and
		// -10 + 30 = 20.
		Input.Axes["Mouse Y"] = mouseY;
		Engine.Step(0.1f);
		Assert.Equal(expected, cams.transform.eulerAngles.x, 2);
	}

	/// <summary>The lag closes at twice the gap per second, but not within 0.5°.</summary>
	[Theory]
	[InlineData(0.4f, -0.4f)]
	[InlineData(20f, -16f)]
	public void YawLagClosesOutsideTheHalfDegreeDeadZone(float heading, float secondYaw)
	{
		Scenes.Reset();
		AIT_SharedRefs[] cars = Scenes.PlayerAndRival();
		CarCameras cams = GameObject.Find("Main Camera").GetComponent<CarCameras>();
		cars[0].transform.eulerAngles = new Vector3(0, heading, 0);
		Engine.Step(0.1f);
		Assert.Equal(-heading, cams.yawAngle, 3);
		// Worked numbers: a 20° gap closes by 2 × 20 × 0.1 = 4 in the second frame, giving -16. A
		// 0.4° gap is inside the dead zone and stays.
		Engine.Step(0.1f);
		Assert.Equal(secondYaw, cams.yawAngle, 3);
	}

	/// <summary>
	/// Circling twice keeps the lag at its steady 20°, and a new target's heading restarts it at 0.
	/// </summary>
	[Fact]
	public void YawLagUnwrapsEveryTurnAndRestartsOnNewTarget()
	{
		Scenes.Reset();
		AIT_SharedRefs[] cars = Scenes.PlayerAndRival();
		CarCameras cams = GameObject.Find("Main Camera").GetComponent<CarCameras>();
		for (int i = 1; i <= 72; i++)
		{
			cars[0].transform.eulerAngles = new Vector3(0, i * 10 % 360, 0);
			// 10° per 0.25 s frame is 40° per second. The lag settles where 2 × lag = 40, at 20°,
			// and stays there only if the wrap from 350° to 0° is unwrapped rather than read as a
			// 350° jump.
			Engine.Step(0.25f);
		}
		Assert.Equal(-20f, cams.yawAngle, 1);
		cars[1].transform.eulerAngles = new Vector3(0, 10, 0);
		cams.ChangeTarget(cars[1].transform);
		Engine.Step(0.25f);
		Assert.Equal(0f, cams.yawAngle, 3);
	}
}
