/*
 * The engine's part of the example: builds the objects that Unity would load from the game's
 * scenes (scenes themselves are not written), with the names and components that the scripts
 * look up. The tests build their scenes here too.
 */
using System;
using System.Collections.Generic;
using KGFUtils.Settings;
using UnityEngine;

public static class Scenes
{
	/// <summary>Empties the scene and the state that outlives a scene in the game.</summary>
	public static void Reset()
	{
		// The engine's objects are cleared first, then each static that a job sets or that the
		// scripts keep between scenes.
		Engine.Clear();
		Input.Axes.Clear();
		Input.ButtonsDown.Clear();
		// Only mouse button 0 is cleared; the jobs only use that one.
		Input.MouseButtons[0] = false;
		Input.mousePosition = Vector3.zero;
		Configuration.Mode = GameModeE.Race;
		// A new data object each time, with quality 3 as the default that the quality jobs
		// override after Job.
		Configuration.Data = new ConfigurationData { GraphicsQualityLevel = 3 };
		Configuration.Tunings.Clear();
		StaticRaceController.AfterRestart = false;
		StaticRaceController.AR_RivalData = null;
		// Two body paints and two disk paints, metallic first and matt second, in the same order
		// as the metallic and matt paint types the visual tuning job uses.
		StaticCarsController.PaintBodyMaterials = new[] { new Material("PaintMetallic", "_Cube", "_Color"), new Material("PaintMatt", "_Color") };
		StaticCarsController.PaintDisksMaterials = new[] { new Material("DiskMetallic", "_Color"), new Material("DiskMatt", "_Color") };
	}

	/// <summary>Steps count frames of dt seconds each.</summary>
	public static void Steps(int count, float dt)
	{
		// A count of zero or less steps nothing. The time covered is count × dt, for example 10 ×
		// 0.1 = 1 s.
		for (int i = 0; i < count; i++) Engine.Step(dt);
	}

	/// <summary>Sends OnPress to each named button, as NGUI does on a touch.</summary>
	public static void Press(params string[] buttons)
	{
		// Each name is looked up with GameObject.Find in turn, in the order given.
		foreach (string b in buttons) GameObject.Find(b).SendMessage("OnPress");
	}

	/// <summary>The particle systems on the car's objects of that name.</summary>
	public static ParticleSystem[] Particles(AIT_SharedRefs car, string name)
	{
		List<ParticleSystem> found = new List<ParticleSystem>();
		Collect(car.transform, name, found);
		return found.ToArray();
	}

	static void Collect(Transform t, string name, List<ParticleSystem> found)
	{
		// A node is taken only if its name matches exactly and it has a ParticleSystem. A parent
		// is checked before its children, so the result is in depth-first order.
		if (t.name == name && t.GetComponent<ParticleSystem>() != null) found.Add(t.GetComponent<ParticleSystem>());
		foreach (Transform c in t) Collect(c, name, found);
	}

	public static GameObject Child(Transform parent, string name, Vector3 position, params Type[] components)
	{
		GameObject go = new GameObject(name, components);
		// The parent is set before localPosition, so position is relative to the parent. A null
		// parent leaves the object at the root.
		go.transform.parent = parent;
		go.transform.localPosition = position;
		return go;
	}

	static void Paint(GameObject go, params Material[] materials)
	{
		// Adds a MeshRenderer and gives it the materials in the order passed.
		go.AddComponent<MeshRenderer>().materials = materials;
	}

	/// <summary>
	/// Main Camera (cameras, path database, sensor controls), the FPS counter and the menu
	/// controller with the rivals' colours.
	/// </summary>
	public static CarCameras MainCamera()
	{
		GameObject fps = new GameObject("Advanced FPS Counter", typeof(CodeStage.AdvancedFPSCounter.AFPSCounter));
		// The counter starts disabled, so a job can see whether the scripts enable it.
		fps.GetComponent<CodeStage.AdvancedFPSCounter.AFPSCounter>().enabled = false;
		// Three rival colours: red, blue and green.
		new GameObject("MenuController", typeof(MenuController)).GetComponent<MenuController>().StandartRivalColors =
			new[] { new Color(1, 0, 0), new Color(0, 0, 1), new Color(0, 1, 0) };
		// Program looks up CarCameras, AIT_PathDatabase and TestAITSensorController on this object
		// by the name "Main Camera".
		GameObject cam = new GameObject("Main Camera", typeof(Camera), typeof(CarCameras), typeof(AIT_PathDatabase), typeof(TestAITSensorController));
		return cam.GetComponent<CarCameras>();
	}

	/// <summary>A car with the hierarchy the scripts look up: a standard kit and kit01.</summary>
	public static AIT_SharedRefs Car(string name, bool ai, Vector3 position)
	{
		GameObject car = new GameObject(name, typeof(AIT_SharedRefs), typeof(AIT_Data), typeof(AIT_Input), typeof(AIT_Physics),
			typeof(AIT_RenderController), typeof(Rigidbody));
		Transform root = car.transform;
		root.position = position;
		// Body holds two kits: kit_standart with body and window, and kit01 with kit01_body.
		Transform body = Child(root, "Body", Vector3.zero).transform;
		Transform kit = Child(body, "kit_standart", Vector3.zero).transform;
		GameObject bodyGO = Child(kit, "body", Vector3.zero);
		Material paint = new Material("body_paint", "_Cube", "_MainTex", "_Color");
		paint.mainTexture = new Texture { name = "body_decals" };
		Paint(bodyGO, paint);
		// The painted body's bounds are 1.8 × 1.3 × 4.2, centred on the car's origin.
		bodyGO.renderer.bounds = new Bounds(Vector3.zero, new Vector3(1.8f, 1.3f, 4.2f));
		Paint(Child(kit, "window", Vector3.zero), new Material("glass", "_SpecCubeIBL"));
		Paint(Child(Child(body, "kit01", Vector3.zero).transform, "kit01_body", Vector3.zero), new Material("kit01_paint", "_Cube"));
		Transform lens = Child(body, "LensLights", Vector3.zero).transform;
		foreach (string side in new[] { "Left", "Right" })
			foreach (string end in new[] { "Front", "Back" })
			{
				// Left lights sit at x -0.7 and right at 0.7, front at z 2 and back at -2, all at
				// height 0.6. RightBackLight, for example, sits at (0.7,0.6,-2).
				GameObject flare = Child(lens, side + end + "Light", new Vector3(side == "Left" ? -0.7f : 0.7f, 0.6f, end == "Front" ? 2f : -2f), typeof(LensFlare));
				// Back lights are yawed 180° so they face rearward.
				if (end == "Back") flare.transform.localEulerAngles = new Vector3(0, 180, 0);
			}
		Child(body, "spoiler_position", new Vector3(0, 1.1f, -1.9f));
		Child(body, "FrontElements", new Vector3(0, 0.5f, 2));
		Child(body, "driver", new Vector3(-0.4f, 0.6f, 0));
		Child(root, "Suspensions", Vector3.zero);
		Transform collider = Child(root, "Collider", Vector3.zero, typeof(BoxCollider)).transform;
		// Bottom and top collider children sit at heights 0.2 and 1 under Collider.
		Child(collider, "Collider_Bottom", new Vector3(0, 0.2f, 0));
		Child(collider, "Collider_Top", new Vector3(0, 1, 0));
		string[] wheels = { "FL", "FR", "RL", "RR" };
		Transform standard = Child(root, "wheels_kit_standart", Vector3.zero).transform;
		Transform kit01 = Child(root, "wheels_kit01", Vector3.zero).transform;
		for (int i = 0; i < 4; i++)
		{
			// Even i is the left side and i below 2 is the front. i = 0 (FL) gives
			// (-0.8,0.35,1.3), and i = 3 (RR) gives (0.8,0.35,-1.3).
			Vector3 at = new Vector3(i % 2 == 0 ? -0.8f : 0.8f, 0.35f, i < 2 ? 1.3f : -1.3f);
			Transform wheel = Child(standard, "wheel" + wheels[i], at).transform;
			// Right wheels (FR, RR) are yawed 180° so they face outward.
			if (i % 2 == 1) wheel.localEulerAngles = new Vector3(0, 180, 0);
			GameObject tire = Child(wheel, "Tire" + wheels[i], Vector3.zero, typeof(MeshFilter));
			Paint(tire, new Material("tire_rubber"));
			tire.transform.localScale = new Vector3(0.5f, 1, 1);
			Child(tire.transform, "Brake", Vector3.zero);
			// The kit01 wheels sit 0.05 further out on each side. FL moves from x -0.8 to -0.85.
			Child(kit01, "wheel" + wheels[i], at + new Vector3(i % 2 == 0 ? -0.05f : 0.05f, 0, 0));
		}
		// The standard kit has two nozzles, left and right, and kit01 has one centre nozzle.
		Transform exhausts = Child(root, "exhausts", Vector3.zero).transform;
		Paint(Child(exhausts, "nozzle_left", new Vector3(-0.4f, 0.3f, -2.1f)), new Material("sabre_sample3_armv6 (Instance)"));
		Child(exhausts, "nozzle_right", new Vector3(0.4f, 0.3f, -2.1f));
		Child(Child(root, "exhausts_kit01", Vector3.zero).transform, "nozzle_center", new Vector3(0, 0.25f, -2.2f));
		Transform neon = Child(root, "NeonParent", Vector3.zero).transform;
		foreach (string plane in new[] { "neon_plane_front", "neon_plane_left", "neon_plane_right", "neon_plane_rear" })
			Paint(Child(neon, plane, Vector3.zero), new Material("neon_" + plane, "_MainTex", "_Color"));
		// The camera mounts the camera job reaches through FindChild on the car.
		Child(root, "Main_Camera_External", new Vector3(0, 1.5f, -5));
		Child(root, "Main_Camera_Front_Bumper", new Vector3(0, 0.4f, 2.2f));
		Child(root, "Main_Camera_Hood", new Vector3(0, 1.1f, 0.8f));

		// The shared references are wired by hand to the components added above.
		AIT_SharedRefs refs = car.GetComponent<AIT_SharedRefs>();
		refs.DataC = car.GetComponent<AIT_Data>();
		refs.DataC.GeneralData = new CarGeneralData
		{
			AI = ai,
			Name = name,
			Info = new CarInfo
			{
				Name = name,
				Drive = CarDriveE.Rear,
				DWheelData = new DefWheelData { DiskID = 1, Profile = 0 },
				SuspLimits = new SuspensionLimits { MinDistance = -0.06f, MaxDistance = 0.1f }
			}
		};
		refs.InputC = car.GetComponent<AIT_Input>();
		refs.PhysicsC = car.GetComponent<AIT_Physics>();
		refs.RenderC = car.GetComponent<AIT_RenderController>();
		return refs;
	}

	/// <summary>The race start object with its cars, the player first.</summary>
	public static AIT_RaceController Race(params AIT_SharedRefs[] cars)
	{
		GameObject go = new GameObject("RaceController", typeof(AIT_RaceController), typeof(AIT_SharedResourcesObjects));
		AIT_RaceController race = go.GetComponent<AIT_RaceController>();
		// The array is stored as given, so the caller's order is kept.
		race.Cars = cars;
		race.SharedResources = go.GetComponent<AIT_SharedResourcesObjects>();
		return race;
	}

	/// <summary>A race scene with the player at the origin and one rival 3 units aside and 10 ahead, started.</summary>
	public static AIT_SharedRefs[] PlayerAndRival()
	{
		MainCamera();
		AIT_SharedRefs player = Car("Player", false, Vector3.zero);
		AIT_SharedRefs rival = Car("Rival", true, new Vector3(3, 0, 10));
		Race(player, rival);
		// The single frame is stepped only after all objects are built, so every script's first
		// frame runs with the whole scene present.
		Engine.Step(0.02f);
		return new[] { player, rival };
	}

	/// <summary>Main Camera, the player's car and a fork linked to a crossroad, started.</summary>
	public static AIT_WayFork Fork(out AIT_SharedRefs car, out AIT_CrossroadController crossroad)
	{
		MainCamera();
		car = Car("Player", false, Vector3.zero);
		crossroad = new GameObject("Crossroad", typeof(AIT_CrossroadController)).GetComponent<AIT_CrossroadController>();
		AIT_WayFork fork = new GameObject("Fork1", typeof(BoxCollider), typeof(AIT_WayFork)).GetComponent<AIT_WayFork>();
		// The crossroad link is set before the frame that starts the fork.
		fork.CrossroadCntrl = crossroad;
		Engine.Step(0.02f);
		return fork;
	}

	/// <summary>Main Camera, the player's car set up by the race start, and the garage screens, started.</summary>
	public static GarageInterfaceController GarageScene()
	{
		MainCamera();
		AIT_SharedRefs player = Car("Player", false, Vector3.zero);
		// Race holds only the player. Garage is built after it, and the frame comes last.
		Race(player);
		GarageInterfaceController garage = Garage(player);
		Engine.Step(0.02f);
		return garage;
	}

	static UILabel Label(Transform parent, string name)
	{
		return Child(parent, name, Vector3.zero, typeof(UILabel)).GetComponent<UILabel>();
	}

	static UIScrollBar Bar(Transform parent, string name)
	{
		UIScrollBar bar = Child(parent, name, Vector3.zero, typeof(UIScrollBar)).GetComponent<UIScrollBar>();
		// Every bar starts in the middle of its range.
		bar.scrollValue = 0.5f;
		return bar;
	}

	public static SpoilerGroup[] SpoilerDatabase()
	{
		// Three groups with four spoilers in all. ResIds 1 to 4 are unique across groups, and each
		// GroupID equals the group's index in the array.
		return new[]
		{
			new SpoilerGroup { Name = "Street", SpList = new[] { Spoiler(1, "Lip", 1200, 0), Spoiler(2, "Duck", 2500, 0) } },
			new SpoilerGroup { Name = "Sport", SpList = new[] { Spoiler(3, "Wing", 14500, 1) } },
			new SpoilerGroup { Name = "Drift", SpList = new[] { Spoiler(4, "Twin", 31000.5f, 2) } }
		};
	}

	static SpoilerInfo Spoiler(int id, string name, float price, int group)
	{
		// Only id, name, price and group are filled in; the length and height adjustments keep
		// their default values.
		return new SpoilerInfo { ResId = id, Name = name, Price = price, GroupID = group };
	}

	/// <summary>
	/// The garage: view points CameraPosition2..4 and the spoiler and suspension screens with their
	/// widgets, hosted by the garage controller for the given car.
	/// </summary>
	public static GarageInterfaceController Garage(AIT_SharedRefs car)
	{
		// CameraPosition3, for example, sits at (3,1.5,-4) with pitch 10 and yaw 60.
		for (int n = 2; n <= 4; n++)
			Child(null, "CameraPosition" + n, new Vector3(n, 1.5f, -4)).transform.eulerAngles = new Vector3(10, 20 * n, 0);
		GameObject garageGO = new GameObject("GarageInterface", typeof(GarageInterfaceController));
		GarageInterfaceController garage = garageGO.GetComponent<GarageInterfaceController>();
		garage.Car = car;
		garage.SpoilerDatabase = SpoilerDatabase();
		garage.SpoilerSystemLabels = new[] { "No spoiler", "All spoilers" };
		// Composite format strings with one and two placeholders, plus a fixed stock label.
		garage.SuspensionSystemLabels = new[] { "{0} cm", "Height {0} cm, mass {1}%", "Stock suspension" };

		SpoilersInterfaceController sp = new GameObject("SpoilersScreen", typeof(SpoilersInterfaceController)).GetComponent<SpoilersInterfaceController>();
		garage.Spoilers = sp;
		// The garage and the screen point at each other.
		sp.InterfaceControl = garage;
		// Root is assigned and its transform taken in one expression, then used as the parent of
		// the widgets below.
		Transform root = (sp.Root = new GameObject("SpoilersRoot")).transform;
		sp.RootDragPanel = Child(root, "Panel", Vector3.zero, typeof(UIDraggablePanel)).GetComponent<UIDraggablePanel>();
		sp.ListGrid = Child(sp.RootDragPanel.transform, "Grid", Vector3.zero, typeof(UIGrid)).GetComponent<UIGrid>();
		sp.ItemPatternGO = Child(sp.RootDragPanel.transform, "ItemPattern", Vector3.zero);
		Label(sp.ItemPatternGO.transform, "Name");
		Label(sp.ItemPatternGO.transform, "Price");
		// The item pattern's Background carries the sprite and the receiver that points back to
		// this screen.
		Child(sp.ItemPatternGO.transform, "Background", Vector3.zero, typeof(UISprite), typeof(UISpoilerItemReceiver))
			.GetComponent<UISpoilerItemReceiver>().SpoilersController = sp;
		sp.ParametersRoot = Child(root, "Parameters", Vector3.zero);
		sp.LengthPercent = Label(sp.ParametersRoot.transform, "LengthPercent");
		sp.HeightPercent = Label(sp.ParametersRoot.transform, "HeightPercent");
		sp.LengthScrollBar = Bar(sp.ParametersRoot.transform, "LengthBar");
		sp.HeightScrollBar = Bar(sp.ParametersRoot.transform, "HeightBar");
		sp.MainScrollBar = Bar(root, "MainBar");
		sp.OldSpoilerLabel = Label(root, "OldSpoiler");
		sp.CurSetNameLabel = Label(root, "SetName");
		sp.SellSpoilerButton = Child(root, "SellButton", Vector3.zero);
		sp.OldSpoilerButton = Child(root, "OldButton", Vector3.zero);
		sp.OldSpoilerTitle = Child(root, "OldTitle", Vector3.zero);
		// Empty arrays rather than null, so a loop over them does nothing.
		sp.TopLabels = new UILabel[0];
		sp.ButtonsLabels = new UILabel[0];

		SuspensionInterface su = new GameObject("SuspensionScreen", typeof(SuspensionInterface)).GetComponent<SuspensionInterface>();
		garage.Suspension = su;
		su.InterfaceControl = garage;
		Transform sroot = (su.Root = new GameObject("SuspensionRoot")).transform;
		su.OldParametersLabel = Label(sroot, "OldParameters");
		su.PriceLabel = Label(sroot, "Price");
		su.SuspensionDistLabel = Label(sroot, "Distance");
		su.MassPointLabel = Label(sroot, "MassPoint");
		su.SuspDistScrollBar = Bar(sroot, "DistBar");
		su.MassPointScrollBar = Bar(sroot, "MassBar");
		// Only the distance bar gets the forwarding component.
		su.SuspDistScrollBar.gameObject.AddComponent<UISuspensionScrollEventsForwards>().SuspControl = su;
		foreach (string arrow in new[] { "ArrowLeft", "ArrowLeftDist", "ArrowRight", "ArrowRightDist" })
			Child(sroot, arrow, Vector3.zero, typeof(UISuspensionSliderArrowReturn)).GetComponent<UISuspensionSliderArrowReturn>().SuspControl = su;
		su.TopLabels = new UILabel[0];
		su.ButtonsLabels = new UILabel[0];
		return garage;
	}
}
