/*
 * When an object named "Collider" enters, gives this trigger's steering curve to its root's
 * AIT_Input.
 */
using UnityEngine;

public class SteerTrigger : MonoBehaviour 
{
	public AnimationCurve SteerCurve;
	
	void Start () 
	{
	
	}
	
	void Update () 
	{
	
	}

	void OnTriggerEnter( Collider _col )
	{
		if( _col.transform.name == "Collider" )
		{
			_col.transform.root.GetComponent< AIT_Input >().SetAnimationCurve( SteerCurve );
		}
	}
}
