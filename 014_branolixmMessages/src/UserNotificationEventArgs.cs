/*
 * Event data that carries one UserNotification. The parameterless constructor leaves it null until
 * the raiser sets the property.
 */
#region Using Directives

using System;

#endregion

namespace branolix.m.Messages
{
    public class UserNotificationEventArgs : EventArgs
    {
        private UserNotification _UserNotification;

        #region ctor

        public UserNotificationEventArgs()
            : base()
        {
        }

        #endregion

        #region Public Properties

        public UserNotification UserNotification
        {
            get { return _UserNotification; }
            set { _UserNotification = value; }
        }

        #endregion
    }
}
