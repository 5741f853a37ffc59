/*
 * The menu scene's controller; holds the paint colours rivals pick from.
 */
using UnityEngine;

public class MenuController : MonoBehaviour
{
	public Color[] StandartRivalColors;
}
