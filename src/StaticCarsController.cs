/*
 * Paint template materials shared by all cars, indexed by PaintMaterialTypeE.
 */
using UnityEngine;

public static class StaticCarsController
{
	public static Material[] PaintBodyMaterials;
	public static Material[] PaintDisksMaterials;
}
