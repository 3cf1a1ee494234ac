// Stands in for the device and host behind Windows' radio API and service manager: their state is a
// plain-text file that the environment variable BLUETOOTHCONTROL_STATE names (a sample: state.txt here).
// One key=value a line; other lines (e.g. # comments) are ignored and kept:
//   access=<RadioAccessStatus>                  what Radio.RequestAccessAsync answers, e.g. access=Allowed
//   service <name>=<ServiceControllerStatus>    e.g. service bthserv=Stopped
//                                               or, while it starts, StartPending <UTC time it is Running>
//   radio <name>=<RadioKind> <RadioState>       e.g. radio Bluetooth=Bluetooth Off
// Radio.SetStateAsync and ServiceController.Start write their change back to the file.
using System;
using System.IO;
using System.Linq;

namespace Windows
{
    internal static class StateFile
    {
        public const string Variable = "BLUETOOTHCONTROL_STATE";

        static string Path
        {
            get
            {
                var path = Environment.GetEnvironmentVariable(Variable);
                if (string.IsNullOrEmpty(path))
                    throw new InvalidOperationException($"{Variable} is not set: set it to a state file (a sample is stubs/Windows/state.txt).");
                return path;
            }
        }

        // The key=value lines whose key starts with prefix.
        public static (string Key, string Value)[] Entries(string prefix) =>
            File.ReadLines(Path).Where(l => l.StartsWith(prefix) && l.Contains('='))
                .Select(l => (l[..l.IndexOf('=')], l[(l.IndexOf('=') + 1)..])).ToArray();

        public static string Value(string key) => Entries(key + "=").FirstOrDefault().Value;

        public static void Set(string key, string value)
        {
            var path = Path;
            var lines = File.ReadAllLines(path);
            int i = Array.FindIndex(lines, l => l.StartsWith(key + "="));
            if (i < 0)
                throw new InvalidOperationException($"{key} is not in {path}.");
            lines[i] = $"{key}={value}";
            File.WriteAllLines(path, lines);
        }
    }
}
