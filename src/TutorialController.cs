/*
 * A car or scene component that the other scripts only link to; it holds no data of its own.
 */
using UnityEngine;

public class TutorialController : MonoBehaviour
{
}
