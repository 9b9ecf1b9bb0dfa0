/*
 * Builds a TakePictureMessage two ways, from Hawk parameters and from their JSON serialization,
 * and checks that both give identical Data() bytes. It returns false at the first mismatch in
 * length or content.
 */
using System.Text.Json;
using DeviceInterfaceLib.Messages;
using DeviceInterfaceLib.Structures;

namespace DeviceInterfaceLib.Tests
{
    public static class DeviceInterfaceLibUnitTestAdapter
    {
        public static bool TestTakePictureMessageCtor(TakePictureParametersHawk tp_params)
        {
            var hawk_ctor = new TakePictureMessage(tp_params);
            var serialized = JsonSerializer.Serialize(tp_params);
            var mf4_ctor = new TakePictureMessage(serialized);

			if (hawk_ctor.Data().Length != mf4_ctor.Data().Length)
            {
                return false;
            }
            
			// Data() is called on every pass, so the result depends on it returning the same bytes
			// each time.
			for (int i = 0; i < hawk_ctor.Data().Length; i++)
			{
				if (hawk_ctor.Data()[i] != mf4_ctor.Data()[i])
				{
					return false;
				}
			}

            return true;
        }
    }
}
