/*
 * Menu helpers: moves the Main Camera to the garage view point CameraPosition{n}.
 */
using UnityEngine;

public static class CreateMenu
{
	public static void ChangeCameraPosition(int _n)
	{
		GameObject.Find("Main Camera").GetComponent<CarCameras>().SetWorldCamera(GameObject.Find("CameraPosition"+_n).transform);
	}
}
