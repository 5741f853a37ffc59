/*
 * Physics side of a car. Init collects the tyre transforms of the standard wheel layout in FL, FR,
 * RL, RR order; RefreshCOM puts the rigidbody's centre of mass at the mean local position of the
 * Collider object's children.
 */
using UnityEngine;

public class AIT_Physics : MonoBehaviour
{
	public AIT_SharedRefs Refs;
	public WheelData[] WheelsDB;

	public void Init(AIT_SharedRefs _refs)
	{
		string[] WheelsNames={"FL","FR","RL","RR"};
		Refs=_refs;
		Transform tf=Refs.RenderC.RecursiveFindTransform("wheels_kit_standart");
		WheelsDB=new WheelData[4];
		for(int i=0;i<4;i++)
			WheelsDB[i]=new WheelData(){TF=tf.FindChild("wheel"+WheelsNames[i]).FindChild("Tire"+WheelsNames[i])};
	}

	public void RefreshCOM()
	{
		Transform ColliderTF=transform.FindChild("Collider");
		Vector3 Sum=Vector3.zero;
		for(int i=0;i<ColliderTF.childCount;i++)
			Sum+=transform.InverseTransformPoint(ColliderTF.GetChild(i).position);
		rigidbody.centerOfMass=Sum/ColliderTF.childCount;
	}
}
