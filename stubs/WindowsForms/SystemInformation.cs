// Stand-in for Windows Forms' SystemInformation.PowerStatus (Mono throws NotImplementedException
// for it on Linux): it reads the power line from the Linux power-supply class, and says Unknown
// where the machine reports none.
using System.IO;
using System.Linq;

namespace System.Windows.Forms
{
    public enum PowerLineStatus { Offline = 0, Online = 1, Unknown = 255 }

    public class PowerStatus
    {
        public PowerLineStatus PowerLineStatus
        {
            get
            {
                const string supplies = "/sys/class/power_supply";
                var online = Directory.Exists(supplies)
                    ? Directory.GetDirectories(supplies).Select(d => Path.Combine(d, "online")).Where(File.Exists).ToList()
                    : new System.Collections.Generic.List<string>();
                if (online.Count == 0) return PowerLineStatus.Unknown;
                return online.Any(f => File.ReadAllText(f).Trim() == "1") ? PowerLineStatus.Online : PowerLineStatus.Offline;
            }
        }
    }

    public static class SystemInformation
    {
        public static PowerStatus PowerStatus { get; } = new PowerStatus();
    }
}
