// Stand-in for the activation web service's client proxy (ProductActivation) that the activation
// wizard (009) calls. The service is a licence server: this stand-in calls no server and always
// refuses. Each request is answered, as a web service proxy answers, by its Completed event on the
// caller's synchronization context, with the server's "declined" reply (code 21). CancelAsync drops
// the pending answer.
using System;
using System.ComponentModel;
using System.Net;

namespace branolix.LicenseManager.ActivateProductOverTheWeb
{
    public delegate void ActivateProductCompletedEventHandler(object sender, ActivateProductCompletedEventArgs e);

    public delegate void DeactivateProductCompletedEventHandler(object sender, DeactivateProductCompletedEventArgs e);

    /// <summary>A reply of the service: the one result of the call, or the error that ended it.</summary>
    public abstract class ReplyEventArgs : AsyncCompletedEventArgs
    {
        private readonly object[] results;

        protected ReplyEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        protected object Reply
        {
            get
            {
                RaiseExceptionIfNecessary();
                return results[0];
            }
        }
    }

    public class ActivateProductCompletedEventArgs : ReplyEventArgs
    {
        public ActivateProductCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(results, exception, cancelled, userState)
        {
        }

        /// <summary>The server's reply: a return code, or the licence file.</summary>
        public string Result
        {
            get { return (string)Reply; }
        }
    }

    public class DeactivateProductCompletedEventArgs : ReplyEventArgs
    {
        public DeactivateProductCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(results, exception, cancelled, userState)
        {
        }

        public int ReturnCode
        {
            get { return (int)Reply; }
        }
    }

    public class ProductActivation
    {
        /// <summary>The licence server's reply when it declines a licence key.</summary>
        public const int Declined = 21;

        private AsyncOperation pending;

        public ProductActivation()
        {
            Url = "https://localhost/ProductActivation.asmx";
        }

        public string Url { get; set; }

        public IWebProxy Proxy { get; set; }

        public event ActivateProductCompletedEventHandler ActivateProductCompleted;

        public event DeactivateProductCompletedEventHandler DeactivateProductCompleted;

        public void ActivateProductAsync(string licenseKey, string machineId, string product)
        {
            Answer(delegate
            {
                if (ActivateProductCompleted != null)
                    ActivateProductCompleted(this, new ActivateProductCompletedEventArgs(new object[] { Declined.ToString() }, null, false, null));
            });
        }

        public void DeactivateProductAsync(string activationNumber, string machineId, string product)
        {
            Answer(delegate
            {
                if (DeactivateProductCompleted != null)
                    DeactivateProductCompleted(this, new DeactivateProductCompletedEventArgs(new object[] { Declined }, null, false, null));
            });
        }

        public void CancelAsync(object userState)
        {
            pending = null;
        }

        private void Answer(Action raise)
        {
            AsyncOperation operation = AsyncOperationManager.CreateOperation(null);
            pending = operation;
            operation.PostOperationCompleted(delegate
            {
                if (pending == operation)
                {
                    pending = null;
                    raise();
                }
            }, null);
        }
    }
}
