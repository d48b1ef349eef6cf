namespace branolix.m.Messages
{
    /// <summary>
    ///  Das Delegate für ausgehende Meldungen an den Benutzer, die über
    /// <seealso cref="MessagingProvider.DisplayUserNotification"/> oder
    /// <seealso cref="MessagingProvider.DisplayUserNotificationAsync"/>
    /// </summary>
    public delegate void UserNotificationEventHandler(object sender, UserNotificationEventArgs e);
}
