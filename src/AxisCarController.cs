/*
 * Supplies the car controller's driving inputs from raw Unity input axes. It also turns ShiftUp
 * and ShiftDown presses into a requested gear one above or below the drivetrain's current gear.
 */
using UnityEngine;
 
/// <summary>
/// Example usage of the CarController class that uses axis input
/// Note that you will have to set up proper axes in the Unity input mapping for this to work
/// </summary>
public class AxisCarController : CarController
{
	/// <summary>
	/// Get control inputs from axis input
	/// </summary>
	/// <param name="throttleInput">Throttle input (0~1)</param>
	/// <param name="brakeInput">Brake input (0~1)</param>
	/// <param name="steerInput">Steering input (-1~1)</param>
	/// <param name="handbrakeInput">Handbrake input (0~1)</param>
	/// <param name="clutchInput">Clutch input (0~1)</param>
	/// <param name="targetGear">User-input desired gear setting</param>
	protected override void GetInput(out float throttleInput, out float brakeInput, out float steerInput, out float handbrakeInput, 
		out float clutchInput, out int targetGear)
	{
		// Raw axes skip Unity's input smoothing, so keyboard keys give -1, 0 or 1 at once.
		steerInput = Input.GetAxisRaw("Horizontal");
		Debug.Log("STEEER " + steerInput);
		throttleInput = Input.GetAxisRaw("Throttle");
		brakeInput = Input.GetAxisRaw("Brake");
		handbrakeInput = Input.GetAxisRaw("Handbrake");
		clutchInput = Input.GetAxisRaw("Clutch");
		// Starting from the current gear leaves it unchanged when no shift button is pressed;
		// pressing both in the same frame cancels out.
		targetGear = drivetrain.gear;
		// GetButtonDown is true only in the frame the button goes down, so holding it shifts once.
		if(Input.GetButtonDown("ShiftUp")) {
			targetGear++;
		}
		if (Input.GetButtonDown("ShiftDown")) {
			targetGear--;
		}
	}
}
