/*
 * Sets up and runs the visual side of one car. Init finds wheels, brakes, driver and collider
 * parts in the hierarchy, adds shadow and light projectors by quality level, creates and registers
 * the tuning and collision components, and starts live reflections for the player car. InitFX
 * reads physics wheel data and tuning exhaust data, so it must run after Init, and it places the
 * drift, dust, burnout and nitro effects. Other controllers then drive those effects through the
 * Switch and Set methods. Update fades lens flares and finishes burnout shutdown, LateUpdate
 * re-renders the reflection cubemap, and camera yaw or rival distance decide which parts stay
 * active.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIT_RenderController : MonoBehaviour
{
	public AIT_SharedRefs Refs;
	public AIT_ColliderReceiver CollisionReceiver;
	
	private bool AI;
	private Transform CarTF;
	private Transform CameraTF;
	private AIT_SharedResourcesObjects SharedResourcesComponent;
	private Transform FrontElements;
	/// <summary>
	/// Public, and allocated by Init as four empty slots in FL, FR, RL, RR order; slots 2 and 3
	/// must be assigned before camera modes -1, 0, 1 or 2 use them.
	/// </summary>
	public  Transform[] Disks;
	/// <summary>
	/// Tire transforms in FL, FR, RL, RR order; each entry of Brakes is a child of the tire at the
	/// same index, so activating a tire recursively also reaches its brake.
	/// </summary>
	private Transform[] Wheels;
    private Transform[] Brakes;
	private GameObject DriverGO;
	private Transform RootCollider;
	private Transform BottomCollider;
	public bool BottomColliderUpState=false;
	private CarFlare[] Flares;
	private LensBounds FlaresBound;
	/// <summary>
	/// Countdown in seconds; flare brightness is recomputed each time it reaches zero.
	/// </summary>
	private float FlareUpdateTime;
	private bool FlaresEnabled=false;
	private int CubemapSize=256;
	private Camera CubemapCamera;
	private RenderTexture CubemapTexture;
	private int RenderCubemapCount=0;
	/// <summary>
	/// 1 when live cubemap rendering worked, -1 when the static cubemap is used, and 0 until
	/// InitRealReflects runs; Init never calls it for AI cars, so LateUpdate renders nothing for
	/// them.
	/// </summary>
	private int RenderCubeAvailable=0;
	private float ReflTime=0.0f;
	
	private List<ReflectionObject> ReflObjs;
	private List<ReflectionObject> RivalReflObjs;

	private GameObject[] NitroParticles;
	private bool BurnoutEnabled=false;
	/// <summary>
	/// With -1 both burnout emitters take their rate from SetBurnoutParticlesIntensity; with 1 only
	/// slot 1 does.
	/// </summary>
	private int BurnoutHideMode=-1;
	private ParticleSystem[] BurnoutParticles;
	private ParticleSystem[] BurnoutTSParticles;
	private ParticleSystem[] DriftParticles;
	private ParticleSystem[] DustParticles;
	private bool FDrive;
	public bool AllowHideObjects=false;
	private int CurrentCameraMode=0;
	private int RivalLODLevel=0;
	private bool SimpleReflections=false;
    private bool SimpleReflectionsDown = false;
	private float BurnoutDisabledTimer=0;
	private float YAngle=0.0f;

	private Renderer BodyRender;
	
	/// <summary>
	/// Quality level from Configuration: 0 turns off shadows, burnout and live reflections, values
	/// below 2 turn off flares and dust, and values above 2 raise the drift and reflection rates.
	/// </summary>
	private int QLevel=0;
	
	/// <summary>
	/// Refs must be valid on entry, because the tuning and collision components are created and
	/// stored on it and InitRealReflects reads the tuning reflection objects at the end.
	/// Suspensions, Collider, Collider_Bottom, wheels_kit_standart and every wheel, Tire and Brake
	/// child are used without null checks, so the prefab must contain them; driver and
	/// FrontElements may be missing.
	/// </summary>
	public void Init(bool _ai,AIT_SharedResourcesObjects _shared_res,AIT_SharedRefs _refs)
	{
		string[] WheelsNames={"FL","FR","RL","RR"};
		AI=_ai;
		BottomColliderUpState=false;
		SimpleReflectionsDown=false;
		YAngle=0.0f;
		Refs=_refs;
		QLevel=Configuration.GetQLevel();
		RenderCubemapCount=0;
		BurnoutDisabledTimer=0.0f;
		BurnoutHideMode=-1;
		
		FrontElements=RecursiveFindTransform("FrontElements");
		Transform TF;
		TF=RecursiveFindTransform("Suspensions");
		TF.gameObject.SetActiveRecursively(false);
		Transform BodyTF=transform.FindChild("Body");
		
		Transform driver=RecursiveFindTransform("driver");
		if(driver!=null)
			DriverGO=driver.gameObject;
		RootCollider=transform.FindChild("Collider");
		BottomCollider=RootCollider.FindChild("Collider_Bottom");
		
		Disks=new Transform[4];

		CarTF=transform;
		RecursiveSetLightProbes(CarTF);

		FlaresEnabled=false;
		
		if(QLevel>0)
		{
		// Each projector is first parented to the car root so its local offset is measured from
		// the root, then moved under Body, which keeps the world pose but makes it follow the
		// body.
		GameObject ShadowObject=(GameObject)Instantiate(Resources.Load("FX/ShadowProjector", typeof(GameObject)));
		
			Transform ShadowTF=ShadowObject.transform;
			ShadowTF.parent=transform;
			ShadowTF.localPosition=new Vector3(0,1,0);
			ShadowTF.localEulerAngles=new Vector3(90,0,0);
			ShadowTF.parent=BodyTF;
		}
		if(QLevel>1)
		{
			GameObject LightProj=(GameObject)Instantiate(Resources.Load("FX/LightProjector", typeof(GameObject)));
			GameObject SHLight=(GameObject)Instantiate(Resources.Load("CarSHLight", typeof(GameObject)));
			Transform LightProjTF=LightProj.transform;
			
			LightProjTF.parent=transform;
			LightProjTF.localPosition=new Vector3(0,1,7);
			LightProjTF.parent=BodyTF;
			Transform SHLightTF=SHLight.transform;
			SHLightTF.parent=transform;
			SHLightTF.localPosition=new Vector3(0,0.5f,3.5f);
		}
		
		// InitFlares clears this again when QLevel is below 2.
		FlaresEnabled=true;
		
		BurnoutParticles=new ParticleSystem[2];
		BurnoutTSParticles=new ParticleSystem[2];
		DriftParticles=new ParticleSystem[2];
		DustParticles=new ParticleSystem[2];

		// Needs an object named Main Camera; flare fading is measured from its transform.
		CameraTF=GameObject.Find("Main Camera").transform;
		
		AllowHideObjects=false;
		CurrentCameraMode=0;
		RivalLODLevel=0;

		InitFlares();
		
		// A trigger box 2 by 1 by 5 units, centred 4 units ahead of the car origin.
		BoxCollider Collider=gameObject.AddComponent<BoxCollider>();
		Collider.isTrigger=true;
		Collider.center=new Vector3(0,0.8f,4f);
		Collider.size=new Vector3(2,1f,5);
		
		Refs.VisTunC=gameObject.AddComponent<AIT_VisualTuningController>();
		Refs.VisTunC.Init(Refs);
		
		CollisionReceiver=gameObject.AddComponent<AIT_ColliderReceiver>();
		CollisionReceiver.Init(!AI,Refs);
		Refs.CollisionC=CollisionReceiver;
		Wheels=new Transform[4];
		Brakes=new Transform[4];
		
		SharedResourcesComponent=_shared_res;
		FlareUpdateTime=0.0f;
		Transform tf=RecursiveFindTransform("wheels_kit_standart");
		for(int i=0;i<4;i++)
		{
				string WheelName=WheelsNames[i];
				Transform TFWheel=tf.FindChild("wheel"+WheelName).FindChild("Tire"+WheelName);
				Wheels[i]=TFWheel;
				Brakes[i]=TFWheel.FindChild("Brake");			
		}


		// Only the player car renders reflections; rival objects get the same texture through
		// SetRivalReflObjects.
		if(!AI)
			InitRealReflects();
	}
	
	/// <summary>
	/// Wheel data uses the same FL, FR, RL, RR order. Indices 2 and 3 get drift and dust at slot
	/// i-2, and the driven axle (0 and 1 for front drive, otherwise 2 and 3) gets burnout at slot
	/// j, which is 0 or 1.
	/// </summary>
	public void InitFX()
	{
		WheelData[] WheelsDB=Refs.PhysicsC.WheelsDB;
		for(int i=0;i<4;i++)
		{
			Transform TF=WheelsDB[i].TF;
			if(i>1)
			{
				GameObject DriftGO=(GameObject)Instantiate(Resources.Load("FX/DriftParticles"));
				// Parenting to the wheel and zeroing the local position puts the effect at the
				// wheel centre; reparenting to the wheel's parent keeps that spot but no longer
				// follows the wheel transform itself.
				DriftGO.transform.parent=TF;
				DriftGO.transform.localPosition=Vector3.zero;
				DriftGO.transform.parent=TF.parent;
				DriftParticles[i-2]=DriftGO.GetComponent<ParticleSystem>();
				DriftParticles[i-2].active=false;
				GameObject DustGO=(GameObject)Instantiate(Resources.Load("FX/DustParticles"));
				DustGO.transform.parent=TF;
				DustGO.transform.localPosition=Vector3.zero;
				DustGO.transform.parent=TF.parent;
				DustParticles[i-2]=DustGO.GetComponent<ParticleSystem>();
				DustParticles[i-2].active=true;
				DustParticles[i-2].enableEmission=false;
			}
			FDrive=Refs.DataC.GeneralData.Info.Drive==CarDriveE.Front;
			if((!FDrive&&i>1)||(FDrive&&i<2))
			{
				GameObject BurnoutGO=(GameObject)Instantiate(Resources.Load("FX/BurnoutParticlesSet"));
				BurnoutGO.transform.parent=TF;
				BurnoutGO.transform.localPosition=Vector3.zero;
				BurnoutGO.transform.localEulerAngles=TF.parent.localEulerAngles;
				BurnoutGO.transform.parent=TF.parent;
				
				int j=i>=2 ? i-2 : i;
				float AngleY=TF.parent.localEulerAngles.y;
				Transform BurnoutChildTF=BurnoutGO.transform.FindChild("Burnout");
				Transform TireSmokeChildTF=BurnoutGO.transform.FindChild("TireSmoke");
				// When the wheel's parent is turned around Y, the burnout emitter's local x is
				// negated, so an x of 0.3 becomes -0.3.
				if(AngleY!=0)
				{
					Vector3 NewPos=BurnoutChildTF.localPosition;
					NewPos.x=-NewPos.x;
					BurnoutChildTF.localPosition=NewPos;
				}
				if(FDrive)
				{
					Vector3 NewPos2=TireSmokeChildTF.localPosition;
					// Front-drive tire smoke sits 0.2 units to the side, or -0.2 when the parent
					// is turned around Y.
					NewPos2.x=((AngleY!=0 ? -1 : 1))*0.2f;
					TireSmokeChildTF.localPosition=NewPos2;
				}
					
				BurnoutParticles[j]=BurnoutChildTF.GetComponent<ParticleSystem>();
				BurnoutTSParticles[j]=TireSmokeChildTF.GetComponent<ParticleSystem>();
				
				
				BurnoutParticles[j].active=false;
				BurnoutTSParticles[j].active=false;
			}
		}
		
		Transform ExParent=Refs.VisTunC.ExhaustsParent;
		Vector3[] Exhausts=Refs.VisTunC.ExhaustsPositions;
		int ExhaustsCount=Exhausts.Length;
		NitroParticles=new GameObject[ExhaustsCount];
		GameObject NitroParticlesPrefab=(GameObject)Resources.Load("FX/ExhaustNitro", typeof(GameObject));
		
		// ExhaustsParent needs at least one child per exhaust position; each stored position is
		// overwritten with its nozzle's local position, and a nitro effect is spawned there with
		// the nozzle's rotation.
		for(int i=0;i<Exhausts.Length;i++)
		{
			Transform ExhNozTF=ExParent.GetChild(i);
			Exhausts[i]=ExhNozTF.localPosition;
			GameObject GO=(GameObject)Instantiate(NitroParticlesPrefab);
			GO.transform.parent=ExParent;
			GO.transform.localPosition=Exhausts[i];
			GO.transform.localRotation=ExhNozTF.localRotation;
			NitroParticles[i]=GO;
		}
		
		SwitchNitroParticles(false);
		
		
	}
	
	public void SetUserMat(Renderer _body_render)
	{
		BodyRender=_body_render;
	}
	
	
	/// <summary>
	/// This does nothing until AllowHideObjects is true, which SetCameraMode sets. Absolute yaw
	/// below 7 picks mode 0, 7 up to 25 picks 3 for negative or 4 for positive yaw, and 25 and
	/// above picks 1 or 2, so a yaw of -12 gives mode 3. A mode is only applied when it differs
	/// from the current one.
	/// </summary>
	public void SetYawAngle(float _yaw_angle)
	{
		if(AllowHideObjects)
		{
			float ABSYawAngle=Mathf.Abs(_yaw_angle);
			float Sign=Mathf.Sign(_yaw_angle);
			
			if(ABSYawAngle<7)
			{
				if(CurrentCameraMode!=0)
				{
					SetCameraMode(0);
				}
			}
			else
				if(ABSYawAngle<25)
				{
					if(Sign<0 && CurrentCameraMode!=3)
						SetCameraMode(3);
					else
						if(Sign>0 && CurrentCameraMode!=4)
							SetCameraMode(4);
				}
				else
				{
					if(Sign<0 && CurrentCameraMode!=1)
						SetCameraMode(1);
					else
						if(Sign>0 && CurrentCameraMode!=2)
							SetCameraMode(2);
				}
		}
	}
	
	public void SwitchNitroParticles(bool _enabled)
	{
			for(int i=0;i<NitroParticles.Length;i++)
			{
				NitroParticles[i].particleEmitter.emit=_enabled;
			}
		
	}
	
	/// <summary>
	/// Enabling activates both slots with a rate of 0, so nothing is emitted until
	/// SetBurnoutParticlesIntensity sets a rate. Disabling stops emission and starts a 3 second
	/// timer, after which Update deactivates the objects.
	/// </summary>
	public void SwitchBurnoutPaticles(bool _enabled)
	{
		if(QLevel==0)
			return;
		
		BurnoutEnabled=_enabled;
		for(int j=0;j<2;j++)
		{
		if(_enabled)
		{
			BurnoutTSParticles[j].active=true;
			BurnoutTSParticles[j].enableEmission=true;
			BurnoutParticles[j].active=true;
			BurnoutParticles[j].enableEmission=true;
			BurnoutTSParticles[j].emissionRate=0;
			BurnoutParticles[j].emissionRate=0;
			BurnoutDisabledTimer=0;
		}
		else
		{
			BurnoutTSParticles[j].enableEmission=false;
			BurnoutParticles[j].enableEmission=false;
			
			BurnoutDisabledTimer=3.0f;
		}
		}
	}
	
	/// <summary>
	/// Tire smoke rate is intensity*15, times 0.35 for front drive and times 0.5 at QLevel 1:
	/// intensity 2 on a rear-drive car at QLevel 2 gives 30, and on front drive gives 10.5. The
	/// burnout rate intensity*50*Koef is written only to slots allowed by BurnoutHideMode.
	/// </summary>
	public void SetBurnoutParticlesIntensity(float _intensity)
	{
		if(QLevel==0)
			return;
		
		float Koef=1.0f;
		
		if(QLevel==1)
			Koef=0.5f;
		
		for(int j=0;j<2;j++)
		{
			BurnoutTSParticles[j].emissionRate=_intensity*15*(FDrive ? 0.35f : 1)*Koef;
			if(BurnoutHideMode==-1 || (BurnoutHideMode==1 && j==1))
				BurnoutParticles[j].emissionRate=_intensity*50*Koef;
		}
		
	}
	
	/// <summary>
	/// Mode 1 stops emission in slot 0; every other value, including -1, stops slot 1.
	/// </summary>
	public void SetBurnoutHideMode(int _burn_mode)
	{
		BurnoutHideMode=_burn_mode;
		
		if(BurnoutHideMode==1)
			BurnoutParticles[0].enableEmission=false;
		else
			BurnoutParticles[1].enableEmission=false;
	}
	
	/// <summary>
	/// Dust runs only at QLevel 2 and above; the dust objects stay active and only emission is
	/// toggled.
	/// </summary>
	public void SwitchDustParticles(bool _enabled)
	{
		if(QLevel<2)
			return;
		
		for(int j=0;j<2;j++)
		{
			DustParticles[j].enableEmission=_enabled;
		}
	}
	
	public void SwitchDriftParticles(bool _enabled)
	{
		for(int j=0;j<2;j++)
		{
			DriftParticles[j].active=_enabled;
			DriftParticles[j].enableEmission=_enabled;
		}
	}
	
	/// <summary>
	/// The rate is the angle times 0.5 below QLevel 2, times 1 at QLevel 2 and times 2 above, so an
	/// angle of 30 at QLevel 3 gives 60.
	/// </summary>
	public void SetDriftParticlesRate(float _angle)
	{
		float Koef=1.0f;
		if(QLevel<2)
			Koef=0.5f;
		else
			if(QLevel>2)
				Koef=2.0f;

		for(int j=0;j<2;j++)
		{
			DriftParticles[j].emissionRate=_angle*Koef;
		}
	}
	
	/// <summary>
	/// At QLevel 0 the static city cubemap is used. Otherwise one render of all six faces (mask 63)
	/// is tried, and if it fails the static cubemap is used too. Each reflection object gets the
	/// chosen texture on material MaterialID under PropertyName.
	/// </summary>
	public void InitRealReflects()
	{

		SimpleReflections=QLevel==0;
		
		if(!SimpleReflections)
		{
			bool Res=UpdateCubemap(63);
			RenderCubeAvailable=Res ? 1 : -1;
			SimpleReflections=!Res;
		}
		else
			RenderCubeAvailable=-1;
		
		ReflObjs=Refs.VisTunC.ReflectionObjects;
		
		if(SimpleReflections)
		{
			Texture Cubemap=(Texture)Resources.Load("city_cubemap", typeof(UnityEngine.Cubemap));
			for(int i=0;i<ReflObjs.Count;i++)
			{
				ReflectionObject RO=ReflObjs[i];
				RO.GO.renderer.materials[RO.MaterialID].SetTexture(RO.PropertyName,Cubemap);

			}
		}
		else
		{
			for(int i=0;i<ReflObjs.Count;i++)
			{
				ReflectionObject RO=ReflObjs[i];
				RO.GO.renderer.materials[RO.MaterialID].SetTexture(RO.PropertyName,CubemapTexture);
				
			}
		}
	}
	
	/// <summary>
	/// In live mode, rivals share this car's single render texture. The choice depends on
	/// SimpleReflections as InitRealReflects left it.
	/// </summary>
	public void SetRivalReflObjects(List<ReflectionObject> _refl_objs)
	{
		if(SimpleReflections)
		{
			Texture Cubemap=(Texture)Resources.Load("city_cubemap", typeof(UnityEngine.Cubemap));
			for(int i=0;i<_refl_objs.Count;i++)
			{
				ReflectionObject RO=_refl_objs[i];
				RO.GO.renderer.materials[RO.MaterialID].SetTexture(RO.PropertyName,Cubemap);
				
			}
		}
		else
		{
			for(int i=0;i<_refl_objs.Count;i++)
			{
				ReflectionObject RO=_refl_objs[i];
				RO.GO.renderer.materials[RO.MaterialID].SetTexture(RO.PropertyName,CubemapTexture);
			}
		}
	}
	
	/// <summary>
	/// ReflTime starts at 0, so the first pass renders at once. After that it refreshes every 0.05
	/// s up to QLevel 2, and about every 1/30 s above.
	/// </summary>
	void LateUpdate()
	{
		if(!AI)
			if(RenderCubeAvailable==1)
		{
			ReflTime-=Time.deltaTime;
			if(ReflTime<=0)
			{
				UpdateCubemap(63);
				if(QLevel<=2)
					ReflTime=0.05f;
				else
					ReflTime=0.033333333f;
			}
	
		}
	}
	
	/// <summary>
	/// The camera and texture are created on first use and then reused. The camera sees only the
	/// 2DCityObject layer from 1 to 500 units and stays disabled, so it renders only here. The
	/// texture is a 256-square cube with a 16-bit depth buffer. Each call moves the camera one unit
	/// up the car's up axis and returns whether RenderToCubemap succeeded.
	/// </summary>
	private bool UpdateCubemap(int faceMask)
	{
		if(!CubemapCamera)
		{
			GameObject go = new GameObject("CubemapCamera", typeof(Camera)); 
			go.hideFlags = HideFlags.None; 
			go.transform.position=transform.position;
			go.transform.rotation=Quaternion.identity;
			CubemapCamera = go.camera; 
			CubemapCamera.cullingMask=1 << LayerMask.NameToLayer("2DCityObject");
			CubemapCamera.useOcclusionCulling=false;
			CubemapCamera.nearClipPlane=1;
			CubemapCamera.farClipPlane=500;
			CubemapCamera.enabled=false;
		}
		if(!CubemapTexture)
		{
			CubemapTexture=new RenderTexture(CubemapSize, CubemapSize, 16);
			CubemapTexture.isCubemap=true;
			CubemapTexture.hideFlags=HideFlags.HideAndDontSave;
			}
		
		CubemapCamera.transform.position=transform.position+transform.up*1.0f;
		CubemapCamera.transform.rotation=transform.rotation;
		
		return CubemapCamera.RenderToCubemap(CubemapTexture, faceMask);
	}
	
	void OnDestroy()
	{
		if(CubemapTexture)
			Destroy(CubemapTexture);
	}
	
	/// <summary>
	/// Turns on light probes for every renderer in the subtree, depth first.
	/// </summary>
	public void RecursiveSetLightProbes(Transform _tf)
	{
		if(_tf.renderer!=null)
			_tf.renderer.useLightProbes=true;
		if(_tf.childCount>0)
		{
			for(int i=0;i<_tf.childCount;i++)
				RecursiveSetLightProbes(_tf.GetChild(i));
		}
			
	}
		
	/// <summary>
	/// Looks for LensLights under the root, then under Body. When enabled, the first four children
	/// become flares: names containing Left or Front set side and end, front brightness is capped
	/// at 0.6, and that value becomes the maximum. Each flare is linked to the flare at the same
	/// end on the other side.
	/// </summary>
	public void InitFlares()
	{
		Transform FlaresTF=CarTF.FindChild("LensLights");
		if(FlaresTF==null)
			FlaresTF=CarTF.FindChild("Body").FindChild("LensLights");

		if(QLevel<2)
			FlaresEnabled=false;
		if(FlaresEnabled)
		{
			LensBounds Bound=FlaresTF.GetComponent<LensBounds>();
			
			if(Bound!=null)
				FlaresBound=Bound;
			else
				FlaresBound=new LensBounds();

			
			Flares=new CarFlare[4];
			for(int i=0;i<4;i++)
			{
				GameObject FL=FlaresTF.GetChild(i).gameObject;
				Transform TF=FL.transform;
				CarFlare F=Flares[i]=new CarFlare();
				F.TF=TF;
				F.Left=(FL.name.IndexOf("Left")!=-1);
				F.Front=(FL.name.IndexOf("Front")!=-1);
				F.LensControl=FL.GetComponent<LensFlare>();
				
				if(F.Front && F.LensControl.brightness>0.6f)
					F.LensControl.brightness=0.6f;
				
				if(F.LensControl!=null)
					F.Brightness=F.LensControl.brightness;
			}
			for(int i=0;i<4;i++)
			{
				CarFlare Current=Flares[i];
				for(int j=0;j<4;j++)
				{
					if(i!=j)
					{
						CarFlare Other=Flares[j];
						if(Current.Front==Other.Front && Current.Left!=Other.Left)
						{
							Current.OppositeFlare=Other.TF;
						}
					}
				}
			}
		}
		else
			FlaresTF.gameObject.SetActiveRecursively(false);
	}
	
	
	/// <summary>
	/// Flare checks run every 0.1 s on horizontal directions, because the y parts are zeroed.
	/// </summary>
	public void Update()
	{
		if(FlaresEnabled)
		{
			
			FlareUpdateTime-=Time.deltaTime;
			if(FlareUpdateTime<=0)
			{
				FlareUpdateTime=0.1f;
				Vector3 CameraPos=CameraTF.position;
				Vector3 CameraUp=CameraTF.up;
				Vector3 CameraDir=CameraTF.forward;
				
				CameraDir.y=0;
				
				
				for(int i=0;i<4;i++)
				{
					CarFlare Flare=Flares[i];
					Transform FlareTF=Flare.TF;
					Vector3 FlareDir=-FlareTF.forward;
					FlareDir.y=0;
					bool FlareVisible=Flare.TF.active;
					float Angle=Vector3.Angle(CameraDir,FlareDir);
					
					float FadeAngle=0;
					float XAngle=0;
					
					float d1=Vector3.Distance(CameraPos,FlareTF.position);
					float d2=Vector3.Distance(CameraPos,Flare.OppositeFlare.position);
					// True when the flare on the other side is nearer the camera; this selects the
					// edge fade angle.
					bool EdgeSide=d2<d1;
					
					
					if(Flare.Front)
					{
						XAngle=FlaresBound.FrontXAngle;
						FadeAngle=EdgeSide ? FlaresBound.FrontEdgeFadeAngle : FlaresBound.FrontFadeAngle;
					}
					else
					{
						XAngle=FlaresBound.BackXAngle;
						FadeAngle=EdgeSide ? FlaresBound.BackEdgeFadeAngle :  FlaresBound.BackFadeAngle;
					}
					
					// The tilt tolerance is widened by 10 degrees, and the multiplier ramps over
					// the last 15: a bound of 20 gives 30, and a 21 degree gap between up axes
					// leaves 9, so the multiplier is 0.6.
					XAngle+=10;
		
					float AngleXDeg=Vector3.Angle(FlareTF.up,CameraUp);
					float XAngleDelta=Mathf.Max(0, XAngle-AngleXDeg);
					float XAngleMul=0;
		
					if(XAngleDelta>=15)
					{
						XAngleMul=1.0f;
					}
					else
					{
						XAngleMul=Mathf.Clamp01(XAngleDelta/15.0f);
					}
					
					// A flare is hidden when tilted past tolerance, farther than 60 units, or
					// outside the fade angle.
					if(XAngleMul==0 || d1>60 || Angle>FadeAngle)
					{
						if(FlareVisible)
							Flare.TF.active=false;
					}
					else
					{
						if(!FlareVisible)
							Flare.TF.active=true;
						
						float Brightness=Flare.Brightness;
						float Max=Brightness;
						
						// Brightness falls linearly with angle and is tripled on the near side
						// before the cap. The distance factor is 1 up to 3 units, 0.6 at 15 units,
						// and never below 0.2. For example, angle 20 of fade 40 on the near side
						// gives 1.5, capped at 0.6, then times 0.6 at 15 units gives 0.36.
						float FAngle=1.0f-(Angle)/(FadeAngle);
						
						float FDist=Mathf.Max(0.2f,Mathf.Min(1.0f-(d1/30-0.1f),1.0f));
						
						Brightness=Mathf.Min(Mathf.Max(0,FAngle*(EdgeSide ? 1:3)),Max)*FDist*XAngleMul;
						Flare.LensControl.brightness=Brightness;
						
					}
					
				}
				
			}
			
		}
		
		
		// Counts down the 3 seconds set by SwitchBurnoutPaticles(false), then deactivates both
		// burnout objects.
		if(BurnoutDisabledTimer>0)
		{
			BurnoutDisabledTimer-=Time.deltaTime;
			if(BurnoutDisabledTimer<=0)
			{
				for(int j=0;j<2;j++)
				{
					BurnoutTSParticles[j].gameObject.SetActive(false);
					BurnoutParticles[j].gameObject.SetActive(false);
				}

				
				BurnoutDisabledTimer=0;
			}
		}
	}
	
	/// <summary>
	/// Returns the unsigned angle, signed by the y of the cross product: a forward (0,0,1) and b
	/// right (1,0,0) give +90.
	/// </summary>
	float SignedAngle(Vector3 a, Vector3 b)
	{
		float Angle=Vector3.Angle(a,b);
		float a1=Mathf.Sign(Vector3.Cross(a,b).y);
		return Angle*a1;
	}
	
	
	/// <summary>
	/// The switch distance is 30 units; repeated calls at the same level do nothing.
	/// </summary>
	public void SetRivalDist(float _dist)
	{
		if(_dist<=30 && RivalLODLevel!=0)
		{
			RivalLODLevel=0;
			UpdateRivalHideObjects();
		}
		else
		if(_dist>30 && RivalLODLevel!=1)
		{
			RivalLODLevel=1;
			UpdateRivalHideObjects();
		}
	}
	
	/// <summary>
	/// Level 0 shows the driver, front elements and all brakes; level 1 hides them.
	/// </summary>
	public void UpdateRivalHideObjects()
	{
		bool FullMesh=(RivalLODLevel==0);
		VisibleDriver(FullMesh);
		VisibleFrontElements(FullMesh);
		
		for(int i=0;i<4;i++)
		{
			Brakes[i].gameObject.SetActive(FullMesh);
		}
	}
	
	/// <summary>
	/// Calling this also enables yaw switching in SetYawAngle. Mode -1 shows everything. Mode 0
	/// hides the front tires, the rear disks and brakes, and the front elements. Modes 1 and 3 show
	/// the right tires and hide FL with the RL disk and brake, and 2 and 4 mirror this. Modes 3 and
	/// 4 also hide that side's brakes and the front elements.
	/// </summary>
	public void SetCameraMode(int _n)
	{
		Debug.Log("SetForCamera "+_n);
		Debug.Log("SetForCamera "+gameObject.name);
		if(!AllowHideObjects)
			AllowHideObjects=true;
		
		CurrentCameraMode=_n;
		
		switch(_n)
		{
		case -1:
			VisibleDriver(true);
			VisibleFrontElements(true);
			VisibleRearWheels(true);
			VisibleFrontWheels(true);
			break;
		case 0:
			VisibleFrontWheels(false);
			VisibleRearWheels(false);
			VisibleFrontElements(false);
			break;
		case 1:
			VisibleRightWheels(true);
			VisibleFrontElements(true);
			break;
		case 2:
			VisibleLeftWheels(true);
			VisibleFrontElements(true);
			break;
		case 3:
			VisibleRightWheels(false);
			VisibleFrontElements(false);
			break;
		case 4:
			VisibleLeftWheels(false);
			VisibleFrontElements(false);
			break;
		}
	}
	
	/// <summary>
	/// The offset is applied only when the state changes, so repeated calls never stack beyond 0.2
	/// units. The physics centre of mass is then recomputed.
	/// </summary>
	public void SwitchBottomColliderState(bool _up)
	{
		if(_up!=BottomColliderUpState)
		{
			BottomColliderUpState=_up;
			BottomCollider.position+=(_up ? 1 : -1)*BottomCollider.up*0.2f;

			Refs.PhysicsC.RefreshCOM();

		}
	}
	
	private void VisibleDriver(bool _vis)
	{
		if(DriverGO!=null)
			DriverGO.SetActive(_vis);
	}

	private void VisibleFrontWheels(bool _vis)
	{
			Wheels[0].gameObject.SetActiveRecursively(_vis);
			Wheels[1].gameObject.SetActiveRecursively(_vis);
	}
	
	private void VisibleRearWheels(bool _vis)
	{
		Disks[2].gameObject.SetActive(_vis);
		Disks[3].gameObject.SetActive(_vis);
		Brakes[2].gameObject.SetActive(_vis);
		Brakes[3].gameObject.SetActive(_vis);
	}
	
	/// <summary>
	/// Shows FL and RL and hides FR with the RR disk and brake; with false, the left brakes are
	/// hidden as well.
	/// </summary>
	private void VisibleLeftWheels(bool _drift)
	{
			Wheels[0].gameObject.SetActiveRecursively(true);
			Wheels[2].gameObject.SetActiveRecursively(true);
				if(!_drift)
				{
				Brakes[0].gameObject.SetActive(false);
				Brakes[2].gameObject.SetActive(false);
				}
			Wheels[1].gameObject.SetActiveRecursively(false);
			Disks[3].gameObject.SetActive(false);
			Brakes[3].gameObject.SetActive(false);
	}
	
	private void VisibleRightWheels(bool _drift)
	{
			Wheels[1].gameObject.SetActiveRecursively(true);
			Wheels[3].gameObject.SetActiveRecursively(true);
				if(!_drift)
				{
					Brakes[1].gameObject.SetActive(false);
					Brakes[3].gameObject.SetActive(false);
				}
			
			Wheels[0].gameObject.SetActiveRecursively(false);
			Disks[2].gameObject.SetActive(false);
			Brakes[2].gameObject.SetActive(false);
	}
	
	private void VisibleFrontElements(bool _vis)
	{
		if(FrontElements!=null)
			FrontElements.gameObject.SetActive(_vis);
	}
	
	public Transform RecursiveFindTransform(string name)
	{
		return RecursiveFindTransform(name, transform);
	}
	
	/// <summary>
	/// Depth-first search by exact name. A nested call that finds nothing returns its own parent
	/// argument, which the caller reads as not found. Only the top call, on the car root, returns
	/// null.
	/// </summary>
	public Transform RecursiveFindTransform(string name, Transform ParentTransform)
	{
		int ChildCount=ParentTransform.GetChildCount();
		for (int i = 0; i < ChildCount; i++)
		{
			Transform CurrentTransform=ParentTransform.GetChild(i);
        	if (CurrentTransform.name == name)
        	{
            	return CurrentTransform;
        	}
			if (CurrentTransform.GetChildCount() != 0)
			{
				Transform TS=RecursiveFindTransform(name, CurrentTransform);
				if(TS!=CurrentTransform)
					return TS;
			}
	    }
		
		if(ParentTransform!=transform)
			return ParentTransform;
		
		return null;
	}
}
