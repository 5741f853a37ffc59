/*
 * Applies a quadratic air-drag force against the rigidbody's velocity on every physics step, using
 * air density from the CarDynamics component on the same object.
 */
using UnityEngine;

public class AerodynamicResistance : MonoBehaviour
{
	public float dragForce;
	
	public float Cx = 0.3f;
	public float Area = 1.858f;
	
	Rigidbody body;
	CarDynamics cardynamics;
	
	void Start()
	{
		body = this.rigidbody;
		cardynamics = this.GetComponent<CarDynamics>();
	}
	
	void FixedUpdate ()
	{
		//Drag forces
		if(body.velocity.sqrMagnitude <= 0.001f){
			dragForce = 0.0f;
		}else{
			// Drag is 0.5·Cx·Area·density·v²; for example, 0.3 × 1.858 with density 1.2 at 10 m/s
			// gives about 33.4 N.
			dragForce = 0.5f * Cx * Area * cardynamics.airDensity * body.velocity.sqrMagnitude;
		}
		
		body.AddForce(-dragForce*body.velocity.normalized);
	}
}
