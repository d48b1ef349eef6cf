using System;
using System.Management;

namespace branolix.m.Common
{
    public static partial class DeviceCapabilities
    {

        /// <summary>
        /// ChassisType's from Win32_SystemEnclosure. Each value indicates the type of physical enclosure (chassis). For more    information about the chassis in which a particular system is mounted, see the associated Win32_Chassis.ChassisTypes property.
        /// From: http://msdn.microsoft.com/en-us/library/windows/desktop/aa394474(v=vs.85).aspx
        /// </summary>
        private enum ChassisType
        {
            /// <summary>
            /// Other
            /// </summary>
            Other = 1,
            /// <summary>
            /// Unknown
            /// </summary>
            Unknown,
            /// <summary>
            /// Desktop
            /// </summary>
            Desktop,
            /// <summary>
            /// Low Profile Desktop
            /// </summary>
            LowProfileDesktop,
            /// <summary>
            /// Pizza Box
            /// </summary>
            PizzaBox,
            /// <summary>
            /// Mini Tower
            /// </summary>
            MiniTower,
            /// <summary>
            /// Tower
            /// </summary>
            Tower,
            /// <summary>
            /// Portable (Probably Laptop)
            /// </summary>
            Portable,
            /// <summary>
            /// Laptop
            /// </summary>
            Laptop2,
            /// <summary>
            /// Notebook
            /// </summary>
            Notebook,
            /// <summary>
            /// Handheld (Tablet)
            /// </summary>
            Handheld,
            /// <summary>
            /// Docking Station
            /// </summary>
            DockingStation,
            /// <summary>
            /// All in One
            /// </summary>
            AllInOne,
            /// <summary>
            /// Sub Notebook (Probably Netbook)
            /// </summary>
            SubNotebook,
            /// <summary>
            /// Space-Saving
            /// </summary>
            SpaceSaving,
            /// <summary>
            /// Lunch Box
            /// </summary>
            LunchBox,
            /// <summary>
            /// Main System Chassis
            /// </summary>
            MainSystemChassis,
            /// <summary>
            /// Expansion Chassis
            /// </summary>
            ExpansionChassis,
            /// <summary>
            /// SubChassis
            /// </summary>
            SubChassis,
            /// <summary>
            /// Bus Expansion Chassis
            /// </summary>
            BusExpansionChassis,
            /// <summary>
            /// Peripheral Chassis
            /// </summary>
            PeripheralChassis,
            /// <summary>
            /// Storage Chassis
            /// </summary>
            StorageChassis,
            /// <summary>
            /// Rack Mount Chassis
            /// </summary>
            RackMountChassis,
            /// <summary>
            /// Sealed-Case PC
            /// </summary>
            SealedCasePc
        }

        /// <summary>
        /// Internal method to test current DeviceType
        /// </summary>
        /// <returns>ChassisType Enumeration with the device's ChassisType</returns>
        private static ChassisType testChassisType()
        {
            // Any WMI failure, or an enclosure that reports no usable chassis value, ends up as
            // Unknown, so callers always get a value and never an exception.
            try
            {
                ManagementClass MgmtClass = new ManagementClass("Win32_SystemEnclosure");
                foreach (ManagementObject MgmtObject in MgmtClass.GetInstances())
                {
                    // ChassisTypes is an array of 16-bit values. The type check skips enclosures
                    // where the property is missing or has some other shape.
                    if (MgmtObject["ChassisTypes"] is ushort[])
                    {
                        // The first value from 1 to 24 wins, so that it maps onto a defined
                        // ChassisType member. Zero and values of 25 or higher are skipped, and the
                        // next value or enclosure is tried.
                        foreach (int X in (ushort[])MgmtObject["ChassisTypes"])
                            if (X > 0 && X < 25)
                                return (ChassisType)X;
                    }
                }
            }
            catch
            {
                return ChassisType.Unknown;
            }

            return ChassisType.Unknown;
        }

        /// <summary>
        /// Device Types, added for simplification, no support for SubNotebook, AllInOne
        /// </summary>
        public enum DeviceType
        {
            /// <summary>
            /// Computer (Desktops or Tower Computers)
            /// </summary>
            Computer,
            /// <summary>
            /// Laptop or Notebook
            /// </summary>
            Laptop,
            /// <summary>
            /// Netbook
            /// </summary>
            Netbook,
            /// <summary>
            /// Tablet
            /// </summary>
            Tablet,
        }

        /// <summary>
        /// Detects the current DeviceType
        /// </summary>
        /// <returns>A DeviceType Enumeration with the current DeviceType</returns>
        public static DeviceType DetectDeviceType()
        {
            // This runs before the try block; it cannot throw, because testChassisType catches its
            // own failures.
            ChassisType type = testChassisType();

            try
            {
                ManagementClass MgmtClass = new ManagementClass("Win32_Battery");
              
                ManagementClass MgmtClassPortableClass = new ManagementClass("Win32_PortableBattery");

                // A battery reported by either WMI class counts as portable hardware. For example,
                // a desktop with a UPS that shows up as a battery would be treated as a laptop.
                bool hasBattery = MgmtClass.GetInstances().Count + MgmtClassPortableClass.GetInstances().Count > 0;

                bool isPortable = (type == ChassisType.Handheld
                    || type == ChassisType.Laptop2
                    || type == ChassisType.Notebook
                    || type == ChassisType.Portable
                    || type == ChassisType.SubNotebook);

                // The primary screen width, in device-independent units, separates a netbook from
                // a laptop. For example, 800 gives Netbook and 1024 gives Laptop.
                bool isLightWeight = System.Windows.SystemParameters.PrimaryScreenWidth <= 800;

                // Touch or pen input turns any device into a Tablet, whether or not it is
                // portable. On a portable device with no touch input, screen width decides between
                // Netbook and Laptop.
                if (hasBattery || isPortable)
                {
                    if (TouchDeviceType == TouchType.None)
                    {
                        if (isLightWeight)
                            return DeviceType.Netbook;
                        else
                            return DeviceType.Laptop;
                    }
                    else
                        return DeviceType.Tablet;
                }
                else
                    if (TouchDeviceType == TouchType.None)
                        return DeviceType.Computer;
                    else
                        return DeviceType.Tablet;
            }
            catch
            {
                // If WMI or the screen query fails, the result falls back to Computer rather than
                // throwing.
                return DeviceType.Computer;
            }
        }

        /// <summary>
        /// True if the system is a touch device
        /// </summary>
        public static bool IsTouchDeviceType { get { return TouchDeviceType != TouchType.None; } }

        /// <summary>
        /// If the device is a touch device, this will return the type of touch
        /// </summary>
        public static TouchType TouchDeviceType
        {
            get
            {
                // The first tablet device the platform lists decides the answer. If there is none,
                // the StylusDeviceExists and TouchDeviceExists checks are tried in that order, so
                // stylus wins over touch.
                if (System.Windows.Input.Tablet.TabletDevices.Count > 0)
                {
                    if (System.Windows.Input.Tablet.TabletDevices[0].Type == System.Windows.Input.TabletDeviceType.Stylus)
                        return TouchType.Stylus;
                    else
                        return TouchType.Touch;
                }
                else
                    if (StylusDeviceExists())
                        return TouchType.Stylus;
                    else
                        if (TouchDeviceExists())
                            return TouchType.Touch;
                        else
                            return TouchType.None;
            }
        }

        /// <summary>
        /// TouchDevice Type
        /// </summary>
        public enum TouchType
        {
            /// <summary>
            /// No Touch
            /// </summary>
            None,
            /// <summary>
            /// Touch reported
            /// </summary>
            Touch,
            /// <summary>
            /// Stylus reported
            /// </summary>
            Stylus,
        }
    }
}
