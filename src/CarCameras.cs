/*
 * Positions and aims a camera each frame around a target car in one of three ways: a mouse-driven
 * orbit, a fixed mount taken from a named child of the target, or a chase position behind and
 * above it. Start records the chase values so SetNullCamera can restore them. Start must run
 * before SetCamera, because it assigns the cached transform and the camera name list. LateUpdate
 * first derives a lagging yaw offset from the target's heading and passes it to the render
 * controller if one is registered, then places the camera for the active mode.
 */
using UnityEngine;

public class CarCameras : MonoBehaviour
{
	public float distance = 10f;
	public float height = 2.5f;
	public float pitchAngle = -2.5f;
	float rotationDamping = 3f;
	public float yawAngle = 0f;
	
	float[] c_params = new float[4]; // for reset garage camera
	
	/// <summary>
	/// These are orbit drag speeds per unit of mouse axis.
	/// </summary>
	float xSpeed = 3f;
	float ySpeed = 3f;
	/// <summary>
	/// Orbit pitch limits, in degrees, are enforced through ClampAngle.
	/// </summary>
	float yMinLimit = 8f;
	float yMaxLimit = 80f;
	
	/// <summary>
	/// This is the scroll-wheel zoom range for the orbit distance.
	/// </summary>
	float distanceMin = 4f;
	float distanceMax = 30f;
	
	[HideInInspector]
	public string[] Cameras;
	
	public int CamerasCount;
					
	public bool garage;

	public Transform target;
	private Transform mtarget;
	
	/// <summary>
	/// Holds the orbit's leftover horizontal speed after the mouse stops; -1 means there is none.
	/// </summary>
	private float LastMX = -1;	
	private float LastMXsign = 1.0f;
	private float ChangedTime = 2;
	private float damping = 10f;
	private float currentYawRotationAngle,wantedYawRotationAngle;
		
	private bool mapCamera;
	
	public bool locked;
	private bool mouseOrbit;
	private Vector3 angles;
	private float x = 0f;
	private float y = 0f;
	
	[HideInInspector]
	public int gindex = 0;
	
	private int RaceLeftBorder;
	private int RaceRightBorder;
		
	private bool InertiaModeActive = false;
	
	private Transform mTransform;
	
	private int i =0;
	
	/// <summary>
	/// The camera's yaw lags behind this heading, which LateUpdate eases toward the target's actual
	/// heading.
	/// </summary>
	private float StartYTargetAngle = 0.0f;
	/// <summary>
	/// Holds the last unwrapped target heading; -1 marks that it has not been sampled yet.
	/// </summary>
	private float LastCurrentEUY = 0.0f;
		
	AIT_RenderController RenderC;
	
	void Start ()
	{
		mTransform = transform;
				
		mtarget = target;
			
		c_params[0] = distance;
		c_params[1] = height;
		c_params[2] = yawAngle;
		c_params[3] = pitchAngle;
		
		// The last entry selects orbit mode; the others name child transforms of the target that
		// serve as fixed mounts.
		Cameras = new string[]{"Main_Camera_External","Main_Camera_Front_Bumper","Main_Camera_Hood","MouseOrbit"};
		
		CamerasCount = Cameras.Length;
		
		LastCurrentEUY = -1;
		
		if(garage){
			SetCamera(CamerasCount-1);
		}

	}

	
	/// <summary>
	/// Disabling the component stops LateUpdate from overwriting the pose. The given transform's
	/// world position and angles are applied relative to the target, and reparenting then keeps
	/// that world pose without the camera following the car.
	/// </summary>
	public void SetLocalCamera(Transform _local_cam){
		enabled = false;
		transform.parent = target; 
		transform.localPosition = _local_cam.position;
		transform.localEulerAngles = _local_cam.eulerAngles;
		transform.parent = target.parent; 
	}
	public void SetWorldCamera(Transform _world_cam){
		enabled = false;
		transform.position = _world_cam.position;
		transform.eulerAngles = _world_cam.eulerAngles;
	}
	
	public void SetPreStartCamera(){
		enabled = true;
		yawAngle = -30.0f;
	}
	
	public void RegisterRenderController(AIT_RenderController _render_c){
		RenderC = _render_c;
	}
	
	
	public void BordersSetup(int TachLeftBorder){
		RaceLeftBorder = 120;
		RaceRightBorder = TachLeftBorder;
	}
	
	/// <summary>
	/// Restarts the yaw lag from the new target's heading and points the current mode at the car
	/// root.
	/// </summary>
	public void ChangeTarget(Transform _target){
		target = _target;
		mtarget = target;
		StartYTargetAngle = _target.eulerAngles.y;
		LastCurrentEUY = -1;
	}
	
	public void SetFreeCamera(){
		SetCamera(CamerasCount - 1);
	}
	
	/// <summary>
	/// The last index enters orbit mode, seeded from the camera's current angles. Any other index
	/// locks onto the target's child named Cameras[index] with all chase offsets zeroed. If no
	/// child matches, mtarget keeps its previous value.
	/// </summary>
	public void SetCamera(int index){
		
		Debug.Log("SetCamera " + index);
		
		mouseOrbit = false;
		mapCamera = false;
		gindex = index;
		
		if (index == CamerasCount-1){
			mouseOrbit = true;       
			mtarget = target;
			if(!garage) distance = 4.5f;
			angles = mTransform.eulerAngles;
			x = angles.y;
			y = angles.x;
		} else {
			locked = true;
			distance = 0f;
			height = 0f;
			pitchAngle = 0f;
			yawAngle = 0f;
			
			foreach(Transform t in target){
				if(t.gameObject.name == (Cameras[index])){
					mtarget = t;
				}
			}
			
		}
	}
	
	/// <summary>
	/// Leaves orbit mode and restores the chase values saved in Start; locked and mtarget stay as
	/// they were.
	/// </summary>
	public void SetNullCamera(){
		
		enabled = true;
		mouseOrbit = false;
		
		distance = c_params[0];
		height = c_params[1];
		yawAngle = c_params[2];
		pitchAngle = c_params[3];
		
	}
	
	public void SwitchFreeCamera(){
	
		garage = !garage;
		
		if(garage){
			SetCamera(CamerasCount-1);	
		}else{
			SetNullCamera();
		}
		
		
		
	}
	
	void LateUpdate ()
	{
	
		if(mtarget != null){
		
			float _current_y = mtarget.eulerAngles.y;
			
			if(LastCurrentEUY == -1) LastCurrentEUY = _current_y;
			
			//360 switch fix			
			while(LastCurrentEUY - _current_y > 180.0f){
				_current_y += 360.0f;
			}
			while(LastCurrentEUY - _current_y < -180.0f){
				_current_y -= 360.0f;	
			}
			
			float _target_angle_diff = StartYTargetAngle - _current_y;
			LastCurrentEUY = _current_y;	
			
			// Runs every frame a target exists, so any yaw set by the Set…Camera methods is
			// replaced here.
			yawAngle = _target_angle_diff;
			
			if(RenderC != null) RenderC.SetYawAngle(yawAngle);

			// Outside a 0.5° dead zone, the lag closes at twice the gap per second; for example, a
			// 20° gap shrinks by about 0.67° in a 1/60 s frame.
			if(Mathf.Abs(_target_angle_diff) > 0.5f){
				StartYTargetAngle -= (_target_angle_diff * Time.deltaTime * 2.0f);
			}
		
		}
	
		if (mtarget)
		{

			if (mouseOrbit)
			{
				
				float x0 = 0;
				float y0 = 0;
				
				// Mouse movement counts only while the left button is held.
				if(Input.GetMouseButton(0)){
					x0 = Input.GetAxis("Mouse X");
					y0 = Input.GetAxis("Mouse Y");
				}
				
				bool _racemode = (Configuration.Mode == GameModeE.Race);
				
				Vector2 pos = Input.mousePosition;
				
				// Drags in the bottom quarter of the screen, and below 170 pixels, are ignored.
				if(pos.y < Screen.height * 0.25f){
					x0 = 0;
					y0 = 0;
				}
								
				if(x0 != 0 || y0 != 0){
				
					if(pos.y > 170){
						
						float _abs_x0 = Mathf.Abs(x0);
						float _abs_y0 = Mathf.Abs(y0);
						
						// Outside race mode, a move counts only if one axis exceeds 0.175 and both
						// stay under 10.
						if(_racemode || (!_racemode && ((_abs_x0 > 0.175f || _abs_y0 > 0.175f) && (_abs_x0 < 10.0f && _abs_y0 < 10.0f)))){
							ChangedTime = 0.0f;
		
		         			x += x0 * xSpeed;
							y -= y0 * ySpeed;
							// For example, an x0 of 3 stores an inertia speed of 2.
							LastMX = _abs_x0/1.5f;
							LastMXsign = Mathf.Sign(x0);
						}
						
					}
					
				}
							
				// With no horizontal input, the saved speed decays by half of itself per second
				// and keeps turning the orbit; for example, 2 becomes about 1.98 after a 1/60 s
				// frame.
				if(LastMX > 0 && x0 == 0){
					LastMX -= (LastMX/2.0f)*Time.deltaTime;
					x += LastMX * 6.0f * xSpeed * Time.deltaTime * LastMXsign;
					if(LastMX <= 0) LastMX = -1;
				}
												
				y = ClampAngle(y, yMinLimit, yMaxLimit);
				
				// A Slerp factor of deltaTime × 10 covers about a sixth of the remaining turn per
				// frame at 60 fps.
				Quaternion rotation = Quaternion.Slerp (mTransform.rotation, Quaternion.Euler (y, x, 0), Time.deltaTime * damping);
				
				// Each unit of wheel movement zooms 5 units, clamped to 4..30.
				if(Input.GetAxis("Mouse ScrollWheel") != 0){
					distance -= Input.GetAxis("Mouse ScrollWheel") * 5;
					distance = Mathf.Clamp(distance, distanceMin, distanceMax);
				}
				
				Vector3 negDistance = new Vector3 (0.0f, 0.0F, -distance);
				Vector3 position = rotation * negDistance + mtarget.position;

				mTransform.rotation = rotation;
				mTransform.position = position;
				
			}else if(mapCamera){
				
				mTransform.position = new Vector3(mtarget.position.x, mTransform.position.y, mtarget.position.z);
				mTransform.eulerAngles = new Vector3(mTransform.eulerAngles.x, mtarget.eulerAngles.y, mTransform.eulerAngles.z);
								
			}else{
			
         		// Mathf.LerpAngle clamps its factor to 0..1, so a rotationDamping of 3 reaches the
         		// wanted yaw at once.
         		wantedYawRotationAngle = mtarget.eulerAngles.y + yawAngle;
				currentYawRotationAngle = mTransform.eulerAngles.y;
				
				currentYawRotationAngle = Mathf.LerpAngle (currentYawRotationAngle, wantedYawRotationAngle, rotationDamping);

				Quaternion currentRotation = Quaternion.Euler(0, currentYawRotationAngle, 0);

				mTransform.position = mtarget.position;
				mTransform.position -= currentRotation * Vector3.forward * distance;
				
				// A fixed mount puts the camera on the mount, pitched 20° for index 0 and
				// otherwise matching the mount's pitch.
				if(locked){
					mTransform.position = mtarget.position;
					mTransform.eulerAngles = new Vector3((gindex != 0)? mtarget.eulerAngles.x : 20.0f,mtarget.eulerAngles.y+yawAngle, 0.0f);
					
				}else{
					float currentHeight = mtarget.position.y + height;
					mTransform.position = new Vector3(mTransform.position.x, currentHeight, mTransform.position.z);
											
				}
				
				// With the default height 2.5 and pitchAngle -2.5, the camera aims at the target's
				// origin.
				mTransform.LookAt(new Vector3(mtarget.position.x,mtarget.position.y+height+pitchAngle,mtarget.position.z));
			
			}
		}
	}
	
	/// <summary>
	/// Shifts one turn into -360..360, then clamps; for example, 370 becomes 10, while -5 is
	/// clamped up to 8.
	/// </summary>
	static float ClampAngle(float angle, float min, float max)
	{
		if (angle < -360)
			angle += 360;
		if (angle > 360)
			angle -= 360;
		return Mathf.Clamp(angle, min, max);
	}
}
