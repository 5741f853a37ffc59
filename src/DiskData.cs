/*
 * Set on a disk model: its depth for each tyre type, its brake offset and whether it hides the
 * brake.
 */
using UnityEngine;

public class DiskData : MonoBehaviour
{
	public float[] ProfilesDepth;
	public float BrakeDistance;
	public bool HideBrakes;
}
