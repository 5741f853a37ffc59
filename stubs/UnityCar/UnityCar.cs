/*
 * Stand-in for the UnityCar vehicle package (not the package): the car controller that reads its
 * driving inputs every physics step and hands the wanted gear to the drivetrain, the drivetrain's
 * gear, the car's air density and the engine sound settings. No physics or sound is simulated.
 */
using UnityEngine;

public abstract class CarController : MonoBehaviour
{
	public Drivetrain drivetrain;
	public float throttle, brake, steering, handbrake, clutch;

	protected abstract void GetInput(out float throttle, out float brake, out float steer, out float handbrake,
		out float clutch, out int targetGear);

	void Start()
	{
		if (drivetrain == null) drivetrain = GetComponent<Drivetrain>();
	}

	void FixedUpdate()
	{
		int targetGear;
		GetInput(out throttle, out brake, out steering, out handbrake, out clutch, out targetGear);
		drivetrain.gear = targetGear;
	}
}

public class Drivetrain : MonoBehaviour
{
	public int gear;
}

public class CarDynamics : MonoBehaviour
{
	public float airDensity = 1.2f;
}

public class SoundController : MonoBehaviour
{
	public AudioClip engineThrottle;
	public float engineThrottlePitchFactor = 1f;
	public float SoundLevel = 1f;

	/// <summary>There is no audio device, so nothing is set up to play.</summary>
	public void InitSound() { }
}
