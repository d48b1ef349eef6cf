/*
 * Declares a callback type that receives a native mixer handle and an unsigned line identifier.
 */
using System;

namespace Core
{
    internal delegate void MixerLineChangedHandler(IntPtr hMixer, uint lineId);
}
