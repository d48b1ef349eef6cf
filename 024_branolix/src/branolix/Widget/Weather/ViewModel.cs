/*
 * Backs a location search box. Setting QueryText cancels any pending lookup and drops the results.
 * The next read of QueryCollection then shows a localized wait message and starts a background
 * WeatherChartControl.QueryLocation call. When that call finishes, a continuation replaces the
 * list and raises QueryCollection again. The constructor must load the wait message, because the
 * getter reads its first entry.
 */
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using branolix.Controls.WeatherChart;
using System.Threading.Tasks;
using System.Windows.Threading;
using System.Threading;
using System.Collections;
using System.Resources;

namespace branolix.Widget.Weather
{
    public class ViewModel : INotifyPropertyChanged
    {
        private Dispatcher dispatcher;
        string queryText;
        Task task;
        CancellationTokenSource cts;
        public List<object> _QueryCollection;
        #region Viewmodel
        public ViewModel()
        {
            dispatcher = Dispatcher.CurrentDispatcher;
            _QueryCollection = new List<object>();
            ResourceManager resources = new ResourceManager("branolix.Widget.Weather.Properties.Resources", this.GetType().Assembly);

            //localisation
            WaitMessageCollection.Add(
                    resources.GetString("Widget.Weather.Settings.WaitMessageCollection"));
        }

        /// <summary>
        /// Filled in the constructor with one localized string; QueryCollection shows index 0 as
        /// the placeholder while a lookup runs.
        /// </summary>
        List<string> WaitMessageCollection = new List<string>();
        /// <summary>
        /// Guards cts, which the QueryText setter cancels and the QueryCollection getter replaces.
        /// </summary>
        object myLock = new object();
        public IEnumerable WaitMessage
        {
            get
            {
                return WaitMessageCollection;
            }
        }
        public string QueryText
        {
            get
            { return queryText; }
            set
            {
                if (queryText != value)
                {
                    queryText = value;
                    OnPropertyChanged("QueryText");
                    lock (myLock)
                    {
                        // Cancelling keeps a lookup for the old text from overwriting the results,
                        // because the continuation is registered with the same token.
                        if (cts != null) cts.Cancel();
                    }
                    // Null is the signal that makes the next QueryCollection read start a new
                    // lookup; the constructor's empty list means no query runs before the first
                    // text change.
                    _QueryCollection = null;
                    OnPropertyChanged("QueryCollection");
                }
            }
        }
        public IEnumerable QueryCollection
        {
            get
            {
                if (_QueryCollection == null)
                {
                    _QueryCollection = new List<object>();
                    _QueryCollection.Add(WaitMessageCollection[0]);
                    lock (myLock)
                    {
                        cts = new CancellationTokenSource();
                        CancellationToken ct = cts.Token;
                        // The query text is passed as task state, captured at this read. The
                        // continuation is scheduled on the synchronization context current during
                        // this getter, so the list swap and the notification happen there.
                        task = Task.Factory.StartNew(s =>
                            {
                                if (ct.IsCancellationRequested) { ct.ThrowIfCancellationRequested(); }
                                return WeatherChartControl.QueryLocation(s as string);
                            }, QueryText, ct)
                        .ContinueWith(c =>
                    {
                        _QueryCollection = new List<object>();
                        _QueryCollection.AddRange(c.Result);
                        OnPropertyChanged("QueryCollection");
                    }, ct, TaskContinuationOptions.NotOnCanceled, TaskScheduler.FromCurrentSynchronizationContext()
                    );
                    }
                }
                return _QueryCollection;
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string prop)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
        #endregion
    }
}
