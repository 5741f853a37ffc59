/*
 * Plain data records of a car and its tuning parts, the enums that name drive, mode, paint part and
 * paint kind, and the handler delegates the garage screens call.
 */
using UnityEngine;
using KGFUtils.Settings;

public enum CarDriveE { Front, Rear }
public enum GameModeE { Studio, Race }
public enum PaintCarPartsE { Body, Disk }
/// <summary>
/// Metallic is index 0 and Matt index 1 of StaticCarsController's paint template material arrays.
/// </summary>
public enum PaintMaterialTypeE { Metallic, Matt }

public delegate void DelegateVoidOneInt(int _value);
public delegate void DelegateVoidNoParams();
public delegate void DelegateVoidTwoFloat(float _first, float _second);
public delegate void DelegateVoidTwoInt(int _first, int _second);

public class CarInfo
{
	public string Name;
	public DefWheelData DWheelData;
	public SuspensionLimits SuspLimits;
	public CarDriveE Drive;
}

/// <summary>
/// Name is the key under which Configuration keeps this car's saved tuning, and AI is the flag the
/// race controller passes to the render controller's Init.
/// </summary>
public class CarGeneralData
{
	public CarInfo Info;
	public bool AI;
	public string Name;
}

public class DefWheelData
{
	public int DiskID;
	public int Profile;
}

/// <summary>
/// LengthAdjust and HeightAdjust, as the garage saves them, are fractions: a scroll value of 0.9 is
/// stored as (0.9 - 0.5) / 2 = 0.2.
/// </summary>
public class SpoilerInfo
{
	public int ResId;
	public string Name;
	public float Price;
	public int GroupID;
	public float LengthAdjust;
	public float HeightAdjust;
}

/// <summary>
/// The suspension screen's preview hands both values to the car's visual tuning, the distance first
/// and then the mass point.
/// </summary>
public class SuspensionInfo
{
	public float SuspensionDistance;
	public float MassPointPercent;
}

public class NeonInfo
{
	public int ResId;
	public Color LampColor;
	public float Flicker;
}

public class PaintInfo
{
	public Color _Color;
	public PaintMaterialTypeE MatType;
}

public class AfterRestartRivalData
{
	public int ColorN;
	public int BodyKitN;
}

public class ReflectionObject
{
	public GameObject GO;
	public int MaterialID;
	public string PropertyName;
	public bool MinorObject;
}

public class CarFlare
{
	public Transform TF;
	public bool Left;
	public bool Front;
	public LensFlare LensControl;
	public float Brightness;
	public Transform OppositeFlare;
}

public class WheelData
{
	public Transform TF;
}
