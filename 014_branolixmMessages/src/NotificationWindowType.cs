namespace branolix.m.Messages
{
    /// <summary>
    /// Darstellungsformat der Meldung
    /// </summary>
    public enum NotificationWindowType
    {
        /// <summary>
        /// Meldungsleiste
        /// </summary>
        NotificationBar,
        /// <summary>
        /// modale Meldungsleiste
        /// </summary>
        NotificationBarModal,

        /// <summary>
        /// Meldungsfenster
        /// </summary>
        NotificationWindow
    }
}
