/*
 * Plain data records: one holds a sound's name with launch and start-up times, the other a shift
 * sound's name, volume and offset.
 */
using UnityEngine;


public class AIT_SoundStruct
{
	public string Name;
	public float LaunchTime;
	public float StartUpTime;
	
	public AIT_SoundStruct(string _name,float _launch_time, float _startup_time)
	{
		Name=_name;
		LaunchTime=_launch_time;
		StartUpTime=_startup_time;
	}
}

public class AIT_ShiftSoundStruct
{
	public string Name;
	public float Volume;
	public float Offset;
	
	public AIT_ShiftSoundStruct(string _name,float _volume, float _offset)
	{
		Name=_name;
		Volume=_volume;
		Offset=_offset;
	}
}
