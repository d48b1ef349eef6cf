/*
 * Static helpers report battery and wireless status from WinForms SystemInformation and a
 * NativeWifi client, converting percentages into bar counts for a display of maxBars bars.
 */
namespace branolix.m.Common
{
    using System;
    using System.Windows.Forms;

    public class SystemStatus
    {
        public SystemStatus()
        {
        }

        public static float GetRemainingBatteryLifeInPercent()
        {
            // BatteryLifePercent is a fraction from 0 to 1, so it is scaled to 0 to 100.
            return SystemInformation.PowerStatus.BatteryLifePercent * 100f;
        }

        public static int GetRemainingBatteryLifeInBars(int maxBars)
        {
            var percentage = GetRemainingBatteryLifeInPercent();

            // Bars scale directly from the percentage, so 100 percent yields exactly maxBars.
            var bars = percentage * maxBars / 100f;

            // Ceiling rounds a partial bar up: 45 percent of 4 bars is 1.8, giving 2.
            return (int)Math.Ceiling(bars);
        }

        public static int GetRemainingBatteryLifeInMinutes()
        {
            // BatteryLifeRemaining is in seconds, so integer division gives whole minutes; an
            // unknown value of -1 yields 0.
            return SystemInformation.PowerStatus.BatteryLifeRemaining / 60;
        }

        public static bool IsPenWindows()
        {
            return SystemInformation.PenWindows;
        }

        public static float GetWifiSignalStrengthInPercent()
        {
            var client = new NativeWifi.WlanClient();

            // Only the first interface is read because the loop returns on its first pass; with no
            // interfaces the result is 0.
            foreach (var wlanIface in client.Interfaces)
            {
                var networks = wlanIface.GetAvailableNetworkList(0);

                var connection = wlanIface.CurrentConnection;

                // The signal quality is already a 0 to 100 value, so it is returned as the
                // percentage.
                return connection.wlanAssociationAttributes.wlanSignalQuality;
            }

            return 0f;
        }

        public static int GetWifiSignalStrengthInBars(int maxBars)
        {
            var percentage = GetWifiSignalStrengthInPercent();

            var bars = percentage * maxBars / 100f;

            return (int)Math.Ceiling(bars);
        }
    }
}
