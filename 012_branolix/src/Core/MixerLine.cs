/*
 * Fixed-layout record copied to and from native memory field by field, holding indices, an
 * identifier, flags, counts, two fixed-width names and a nested target structure.
 */
#region using directive
using System;
using System.Runtime.InteropServices;
#endregion //using directive

namespace Core {
    /// <summary>
    /// Pack=2 caps alignment at two bytes, so UserData sits directly after Flags even where IntPtr
    /// is eight bytes.
    /// </summary>
    [global::System.Runtime.InteropServices.StructLayoutAttribute(global::System.Runtime.InteropServices.LayoutKind.Sequential, Pack=2)]
    internal struct MixerLine {
        
        public uint Size;
        
        public uint DestinationIndex;
        
        public uint SourceIndex;
        
        public uint LineId;
        
        public uint Flags;
        
        public global::System.IntPtr UserData;
        
        public branolix.m.Common.SoundAPI.XP.MIXERLINE_COMPONENTTYPE ComponentType;
        
        public uint ChannelCount;
        
        public uint ConnectionCount;
        
        public uint ControlCount;
        
        /// <summary>
        /// With no CharSet given this marshals as Ansi into 16 inline bytes, one kept for the
        /// terminating null.
        /// </summary>
        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst=16)]
        public string ShortName;
        
        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst=64)]
        public string FullName;
        
        public branolix.m.Common.SoundAPI.XP.MIXERLINETARGET Target;
    }
}
