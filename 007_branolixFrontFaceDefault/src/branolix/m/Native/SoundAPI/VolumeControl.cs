using System;
using NAudio.CoreAudioApi;

namespace branolix.m.Native.SoundAPI
{
    /// <summary>
    /// The master volume of the default playback device (Windows Core Audio, through NAudio). The
    /// constructor throws where there is none.
    /// </summary>
    public class VolumeControl
    {
        public delegate void VolumeChangedEventHandler(object sender, VolumeChangedEventArgs e);

        public class VolumeChangedEventArgs : EventArgs
        {
            /// <summary>
            /// Whether the device is muted now.
            /// </summary>
            public bool IsMute { get; set; }

            public int Volume { get; set; }
        }

        private readonly AudioEndpointVolume endpointVolume;

        public VolumeControl()
        {
            endpointVolume = new MMDeviceEnumerator().GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia).AudioEndpointVolume;
            endpointVolume.OnVolumeNotification += delegate(AudioVolumeNotificationData data)
            {
                if (VolumeChanged != null)
                    VolumeChanged(this, new VolumeChangedEventArgs { IsMute = data.Muted, Volume = (int)Math.Round(data.MasterVolume * 100) });
            };
        }

        public event VolumeChangedEventHandler VolumeChanged;

        public bool IsMute
        {
            get { return endpointVolume.Mute; }
            set { endpointVolume.Mute = value; }
        }

        /// <summary>
        /// The volume from 0 to 100.
        /// </summary>
        public int Volume
        {
            get { return (int)Math.Round(endpointVolume.MasterVolumeLevelScalar * 100); }
        }

        public void IncVol()
        {
            endpointVolume.VolumeStepUp();
        }

        public void DecVol()
        {
            endpointVolume.VolumeStepDown();
        }
    }
}
