using App.Feeds;

namespace App.Feeds
{

  class FeedLoadEventArgs : System.EventArgs
  {

  #pragma warning disable
    internal bool Cached;
    internal bool Refreshing;
    internal bool Offline;
    internal System.Exception Failure;
    public string Title;
    public string Url;
    public string Category;
    public FeedLoadEventArgs()
    {
    }
  #pragma warning restore

    /// <summary>
    /// Static, so setting AutoRetry or KeepHistory through any instance changes the value every
    /// instance and later event sees.
    /// </summary>
    internal static bool AutoRetryDefault = true;
    internal static bool KeepHistoryDefault = true;

    public bool IsCached
    {
      get { return Cached; }
    }

    public bool IsRefreshing
    {
      get { return Refreshing; }
      set { Refreshing = value; }
    }

    public bool IsOffline
    {
      get { return Offline; }
      set { Offline = value; }
    }

    public System.Exception Error
    {
      get { return Failure; }
    }

    /// <summary>
    /// The setter writes the shared static default, not state of this event.
    /// </summary>
    public bool AutoRetry
    {
      get { return AutoRetryDefault; }
      set { AutoRetryDefault = value; }
    }

    public bool KeepHistory
    {
      get { return KeepHistoryDefault; }
      set { KeepHistoryDefault = value; }
    }
  }
}

namespace branolix.FeedReader
{
  /// <summary>
  /// Converter für den Abfrageintervall.
  /// </summary>
  public class PeriodConverter : System.Windows.Data.IValueConverter
  {

  #pragma warning disable
    public PeriodConverter()
    {
    }
  #pragma warning restore

    #region IValueConverter Member

    /// <summary>
    /// Umrechnung von Millisekunden in Minuten.
    /// </summary>
    /// <param name="value">Wert in Millisekunden.</param>
    /// <param name="targetType">ZielType, hier double.</param>
    /// <param name="parameter">Optionales Paramter</param>
    /// <param name="culture">Kultur.</param>
    /// <returns>Minuten als Double.</returns>
    public object Convert(object value, System.Type targetType, object parameter,
                          System.Globalization.CultureInfo culture)
    {
      double returnValue = 0;

      try
      {
        // The period is an int (App.BackgroundServicePeriod).
        returnValue = System.Convert.ToDouble(value);
        // Example: 300000 ms gives 5.0 minutes.
        return returnValue / (1000 * 60); //Millisekunden nach Minuten
      }
      catch (System.Exception)
      {
        throw;
      }
    }

    /// <summary>
    /// Umrechnung von Minuten in Millisekunden.
    /// </summary>
    /// <param name="value">Wert in Minuten.</param>
    /// <param name="targetType">ZielType.</param>
    /// <param name="parameter">Optionales Paramter</param>
    /// <param name="culture">Kultur.</param>
    /// <returns>Millisekunden als Integer.</returns>
    public object ConvertBack(object value, System.Type targetType, object parameter,
                              System.Globalization.CultureInfo culture)
    {
      int returnValue = 0;

      try
      {
        // A slider gives a double, rounded to whole minutes; targetType is not consulted.
        returnValue = System.Convert.ToInt32(value);
        // Example: 5 minutes gives 300000 ms. Above 35791 minutes the product exceeds int range
        // and wraps unless overflow checking is on.
        return returnValue * 60 * 1000; //Minuten nach Millisekunden
      }
      catch (System.Exception)
      {
        throw;
      }
    }

    #endregion
  }
}
