// STAND-IN for the GCHawk launch monitor (GCH100), which cannot be had here: the console program around HawkStandIn.
// DeviceStandIn [--port N] [--model GCH100] [--serial H1234567] [--firmware a.b.c.d] [--log FILE]; stdin: "assert CODE TEXT", "drop", "quit".
namespace DeviceStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var options = new Dictionary<string, string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (!args[i].StartsWith("--") || i + 1 >= args.Length)
                {
                    Console.Error.WriteLine("usage: DeviceStandIn [--port N] [--model GCH100] [--serial H1234567] [--firmware a.b.c.d] [--log FILE]");
                    return 2;
                }
                options[args[i][2..]] = args[++i];
            }
            string logFile = options.GetValueOrDefault("log");
            var device = new HawkStandIn(options.GetValueOrDefault("model", "GCH100"), options.GetValueOrDefault("firmware", "3.0.5.0"),
                logFile == null ? null : File.ReadAllText(logFile));
            device.Serial = options.GetValueOrDefault("serial", device.Serial);
            device.Log = Console.WriteLine;
            int port = device.Start(int.Parse(options.GetValueOrDefault("port", "0")));
            Console.WriteLine($"Hawk stand-in listening on 127.0.0.1:{port}");

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                    continue;
                if (words[0] == "quit")
                    break;
                if (words[0] == "drop")
                    device.DropConnections();
                else if (words[0] == "assert" && words.Length >= 2)
                    device.SendAssertion(words[1], words.Length > 2 ? words[2] : "");
                else
                    Console.WriteLine("commands: assert CODE TEXT | drop | quit");
            }
            if (line == null)
                Thread.Sleep(Timeout.Infinite);
            device.Stop();
            return 0;
        }
    }
}
