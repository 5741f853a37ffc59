/*
 * Holds the steering curve that the last SteerTrigger the car drove through handed over.
 */
using UnityEngine;

public class AIT_Input : MonoBehaviour
{
	public AnimationCurve SteerCurve;

	public void SetAnimationCurve(AnimationCurve _curve)
	{
		SteerCurve=_curve;
	}
}
