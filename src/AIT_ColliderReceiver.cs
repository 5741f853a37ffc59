/*
 * Collision side of a car, created by the render controller: keeps whether the car is the player's
 * and the car's shared references.
 */
using UnityEngine;

public class AIT_ColliderReceiver : MonoBehaviour
{
	public bool Player;
	public AIT_SharedRefs Refs;

	public void Init(bool _player,AIT_SharedRefs _refs)
	{
		Player=_player;
		Refs=_refs;
	}
}
