/*
 * Makes one proxy, always runs a connect command first, to the serial given with --device if there
 * is one, then runs the remaining arguments as one command or, with none left, reads commands from
 * the console until exit or end of input. Every command shares the proxy, which is shut down
 * before returning.
 */
using System;
using System.Linq;
using DeviceInterfaceLib;

namespace HDTConsole
{
    /// <summary>
    /// HDTConsole [--device SERIAL] [command args...]: connects to the device, then runs the command,
    /// or with none, prompts for commands until exit.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var proxy = new PribevioDeviceProxy();
            string serial = null;
            // --device is taken only as the first argument with a value after it; both are removed
            // from args.
            if (args.Length > 1 && args[0] == "--device")
            {
                serial = args[1];
                args = args[2..];
            }
            // The connect result is only printed; commands still run without a device and report
            // No device connected where one is needed.
            new ConsoleArgProcessor(serial == null ? new[] { "connect" } : new[] { "connect", serial }, proxy, true).ProcessArgs(out _, true);

            bool success = true;
            if (args.Length > 0)
            {
                success = new ConsoleArgProcessor(args, proxy, true).ProcessArgs(out _, true);
            }
            else
            {
                Console.Write("HDT> ");
                // The loop stops at end of input or at a line that is exit after trimming; the
                // prompt is printed again after each line.
                for (string line; (line = Console.ReadLine()) != null && line.Trim() != "exit"; Console.Write("HDT> "))
                {
                    string[] lineArgs = ConsoleArgProcessor.InteractiveArgsRegex.Matches(line).Select(m => m.Value).ToArray();
                    if (lineArgs.Length > 0)
                    {
                        new ConsoleArgProcessor(lineArgs, proxy, true).ProcessArgs(out _, true);
                    }
                }
            }
            proxy.Shutdown();
            // Only a one-shot command sets the exit code; an interactive session returns 0.
            return success ? 0 : 1;
        }
    }
}
