/*
 * Reads and sets display brightness through WMI queries in the root\WMI namespace. Brightness
 * returns the CurrentBrightness of the first instance found, or -1 when there is none, and
 * IsSupported turns a -1 or any exception into false. The increase and decrease methods read the
 * current value, step it by 10 clamped to 0..100, and write it to every instance of
 * WmiMonitorBrightnessMethods.
 */
using System;
using System.Management;

namespace branolix.m.Native.Windows
{
    /// <summary>
    /// The brightness of the built-in display in percent, through WMI (WmiMonitorBrightness);
    /// displays that report none (most external monitors) are not supported.
    /// </summary>
    public class ScreenBrightness
    {
        private const int Step = 10;

        public bool IsSupported
        {
            get
            {
                try
                {
                    // Reading Brightness runs the WMI query, so a failing query lands in the catch
                    // below and counts as unsupported.
                    return Brightness >= 0;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// The first display's brightness; -1 when none reports one.
        /// </summary>
        public int Brightness
        {
            get
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\WMI", "SELECT CurrentBrightness FROM WmiMonitorBrightness"))
                    foreach (ManagementObject monitor in searcher.Get())
                        return (byte)monitor["CurrentBrightness"];
                return -1;
            }
        }

        public void IncreaseBrightness()
        {
            // Example: at 95 this sends Math.Min(100, 105) = 100.
            SetBrightness(Math.Min(100, Brightness + Step));
        }

        public void DecreaseBrightness()
        {
            // Example: at 5 this sends Math.Max(0, -5) = 0.
            SetBrightness(Math.Max(0, Brightness - Step));
        }

        private static void SetBrightness(int percent)
        {
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\WMI", "SELECT * FROM WmiMonitorBrightnessMethods"))
                foreach (ManagementObject monitor in searcher.Get())
                    monitor.InvokeMethod("WmiSetBrightness", new object[] { (uint)1, (byte)percent });
        }
    }
}
