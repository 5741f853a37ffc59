/*
 * Pairs a sound entry index with a shift sound entry index.
 */
using UnityEngine;

public class SoundIndexes
{
	public int SoundStructN;
	public int ShiftStructN;
	
	public SoundIndexes(int _sound_struct_n,int _shift_struct_n)
	{
		SoundStructN=_sound_struct_n;
		ShiftStructN=_shift_struct_n;
	}
}
