// Stand-in for the outside "Managed Wifi API" library (namespace NativeWifi), which no package
// registry serves. Only the members branolix.m.Common.SystemStatus calls, over wlanapi.dll.
using System;
using System.Runtime.InteropServices;

namespace NativeWifi
{
    /// <summary>
    /// Unlike the Managed Wifi API, where WlanInterface is nested in WlanClient and the structures
    /// and flag types sit in its Wlan class as enums, these types stand at namespace level and take
    /// plain int values.
    /// </summary>
    public class WlanClient
    {
        private readonly IntPtr clientHandle;

        public WlanClient()
        {
            uint negotiatedVersion;
            Check(WlanApi.WlanOpenHandle(2, IntPtr.Zero, out negotiatedVersion, out clientHandle));
        }

        ~WlanClient()
        {
            WlanApi.WlanCloseHandle(clientHandle, IntPtr.Zero);
        }

        public WlanInterface[] Interfaces
        {
            get
            {
                IntPtr list;
                Check(WlanApi.WlanEnumInterfaces(clientHandle, IntPtr.Zero, out list));
                try
                {
                    int count = Marshal.ReadInt32(list);
                    int size = Marshal.SizeOf(typeof(WlanApi.WLAN_INTERFACE_INFO));
                    var result = new WlanInterface[count];
                    for (int i = 0; i < count; i++)
                    {
                        var info = (WlanApi.WLAN_INTERFACE_INFO)Marshal.PtrToStructure(new IntPtr(list.ToInt64() + 8 + i * size), typeof(WlanApi.WLAN_INTERFACE_INFO));
                        result[i] = new WlanInterface(clientHandle, info.InterfaceGuid);
                    }
                    return result;
                }
                finally
                {
                    WlanApi.WlanFreeMemory(list);
                }
            }
        }

        internal static void Check(int error)
        {
            if (error != 0)
                throw new System.ComponentModel.Win32Exception(error);
        }
    }

    public class WlanInterface
    {
        private const int wlan_intf_opcode_current_connection = 7;

        private readonly IntPtr clientHandle;
        private Guid interfaceGuid;

        internal WlanInterface(IntPtr clientHandle, Guid interfaceGuid)
        {
            this.clientHandle = clientHandle;
            this.interfaceGuid = interfaceGuid;
        }

        /// <summary>Number of networks the interface sees.</summary>
        public int GetAvailableNetworkList(int flags)
        {
            // This stub returns only the count read from the head of the network list, where the
            // Managed Wifi API returns the array of available networks itself.
            IntPtr list;
            WlanClient.Check(WlanApi.WlanGetAvailableNetworkList(clientHandle, ref interfaceGuid, flags, IntPtr.Zero, out list));
            try
            {
                return Marshal.ReadInt32(list);
            }
            finally
            {
                WlanApi.WlanFreeMemory(list);
            }
        }

        public WlanConnectionAttributes CurrentConnection
        {
            get
            {
                int size;
                IntPtr data;
                WlanClient.Check(WlanApi.WlanQueryInterface(clientHandle, ref interfaceGuid, wlan_intf_opcode_current_connection, IntPtr.Zero, out size, out data, IntPtr.Zero));
                try
                {
                    return (WlanConnectionAttributes)Marshal.PtrToStructure(data, typeof(WlanConnectionAttributes));
                }
                finally
                {
                    WlanApi.WlanFreeMemory(data);
                }
            }
        }
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct WlanConnectionAttributes
    {
        public int isState;
        public int wlanConnectionMode;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string profileName;
        public WlanAssociationAttributes wlanAssociationAttributes;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct WlanAssociationAttributes
    {
        public uint ssidLength;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] ssid;
        public int dot11BssType;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] dot11Bssid;
        public int dot11PhyType;
        public uint dot11PhyIndex;
        public uint wlanSignalQuality;
        public uint rxRate;
        public uint txRate;
    }

    internal static class WlanApi
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct WLAN_INTERFACE_INFO
        {
            public Guid InterfaceGuid;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string Description;
            public int State;
        }

        [DllImport("wlanapi.dll")]
        internal static extern int WlanOpenHandle(uint clientVersion, IntPtr reserved, out uint negotiatedVersion, out IntPtr clientHandle);

        [DllImport("wlanapi.dll")]
        internal static extern int WlanCloseHandle(IntPtr clientHandle, IntPtr reserved);

        [DllImport("wlanapi.dll")]
        internal static extern int WlanEnumInterfaces(IntPtr clientHandle, IntPtr reserved, out IntPtr interfaceList);

        [DllImport("wlanapi.dll")]
        internal static extern int WlanGetAvailableNetworkList(IntPtr clientHandle, ref Guid interfaceGuid, int flags, IntPtr reserved, out IntPtr networkList);

        [DllImport("wlanapi.dll")]
        internal static extern int WlanQueryInterface(IntPtr clientHandle, ref Guid interfaceGuid, int opCode, IntPtr reserved, out int dataSize, out IntPtr data, IntPtr opcodeValueType);

        [DllImport("wlanapi.dll")]
        internal static extern void WlanFreeMemory(IntPtr memory);
    }
}
