/*
 * Holds app-key and locale validity flags plus the remaining days as a float.
 */
namespace DeviceInterfaceLib.Structures
{
	public class DHLockStatus
	{
		public bool IsAppKeyValid { get; set; }
		public bool IsLocaleValid { get; set; }
		public float DaysRemaining { get; set; }
	}
}
