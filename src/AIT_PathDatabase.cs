/*
 * Path database on the Main Camera: remembers the fork each car entered last and enters the car
 * into that fork's crossroad.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIT_PathDatabase : MonoBehaviour
{
	public Dictionary<Transform,AIT_WayFork> CarForks=new Dictionary<Transform,AIT_WayFork>();

	public void ForkTriggerHandler(Transform _car,AIT_WayFork _fork)
	{
		CarForks[_car]=_fork;
		if(_fork.CrossroadCntrl!=null)
			_fork.CrossroadCntrl.EnterToCrossroad(_car);
	}
}
