/*
 * The example: does the engine's part for each job of the game's scripts (builds the scene, sets
 * the inputs, steps frames, sends the messages Unity and NGUI would send) and prints what came out.
 */
using System;
using UnityEngine;

public static class Program
{
	/// <summary>
	/// Called at the start of every job: Reset empties the scene, the inputs, the configuration and
	/// the race statics, so no object, axis or saved tuning from an earlier job reaches the next
	/// one. Only then is the heading printed.
	/// </summary>
	static void Job(string title)
	{
		Scenes.Reset();
		Console.WriteLine();
		Console.WriteLine("== " + title);
	}

	/// <summary>
	/// Prints one result line indented under the heading. The value becomes text by string
	/// concatenation, so a null value prints as nothing after the colon.
	/// </summary>
	static void Show(string what, object value)
	{
		Console.WriteLine("   " + what + ": " + value);
	}

	public static void Main()
	{
		Job("sensor buttons");
		// MainCamera builds the FPS counter, the menu controller and Main Camera. The sensor
		// controller read here is the one on Main Camera.
		TestAITSensorController sensors = Scenes.MainCamera().GetComponent<TestAITSensorController>();
		// One object per sensor name. Press later finds these objects by name, so the names here
		// must match the ones passed to Press.
		foreach (string button in new[] { "GasPedal", "BrakePedal", "LeftSteerArrow", "RightSteerArrow", "ReloadLevel" })
			new GameObject(button, typeof(AITSensorReceiver));
		// A 0.1 s frame is stepped before the first press, so the new components have gone through
		// a frame before any OnPress arrives.
		Engine.Step(0.1f);
		Scenes.Press("GasPedal", "RightSteerArrow");
		// 5 frames of 0.1 s each make the 0.5 s in the label.
		Scenes.Steps(5, 0.1f);
		Show("gas and right held 0.5 s: Accel, Steer", sensors.Accel + ", " + sensors.Steer);
		// Gas and right get OnPress a second time, together with brake and left. The labels that
		// follow treat this second press as letting go of gas and right.
		Scenes.Press("GasPedal", "RightSteerArrow", "BrakePedal", "LeftSteerArrow");
		// 10 × 0.1 s = 1 s of holding brake and left.
		Scenes.Steps(10, 0.1f);
		Show("brake and left held 1 s: Accel, Steer (clamped)", sensors.Accel + ", " + sensors.Steer);
		Scenes.Press("BrakePedal", "LeftSteerArrow");
		// Brake and left were pressed a second time just above. 3 × 0.1 s gives the 0.3 s the
		// label calls released.
		Scenes.Steps(3, 0.1f);
		Show("released 0.3 s: Accel, Steer", sensors.Accel + ", " + sensors.Steer);
		// MainCamera created the counter disabled, so this line shows whether anything in the
		// scene turned it on.
		Show("FPS counter on", GameObject.Find("Advanced FPS Counter").GetComponent<CodeStage.AdvancedFPSCounter.AFPSCounter>().enabled);
		Scenes.Press("ReloadLevel");
		// The FPS counter is searched for again by name, not through a kept reference, after
		// ReloadLevel is pressed.
		Show("reload: level loaded, FPS counter on", Application.loadedLevel + ", " + GameObject.Find("Advanced FPS Counter").GetComponent<CodeStage.AdvancedFPSCounter.AFPSCounter>().enabled);

		Job("road fork trigger");
		AIT_SharedRefs car;
		AIT_CrossroadController crossroad;
		// Fork hands back the player car and the crossroad through the out parameters, and has
		// already stepped one frame.
		AIT_WayFork fork = Scenes.Fork(out car, out crossroad);
		// The car's BoxCollider on its "Collider" child is passed as the message argument, in the
		// way Unity passes the entering collider.
		Collider carCollider = car.transform.FindChild("Collider").GetComponent<BoxCollider>();
		// First entry: the car still has identity rotation, the same as the fork object, so it is
		// lined up with the fork.
		fork.gameObject.SendMessage("OnTriggerEnter", carCollider);
		Show("along: car's fork, cars in crossroad", GameObject.Find("Main Camera").GetComponent<AIT_PathDatabase>().CarForks[car.transform].name + ", " + crossroad.Cars.Count);
		// Yawed 90°, the car's forward becomes +x, crosswise to the fork's default forward +z. The
		// same collider then enters again.
		car.transform.eulerAngles = new Vector3(0, 90, 0);
		fork.gameObject.SendMessage("OnTriggerEnter", carCollider);
		Show("across: cars in crossroad", crossroad.Cars.Count);

		Job("air drag");
		Rigidbody moving = new GameObject("Car", typeof(Rigidbody), typeof(CarDynamics), typeof(AerodynamicResistance)).GetComponent<Rigidbody>();
		// 10 m/s along x, then one 0.02 s frame. Both the drag value and the rigidbody's force are
		// printed.
		moving.velocity = new Vector3(10, 0, 0);
		Engine.Step(0.02f);
		Show("drag at 10 m/s, force", moving.GetComponent<AerodynamicResistance>().dragForce + " N, " + moving.force);
		// Zero velocity for the case at rest, again after one frame.
		moving.velocity = Vector3.zero;
		Engine.Step(0.02f);
		Show("drag at rest", moving.GetComponent<AerodynamicResistance>().dragForce);

		Job("axis car controller");
		// Drivetrain sits on the same object as AxisCarController. The gear is read through the
		// controller's drivetrain field.
		AxisCarController axis = new GameObject("Car", typeof(Drivetrain), typeof(AxisCarController)).GetComponent<AxisCarController>();
		// Full left steer, full throttle and half brake, with ShiftUp in ButtonsDown for the first
		// frame.
		Input.Axes["Horizontal"] = -1;
		Input.Axes["Throttle"] = 1;
		Input.Axes["Brake"] = 0.5f;
		Input.ButtonsDown.Add("ShiftUp");
		Engine.Step(0.02f);
		Show("throttle, brake, steering, gear after ShiftUp", axis.throttle + ", " + axis.brake + ", " + axis.steering + ", " + axis.drivetrain.gear);
		// Main does not remove ShiftUp from ButtonsDown before this second frame. The label calls
		// this still held.
		Engine.Step(0.02f);
		Show("gear with ShiftUp still held", axis.drivetrain.gear);
		// ShiftDown is added to the set, next to ShiftUp.
		Input.ButtonsDown.Add("ShiftDown");
		Engine.Step(0.02f);
		Show("gear after ShiftDown", axis.drivetrain.gear);

		Job("blob shadow");
		GameObject parent = new GameObject("Car");
		// The blob child is made at local zero under an unmoved parent.
		Scenes.Child(parent.transform, "Blob", Vector3.zero, typeof(BlobShadowController));
		// The parent is moved to (5,1,2) and yawed 90° only after the child exists. One frame
		// follows, and the blob's world position and axes are printed.
		parent.transform.position = new Vector3(5, 1, 2);
		parent.transform.eulerAngles = new Vector3(0, 90, 0);
		Engine.Step(0.02f);
		Transform blob = parent.transform.FindChild("Blob");
		Show("blob position, forward, up", blob.position + ", " + blob.forward + ", " + blob.up);

		Job("car cameras");
		// Player at the origin, rival at (3,0,10), one frame already stepped.
		AIT_SharedRefs[] cars = Scenes.PlayerAndRival();
		CarCameras cams = GameObject.Find("Main Camera").GetComponent<CarCameras>();
		Transform camTF = cams.transform;
		// Read after the first frame, before any camera switching.
		Show("chase camera position", camTF.position);
		cams.SwitchFreeCamera();
		// Button 0 is down at (500,500) with Mouse X 3 and Mouse Y -2 for exactly one frame. It is
		// released before the next frames.
		Input.MouseButtons[0] = true;
		Input.mousePosition = new Vector3(500, 500, 0);
		Input.Axes["Mouse X"] = 3;
		Input.Axes["Mouse Y"] = -2;
		Engine.Step(0.02f);
		Input.MouseButtons[0] = false;
		// ScrollWheel stays at 1 for all 50 frames (1 s) because it is zeroed only afterwards. The
		// printed orbit therefore includes the wheel and any motion that went on after the drag.
		Input.Axes["Mouse ScrollWheel"] = 1;
		Scenes.Steps(50, 0.02f);
		Show("orbit after drag, wheel and inertia: distance, position", cams.distance + ", " + camTF.position);
		Input.Axes["Mouse ScrollWheel"] = 0;
		// The label calls index 1 the front bumper. Main_Camera_Front_Bumper sits at local
		// (0,0.4,2.2) on the player.
		cams.SetCamera(1);
		Engine.Step(0.02f);
		Show("front bumper mount position", camTF.position);
		cams.SetNullCamera();
		Engine.Step(0.02f);
		Show("chase again: distance, height", cams.distance + ", " + cams.height);
		// The hood mount sits at local (0,1.1,0.8). Enabled and position are read at once, with no
		// frame stepped.
		cams.SetLocalCamera(cars[0].transform.FindChild("Main_Camera_Hood"));
		Show("local camera: enabled, position", cams.enabled + ", " + camTF.position);
		// The external mount sits at local (0,1.5,-5), and is read again with no frame.
		cams.SetWorldCamera(cars[0].transform.FindChild("Main_Camera_External"));
		Show("world camera position", camTF.position);
		cams.SetPreStartCamera();
		Show("pre-start: enabled, yaw", cams.enabled + ", " + cams.yawAngle);
		cams.SetFreeCamera();
		Show("free camera index", cams.gindex);
		// SwitchFreeCamera has now been called three times in this job: once before the drag and
		// twice here.
		cams.SwitchFreeCamera();
		cams.SwitchFreeCamera();
		Show("switch free twice: garage", cams.garage);
		// The target is moved to the rival and one frame is stepped before reading the position.
		cams.ChangeTarget(cars[1].transform);
		Engine.Step(0.02f);
		Show("target changed to rival, camera position", camTF.position);
		cams.ChangeTarget(cars[0].transform);
		// The player's render controller gets camera mode -1. The car is then yawed 30° and one
		// frame is stepped, before the camera yaw and TireFL's active state are read.
		cars[0].RenderC.SetCameraMode(-1);
		cars[0].transform.eulerAngles = new Vector3(0, 30, 0);
		Engine.Step(0.02f);
		Show("player turned 30: yaw, FL tire shown", cams.yawAngle + ", " + cars[0].RenderC.RecursiveFindTransform("TireFL").gameObject.activeSelf);

		Job("steer trigger");
		car = Scenes.Car("Player", false, Vector3.zero);
		SteerTrigger steer = new GameObject("SteerZone", typeof(BoxCollider), typeof(SteerTrigger)).GetComponent<SteerTrigger>();
		// A fresh curve object is assigned, so the comparison below checks whether this exact
		// curve reached the car's input.
		steer.SteerCurve = new AnimationCurve();
		steer.gameObject.SendMessage("OnTriggerEnter", car.transform.FindChild("Collider").GetComponent<BoxCollider>());
		Show("car's input has the trigger's curve", car.InputC.SteerCurve == steer.SteerCurve);

		// Each mode gets its own scene, because Job resets first.
		foreach (GameModeE mode in new[] { GameModeE.Race, GameModeE.Studio })
		{
			Job("blobs, lights and sound, " + mode + " mode");
			// Must follow Job, because Reset puts Mode back to Race.
			Configuration.Mode = mode;
			car = Scenes.Car("Rival", true, Vector3.zero);
			SoundController sound = car.gameObject.AddComponent<SoundController>();
			TestAddBlobs blobs = car.gameObject.AddComponent<TestAddBlobs>();
			// Both flags are set on the added components before the first frame runs.
			blobs.SoundEnable = blobs.RivalCar = true;
			Engine.Step(0.02f);
			// FindChild on the root only looks at direct children of the car.
			Show("blob under car", car.transform.FindChild("CarShadowBlob(Clone)").localPosition);
			Transform lens = car.transform.FindChild("Body").FindChild("LensLights");
			// The spot light's name depends on the mode. The loop goes over LensLights' direct
			// children only.
			string lights = mode == GameModeE.Studio ? "FrontSpotLightStudio(Clone)" : "FrontSpotLight(Clone)";
			foreach (Transform t in lens)
				if (t.name == lights) Show(lights, t.localPosition);
			Show("engine sound, pitch, rival level", sound.engineThrottle.name + ", " + sound.engineThrottlePitchFactor + ", " + sound.SoundLevel);
		}

		Job("test scene loader");
		new GameObject("Loader", typeof(TestLoadScene));
		// 99 frames of 0.1 s reach 9.9 s. The 2 further frames below reach 10.1 s, so the two
		// readings fall on either side of 10 s.
		Scenes.Steps(99, 0.1f);
		Show("level after 9.9 s", Application.loadedLevel);
		Scenes.Steps(2, 0.1f);
		Show("level after 10.1 s", Application.loadedLevel);

		Job("slider release");
		// Only the message is sent. Main prints nothing for this job beyond its heading.
		new GameObject("Slider", typeof(UISliderEventReceiver)).SendMessage("OnRelease");

		Job("spoiler row release");
		GarageInterfaceController garage = Scenes.GarageScene();
		garage.gameObject.SendMessage("ShowSpoilers");
		// GetChild(2) is the third row under the grid, which the label calls row 3. ReleaseItem
		// goes to its Background, the object that carries UISpoilerItemReceiver in the item
		// pattern.
		garage.Spoilers.ListGrid.transform.GetChild(2).FindChild("Background").gameObject.SendMessage("ReleaseItem");
		Show("row 3 colour, spoiler mounted", garage.Spoilers.ListGrid.transform.GetChild(2).FindChild("Background").GetComponent<UISprite>().color + ", " + garage.Car.VisTunC.RecursiveFindTransform("sp3(Clone)"));

		Job("suspension scroll forwards");
		garage = Scenes.GarageScene();
		garage.gameObject.SendMessage("ShowSuspension");
		// Bar starts every scroll bar at 0.5. Here it is set to 1 and OnDrag is sent to the bar
		// object, which carries UISuspensionScrollEventsForwards.
		garage.Suspension.SuspDistScrollBar.scrollValue = 1;
		garage.Suspension.SuspDistScrollBar.gameObject.SendMessage("OnDrag");
		Show("bar at 1 after drag: label", garage.Suspension.SuspensionDistLabel.text);

		Job("suspension arrows");
		garage = Scenes.GarageScene();
		garage.gameObject.SendMessage("ShowSuspension");
		// The garage is built once for all four arrows, so each arrow starts from the values the
		// previous one left. Each arrow is pressed, held for 10 × 0.1 s = 1 s, then pressed again.
		foreach (string arrow in new[] { "ArrowLeft", "ArrowLeftDist", "ArrowRight", "ArrowRightDist" })
		{
			Scenes.Press(arrow);
			Scenes.Steps(10, 0.1f);
			Scenes.Press(arrow);
			Show(arrow + " held 1 s: distance, mass", garage.Suspension.SuspensionDistLabel.text + ", " + garage.Suspension.MassPointLabel.text);
		}

		Job("spoiler shop");
		garage = Scenes.GarageScene();
		SpoilersInterfaceController shop = garage.Spoilers;
		garage.gameObject.SendMessage("ShowSpoilers");
		Show("open: set, rows, panel stretched", shop.CurSetNameLabel.text + ", " + shop.ListGrid.transform.childCount + ", " + garage.PanelStretched);
		// The label names this choice Wing, whose ResId in SpoilerDatabase is 3.
		shop.ItemReleaseHandler(3);
		Show("select Wing: parameters shown, percents", shop.ParametersRoot.activeSelf + ", " + shop.LengthPercent.text + " " + shop.HeightPercent.text);
		// Slider arrow 2 is pressed, held for 1 s and pressed again. Arrow 1 is pressed twice with
		// no frame in between, the tap of the label.
		shop.SetPressSliderArrows(2);
		Scenes.Steps(10, 0.1f);
		shop.SetPressSliderArrows(2);
		shop.SetPressSliderArrows(1);
		shop.SetPressSliderArrows(1);
		Show("length held 1 s and released, height tapped", shop.LengthPercent.text + " " + shop.HeightPercent.text + ", spoiler scale " + garage.Car.VisTunC.RecursiveFindTransform("sp3(Clone)").localScale);
		// The set switches are printed after one step right and after two steps left. There are
		// three groups in SpoilerDatabase.
		shop.SpoilersSwitchSetRight();
		Show("set 1: name, rows, parameters shown", shop.CurSetNameLabel.text + ", " + shop.ListGrid.transform.childCount + ", " + shop.ParametersRoot.activeSelf);
		shop.SpoilersSwitchSetLeft();
		shop.SpoilersSwitchSetLeft();
		Show("set 3: name, parameters shown", shop.CurSetNameLabel.text + ", " + shop.ParametersRoot.activeSelf);
		shop.SpoilersSwitchSetLeft();
		shop.ItemReleaseHandler(3);
		shop.SpoilersBuy();
		// CheckSpoiler's result is fed to GetSpoilers to read back what the purchase saved for
		// Player.
		SpoilerInfo saved = Configuration.GetSpoilers(Configuration.CheckSpoiler("Player"));
		Show("bought: id, length, height, old label", saved.ResId + ", " + saved.LengthAdjust + ", " + saved.HeightAdjust + ", " + shop.OldSpoilerLabel.text);
		shop.SpoilersSwitchSetRight();
		shop.ItemReleaseHandler(4);
		// Another set and item are chosen first, so the return to the old spoiler has something to
		// undo.
		shop.SpoilersReturnOld();
		Show("return old: set, length", shop.CurSetNameLabel.text + ", " + shop.LengthPercent.text);
		// Buys with nothing changed since the return. Then a second buy is followed directly by a
		// sell.
		shop.SpoilersBuy();
		Show("buy unchanged: saved spoiler", Configuration.CheckSpoiler("Player"));
		shop.SpoilersBuy();
		shop.SpoilersSell();
		Show("buy then sell: saved spoiler, old buttons shown", Configuration.CheckSpoiler("Player") + ", " + shop.SellSpoilerButton.activeSelf);
		// Three camera changes, each printing the index and where Main Camera went. The garage has
		// the view points CameraPosition2 to CameraPosition4.
		for (int i = 0; i < 3; i++)
		{
			shop.SpoilersChangeCamera();
			Show("camera position " + shop.CurrentCameraPos, GameObject.Find("Main Camera").transform.position);
		}
		shop.Unload();
		Show("unload: rows, root shown, panel stretched", shop.ListGrid.transform.childCount + ", " + shop.Root.activeSelf + ", " + garage.PanelStretched);
		// Counts every node under the car whose name starts with "sp" and ends with "(Clone)".
		Show("spoiler models on the car", CountNamed(garage.Car.transform, "(Clone)", "sp"));

		Job("suspension screen");
		garage = Scenes.GarageScene();
		SuspensionInterface susp = garage.Suspension;
		garage.gameObject.SendMessage("ShowSuspension");
		Show("open with none: old label, distance, mass", susp.OldParametersLabel.text + ", " + susp.SuspensionDistLabel.text + ", " + susp.MassPointLabel.text);
		susp.SetPressSliderArrows(3);
		// 8 × 0.1 s = 0.8 s of holding arrow 3.
		Scenes.Steps(8, 0.1f);
		susp.SetPressSliderArrows(3);
		susp.SetPressSliderArrows(2);
		susp.SetPressSliderArrows(2);
		Show("height held 0.8 s, mass tapped", susp.SuspensionDistLabel.text + ", " + susp.MassPointLabel.text + ", body at " + garage.Car.transform.FindChild("Body").localPosition);
		// Install runs three times: after the change, again with nothing changed, and once more
		// before Unload.
		susp.SuspensionInstall();
		Show("install: old label", susp.OldParametersLabel.text);
		susp.SuspensionInstall();
		Show("install unchanged: saved", Configuration.CheckSuspension("Player"));
		susp.SuspensionInstall();
		susp.Unload();
		Show("unload: root shown, panel stretched", susp.Root.activeSelf + ", " + garage.PanelStretched);
		// The same scene is reopened, so the screen now opens with the values installed above.
		garage.gameObject.SendMessage("ShowSuspension");
		Show("open with installed: old label, distance", susp.OldParametersLabel.text + ", " + susp.SuspensionDistLabel.text);
		susp.SuspensionReturnStock();
		Show("stock: saved, old label", Configuration.CheckSuspension("Player") + ", " + susp.OldParametersLabel.text);

		foreach (int quality in new[] { 0, 3 })
		{
			Job("render controller at quality " + quality);
			// Must follow Job, because Reset sets the quality level to 3.
			Configuration.Data.GraphicsQualityLevel = quality;
			cars = Scenes.PlayerAndRival();
			AIT_RenderController render = cars[0].RenderC;
			// The body material is read once, before any particle or camera switching.
			Material bodyMat = cars[0].VisTunC.GetCurrentBody().renderer.material;
			// With an empty prefix, CountNamed matches any node anywhere under the car whose name
			// ends with ShadowProjector(Clone), since every string starts with "".
			Show("shadow projector, flares shown, body reflection", (CountNamed(cars[0].transform, "ShadowProjector(Clone)", "") > 0) + ", "
				+ cars[0].transform.FindChild("Body").FindChild("LensLights").gameObject.activeSelf + ", " + bodyMat.GetTexture("_Cube"));
			Show("rival body reflection", cars[1].VisTunC.GetCurrentBody().renderer.material.GetTexture("_Cube"));
			Show("nitro emitters", CountNamed(cars[0].transform, "ExhaustNitro(Clone)", ""));
			render.SwitchNitroParticles(true);
			Show("nitro on", cars[0].VisTunC.ExhaustsParent.FindChild("ExhaustNitro(Clone)").particleEmitter.emit);
			render.SwitchBurnoutPaticles(true);
			render.SetBurnoutParticlesIntensity(2);
			// Particles matches exact names across the whole car hierarchy. Indexes 0 and 1 below
			// need at least two systems of each name.
			ParticleSystem[] burn = Scenes.Particles(cars[0], "Burnout"), smoke = Scenes.Particles(cars[0], "TireSmoke");
			Show("burnout 2: burnout rates, smoke rates", burn[0].emissionRate + "/" + burn[1].emissionRate + ", " + smoke[0].emissionRate + "/" + smoke[1].emissionRate);
			render.SetBurnoutHideMode(1);
			render.SetBurnoutParticlesIntensity(1);
			Show("hide mode 1: emitting, rates", burn[0].enableEmission + "/" + burn[1].enableEmission + ", " + burn[0].emissionRate + "/" + burn[1].emissionRate);
			render.SwitchBurnoutPaticles(false);
			// 100 × 0.02 s = 2 s after switching off. The 60 further frames below make 3.2 s.
			Scenes.Steps(100, 0.02f);
			Show("burnout off 2 s: shown", burn[1].gameObject.activeSelf);
			Scenes.Steps(60, 0.02f);
			Show("burnout off 3.2 s: shown", burn[1].gameObject.activeSelf);
			render.SwitchDustParticles(true);
			Show("dust emitting", Scenes.Particles(cars[0], "DustParticles(Clone)")[0].enableEmission);
			render.SwitchDriftParticles(true);
			render.SetDriftParticlesRate(30);
			Show("drift angle 30 rate", Scenes.Particles(cars[0], "DriftParticles(Clone)")[0].emissionRate);
			Transform cam = GameObject.Find("Main Camera").transform;
			// CarCameras is disabled so the camera stays where it is placed. At (-0.7,1,15) with
			// yaw 180 it faces -z, toward the left front light at world (-0.7,0.6,2), 13 units
			// ahead along z.
			cam.GetComponent<CarCameras>().enabled = false;
			cam.position = new Vector3(-0.7f, 1, 15);
			cam.eulerAngles = new Vector3(0, 180, 0);
			Scenes.Steps(6, 0.02f);
			LensFlare front = cars[0].transform.FindChild("Body").FindChild("LensLights").FindChild("LeftFrontLight").GetComponent<LensFlare>();
			Show("camera ahead at 13 units: front flare brightness", front.brightness);
			// The offset from the light is (-7.3,0.4,13). Its angle from the light's forward +z is
			// atan(7.3/13) ≈ 29°, the 30 degrees of the label.
			cam.position = new Vector3(-8, 1, 15);
			cam.LookAt(new Vector3(-0.7f, 0.6f, 2));
			Scenes.Steps(6, 0.02f);
			Show("camera 30 degrees aside: front flare brightness, shown", front.brightness + ", " + front.gameObject.activeSelf);
			cam.GetComponent<CarCameras>().enabled = true;
			// CarCameras is enabled again, and mode 0 is set before the yaw angles -12, 30 and 3
			// are tried in turn.
			render.SetCameraMode(0);
			foreach (float yaw in new[] { -12f, 30f, 3f })
			{
				render.SetYawAngle(yaw);
				Show("yaw " + yaw + ": FL, FR tires shown, front elements shown", Shown(cars[0], "TireFL") + ", " + Shown(cars[0], "TireFR") + ", " + Shown(cars[0], "FrontElements"));
			}
			// The rival is put straight ahead of the player at the origin, first 40 and then 20
			// units along z, with one frame each.
			cars[1].transform.position = new Vector3(0, 0, 40);
			Engine.Step(0.02f);
			Show("rival 40 units away: driver, brake shown", Shown(cars[1], "driver") + ", " + Shown(cars[1], "Brake"));
			cars[1].transform.position = new Vector3(0, 0, 20);
			Engine.Step(0.02f);
			Show("rival 20 units away: driver shown", Shown(cars[1], "driver"));
			render.SwitchBottomColliderState(true);
			Show("bottom collider up: centre of mass", cars[0].rigidbody.centerOfMass);
		}

		foreach (bool restart in new[] { false, true })
		{
			Job("visual tuning" + (restart ? " after a restart" : ""));
			if (restart)
			{
				// Must follow Job, because Reset clears both race statics.
				StaticRaceController.AfterRestart = true;
				StaticRaceController.AR_RivalData = new AfterRestartRivalData { ColorN = 2, BodyKitN = 1 };
			}
			// Set after Job's reset and before PlayerAndRival builds and starts the cars, so the
			// tuning is in place on the cars' first frame.
			Configuration.Data.GraphicsChromeShadersN = 1;
			CarTuning tuning = Configuration.GetTuning("Player");
			tuning.Kit = 1;
			tuning.Disks = new DefWheelData { DiskID = 3, Profile = 2 };
			// Two paints: a metallic blue and a matt grey.
			tuning.Colors = new[] { new PaintInfo { _Color = new Color(0.2f, 0.3f, 0.9f), MatType = PaintMaterialTypeE.Metallic },
				new PaintInfo { _Color = new Color(0.4f, 0.4f, 0.4f), MatType = PaintMaterialTypeE.Matt } };
			tuning.Spoiler = new SpoilerInfo { ResId = 2, LengthAdjust = 0.25f, HeightAdjust = -0.1f };
			tuning.Neon = new NeonInfo { ResId = 2, LampColor = new Color(0, 1, 1), Flicker = 1.5f };
			tuning.Suspension = new SuspensionInfo { SuspensionDistance = 0.25f, MassPointPercent = 1 };
			cars = Scenes.PlayerAndRival();
			AIT_VisualTuningController tun = cars[0].VisTunC;
			Show("player kit kept, body material, body colour", Kept(tun.BodyKitsGO) + ", "
				+ tun.GetCurrentBody().renderer.material.name + ", " + tun.GetCurrentBody().renderer.material.color);
			Show("front-left wheel at", tun.RecursiveFindTransform("wheelFL").localPosition);
			Transform disk = tun.DisksGO[0].transform;
			Show("disk, scale, layer, material", disk.name + ", " + disk.localScale + ", " + disk.gameObject.layer + ", " + disk.renderer.material.name);
			Show("tyre mesh, brake scale", tun.WheelsGO[0].GetComponent<MeshFilter>().mesh.name + ", " + tun.BrakesGO[0].transform.localScale);
			Transform spoiler = tun.RecursiveFindTransform("sp2(Clone)");
			Show("spoiler scale, material", spoiler.localScale + ", " + spoiler.renderer.material.name);
			Show("body ride height, tilt", tun.BodyContainer.localPosition.y + ", " + tun.BodyContainer.eulerAngles.x);
			Show("neon lamp, colour", tun.NeonRenders[0].material.GetTexture("_MainTex").name + ", " + tun.NeonColor);
			// 37 × 0.02 s = 0.74 s. Adding the 0.02 s frame PlayerAndRival already stepped gives
			// the 0.76 s of the label.
			Scenes.Steps(37, 0.02f);
			Show("neon 0.76 s into the fade: alpha", tun.NeonColor.a);
			Show("exhaust nozzles, chrome", tun.ExhaustsPositions.Length + ", " + (tun.ExhaustsParent.childCount > 0));
			Show("chrome nozzle material (standard exhausts removed with kit 0)", CountNamed(cars[0].transform, "nozzle_left", ""));
			tun.OverrideUserSuspensionDistance(1);
			// 150 × 0.02 s = 3 s after the override to 1.
			Scenes.Steps(150, 0.02f);
			Show("ride height raised to 1: body y", tun.BodyContainer.localPosition.y);
			AIT_VisualTuningController rivalTun = cars[1].VisTunC;
			Show("rival colour, kit kept, neon kept, restart data", rivalTun.GetCurrentBody().renderer.material.color + ", " + Kept(rivalTun.BodyKitsGO) + ", " + (rivalTun.NeonParent != null) + ", "
				+ StaticRaceController.AR_RivalData.ColorN + "/" + StaticRaceController.AR_RivalData.BodyKitN);
			// Counts the reflection objects flagged MinorObject against the list's total.
			Show("rival minor reflection objects", rivalTun.ReflectionObjects.FindAll(o => o.MinorObject).Count + " of " + rivalTun.ReflectionObjects.Count);
		}
	}

	/// <summary>
	/// Counts t and all its descendants whose name starts with prefix and ends with name; an empty
	/// prefix matches every name. For example, "sp3(Clone)" is counted for ("(Clone)", "sp"), while
	/// "ExhaustNitro(Clone)" is not.
	/// </summary>
	static int CountNamed(Transform t, string name, string prefix)
	{
		int n = t.name.StartsWith(prefix) && t.name.EndsWith(name) ? 1 : 0;
		foreach (Transform c in t) n += CountNamed(c, name, prefix);
		return n;
	}

	/// <summary>
	/// Joins the names of the non-null kits with "/" in array order. [null, kit01] gives "kit01",
	/// and all null gives "".
	/// </summary>
	static string Kept(Transform[] kits)
	{
		return string.Join("/", Array.ConvertAll(Array.FindAll(kits, k => k != null), k => k.name));
	}

	static bool Shown(AIT_SharedRefs car, string name)
	{
		return car.RenderC.RecursiveFindTransform(name).gameObject.activeSelf;
	}
}
