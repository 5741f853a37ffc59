/*
 * Starts a race: sets up every listed car (the player first) and points the Main Camera at the
 * player. Each frame it tells each rival's render controller how far the rival is from the player.
 */
using UnityEngine;

public class AIT_RaceController : MonoBehaviour
{
	public bool TutorialMode;
	public AIT_SharedRefs[] Cars;
	public AIT_SharedResourcesObjects SharedResources;

	void Start()
	{
		foreach(AIT_SharedRefs Car in Cars)
		{
			Car.RaceController=this;
			Car.PhysicsC.Init(Car);
			Car.RenderC.Init(Car.DataC.GeneralData.AI,SharedResources,Car);
			Car.RenderC.InitFX();
		}
		for(int i=1;i<Cars.Length;i++)
			Cars[0].RenderC.SetRivalReflObjects(Cars[i].VisTunC.ReflectionObjects);
		CarCameras Cameras=GameObject.Find("Main Camera").GetComponent<CarCameras>();
		Cameras.ChangeTarget(Cars[0].transform);
		Cameras.RegisterRenderController(Cars[0].RenderC);
	}

	void Update()
	{
		for(int i=1;i<Cars.Length;i++)
			Cars[i].RenderC.SetRivalDist(Vector3.Distance(Cars[i].transform.position,Cars[0].transform.position));
	}
}
