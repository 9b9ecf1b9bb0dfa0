namespace CloudProxyService.HdtWebStructures
{
    //Class to wrap a string response for terminal commands
    public class TerminalResponse
    {
        /// <summary>
        /// Wrapping the text gives consumers an object with a named field instead of a bare string.
        /// </summary>
        public string terminalResponse { get; set; }
    }
}
