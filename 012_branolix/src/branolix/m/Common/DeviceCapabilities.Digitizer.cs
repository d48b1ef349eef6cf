/*
 * Tells whether a pen or touch digitizer is present by masking the digitizer flags that
 * GetSystemMetrics returns, and asks Windows again on every check.
 */
using System.Runtime.InteropServices;

namespace branolix.m.Common
{
    public static partial class DeviceCapabilities
    {
        private const int SM_DIGITIZER = 94;
        private const int NID_INTEGRATED_TOUCH = 0x01;
        private const int NID_EXTERNAL_TOUCH = 0x02;
        private const int NID_INTEGRATED_PEN = 0x04;
        private const int NID_EXTERNAL_PEN = 0x08;

        [DllImport("user32.dll")]
        private static extern int GetSystemMetrics(int nIndex);

        /// <summary>
        /// The digitizer capabilities Windows reports.
        /// </summary>
        private static int Digitizer()
        {
            return GetSystemMetrics(SM_DIGITIZER);
        }

        public static bool StylusDeviceExists()
        {
            // Either pen flag counts, integrated or external: a value of 0x04 gives true here but
            // false for touch, since 0x04 & 0x03 is 0.
            return (Digitizer() & (NID_INTEGRATED_PEN | NID_EXTERNAL_PEN)) != 0;
        }

        public static bool TouchDeviceExists()
        {
            return (Digitizer() & (NID_INTEGRATED_TOUCH | NID_EXTERNAL_TOUCH)) != 0;
        }
    }
}
