/*
 * Models a command as a GUID, a name and an ordered list of parameters; CommandParams supplies the
 * key names that CommandParamParser looks up in that list.
 */
using System;
using System.Collections.Generic;

namespace CloudProxyService.HdtWebStructures
{
    public class Command
    {
        public Guid guid { get; set; }
        public string name { get; set; }
        public override string ToString()
        {
            // Produces text such as "{SendPicture, <guid>, 3 params}"; the count is the number of
            // dictionaries in the list, not the number of keys.
            return $"{{{name}, {guid.ToString()}, {parameters.Count} params}}";
        }

        /// <summary>
        /// Each element normally holds one key/value pair, so the list keeps order and allows the
        /// same key more than once. It starts empty, so AddParameter works on a new Command.
        /// </summary>
        public IList<IDictionary<string, string>> parameters { get; set; } = new List<IDictionary<string, string>>();
        public void AddParameter(string key, string val)
        {
            // Every call appends a new one-entry dictionary rather than replacing an existing key;
            // if a key is added twice, the parser's lookup returns the first one added.
            parameters.Add(new Dictionary<string, string>() { { key, val } });
        }
    }

    /// <summary>
    /// Parameter key names; the parser compares them without regard to case, so "SensorIndex" in a
    /// command matches sensorIndex here.
    /// </summary>
    public static class CommandParams
    {
        public static readonly string logFile = "logFile";
        public static readonly string shotType = "shotType";
        public static readonly string terminalCmd = "terminalCmd";
        public static readonly string sensorIndex = "sensorIndex";
        public static readonly string windowX = "windowX";
        public static readonly string windowY = "windowY";
        public static readonly string windowWidth = "windowWidth";
        public static readonly string windowHeight = "windowHeight";
        public static readonly string strobeTime = "strobeTime";
        public static readonly string strobeDelay = "strobeDelay";
        public static readonly string strobeLowRail = "strobeLowRail";
        public static readonly string strobeHighRail = "strobeHighRail";
        public static readonly string exposureValue = "exposureValue";
        public static readonly string exposureDelay = "exposureDelay";
        public static readonly string fullFrame = "fullFrame";
        public static readonly string decimate = "decimate";
        public static readonly string blackSubtract = "blackSubtract";
        public static readonly string subSample = "subSample";
        public static readonly string modulatedPairs = "modulatedPairs";
        public static readonly string gain = "gain";
    }

    
}
