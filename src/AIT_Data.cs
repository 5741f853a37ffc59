/*
 * Holds one car's general data: its info record, whether an AI drives it, and its name.
 */
using UnityEngine;

public class AIT_Data : MonoBehaviour
{
	public CarGeneralData GeneralData;
}
