/*
 * Fetches current conditions and a forecast from a weather web service, keeps each reply as an XML
 * file in machine-wide isolated storage named by location and language, and exposes the parsed
 * values as bindable properties. UpdateWeatherData stores the settings, then either reuses the
 * cached file while it and its observation are newer than UpdateInterval, or starts an
 * asynchronous download. The download's completion handler writes the file and calls
 * parseWeatherData, which fills the fields and Forecasts and raises WeatherDataUpdated and
 * PropertyChanged. A failed parse deletes the file so the next update downloads again.
 * QueryLocation finds the location strings the update methods take.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net;
using System.Text;
using System.Xml;
using System.Web.Script.Serialization;
using System.ComponentModel;
using branolix.Controls.WeatherChart.Properties;

namespace branolix.Controls.WeatherChart
{
    class WeatherApi : INotifyPropertyChanged
    {
        /// <summary>
        /// Maps a full culture name or a two-letter language to the service's language code; every
        /// value is two letters, which UpdateWeatherData requires before it does anything.
        /// </summary>
        public static Dictionary<string,string> AvailableLanguages = new Dictionary<string, string>()
        {
            {"nl", "NL"},
            {"en", "EN"},
            {"en-GB", "LI"},
            {"da", "DK"},
            {"fr", "FR"},
            {"de", "DL"},
            {"it", "IT"},
            {"pl", "PL"},
            {"es", "SP"}
        };

        /// <summary>
        /// Maximum age for both the cached file and the observation inside it before
        /// UpdateWeatherData downloads again.
        /// </summary>
        TimeSpan updateInterval = TimeSpan.FromHours(4);
        /// <summary>
        /// One client per instance; downloadWeatherData skips a request while this client is busy,
        /// so at most one download runs per instance.
        /// </summary>
        WebClient downloader = new WebClient();

        /// <summary>
        /// Stays empty until an UpdateWeatherData overload sets it, and while empty an update does
        /// nothing.
        /// </summary>
        string location = string.Empty;
        string language = "EN";
        TempUnit temperatureUnit = TempUnit.Celsium;
        SpeedUnit windSpeedUnit = SpeedUnit.Kph;

        /// <summary>
        /// Holds the last download error message; a successful download clears it.
        /// </summary>
        string error = string.Empty;
        string locationName = string.Empty;
        /// <summary>
        /// Defaults shown until a reply has been parsed; parseWeatherData overwrites each one only
        /// when its node is present and readable.
        /// </summary>
        string currentCondition = "unknown";
        double currentTemperature = 0d;
        double currentWindSpeed = 0d;
        string currentWindDirection = "--";
        int currentHumidity = 0;
        DateTime observationTime = DateTime.Now;

        /// <summary>
        /// The same list object is kept; each parse clears it and adds the new days.
        /// </summary>
        List<Forecast> forecasts = new List<Forecast>();

        const double kmInMiles = 0.621371192;

        /// <summary>
        /// Private, so every instance comes through a public constructor that chains here and
        /// attaches the completion handler before its first download starts.
        /// </summary>
        WeatherApi()
        {
            downloader.DownloadDataCompleted += new DownloadDataCompletedEventHandler(downloader_DownloadDataCompleted);
        }

        /// <summary>
        /// Stores the settings and updates at once: a fresh cached file is parsed right away,
        /// otherwise a download starts.
        /// </summary>
        public WeatherApi(string location, string language, TempUnit temperatureUnit, SpeedUnit windSpeedUnit, string apiKey)
            : this()
        {
            UpdateWeatherData(location, language, temperatureUnit, windSpeedUnit, apiKey);
        }

        public WeatherApi(string location, string language, bool useMetricSystem, string apiKey)
            : this()
        {
            UpdateWeatherData(location, language, useMetricSystem, apiKey);
        }

        /// <summary>
        /// Gives the service language code for the current UI culture.
        /// </summary>
        public static string GetLanguage()
        {
            return WeatherApi.GetLanguage(WeatherApi.AvailableLanguages);
        }

        public static string GetLanguage(Dictionary<string,string> languages)
        {
            return WeatherApi.GetLanguage(languages, CultureInfo.CurrentUICulture);
        }

        /// <summary>
        /// Tries the full culture name, then the two-letter language, then "en". For example
        /// "en-GB" gives "LI", "de-AT" falls back to "de" and gives "DL", and "ja-JP" gives "EN".
        /// The last lookup throws when the dictionary passed in has no "en" key.
        /// </summary>
        public static string GetLanguage(Dictionary<string,string> languages, CultureInfo culture)
        {
            string cultureToUse = culture.Name;
            string defaultCulture = culture.TwoLetterISOLanguageName;
            if (languages.ContainsKey(cultureToUse))
                return languages[cultureToUse];
            else if (languages.ContainsKey(defaultCulture))
                return languages[defaultCulture];
            else
                return languages["en"];
        }

        /// <summary>
        /// Metric picks Celsius and km/h; otherwise Fahrenheit and mph.
        /// </summary>
        public void UpdateWeatherData(string location, string language, bool useMetricSystem, string apiKey, bool force = false)
        {
            if (useMetricSystem)
                UpdateWeatherData(location, language, TempUnit.Celsium, SpeedUnit.Kph, apiKey, force);
            else
                UpdateWeatherData(location, language, TempUnit.Fahrenheit, SpeedUnit.Mph, apiKey, force);
        }

        /// <summary>
        /// Replaces every stored setting, ApiKey included, before updating; force is passed through
        /// unchanged.
        /// </summary>
        public void UpdateWeatherData(string location, string language, TempUnit tempUnit, SpeedUnit windSpeedUnit, string apiKey, bool force = false)
        {
            this.location = location;
            this.language = language;
            this.temperatureUnit = tempUnit;
            this.windSpeedUnit = windSpeedUnit;
            ApiKey = apiKey;
            UpdateWeatherData(force);
        }

        /// <summary>
        /// Runs only with a non-empty location and a two-letter language. The cached file's last
        /// write time picks the path, and a missing file or a storage error gives
        /// DateTime.MinValue, which always counts as stale.
        /// </summary>
        public void UpdateWeatherData(bool force = false)
        {
            if (location != string.Empty && language.Length == 2)
            {
                LocationSettings ls = new LocationSettings(location, language);
                DateTime lastUpdate = ls.GetLastUpdate();

                // With a fresh file, force downloads anyway, a parse that returns false downloads,
                // and an observation older than updateInterval downloads; otherwise the parse has
                // already refreshed the fields.
                if (DateTime.Now.Subtract(lastUpdate) <= updateInterval)
                {
                    // File already exists and is up to date,
                    if (force)
                        downloadWeatherData(location, language);
                    else if (!parseWeatherData())
                        // Weather data was not initialized;
                        downloadWeatherData(location, language);
                    else if (DateTime.Now.Subtract(observationTime) > updateInterval)
                        // Update if weather obsesvation is also not up-to-date.
                        downloadWeatherData(location, language);
                    else
                    {
                        // Already up to date, don't do anything.
                    }
                }
                else
                {
                    // The file is older than updateInterval or missing.
                    downloadWeatherData(location, language);
                }
            }
        }

        /// <summary>
        /// OnWeatherDataUpdated calls this for each displayed property so bindings read the new
        /// values.
        /// </summary>
        public void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        /// <summary>
        /// CurrentTemperatureString and each Forecast's temperature strings append this text.
        /// </summary>
        public string GetTempUnitText()
        {
            if (temperatureUnit == TempUnit.Celsium)
                return "°C";
            else
                return "°F";
        }

        public string GetWindSpeedUnitText()
        {
            if (windSpeedUnit == SpeedUnit.Kph)
                return "km/h";
            else
                return "mph";
        }

        /// <summary>
        /// downloadWeatherData does nothing while this is null or empty.
        /// </summary>
        string _apiKey;
        public string ApiKey
        {
            get { return _apiKey; }
            set { _apiKey = value; }
        }

        /// <summary>
        /// Static, so setting it silences storage error boxes for every instance.
        /// </summary>
        static bool _showNoErrors;
        public static bool ShowNoErrors
        {
            get { return _showNoErrors; }
            set { _showNoErrors = value; }
        }

        /// <summary>
        /// The weather service's address; the key, the query and the location follow it.
        /// </summary>
        public static string ServiceUrl { get; set; } = "http://api.wunderground.com/api/";

        /// <summary>
        /// The service's place search; the escaped search text follows it.
        /// </summary>
        public static string LocationServiceUrl { get; set; } = "http://autocomplete.wunderground.com/aq?query=";

        /// <summary>
        /// The places whose names match the text, each with the location the service takes in
        /// its query (e.g. "zmw:00000.1.07156").
        /// </summary>
        public static List<LocationInfo> QueryLocation(string query)
        {
            List<LocationInfo> locations = new List<LocationInfo>();
            using (WebClient client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                // Expects a JSON object whose "RESULTS" array holds objects with "name" and "l"; a
                // reply of another shape throws a cast or key exception, and network errors are
                // not caught here.
                var reply = (Dictionary<string, object>)new JavaScriptSerializer().DeserializeObject(client.DownloadString(LocationServiceUrl + Uri.EscapeDataString(query)));
                foreach (Dictionary<string, object> place in (IEnumerable)reply["RESULTS"])
                    locations.Add(new LocationInfo { Name = (string)place["name"], Location = ((string)place["l"]).Replace("/q/", string.Empty) });
            }
            return locations;
        }

        /// <summary>
        /// Tells the user of a storage error, unless ShowNoErrors is set.
        /// </summary>
        static void ShowError(Exception ex)
        {
            // MessageBox.Show is modal, so the calling code waits until the box is closed.
            if (!ShowNoErrors)
                System.Windows.MessageBox.Show(ex.Message, Resources.strError, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        }

        /// <summary>
        /// Static and shared by all instances: counts parses that failed since the last successful
        /// one, which resets it to 0.
        /// </summary>
        static int failCounter = 0;
        public static int ErrorCount { get { return failCounter; } }

        public string Language { get { return language; } }
        public TempUnit TemperatureUnit { get { return temperatureUnit; } }
        public SpeedUnit WindSpeedUnit { get { return windSpeedUnit; } }
        public string Location { get { return location; } }
        /// <summary>
        /// Setting it only changes how later updates judge staleness; it starts no update.
        /// </summary>
        public TimeSpan UpdateInterval { get { return updateInterval; } set { updateInterval = value; } }

        public string LocationName { get { return locationName; } }
        public string CurrentCondition { get { return currentCondition; } }
        public double CurrentTemperature { get { return currentTemperature; } }
        /// <summary>
        /// Rounds to one decimal and formats with the current culture, e.g. 21.46 in Celsius gives
        /// "21.5°C".
        /// </summary>
        public string CurrentTemperatureString { get { return Math.Round(CurrentTemperature, 1).ToString() + GetTempUnitText(); } }
        public double CurrentWindSpeed { get { return currentWindSpeed; } }
        public string CurrentWindDirection { get { return currentWindDirection; } }
        /// <summary>
        /// Keeps codes whose second letter is upper case and shortens words to their first letter:
        /// "NNE" stays "NNE", "North" gives "N", and a single letter such as "W" comes back as is.
        /// </summary>
        public string CurrentWindDirectionShort
        {
            get
            {
                if (CurrentWindDirection.Length > 1)
                    if (char.IsUpper(CurrentWindDirection[1])) return CurrentWindDirection;
                    else return CurrentWindDirection[0].ToString();
                else
                    return CurrentWindDirection;
            }
        }
        /// <summary>
        /// Puts direction and speed on two lines, e.g. "NNE", then "16.1 km/h"; the short form
        /// joins them with a comma instead.
        /// </summary>
        public string CurrentWindString { get { return CurrentWindDirection + "\n" + Math.Round(CurrentWindSpeed, 1).ToString() + " " + GetWindSpeedUnitText(); } }
        public string CurrentWindShortString { get { return CurrentWindDirectionShort + ", " + Math.Round(CurrentWindSpeed, 1).ToString() + " " + GetWindSpeedUnitText(); } }
        public int CurrentHumidity { get { return currentHumidity; } }
        public DateTime ObservationTime { get { return observationTime; } }
        public string ObservationTimeString { get { return ObservationTime.ToLongTimeString(); } }
        public string ObservationDateString { get { return ObservationTime.ToLongDateString(); } }
        public List<Forecast> Forecasts { get { return forecasts; } }

        /// <summary>
        /// Empty after a successful download; holds the exception message after a failed one, or a
        /// fixed text when the reply was empty.
        /// </summary>
        public string Error { get { return error; } }

        internal delegate void WeatherDataUpdatedEventHandler(object sender, EventArgs e);
        public event WeatherDataUpdatedEventHandler WeatherDataUpdated;

        /// <summary>
        /// PropertyChanged notifications are sent only after the WeatherDataUpdated handlers have
        /// run, and only when at least one handler is attached.
        /// </summary>
        protected virtual void OnWeatherDataUpdated(EventArgs e)
        {
            if (WeatherDataUpdated != null)
            {
                WeatherDataUpdated(this, e);

                OnPropertyChanged("LocationName");
                OnPropertyChanged("CurrentCondition");
                OnPropertyChanged("CurrentTemperature");
                OnPropertyChanged("CurrentTemperatureString");
                OnPropertyChanged("CurrentWindSpeed");
                OnPropertyChanged("CurrentWindDirection");
                OnPropertyChanged("CurrentWindDirectionShort");
                OnPropertyChanged("CurrentWindString");
                OnPropertyChanged("CurrentWindShortString");
                OnPropertyChanged("CurrentHumidity");
                OnPropertyChanged("ObservationTime");
                OnPropertyChanged("ObservationTimeString");
                OnPropertyChanged("ObservationDateString");
                OnPropertyChanged("Forecasts");
            }
        }

        /// <summary>
        /// The service's wind speed is read in mph, so km/h needs this: 10 mph gives about 16.09
        /// km/h.
        /// </summary>
        private double MilesToKm(double miles)
        {
            return miles * 1.6093440006146922;
        }

        private double KmToMiles(double km)
        {
            return km * kmInMiles;
        }

        /// <summary>
        /// Returns without a request while a download is running or when location, language or
        /// ApiKey is empty. The LocationSettings passed as user state lets the completion handler
        /// name the cache file after this request's location and language.
        /// </summary>
        private void downloadWeatherData(string location, string language)
        {
            if (!downloader.IsBusy)
            {
                if (string.IsNullOrEmpty(location) || string.IsNullOrEmpty(language) || string.IsNullOrEmpty(ApiKey))
                    return;

                LocationSettings ls = new LocationSettings(location, language);

                // Download weather data.
                downloader.DownloadDataAsync(new Uri(ServiceUrl + ApiKey + "/conditions/forecast/lang:" + language + "/q/" + location + ".xml"), ls);
                Debug.WriteLine("# Downloading Weather Data...");
            }
        }

        /// <summary>
        /// An error only records its message; the cached file and the shown values stay as they
        /// were.
        /// </summary>
        void downloader_DownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                error = e.Error.Message;
            }
            else if (e.Result.Length > 0)
            {
                LocationSettings ls = e.UserState as LocationSettings;

                // Overwrites the cache file (FileMode.Create) with the reply decoded as UTF-8; the
                // new write time makes the file count as fresh in UpdateWeatherData.
                IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetMachineStoreForAssembly();
                StreamWriter isolatedStorageWriter = null;
                isolatedStorageWriter = new StreamWriter(new IsolatedStorageFileStream(ls.GetFileName(), FileMode.Create, isolatedStorage));
                string weatherData = Encoding.UTF8.GetString(e.Result);
                isolatedStorageWriter.Write(weatherData);
                isolatedStorageWriter.Close();
                isolatedStorage.Close();
                // Loads the values from the stored file, then clears the error and notifies
                // listeners.
                parseWeatherData();
                error = string.Empty;
                EventArgs args = new EventArgs();
                OnWeatherDataUpdated(args);
            }
            else
            {
                error = "Unkown Error";
            }
        }

        /// <summary>
        /// Reads the cached XML for the current Location and Language into the fields and
        /// Forecasts. Returns false when the file is missing, cannot be read or storage fails, and
        /// true after raising the update event.
        /// </summary>
        private bool parseWeatherData()
        {
            // Open Isolated Storage
            IsolatedStorageFile isolatedStorage = null;
            try
            {
                isolatedStorage = IsolatedStorageFile.GetMachineStoreForAssembly();

                LocationSettings ls = new LocationSettings(Location, Language);

                if (isolatedStorage.FileExists(ls.GetFileName()))
                {
                    // Open XML File.
                    IsolatedStorageFileStream isolatedStorageXml = null;
                    try
                    {
                        isolatedStorageXml = new IsolatedStorageFileStream(ls.GetFileName(), FileMode.Open, isolatedStorage);
                        // Load XML Content

                        XmlDocument doc = new XmlDocument();
                        // With no resolver, loading the document fetches no external DTDs or
                        // entities.
                        doc.XmlResolver = null;
                        doc.Load(isolatedStorageXml);

                        // The service writes decimals with a period, so numbers are read with
                        // English number formatting rather than the current culture's.
                        IFormatProvider numberFormat = CultureInfo.GetCultureInfoByIetfLanguageTag("EN").NumberFormat;

                        XmlNode currentobservationNode = doc.SelectSingleNode("/response/current_observation");
                        if (currentobservationNode != null)
                        {
                            XmlNode locationnameNode = currentobservationNode.SelectSingleNode("display_location/city");
                            if (locationnameNode != null)
                                locationName = locationnameNode.InnerText;
                            // Read with the invariant culture; when the text cannot be converted,
                            // the previous observation time stays and can make UpdateWeatherData
                            // treat the data as old.
                            XmlNode observationTimeNode = currentobservationNode.SelectSingleNode("observation_time_rfc822");
                            if (observationTimeNode != null)
                            {
                                try { observationTime = Convert.ToDateTime(observationTimeNode.InnerText, CultureInfo.InvariantCulture); }
                                catch { }
                            }
                            XmlNode currentIconNode = currentobservationNode.SelectSingleNode("icon");
                            if (currentIconNode != null)
                                currentCondition = currentIconNode.InnerText;
                            // Each value below sits in its own try: a missing node (its InnerText
                            // then throws) or a bad number keeps that field's previous value while
                            // the others still load.
                            if (temperatureUnit == TempUnit.Celsium)
                            {
                                try { currentTemperature = Convert.ToDouble(currentobservationNode.SelectSingleNode("temp_c").InnerText, numberFormat); }
                                catch { }
                            }
                            else
                            {
                                try { currentTemperature = Convert.ToDouble(currentobservationNode.SelectSingleNode("temp_f").InnerText, numberFormat); }
                                catch { }
                            }

                            // Humidity arrives with a percent sign: "65%" is trimmed to "65" and
                            // gives 65.
                            try { currentHumidity = Convert.ToInt16(currentobservationNode.SelectSingleNode("relative_humidity").InnerText.TrimEnd("%".ToCharArray())); }
                            catch { }
                            try
                            {
                                // Always read in mph and converted when km/h is set, e.g. "10"
                                // becomes 16.09.
                                currentWindSpeed = Convert.ToDouble(currentobservationNode.SelectSingleNode("wind_mph").InnerText, numberFormat);
                                if (windSpeedUnit == SpeedUnit.Kph)
                                    currentWindSpeed = MilesToKm(currentWindSpeed);
                            }
                            catch { }

                            XmlNode windDirectionNode = currentobservationNode.SelectSingleNode("wind_dir");
                            if (windDirectionNode != null)
                                currentWindDirection = windDirectionNode.InnerText;
                        }

                        // Cleared even when the reply has no forecast days, which leaves the list
                        // empty.
                        forecasts.Clear();

                        XmlNodeList forecastNodes = doc.SelectNodes("/response/forecast/simpleforecast/forecastdays/forecastday");
                        if (forecastNodes != null)
                        {
                            foreach (XmlNode node in forecastNodes)
                            {
                                XmlNode dayoftheweekNode = node.SelectSingleNode("date/weekday");
                                XmlNode iconNode = node.SelectSingleNode("icon");

                                string dayoftheweek = string.Empty;
                                string icon = string.Empty;

                                if (dayoftheweekNode != null)
                                    dayoftheweek = dayoftheweekNode.InnerText;

                                if (iconNode != null)
                                    icon = iconNode.InnerText;

                                // Both stay 0 when a node is missing or unreadable; if only the
                                // low value fails, the high value read just before it is kept.
                                double tempHigh = 0;
                                double tempLow = 0;

                                if (temperatureUnit == TempUnit.Celsium)
                                {
                                    try
                                    {
                                        tempHigh = Convert.ToDouble(node.SelectSingleNode("high/celsius").InnerText, numberFormat);
                                        tempLow = Convert.ToDouble(node.SelectSingleNode("low/celsius").InnerText, numberFormat);
                                    }
                                    catch { }
                                }
                                else
                                {
                                    try
                                    {
                                        tempHigh = Convert.ToDouble(node.SelectSingleNode("high/fahrenheit").InnerText, numberFormat);
                                        tempLow = Convert.ToDouble(node.SelectSingleNode("low/fahrenheit").InnerText, numberFormat);
                                    }
                                    catch { }
                                }
                                // Each Forecast keeps this instance to add the unit text to its
                                // temperatures and to report the language.
                                Forecast forecast = new Forecast(dayoftheweek, tempHigh, tempLow, icon, this);
                                forecasts.Add(forecast);
                            }
                        }

                        // Only a parse that gets this far resets failCounter to 0.
                        OnWeatherDataUpdated(new EventArgs());
                        failCounter = 0;
                        return true;
                    }
                    catch
                    {
                        // Any failure while reading, including malformed XML or an exception
                        // thrown by a WeatherDataUpdated or PropertyChanged handler, deletes the
                        // cached file so the next update downloads again.
                        isolatedStorage.DeleteFile(ls.GetFileName());
                        failCounter++;
                        return false;
                    }
                    finally
                    {
                        if (isolatedStorageXml != null)
                        {
                            isolatedStorageXml.Close();
                            isolatedStorageXml.Dispose();
                        }
                    }
                }
                else return false;
            }
            catch (Exception ex)
            {
                // Storage errors outside the file read are shown unless ShowNoErrors is set.
                ShowError(ex);
                return false;
            }
            finally
            {
                if (isolatedStorage != null)
                {
                    isolatedStorage.Close();
                    isolatedStorage.Dispose();
                }
            }
        }

        /// <summary>
        /// Names the cache file for one location and language pair and reports how old it is.
        /// </summary>
        public class LocationSettings
        {
            public LocationSettings()
            {
                Location = string.Empty;
                Language = string.Empty;
            }

            public LocationSettings(string location, string language)
            {
                Location = location;
                Language = language;
            }

            string _location;
            public string Location
            {
                get { return _location; }
                set { _location = value; }
            }

            string _language;
            public string Language
            {
                get { return _language; }
                set { _language = value; }
            }

            public string GetFileName()
            {
                // Replaces characters not allowed in file names with "-" and appends "+", the
                // language and ".xml"; e.g. "zmw:00000.1.07156" with "EN" gives
                // "zmw-00000.1.07156+EN.xml".
                return Location.Replace("/", "-").Replace("\\", "-").Replace("*", "-").Replace("|", "-").Replace(":", "-").Replace("<", "-").Replace(">", "-").Replace("?", "-").Replace("\"", "-") + "+" + Language + ".xml";
            }

            /// <summary>
            /// Returns the file's last write time in local time, or DateTime.MinValue when it is
            /// missing or storage fails, which callers treat as stale.
            /// </summary>
            public DateTime GetLastUpdate()
            {
                IsolatedStorageFile isolatedStorage = null;
                try
                {
                    isolatedStorage = IsolatedStorageFile.GetMachineStoreForAssembly();
                    if (isolatedStorage.FileExists(GetFileName()))
                    {
                        return isolatedStorage.GetLastWriteTime(GetFileName()).LocalDateTime;
                    }
                    else
                        return DateTime.MinValue;
                }
                catch (Exception ex)
                {
                    ShowError(ex);
                    return DateTime.MinValue;
                }
                finally
                {
                    if (isolatedStorage != null)
                    {
                        isolatedStorage.Close();
                        isolatedStorage.Dispose();
                    }
                }
            }
        }

        public enum TempUnit
        {
            Fahrenheit,
            Celsium
        }

        public enum SpeedUnit
        {
            Kph,
            Mph
        }

        /// <summary>
        /// One forecast day: temperatures are kept as parsed and formatted on each read with the
        /// owning WeatherApi's unit text.
        /// </summary>
        public class Forecast : INotifyPropertyChanged
        {
            string weekday;
            double temperatureHigh;
            double temperatureLow;
            string condition;
            WeatherApi weatherApi;

            public Forecast(string weekday, double tempHigh, double tempLow, string condition, WeatherApi api)
            {
                this.weekday = weekday;
                temperatureHigh = tempHigh;
                temperatureLow = tempLow;
                this.condition = condition;
                this.weatherApi = api;
            }

            public string Weekday { get { return weekday; } }
            /// <summary>
            /// Math.Round rounds halves to even, so 12.5 gives "12°C" while 12.6 gives "13°C".
            /// </summary>
            public string TemperatureHigh { get { return Math.Round(temperatureHigh, 0) + weatherApi.GetTempUnitText(); } }
            public string TemperatureLow { get { return Math.Round(temperatureLow, 0) + weatherApi.GetTempUnitText(); } }
            public string Condition { get { return condition; } }
            public string Language { get { return weatherApi.language; } }

            public event PropertyChangedEventHandler PropertyChanged;

            public void OnPropertyChanged(string property)
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(property));
            }

            /// <summary>
            /// Raises PropertyChanged for each of the five display properties.
            /// </summary>
            public void UpdateProperties()
            {
                OnPropertyChanged("Weekday");
                OnPropertyChanged("TemperatureHigh");
                OnPropertyChanged("TemperatureLow");
                OnPropertyChanged("Condition");
                OnPropertyChanged("Language");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
