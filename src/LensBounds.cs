/*
 * Angles in degrees within which a car's front and back lens flares show and fade.
 */
using UnityEngine;

public class LensBounds : MonoBehaviour
{
	public float FrontXAngle=20;
	public float BackXAngle=20;
	public float FrontFadeAngle=40;
	public float BackFadeAngle=40;
	public float FrontEdgeFadeAngle=20;
	public float BackEdgeFadeAngle=20;
}
