/*
 * Starts a HawkStandIn on a loopback port, points DeviceManager's host setting at it and, unless
 * connect is false, connects a PribevioDeviceProxy to it. Run then drives the proxy through
 * ConsoleArgProcessor the way a console command would.
 */
using System;
using System.Reflection;
using DeviceInterfaceLib;
using DeviceInterfaceLib.Networking;
using DeviceStandIn;
using HDTConsole;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HDT.Tests
{
    /// <summary>
    /// A device stand-in on a free loopback port, named by HDT_DEVICE_HOSTS, and a proxy connected to it.
    /// </summary>
    public class DeviceFixture : IDisposable
    {
        public HawkStandIn Device { get; }
        public PribevioDeviceProxy Proxy { get; } = new PribevioDeviceProxy();
        /// <summary>
        /// Reads the proxy's private m_connectedDevice by reflection, which breaks at run time if
        /// that field is renamed.
        /// </summary>
        public Device ConnectedDevice =>
            (Device)typeof(PribevioDeviceProxy).GetField("m_connectedDevice", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Proxy);

        public DeviceFixture(string model = "GCH100", string firmware = "3.0.5.0", bool connect = true)
        {
            Device = new HawkStandIn(model, firmware, "line one\nline two\n");
            Environment.SetEnvironmentVariable(DeviceManager.DeviceHostsSetting, "127.0.0.1:" + Device.Start());
            if (connect)
            {
                Assert.True(Proxy.Connect(Proxy.ListAvailableDevicesAsync().Result[0]));
            }
        }

        /// <summary>
        /// Splits commandLine with the same regex as the interactive prompt, so quoted text stays
        /// one argument. A result that differs from expectSuccess fails, and the failure message
        /// gives the command and its output.
        /// </summary>
        public string Run(string commandLine, bool expectSuccess = true)
        {
            var args = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(
                ConsoleArgProcessor.InteractiveArgsRegex.Matches(commandLine), m => m.Value));
            bool success = new ConsoleArgProcessor(args, Proxy, false).ProcessArgs(out string output, false);
            Assert.True(expectSuccess == success, commandLine + " -> " + output);
            return output;
        }

        public void Dispose()
        {
            Proxy.Shutdown();
            Device.Stop();
        }
    }
}
