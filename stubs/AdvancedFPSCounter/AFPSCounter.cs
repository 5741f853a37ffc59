/*
 * Stand-in for the Advanced FPS Counter package (not the package): a script that can be switched on
 * and off; it counts and shows nothing.
 */
using UnityEngine;

namespace CodeStage.AdvancedFPSCounter
{
	public class AFPSCounter : MonoBehaviour { }
}
