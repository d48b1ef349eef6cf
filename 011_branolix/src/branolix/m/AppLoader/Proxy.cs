/*
 * Holds background-service settings for a loaded app in private fields behind virtual accessors,
 * plus a cancel delegate and a GUID created once per instance. AppProxy overrides the period,
 * timer, token, token source and BackgroundService to forward them to its app, so on an AppProxy
 * those values live on the app; the delegate and GUID are kept here.
 */
using System.Runtime;
using System.Windows;
using System.Windows.Markup;
using System.Threading;
using branolix.m.Sdk;

namespace branolix.m.AppLoader
{
    public class Proxy : DependencyObject
    {
        #region private variables

        private int _backroundServicePeriod;

        private Timer _backgroundTimer;

        private CancellationToken _backgroundServiceCancellationToken;

        private CancellationTokenSource _backgroundServiceCancellationTokenSource;

        /// <summary>
        /// AppProxy does not override this, so it stays on the proxy itself.
        /// </summary>
        private branolix.m.Sdk.App.BackgroundServiceCancelDelegate _backgroundServiceCancelDelegate;

        /// <summary>
        /// One per proxy: the background service tells the tasks of different apps apart by it.
        /// </summary>
        private string _guid = System.Guid.NewGuid().ToString();

        #endregion "private variables"
                

        #region publics

        public virtual int BackgroundServicePeriod { get { return _backroundServicePeriod; } set { _backroundServicePeriod = value; } }

        public virtual Timer BackgroundTimer { get { return _backgroundTimer; } set { _backgroundTimer = value; } }

        public virtual CancellationToken BackgroundServiceCancellationToken { get { return _backgroundServiceCancellationToken; } set { _backgroundServiceCancellationToken = value; } }

        public virtual CancellationTokenSource BackgroundServiceCancellationTokenSource { get { return _backgroundServiceCancellationTokenSource; } set { _backgroundServiceCancellationTokenSource = value; } }

        public branolix.m.Sdk.App.BackgroundServiceCancelDelegate BackgroundServiceCancelDelegate { get { return _backgroundServiceCancelDelegate; } set { _backgroundServiceCancelDelegate = value; } }

        /// <summary>
        /// The setter may replace the generated value; nothing here keeps it unique.
        /// </summary>
        public string GUID { get { return _guid; } set { _guid = value; } }

        #endregion "publics"
             

        #region public methods

        /// <summary>
        /// Methode die im Hintergrund wenn BackgroundServicePeriod != 0 ausgeführt wird
        /// </summary>

        public virtual void BackgroundService()
        {

        }
  
 
        #endregion "public methods"

    }
}
