/*
 * Environment readings; temperature starts at int.MinValue, so that value means no temperature was
 * set.
 */
using DeviceInterfaceLib.Structures;

namespace CloudProxyService.HdtWebStructures
{
    public class EnvironmentalData
    {
        public int temperature { get; set; } = int.MinValue;
        public AltimeterData altimeter { get; set; }
        public AccelerometerData accelerometer { get; set; }
    }
}
