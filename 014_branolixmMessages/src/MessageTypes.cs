/*
 * Names the kinds of message: queries, app and work-area control, notifications, URLs and events.
 */
namespace branolix.m.Messages
{
    public enum MessageTypes
    {
        /// <summary>
        /// Implicit values start at zero here, so reordering shifts every later value.
        /// </summary>
        QueryResult,

        Query,

        SetWorkArea,

        RestoreWorkArea,

        RunApp,

        CloseApp,

        ShowNextApp,

        ShowPreviousApp,

        ShowApp,

        SettingChanged,

        UserNotification,

        HandleUserNotification,

        OpenURL,

        ExecuteApplication,

        Event,

        ViewEvent,

        ActivateApp,

        CloseAllApps,

        StartApp,

        HideApp
    }
}
