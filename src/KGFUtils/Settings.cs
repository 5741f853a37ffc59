/*
 * Garage settings records: a named group of spoilers and a car's ride-height limits.
 */
namespace KGFUtils.Settings
{
	public class SpoilerGroup
	{
		public string Name;
		public SpoilerInfo[] SpList;
	}

	public class SuspensionLimits
	{
		public float MinDistance;
		public float MaxDistance;
	}
}
