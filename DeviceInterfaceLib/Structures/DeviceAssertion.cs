/*
 * Pairs an assertion code with its description, shown as "Code - Description".
 */
namespace DeviceInterfaceLib.Structures
{
	public class DeviceAssertion
	{
		public string Code { get; set; }
		public string Description { get; set; }

		public override string ToString()
		{
			return Code + " - " + Description;
		}
	}
}
