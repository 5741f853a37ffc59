/*
 * Holds links to one car's controllers so each can reach the others; the render controller fills
 * in VisTunC and CollisionC during Init.
 */
using UnityEngine;

public class AIT_SharedRefs : MonoBehaviour
{
	public AIT_RaceController RaceController;
	public TutorialController TutorialControl;
	public AIT_Data DataC;
	public AIT_Info InfoC;
	public AIT_Input InputC;
	public AIT_Physics PhysicsC;
	public AIT_PathController PathC;
	public AIT_SoundController SoundC;
	public AIT_RenderController RenderC;
	public AIT_ColliderReceiver CollisionC;
	public AIT_VisualTuningController VisTunC;
}
