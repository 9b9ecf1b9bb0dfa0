/*
 * Runs HDTConsole's Program.Main against a HawkStandIn, feeding stdin and capturing stdout, to
 * check one-shot commands, the interactive prompt and the exit codes.
 */
using System;
using System.IO;
using HDTConsole;
using Xunit;

namespace HDT.Tests
{
    public class ConsoleTests
    {
        /// <summary>
        /// Console.Out and Console.In are process-wide. The finally restores them even when Main
        /// throws, so later tests don't write into this StringWriter.
        /// </summary>
        private static (int Exit, string Output) RunProgram(string input, params string[] args)
        {
            var output = new StringWriter();
            TextWriter oldOut = Console.Out;
            TextReader oldIn = Console.In;
            Console.SetOut(output);
            Console.SetIn(new StringReader(input));
            try
            {
                return (Program.Main(args), output.ToString());
            }
            finally
            {
                Console.SetOut(oldOut);
                Console.SetIn(oldIn);
            }
        }

        [Fact]
        public void OneShotCommandConnectsRunsAndPrints()
        {
            using var f = new DeviceFixture(connect: false);
            // Program connects by serial number itself, so the fixture is built unconnected; exit
            // code 0 means the command succeeded.
            var (exit, output) = RunProgram("", "--device", "H1234567", "get", "club");
            Assert.Equal(0, exit);
            Assert.Equal("Connected to GCHawk H1234567 (Ethernet)\noff\n", output);
            // A set with its value missing exits with 1.
            Assert.Equal(1, RunProgram("", "set", "club").Exit);
        }

        [Fact]
        public void InteractivePromptSplitsQuotedArgumentsAndListsHelp()
        {
            using var f = new DeviceFixture(connect: false);
            // Lines run in order until exit, so the version after it never runs and its firmware
            // text stays out of the output. The empty line does not end the session.
            var (exit, output) = RunProgram("help\nset locale \"US\" \"America/New York\"\nbogus\n\nexit\nversion\n");
            Assert.Equal(0, exit);
            Assert.Contains("set <club|putting|", output);
            // The quoted time zone reaches the device as one argument with its quotes removed.
            Assert.Equal("America/New York", f.Device.TimeZone);
            Assert.Contains("Unknown command 'bogus', type help for the commands", output);
            Assert.DoesNotContain("3.0.5.0", output);
        }

        [Fact]
        public void BadInputAndNoDeviceAreAnsweredNotThrown()
        {
            using var f = new DeviceFixture();
            // Bad arguments come back as text and a failed status rather than as exceptions.
            Assert.StartsWith("Missing or bad argument: argument 2 is missing", f.Run("set club", expectSuccess: false));
            Assert.StartsWith("Missing or bad argument: expected on or off, got 'maybe'", f.Run("set club maybe", expectSuccess: false));
            Assert.StartsWith("Missing or bad argument", f.Run("ping x 1", expectSuccess: false));
            Assert.StartsWith("Missing or bad argument: unknown mode 'colour'", f.Run("get colour", expectSuccess: false));
            Assert.StartsWith("Failed: Could not find", f.Run("firmware /nonexistent/fw.bin", expectSuccess: false));
            f.Run("disconnect");
            Assert.Equal("No device connected", f.Run("temperature", expectSuccess: false));
        }
    }
}
