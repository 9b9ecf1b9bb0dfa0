/*
 * Pairs a handler that reports success and yields text through an out parameter with help text
 * fixed at construction.
 */
namespace HDTConsole
{
    public class ConsoleArgHandler
    {
        public delegate bool ArgHandlerDelegate(out string output);

        public ConsoleArgHandler(ArgHandlerDelegate handle, string help)
        {
            Handle = handle;
            Help = help;
        }

        public ArgHandlerDelegate Handle { get; private set; }

        public string Help { get; private set; }
    }
}
