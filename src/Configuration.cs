/*
 * Game settings and the tuning saved for each car. Check*(name) gives the index of that car's
 * record when it holds the part, else -1, and Get*(index) returns the part of that record.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConfigurationData
{
	public int GraphicsChromeShadersN;
	public bool SocialWindowGift;
	public int GraphicsQualityLevel;
}

public class CarTuning
{
	public string Name;
	public int Kit=-1;
	public DefWheelData Disks;
	public SpoilerInfo Spoiler;
	public SuspensionInfo Suspension;
	public NeonInfo Neon;
	public PaintInfo[] Colors;
}

public static class Configuration
{
	public static GameModeE Mode;
	public static ConfigurationData Data=new ConfigurationData();
	public static List<CarTuning> Tunings=new List<CarTuning>();

	public static int GetQLevel()
	{
		return Data.GraphicsQualityLevel;
	}

	/// <summary>
	/// The car's record, created empty when the car has none yet.
	/// </summary>
	public static CarTuning GetTuning(string _car_name)
	{
		CarTuning tuning=Tunings.Find(t=>t.Name==_car_name);
		if(tuning==null)
		{
			tuning=new CarTuning(){Name=_car_name};
			Tunings.Add(tuning);
		}
		return tuning;
	}

	private static int Check(string _car_name,System.Predicate<CarTuning> _has_part)
	{
		return Tunings.FindIndex(t=>t.Name==_car_name&&_has_part(t));
	}

	public static int CheckKit(string _car_name){ return Check(_car_name,t=>t.Kit!=-1); }
	public static int CheckDisks(string _car_name){ return Check(_car_name,t=>t.Disks!=null); }
	public static int CheckSpoiler(string _car_name){ return Check(_car_name,t=>t.Spoiler!=null); }
	public static int CheckSuspension(string _car_name){ return Check(_car_name,t=>t.Suspension!=null); }
	public static int CheckNeon(string _car_name){ return Check(_car_name,t=>t.Neon!=null); }
	public static bool CheckCarColors(string _car_name){ return Check(_car_name,t=>t.Colors!=null)!=-1; }

	public static int GetKit(int _index){ return Tunings[_index].Kit; }
	public static DefWheelData GetDisks(int _index){ return Tunings[_index].Disks; }
	public static SpoilerInfo GetSpoilers(int _index){ return Tunings[_index].Spoiler; }
	public static SuspensionInfo GetSuspensions(int _index){ return Tunings[_index].Suspension; }
	public static NeonInfo GetNeons(int _index){ return Tunings[_index].Neon; }
	public static PaintInfo[] GetCarColors(string _car_name){ return Tunings[Check(_car_name,t=>t.Colors!=null)].Colors; }
}
