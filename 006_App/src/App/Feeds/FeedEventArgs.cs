/*
 * Three event-argument classes carry the outcome of feed operations: a failed web request with its
 * exception, a success flag with an exception, or a string map with an exception. Each stores its
 * constructor arguments in internal fields and exposes them through getter-only properties.
 */
using App.Feeds;

namespace App.Feeds
{
#pragma warning disable

  class RequestFailedEventArgs : System.EventArgs
  {
    internal System.Net.HttpWebRequest HttpRequest;
    internal System.Exception Failure;
    /// <summary>
    /// Internal constructor, so only this assembly can raise this event.
    /// </summary>
    internal RequestFailedEventArgs(System.Net.HttpWebRequest httpRequest,
                                    System.Exception failure)
    {
      this.HttpRequest = httpRequest;
      this.Failure = failure;
    }

    public System.Net.HttpWebRequest Request
    {
      get { return HttpRequest; }
    }

    public System.Exception Error
    {
      get { return Failure; }
    }
  }

  class OperationCompletedEventArgs : System.EventArgs
  {
    internal bool Success;
    internal System.Exception Failure;
    public OperationCompletedEventArgs(bool success, System.Exception failure)
    {
      this.Success = success;
      this.Failure = failure;
    }

    public bool Succeeded
    {
      get { return Success; }
    }

    public System.Exception Error
    {
      get { return Failure; }
    }
  }

  class ValuesEventArgs : System.EventArgs
  {
    internal System.Collections.Generic.Dictionary<string, string> Map;
    internal System.Exception Failure;
    /// <summary>
    /// The dictionary reference is stored as passed, not copied, so Values returns that same
    /// instance.
    /// </summary>
    internal ValuesEventArgs(System.Collections.Generic.Dictionary<string, string> map,
                             System.Exception failure)
    {
      this.Map = map;
      this.Failure = failure;
    }

    public System.Collections.Generic.Dictionary<string, string> Values
    {
      get { return Map; }
    }

    public System.Exception Error
    {
      get { return Failure; }
    }
  }

#pragma warning restore
}
