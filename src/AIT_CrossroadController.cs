/*
 * Keeps the cars that are inside a crossroad.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIT_CrossroadController : MonoBehaviour
{
	public List<Transform> Cars=new List<Transform>();

	public void EnterToCrossroad(Transform _car)
	{
		if(!Cars.Contains(_car))
			Cars.Add(_car);
	}

	public void ExitFromCrossroad(Transform _car)
	{
		Cars.Remove(_car);
	}
}
