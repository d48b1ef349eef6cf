/*
 * Keeps an in-memory collection of user notifications and stores it in an XML file with
 * XmlSerializer. Load replaces the whole collection with the one read from the file, and Save
 * writes the current collection out. Neither method throws. Each passes the exception text to
 * ExceptionHandling.HandleTechnicalException and returns false, so callers must check the result.
 */
#region Using Directives

using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using branolix.m.Common;

#endregion

namespace branolix.m.Messages
{
    // Summary:
    //     Benachrichtigungsdienst
    public class NotificationService
    {
        #region Field

        private ObservableCollectionMt<UserNotification> _UserNotifications;

        #endregion

        #region ctor

        public NotificationService()
        {
            // Starts with an empty collection, so Save works before any Load.
            UserNotifications = new ObservableCollectionMt<UserNotification>();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Load assigns a new instance here, so code holding the previous collection does not see
        /// the loaded items.
        /// </summary>
        public ObservableCollectionMt<UserNotification> UserNotifications
        {
            get { return _UserNotifications; }
            set { _UserNotifications = value; }
        }

        #endregion

        #region Public Methods

        public bool Load(string filename)
        {
            FileStream fs = null;

            try
            {
                XmlSerializer xml = new XmlSerializer(typeof(ObservableCollectionMt<UserNotification>));
                // FileMode.Open throws if the file does not exist, so Load returns false and
                // leaves the current collection untouched.
                fs = new FileStream(filename, FileMode.Open);
                XmlReaderSettings settings = new XmlReaderSettings();
                // With DTDs prohibited and no resolver, a file that contains a DTD fails to parse
                // instead of pulling in external content.
                settings.DtdProcessing = DtdProcessing.Prohibit;
                settings.XmlResolver = null;
                XmlReader reader = XmlReader.Create(fs, settings);
                // Only reached after successful deserialization, so a failed load keeps the
                // earlier collection.
                UserNotifications = (ObservableCollectionMt<UserNotification>)xml.Deserialize(reader);
                return true;
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleTechnicalException("NotificationService Load: " + ex.ToString());
                return false;
            }
            finally
            {
                // The stream is null when opening the file failed.
                if (fs != null)
                {
                    fs.Flush();
                    fs.Close();
                }
            }
        }

        public bool Save(string filename)
        {
            TextWriter tw = null;

            try
            {
                XmlSerializer xml = new XmlSerializer(typeof(ObservableCollectionMt<UserNotification>));
                // StreamWriter creates the file or overwrites it, so a failure during Serialize
                // can leave a partly written file.
                tw = new StreamWriter(filename);
                xml.Serialize(tw, UserNotifications);
                return true;
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleTechnicalException("NotificationService Save: " + ex.ToString());
                return false;
            }
            finally
            {
                if (tw != null)
                {
                    tw.Flush();
                    tw.Close();
                }
            }
        }

        #endregion
    }
}
