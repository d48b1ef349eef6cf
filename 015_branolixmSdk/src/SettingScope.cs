using System.Configuration;

using branolix.m.Common;

namespace branolix.m.Sdk
{
    /// <summary>
    /// Represents the delegate that is invoked when a branolix Setting Value changes.
    /// </summary>
    /// <param name="sender">The object that invoked the Event</param>
    /// <param name="e">The Event Arguments for the branolix Setting Value changed event</param>
    public delegate void SettingChangedEventHandler(object sender, SettingChangedEventArgs e);

    /// <summary>
    /// Represents the authoritative level associated with a branolix Setting
    /// </summary>
    public enum SettingScope
    {
        /// <summary>
        /// Represents a completely internal setting created by branolix for branolix use.
        /// </summary>
        Internal,
        /// <summary>
        /// Represents a user defined setting
        /// </summary>
        User,
        /// <summary>
        /// Represents an administrative setting
        /// </summary>
        Admin,
    }
}
