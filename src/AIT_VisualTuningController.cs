/*
 * Sets up a car's visible parts once through Init, which reads the car's saved tuning from
 * Configuration for a player car, or picks a random paint and kit for an AI rival. Body kit,
 * wheels, disks, tyres, paint, spoiler, neon and suspension are then applied in a fixed order.
 * Later steps depend on earlier ones: ShowBodyKit sets CurrentKit, which the wheel layout,
 * exhausts, spoiler mount and GetCurrentBody read, and ChangeDisk sizes disks from the tyre type
 * set by ChangeTire. Parts are found by name anywhere under the car, and models are loaded from
 * Resources. Update runs two ongoing effects: the neon fade cycle and a gradual ride-height rise
 * started by OverrideUserSuspensionDistance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AIT_VisualTuningController : MonoBehaviour
{
	private AIT_SharedRefs Refs;
	
	/// <summary>
	/// Kit roots found under BodyContainer in the order kit_standart, kit01, kit02 and so on, so
	/// index k is kit k.
	/// </summary>
	public Transform[] BodyKitsGO;
    /// <summary>
    /// Body objects of kit01 onwards; entry k-1 belongs to kit k, while kit 0's body is held in
    /// BodyGO.
    /// </summary>
    public Transform[] BodysGO;
    public Transform BodyContainer;
	private Transform TF;
    private int KitCount;
    private Mesh[] TiresModels;
    private int CurrentKit;
    private int CurrentTireType;
    private int CurrentDiskID;
    /// <summary>
    /// Target disk size on x and y for each tyre type (index 0 to 2); ChangeDisk scales every disk
    /// to match it.
    /// </summary>
    private Vector2[] DiskPhysicsGauge;
    /// <summary>
    /// Default disk depth for each tyre type, used when a disk model has no DiskData.
    /// </summary>
    private float[] ProfilesDepth;
    private float[] BrakesScale;
    private float BrakeDist;
    private CarInfo CarData;
    public GameObject[] WheelsGO = new GameObject[4];
    public GameObject[] DisksGO = new GameObject[4];
    public GameObject[] BrakesGO = new GameObject[4];
    private String[] WheelsString = { "FL", "FR", "RL", "RR" };
    /// <summary>
    /// WKits[i] is true when a wheels_kit0{i+1} layout exists, meaning kit i+1 has its own wheel
    /// positions.
    /// </summary>
    private bool[] WKits = new bool[4];
    private GameObject SpoilerModel;
    private Vector3 SpoilerDefaultScale;
    private Transform SpoilerPosition;
    private Transform SpoilerPositionKit2;
	
	public Transform NeonParent;
    public MeshRenderer NeonRearPlaneRender;
    public MeshRenderer[] NeonRenders;
    public Color NeonColor;
    public int NeonCurrentType;

    public bool NeonCurFlickerDir;
    /// <summary>
    /// Seconds for one fade from bright to dim or back; -1 means flicker is off and Update leaves
    /// alpha alone.
    /// </summary>
    public float NeonFlickerPeriod;
    public float NeonCurFlickerTime;
    private int ExhaustsCount;
	public Transform ExhaustsParent;
    public Vector3[] ExhaustsPositions;
    private Transform SWheelsTransform;
    /// <summary>
    /// Local positions of the standard wheels captured in Init, used to put them back when the
    /// standard kit is shown.
    /// </summary>
    private Vector3[] WheelsPosition;
    private GameObject BodyGO;
    /// <summary>
    /// Ride-height offset last added to BodyContainer; SetSuspensionDistance subtracts it first so
    /// offsets don't pile up.
    /// </summary>
    private float SuspOldDist;
	
	public List<ReflectionObject> ReflectionObjects;
	
	private Transform[] CurrentDiskTransform;
	
	private Material[] ChromeSets;
	
	


	/// <summary>
	/// Target and current value of a ride-height ramp; Update raises OverrideSuspTemp toward
	/// OverrideSuspValue while it is lower.
	/// </summary>
	private float OverrideSuspValue;
	private float OverrideSuspTemp;

	/// <summary>
	/// Fills the kit, wheel, tyre and neon caches that the other members index into, so it runs
	/// before them.
	/// </summary>
	public void Init(AIT_SharedRefs _refs) {
		Refs = _refs;
		
        KitCount = 0;
        TF = transform;
		
		
		BodyContainer = transform.FindChild("Body");
        CarData = Refs.DataC.GeneralData.Info;
        // The standard wheel layout is the base whose wheelFL to wheelRR children are moved for
        // other kits.
        SWheelsTransform = RecursiveFindTransform("wheels_kit_standart");
        WheelsPosition = new Vector3[4];
		
        for (int i = 0; i < 4; i++) {
			Transform _new = RecursiveFindTransform("wheels_kit0" + (i + 1));
            WKits[i] = _new != null;
            WheelsPosition[i] = SWheelsTransform.GetChild(i).localPosition;
		}
		
		if (!Refs.DataC.GeneralData.AI) {
            String car_name = Refs.DataC.GeneralData.Name;
            int idx = 0;
            bool _tutor_mode = Refs.RaceController.TutorialMode;
            // In tutorial mode saved tuning is ignored: the kit stays 0 and stock disks and tyres
            // are used, and the second material of static_objects loses its main texture.
            if (_tutor_mode) {
				Transform static_objects = RecursiveFindTransform("static_objects");
				if (static_objects != null) {
					if (static_objects.renderer.materials.Length > 1) {
						Material _mat = static_objects.renderer.materials[1];
						_mat.mainTexture = null;
						static_objects.renderer.materials[1] = _mat;
					}
				}
			}else{
				int _kit_index = Configuration.CheckKit(car_name);
				if (_kit_index != -1) {
					idx = Configuration.GetKit(_kit_index);
				}      
			}
            // Kits must be collected before ShowBodyKit, and wheels and neon before the disk, tyre
            // and neon calls that index their arrays.
            InitializeBodyKits();
            InitializeWheels();
            InstallNeon();
            ShowBodyKit(idx);
			int index = Configuration.CheckDisks(car_name);
            if (index != -1 && !_tutor_mode) {
                DefWheelData data = Configuration.GetDisks(index);
                // ChangeDisk runs before ChangeTire here, so on first setup it uses tyre type 0;
                // ChangeTire then rebuilds the disks for the chosen profile.
                ChangeDisk(data.DiskID);
                ChangeTire(data.Profile);
            }
			else {
                ChangeDisk(CarData.DWheelData.DiskID);
                ChangeTire(CarData.DWheelData.Profile);
            }
            bool _has_paint_info = Configuration.CheckCarColors(car_name);
            if (_has_paint_info && !_tutor_mode) {
				PaintInfo[] _paintInfo = Configuration.GetCarColors(car_name);
				// Entry 0 of the saved paint is for the body, entry 1 for the disks.
				SetCustomPaint(_paintInfo[0]._Color, PaintCarPartsE.Body, _paintInfo[0].MatType);
				SetCustomPaint(_paintInfo[1]._Color, PaintCarPartsE.Disk, _paintInfo[1].MatType);
            }
            int _spoiler_index = Configuration.CheckSpoiler(car_name);
            if (_spoiler_index != -1 && !_tutor_mode) {
                SpoilerInfo _spoiler_info = Configuration.GetSpoilers(_spoiler_index);
                ChangeSpoiler(_spoiler_info.ResId);
                ChangeSpoilerMaterial(GetCurrentBody().renderer.material);
                // Saved adjustments are fractions; e.g. LengthAdjust 0.25 becomes 25, which
                // ChangeSpoilerScales turns into a 1.25 times z scale.
                ChangeSpoilerScales((int)Mathf.Floor(_spoiler_info.LengthAdjust * 100f), (int)Mathf.Floor(_spoiler_info.HeightAdjust * 100f));
            }
            InstallUserSuspensions();
		}else{
			InitializeBodyKits();
            InitializeWheels();
            
            int body_kit_n = 0;
            int color_n = 0;
            Color _paint;
            Color[] AI_standart_colors = GameObject.Find("MenuController").GetComponent<MenuController>().StandartRivalColors;
            
            // After a restart the rival keeps the colour and kit it had; otherwise both are picked
            // at random (the int RandomRange excludes its upper bound) and stored for the next
            // restart.
            if (StaticRaceController.AfterRestart) {
                color_n = StaticRaceController.AR_RivalData.ColorN;
                body_kit_n = StaticRaceController.AR_RivalData.BodyKitN;
            }
            else {
                color_n = UnityEngine.Random.RandomRange(0, AI_standart_colors.Length);
                // KitCount is only known after InitializeBodyKits above, so this pick has to come
                // after it.
                body_kit_n = UnityEngine.Random.RandomRange(0, KitCount);
                StaticRaceController.AR_RivalData = new AfterRestartRivalData()
                { ColorN = color_n, BodyKitN = body_kit_n };
            }
            
            if(!Refs.RaceController.TutorialMode)
            {
                _paint = AI_standart_colors[color_n];
                SetCustomPaint(_paint, PaintCarPartsE.Body, PaintMaterialTypeE.Metallic);
            }
            
            // Rivals never show neon.
            DestroyNeon();
            ChangeDisk(CarData.DWheelData.DiskID);
			ChangeTire(CarData.DWheelData.Profile);
			ShowBodyKit(body_kit_n);
		}
		
		// Runs after ShowBodyKit because it picks the exhaust set from CurrentKit.
		InitializeExhausts();
        ReflectionObjects = new List<ReflectionObject>();
		// Scanned after the kit is chosen, since FindReflectionObjects skips inactive subtrees.
		FindReflectionObjects(transform);
		Refs.RenderC.SetUserMat(GetCurrentBody().renderer);
		
		ReplaceChromeObjects(transform);
	}
	
	/// <summary>
	/// Walks _root and all descendants, swapping materials whose name contains the chrome sample
	/// name for a cheaper chrome material. GraphicsChromeShadersN 1 selects the medium set and 2
	/// the low set; any other value leaves materials unchanged.
	/// </summary>
	public void ReplaceChromeObjects(Transform _root) {
		int chrome_n = Configuration.Data.GraphicsChromeShadersN;
		if(chrome_n<=0 || chrome_n>2)
			return;
		
		chrome_n-=1;
		
		// Both chrome materials are loaded on first use and kept for later calls.
		if(ChromeSets == null)
			ChromeSets = new Material[] {
				(Material)Resources.Load("ChromeShadersMedium", typeof(Material)),
				(Material)Resources.Load("ChromeShadersLow", typeof(Material))
			};
		
		if(_root.renderer != null) {
			
			int materials_len = _root.renderer.materials.Length;
			// Edited in this array and written back as a whole below, so the renderer takes the
			// changes.
			Material[] materials = _root.renderer.materials;
			
			for(int j=0; j<materials_len; j++) {
				
				Material my_mat = materials[j];
				string mat_name = my_mat.name;
				
				if(mat_name.Contains("sabre_sample3_armv6")) {
					materials[j] = ChromeSets[chrome_n];
				}
				
				
			}
			
			_root.renderer.materials = materials;
		}
		
		
		
		int _children_count = _root.childCount;
		if(_children_count > 0) {
			for(int i=0; i<_children_count; i++) {
				
				ReplaceChromeObjects(_root.GetChild(i));
				
			}
		}
	}

    /// <summary>
    /// Activates kit _kit_n and destroys every other kit root, so the choice can't be undone on
    /// this car instance.
    /// </summary>
    public void ShowBodyKit(int _kit_n) {
        CurrentKit = _kit_n;
        for (int i = 0; i < KitCount; i++) {
            if (i == _kit_n) {
                BodyKitsGO[i].gameObject.SetActiveRecursively(true);
            }
            else {
                Destroy(BodyKitsGO[i].gameObject);
            }
        }
        // When the car name contains Fighter and the social gift flag is set, the standard kit
        // body gets a special material.
        if (CarData.Name.Contains("Fighter") && Configuration.Data.SocialWindowGift && _kit_n == 0) {
            BodyGO.renderer.material = (Material)Resources.Load("body_fighter_uwrap", typeof(Material));
        }
        
        // The wheels then follow the new kit's layout.
        Transform wheels_kit = ReturnWheelsKit();
        ChangeWheelsPosition(wheels_kit);
    }
	
    /// <summary>
    /// Kit N uses wheels_kit0N only when WKits[N-1] says it exists; e.g. CurrentKit 2 with WKits[1]
    /// false falls back to the standard layout.
    /// </summary>
    private Transform ReturnWheelsKit(){
        string g_name = "wheels_kit_standart";
        if(CurrentKit > 0 && WKits[CurrentKit - 1])
            g_name = "wheels_kit0" + CurrentKit;
		return RecursiveFindTransform(g_name); 
	}
	
    /// <summary>
    /// The four standard wheels are moved rather than swapped: each wheelXX child of the standard
    /// layout takes the local position of the same-named child in _new, or its saved start position
    /// when _new is the standard layout itself.
    /// </summary>
    private void ChangeWheelsPosition(Transform _new) {
        String[] prefix = { "FL", "FR", "RL", "RR" };
        Transform wheel_o = SWheelsTransform;
        for (int i = 0; i < 4; i++) {
            Vector3 target_pos;
            if (wheel_o != _new) {
                target_pos = _new.FindChild("wheel" + prefix[i]).localPosition;
            }
            else {
                target_pos = WheelsPosition[i];
            }
            wheel_o.FindChild("wheel" + prefix[i]).localPosition = target_pos;
		}
	}

    /// <summary>
    /// Kit 0 uses BodyGO; kit k uses BodysGO[k-1].
    /// </summary>
    public GameObject GetCurrentBody() {
        if (CurrentKit == 0)
            return BodyGO;
        return BodysGO[CurrentKit - 1].gameObject;
    }

    public void InstallUserSuspensions() {
        int _susp_index = Configuration.CheckSuspension(CarData.Name);
        if (_susp_index != -1 && !Refs.RaceController.TutorialMode) {
            SuspensionInfo _susp_info = Configuration.GetSuspensions(_susp_index);
            // Height is set before tilt because SetSuspensionMassPoint scales the tilt by
            // SuspOldDist.
            SetSuspensionDistance(_susp_info.SuspensionDistance);
            SetSuspensionMassPoint(_susp_info.MassPointPercent);
        }
    }

    /// <summary>
    /// Starts a ramp in Update from the saved distance up to _dist, and does nothing if no
    /// suspension is saved or if _dist isn't above the saved value. E.g. going from saved 0.5 to
    /// _dist 1 rises by 0.2 per second and takes 2.5 seconds.
    /// </summary>
    public void OverrideUserSuspensionDistance(float _dist) {
        int _susp_index = Configuration.CheckSuspension(CarData.Name);
        if (_susp_index != -1) {
            SuspensionInfo _susp_info = Configuration.GetSuspensions(_susp_index);
            if (_susp_info.SuspensionDistance < _dist) {
                OverrideSuspValue = _dist;
                OverrideSuspTemp = _susp_info.SuspensionDistance;
            }
        }
    }

    /// <summary>
    /// _dist is a slider value that the delegate maps so that 0 becomes MinLimit, 0.5 becomes 0 and
    /// 1 becomes MaxLimit, linear on each side. E.g. 0.75: (0.75-0.5)*0.25 = 0.0625, /0.125 = 0.5,
    /// giving half of MaxLimit.
    /// </summary>
    public void SetSuspensionDistance(float _dist) {
        float MinLimit = CarData.SuspLimits.MinDistance;
        float MaxLimit = CarData.SuspLimits.MaxDistance;
        Func<float, float> inverseSuspLimitApplyer = delegate(float _s_value) {
            _s_value = _s_value - 0.5f;
            _s_value = _s_value * 0.25f;
            if (_s_value < 0f) {
                _s_value = (-(_s_value / 0.125f) * MinLimit);
            }
            else {
                _s_value = _s_value / 0.125f * MaxLimit;
            }
            return _s_value;
        };
        _dist = inverseSuspLimitApplyer(_dist);
        // Clamp keeps slider values outside 0 to 1 within the car's limits.
        _dist = Mathf.Clamp(_dist, MinLimit, MaxLimit);
        Vector3 _container_pos = this.BodyContainer.localPosition;
        // The previous offset is removed before the new one is added, so the container moves only
        // by the difference.
        _container_pos.y = _container_pos.y - this.SuspOldDist;
        _container_pos.y = _container_pos.y + _dist;
        this.BodyContainer.localPosition = _container_pos;
        this.SuspOldDist = _dist;
    }

    /// <summary>
    /// Tilts BodyContainer about x by (_mp - 0.5) times a multiplier; with the default 4, _mp 1
    /// gives 2 degrees and _mp 0 gives -2. The x angle is replaced, not added, so repeated calls
    /// don't accumulate.
    /// </summary>
    public void SetSuspensionMassPoint(float _mp) {
        _mp = _mp - 0.5f;
        float _mass_point_multiply = 4f;
        // With a negative height offset the multiplier becomes 4*(1 - SuspOldDist/MinLimit); e.g.
        // an offset of half MinLimit gives 2, and an offset equal to MinLimit gives 0.
        if (this.SuspOldDist < 0f) {
            float MinLimit = CarData.SuspLimits.MinDistance;
            float OldDistance = 1f - this.SuspOldDist / MinLimit;
            _mass_point_multiply = OldDistance * 4f;
        }
        _mp *= _mass_point_multiply;
        Vector3 _container_rot = this.BodyContainer.eulerAngles;
        _container_rot.x = _mp;
        this.BodyContainer.eulerAngles = _container_rot;
    }

    /// <summary>
    /// Starts from the shared exhausts set. For each kit that has exhausts_kit0N, that set replaces
    /// the shared one when N is CurrentKit and is destroyed otherwise. The positions of the chosen
    /// set's children are then stored in ExhaustsPositions.
    /// </summary>
    public void InitializeExhausts() {
        ExhaustsParent = RecursiveFindTransform("exhausts");
        for (int i = 0; i < KitCount; i++) {
            Transform exhausts_kit = RecursiveFindTransform("exhausts_kit0" + (i + 1));
            if (exhausts_kit != null) {
                if ((i + 1) == CurrentKit) {
                    Destroy(ExhaustsParent.gameObject);
                    ExhaustsParent = exhausts_kit;
                }
                else {
                    Destroy(exhausts_kit.gameObject);
                }
            }
        }
        ExhaustsCount = ExhaustsParent.childCount;
        ExhaustsPositions = new Vector3[ExhaustsCount];
        for (int i = 0; i < ExhaustsPositions.Length; i++) {
            Transform Exhaust = ExhaustsParent.GetChild(i);
            this.ExhaustsPositions[i] = Exhaust.localPosition;
        }
    }

    /// <summary>
    /// Collects kit_standart, then kit01 to kit04, under BodyContainer and stops at the first
    /// missing one, so a gap in numbering hides later kits. Kit k's body must be named kit0k_body,
    /// while BodyGO comes from kit_standart/body.
    /// </summary>
    public void InitializeBodyKits() {
        List<Transform> kits = new List<Transform>();
        List<Transform> bodys = new List<Transform>();
        for (int i = 0; i < 5; i++) {
            string prefix = "kit_standart";
            if (i == 0) {
                BodyGO = BodyContainer.FindChild(prefix).FindChild("body").gameObject;
            }
            if (i > 0) {
                prefix = "kit0" + i;
            }
            Transform kit = BodyContainer.FindChild(prefix);
            if (kit != null) {
                kits.Add(kit);
                if (i > 0) {
                    string _body_name = "kit0" + i + "_body";
                    bodys.Add(kit.FindChild(_body_name));
                }
            }
            else {
                break;
            }
		}
        
        BodyKitsGO = kits.ToArray();
        BodysGO = bodys.ToArray();
        KitCount = BodyKitsGO.Length;
	}

    /// <summary>
    /// Records every material slot that has a cubemap property, preferring _Cube when both exist;
    /// inactive objects and their children are skipped. On AI cars, entries on objects whose names
    /// contain neither body nor window are marked MinorObject.
    /// </summary>
    public void FindReflectionObjects(Transform _root) {
        if (_root.active) {
            if (_root.renderer != null) {
                string _curent_name = _root.name;
                int _len = _root.renderer.materials.Length;
                for(int i=0; i<_len; i++) {
                    Material _mat = _root.renderer.materials[i];
                    if(_mat.HasProperty("_Cube") || _mat.HasProperty("_SpecCubeIBL")) {
                        ReflectionObject _new_obj = new ReflectionObject();
                        _new_obj.GO = _root.gameObject;
                        _new_obj.MaterialID = i;
                        if(_mat.HasProperty("_Cube")) {
                            _new_obj.PropertyName = "_Cube";
                        }else{
                            _new_obj.PropertyName = "_SpecCubeIBL";
                        }
                        if(Refs.DataC.GeneralData.AI && _curent_name.Contains("body")==false && _curent_name.Contains("window")==false) {
                            _new_obj.MinorObject = true;
                        }
                        ReflectionObjects.Add(_new_obj);
                    }
                }
            }
			int _children_count = _root.childCount;
            if (_children_count > 0) {
                for (int i = 0; i < _children_count; i++) {
                    FindReflectionObjects(_root.GetChild(i));
                }
            }
        }
	}


    /// <summary>
    /// Tyre meshes come from a temporary instance of the TiresModels prefab, which is destroyed
    /// once its three meshes Tire1 to Tire3 are taken; tyre type n uses mesh n.
    /// </summary>
    public void InitializeWheels() {
        for (int i = 0; i < 4; i++) {
            // Each wheel's brake is a child whose name contains Brake; if several match, the last
            // one is kept.
            WheelsGO[i] = RecursiveFindTransform("Tire" + WheelsString[i]).gameObject;
            Transform _tmpTF = WheelsGO[i].transform;
            for (int j = 0; j < _tmpTF.childCount; j++) {
                string obj_name = _tmpTF.GetChild(j).name;
                if (obj_name.Contains("Brake")) {
                    BrakesGO[i] = _tmpTF.GetChild(j).gameObject;
                }
            }
        }
        TiresModels = new Mesh[3];
        GameObject temp = (GameObject)GameObject.Instantiate(Resources.Load("TiresModels", typeof(GameObject)));
        for (int i = 0; i < 3; i++) {
            GameObject Tire = temp.transform.FindChild("Tire" + (i + 1)).gameObject;
            TiresModels[i] = Tire.GetComponent<MeshFilter>().mesh;
        }
        Destroy(temp);
        CurrentDiskTransform = new Transform[WheelsGO.Length];
        BrakeDist = -0.015f;
        // These per-tyre-type tables are indexed by CurrentTireType, so valid tyre types are 0 to
        // 2.
        BrakesScale = new float[3] { 0.615f, 0.57f, 0.535f };
        ProfilesDepth = new float[3]{ 0.09f, 0.091f, 0.088f};
        DiskPhysicsGauge = new Vector2[3] { new Vector2(0.3339f, 0.3357f), new Vector2(0.3135f, 0.3152f), new Vector2(0.2903f, 0.2919f) };
    }

    /// <summary>
    /// Swaps all four tyre meshes and rescales the brakes for the new tyre type, then rebuilds the
    /// disks so they are sized for it.
    /// </summary>
    public void ChangeTire(int _id) {
        CurrentTireType = _id;
        for (int i = 0; i < WheelsGO.Length; i++) {
            MeshFilter _mesh = WheelsGO[i].GetComponent<MeshFilter>();
            _mesh.mesh = TiresModels[_id];
            Transform brake_tf = WheelsGO[i].transform.FindChild("Brake");
            float wheel_x_scale = WheelsGO[i].transform.localScale.x;
            // Brake x scale is doubled and divided by the wheel's x scale; e.g. wheel x scale 0.5
            // and brake scale 0.615 give 0.615*4 = 2.46 on x.
            float scale_x = 2f / wheel_x_scale;
            float brake_scalevalue = BrakesScale[CurrentTireType];
            brake_tf.localScale = new Vector3(brake_scalevalue * scale_x, brake_scalevalue, brake_scalevalue);
            }
        ChangeDisk(CurrentDiskID);
    }

    /// <summary>
    /// Replaces the disk on each wheel with a fresh instance of DisksModels/DiskNN and scales it so
    /// its mesh bounds match the target size for the current tyre type. The new disks are also
    /// stored in DisksGO and RenderC.Disks.
    /// </summary>
    public void ChangeDisk(int _id) {
        CurrentDiskID = _id;
        for (int i = 0; i < WheelsGO.Length; i++) {
            if (CurrentDiskTransform[i] != null) {
                Destroy(CurrentDiskTransform[i].gameObject);
            }
            Transform disk_tf = ((GameObject)Instantiate(Resources.Load("DisksModels/" + GetCorrectDiskName(_id), typeof(GameObject)))).transform;
            disk_tf.parent = WheelsGO[i].transform;
            // Tyre type 2 shifts the disk slightly along local x.
            disk_tf.localPosition = new Vector3(CurrentTireType == 2 ? 0.0018f : 0f, 0f, 0f);
            disk_tf.localEulerAngles = new Vector3(0f, 90f, 0f);
            Vector3 _mesh_bounds_size = disk_tf.gameObject.GetComponent<MeshFilter>().mesh.bounds.size;
            Vector3 _new_physicsgauge_value = new Vector3(DiskPhysicsGauge[CurrentTireType].x, DiskPhysicsGauge[CurrentTireType].y, 0f);
            // Bounds are multiplied by the local scale to get the disk's present size.
            _mesh_bounds_size.Scale(disk_tf.localScale);
            DiskData _disk_data = disk_tf.gameObject.GetComponent<DiskData>();
            float _brake_distance = BrakeDist;
            bool _brakeHidden = false;
            // A DiskData component on the model overrides the default depth, brake offset and
            // brake visibility.
            if (_disk_data != null) {
                _new_physicsgauge_value.z = _disk_data.ProfilesDepth[CurrentTireType];
                _brake_distance = _disk_data.BrakeDistance;
                _brakeHidden = _disk_data.HideBrakes;
            }
            else {
                _new_physicsgauge_value.z = ProfilesDepth[CurrentTireType];
            }
            // Wheels 0 and 2 (FL, RL) get layer 15, wheels 1 and 3 get layer 14; SetCustomPaint
            // restores these for non-matt paint.
            int _layer = (i == 0 || i == 2) ? 15 : 14;
            disk_tf.gameObject.layer = _layer;
            Transform _brake_transform = WheelsGO[i].transform.FindChild("Brake");
            _brake_transform.localPosition = new Vector3(_brake_distance, 0f, 0f);
            _brake_transform.gameObject.SetActive(!_brakeHidden);
            Vector3 _new_scale = disk_tf.localScale;
            // Ratio of target to present size on each axis; multiplying it into the scale makes
            // the disk exactly the target size. E.g. target x 0.3339 with present x 0.6678 halves
            // the x scale.
            Vector3 _scale_ratio = new Vector3(_new_physicsgauge_value[0] / _mesh_bounds_size[0], _new_physicsgauge_value[1] / _mesh_bounds_size[1], _new_physicsgauge_value[2] / _mesh_bounds_size[2]);
            _new_scale.Scale(_scale_ratio);
            disk_tf.localScale = _new_scale;
            disk_tf.gameObject.name = "Disk";
            CurrentDiskTransform[i] = disk_tf;
            DisksGO[i] = disk_tf.gameObject;
            Refs.RenderC.Disks[i] = disk_tf;
        }
    }

    /// <summary>
    /// Zero-pads ids below 10: 5 gives Disk05 and 12 gives Disk12.
    /// </summary>
    private String GetCorrectDiskName(int _disk_id) {
        return "Disk" + ((_disk_id < 10) ? "0" : String.Empty) + _disk_id;
    }

    public void SetCustomPaint(Color _c, PaintCarPartsE _part, PaintMaterialTypeE _mat_type) {
        if (_part == PaintCarPartsE.Body) {
            // A new material is built from the template for _mat_type, so the shared template
            // itself is never recoloured.
            Material _newMat = new Material(StaticCarsController.PaintBodyMaterials[(int)_mat_type]);
            _newMat.color = _c;
            // The main body gets its own copy that keeps its existing texture, while the kit
            // bodies get the untextured material.
            Texture _oldTexture = BodyGO.renderer.material.mainTexture;
            Material _bodyMat = new Material(_newMat);
            _bodyMat.mainTexture = _oldTexture;
            BodyGO.renderer.material = _bodyMat;
            for (int i = 0; i < BodysGO.Length; i++) {
                BodysGO[i].renderer.material = _newMat;
            }
        }
        else {
            Material _newMat = new Material(StaticCarsController.PaintDisksMaterials[(int)_mat_type]);
            _newMat.color = _c;
            // Metallic disks get a 0.7 grey specular colour, or white for two exact grey paint
            // values.
            if (_mat_type == PaintMaterialTypeE.Metallic) {
                Color specColor = new Color(0.7f, 0.7f, 0.7f);
                if (_c.r == (102f/255f) && _c.g == (102f/255f) && _c.b == (102f/255f)) {
                    specColor = new Color(1f, 1f, 1f);
                }
                if (_c.r == 0.4191176f && _c.g == 0.4191176f && _c.b == 0.4191176f) {
                    specColor = new Color(1f, 1f, 1f);
                }
                _newMat.SetColor("_SpecColor", specColor);
            }
            // DisksGO is filled by ChangeDisk, so the disks must exist before they are painted.
            for (int i = 0; i < 4; i++) {
                GameObject _tmpGO = DisksGO[i];
                _tmpGO.renderer.material = _newMat;
                // Matt disks move to layer 9; all others go back to the per-side layers set in
                // ChangeDisk.
                if (_mat_type == PaintMaterialTypeE.Matt) {
                    _tmpGO.layer = 9;
                }
                else {
                    if (i == 0 || i == 2) {
                        _tmpGO.layer = 15;
                    }
                    else {
                        _tmpGO.layer = 14;
                    }
                }
            }
        }
    }
	
	
	/// <summary>
	/// Moves the rear neon plane up 0.065 and back 0.09 from where it is now; each call shifts it
	/// again.
	/// </summary>
	public void InitializeRaceNeon() {
        Transform _nr_rear = NeonParent.FindChild("neon_plane_rear");
        Vector3 _l_pos = _nr_rear.transform.localPosition;
        _l_pos.y = _l_pos.y + 0.065f;
        _l_pos.z = _l_pos.z - 0.09f;
        _nr_rear.transform.localPosition = _l_pos;
    }

    /// <summary>
    /// Looks NeonParent up by name as a direct child before destroying it, then clears the
    /// reference so VisibleNeon does nothing afterwards.
    /// </summary>
    public void DestroyNeon() {
        NeonParent = TF.FindChild("NeonParent");
        Destroy(NeonParent.gameObject);
        NeonParent = null;
    }

    /// <summary>
    /// Caches the rear plane and the first four children's renderers on first use. Then it applies
    /// the saved neon, or removes the rig when none is saved or in tutorial mode.
    /// </summary>
    public void InstallNeon() {
        if (NeonParent == null) {
            NeonParent = TF.FindChild("NeonParent");
			NeonRearPlaneRender = NeonParent.FindChild("neon_plane_rear").gameObject.GetComponent<MeshRenderer>();
            NeonRenders = new MeshRenderer[4];
            for (int i = 0; i < 4; i++) {
				NeonRenders[i] = NeonParent.GetChild(i).gameObject.GetComponent<MeshRenderer>();
            }
        }
        int _lamp_data = Configuration.CheckNeon(CarData.Name);
        if (_lamp_data == -1 || Refs.RaceController.TutorialMode) {
            DestroyNeon();
        }else {
            VisibleNeon(true);
            NeonInfo _n_info = Configuration.GetNeons(_lamp_data);
            ChangeNeonType(_n_info.ResId);
            SetNeonColor(_n_info.LampColor);
            SetNeonFlicker(_n_info.Flicker);
            InitializeRaceNeon();
        }
    }

    public void VisibleNeon(bool _visible) {
        if (NeonParent != null) {
			NeonParent.gameObject.SetActiveRecursively(_visible);
		}
	}

    /// <summary>
    /// Alpha is 0.8 when flicker is off; while flickering, the current alpha is kept so the fade
    /// isn't interrupted. The rear plane's material is then shared by all four lamp renderers.
    /// </summary>
    public void SetNeonColor(Color _lamp_color) {
        Material _neon_mat = NeonRearPlaneRender.material;
        _lamp_color.a = (NeonFlickerPeriod == -1f) ? 0.8f : _neon_mat.color.a;
        _neon_mat.color = _lamp_color;
        for (int i = 0; i < 4; i++) {
            if (NeonRenders[i]) {
                NeonRenders[i].material = _neon_mat;
			}
		}
		NeonColor = _lamp_color;
	}

    /// <summary>
    /// -1 turns flicker off and restores full brightness; any other value is the fade period in
    /// seconds.
    /// </summary>
    public void SetNeonFlicker(float _flicker) {
        Debug.Log("SetNeonFlicker " + _flicker);
        if (_flicker != -1f) {
            SwitchNeonFlicker(true);
            NeonFlickerPeriod = _flicker;
        }else {
            SwitchNeonFlicker(false);
        }
	}
	
    /// <summary>
    /// The stored alpha is _alpha scaled by 0.8, so 1 gives 0.8 and 0.5 gives 0.4.
    /// </summary>
    public void SetNeonAlpha(float _alpha) {
        Material _neon_mat = NeonRearPlaneRender.material;
        NeonColor.a = _alpha * 0.8f;
        _neon_mat.color = NeonColor;
        
        for (int i = 0; i < 4; i++) {
            if (NeonRenders[i]) {
                NeonRenders[i].material = _neon_mat;
            }
        }
    }

    /// <summary>
    /// Resets the cycle so it starts fading down from full brightness; turning flicker off also
    /// sets alpha back to 1, stored as 0.8.
    /// </summary>
    public void SwitchNeonFlicker(bool _enable) {
        if (_enable) {
            NeonFlickerPeriod = 1.5f;
            NeonCurFlickerTime = 0f;
            NeonCurFlickerDir = false;
        }else {
            NeonFlickerPeriod = -1f;
            NeonCurFlickerTime = 0f;
            NeonCurFlickerDir = false;
            SetNeonAlpha(1f);
        }
	}

    /// <summary>
    /// Loads NeonLamps/Lamp{_id} into the first lamp's material and gives that material to all four
    /// lamps.
    /// </summary>
    public void ChangeNeonType(int _id) {
        NeonCurrentType = _id;
        Material _neon_mat = NeonRenders[0].material;
        Texture _tmpLamp = (Texture)Resources.Load("NeonLamps/Lamp" + _id, typeof(Texture));
        _neon_mat.SetTexture("_MainTex", _tmpLamp);
        for (int i = 0; i < 4; i++) {
            NeonRenders[i].material = _neon_mat;
        }
        VisibleNeon(true);
    }

    /// <summary>
    /// Neon alpha fades over one period, down as 1 - t/period and then up as t/period, switching
    /// direction at each period end. E.g. with period 1.5, 0.75 s into a fade down gives alpha 0.5
    /// before the 0.8 scale.
    /// </summary>
    public void Update() {
        if (NeonRearPlaneRender != null && NeonFlickerPeriod != -1f) {
            NeonCurFlickerTime += Time.deltaTime;
            float per = NeonCurFlickerTime / NeonFlickerPeriod;
            if (NeonCurFlickerDir) {
                SetNeonAlpha(per);
            }else {
                SetNeonAlpha(1f - per);
            }
            if (NeonFlickerPeriod <= NeonCurFlickerTime) {
                NeonCurFlickerTime = 0f;
                NeonCurFlickerDir = !NeonCurFlickerDir;
            }
        }

        // Ride-height ramp started by OverrideUserSuspensionDistance: it moves 0.2 slider units
        // per second and stops exactly at the target.
        if (OverrideSuspTemp < OverrideSuspValue) {
            OverrideSuspTemp += Time.deltaTime / 5f;
            if (OverrideSuspTemp >= OverrideSuspValue) {
                OverrideSuspTemp = OverrideSuspValue;
            }
            SetSuspensionDistance(OverrideSuspTemp);
        }
    }

    /// <summary>
    /// For one specific car name the spoiler always takes the current body's material instead of
    /// _mat; nothing happens when no spoiler is installed.
    /// </summary>
    public void ChangeSpoilerMaterial(Material _mat) {
        if (SpoilerModel != null) {
            if (CarData.Name == "Kopeyka") {
                GameObject go = GetCurrentBody();
                _mat = go.renderer.material;
            }
            SpoilerModel.renderer.material = _mat;
        }
    }

    /// <summary>
    /// _length and _height are percentages added to the default scale, length on z and height on y;
    /// e.g. 25 and -10 give z times 1.25 and y times 0.9.
    /// </summary>
    public void ChangeSpoilerScales(int _length, int _height) {
        Vector3 _scale = new Vector3(SpoilerDefaultScale.x, SpoilerDefaultScale.y * (1f + _height * 0.01f), SpoilerDefaultScale.z * (1f + _length * 0.01f));
        if (SpoilerModel != null) {
            SpoilerModel.transform.localScale = _scale;
        }
    }

    /// <summary>
    /// Replaces the mounted spoiler with a new model from SpoilersModels/sp{_sp_id} at spoiler_position, or at
    /// spoiler_position_kit02 when that exists and CurrentKit is 2 or more. Its scale as loaded
    /// becomes the base for ChangeSpoilerScales.
    /// </summary>
    public void ChangeSpoiler(int _sp_id) {
        SpoilerPosition = RecursiveFindTransform("spoiler_position");
        SpoilerPositionKit2 = RecursiveFindTransform("spoiler_position_kit02");
        if (SpoilerModel != null) Destroy(SpoilerModel);
        SpoilerModel = (GameObject)Instantiate(Resources.Load("SpoilersModels/sp" + _sp_id));
        SpoilerModel.transform.parent = (SpoilerPositionKit2 == null) ? SpoilerPosition : (CurrentKit < 2) ? SpoilerPosition : SpoilerPositionKit2;
        SpoilerModel.transform.localPosition = new Vector3(0f, 0f, 0f);
        SpoilerModel.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
        SpoilerDefaultScale = SpoilerModel.transform.localScale;
    }


	/// <summary>
	/// Depth-first search by exact name under this car; returns the first match, or null when there
	/// is none.
	/// </summary>
	public Transform RecursiveFindTransform(String name) {
        return RecursiveFindTransform(name, transform);
	}
	
	/// <summary>
	/// A miss below the root returns ParentTransform itself; the caller spots this by comparing the
	/// result with the child it searched and moves on. Only a call whose ParentTransform is this
	/// transform returns null, so a call with any other ParentTransform returns that transform on a
	/// miss.
	/// </summary>
	public Transform RecursiveFindTransform(String name, Transform ParentTransform) {
		int num_children_of_parent = ParentTransform.GetChildCount();
		
		for(int n = 0; n < num_children_of_parent; n++)
		{
			Transform child_tf = ParentTransform.GetChild(n);
			if(child_tf.name == name)
			{
				return child_tf;
			}
			if(child_tf.GetChildCount() > 0)
			{
				Transform trans = RecursiveFindTransform(name, child_tf);
				if(trans != child_tf)
				{
					return trans;
				}
			}
		}
		
		
		if(ParentTransform != transform) {
			return ParentTransform;
		}
		
		return null;
	}

}
