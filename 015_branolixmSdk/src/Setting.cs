using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace branolix.m.Sdk
{
    /// <summary>
    /// One setting of an app or widget: a key, its value as text (as the settings files hold it)
    /// and what the settings screens show about it. GetValue/SetValue convert the text from and to
    /// typed values; SetValue reports the change and saves the user settings.
    /// </summary>
    public class Setting : INotifyPropertyChanged
    {
        /// <summary>
        /// The values of the "type" attribute that ConvertedValue knows; any other is text.
        /// </summary>
        private static readonly Dictionary<string, Type> valueTypes = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            { "bool", typeof(bool) }, { "int", typeof(int) }, { "enum", typeof(EnumValue) }, { "applist", typeof(AppList) },
            { "filepath", typeof(FilePath) }
        };

        private string value;
        private object convertedValue;

        public Setting()
        {
            Type = "string";
            EnumValues = new List<EnumValue>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Key { get; set; }

        /// <summary>
        /// The label shown for the setting (its key localized).
        /// </summary>
        public string Name { get; set; }

        public string Group { get; set; }

        /// <summary>
        /// The group localized.
        /// </summary>
        public string DisplayGroup { get; set; }

        /// <summary>
        /// The kind of value, e.g. "string", "bool", "int", "enum", "applist", "filepath".
        /// </summary>
        public string Type { get; set; }

        public string Instance { get; set; }

        public string AppID { get; set; }

        public SettingScope Scope { get; set; }

        /// <summary>
        /// The allowed values as written in the file, comma separated; EnumValues holds them one
        /// by one.
        /// </summary>
        public string EnumValue { get; set; }

        public List<EnumValue> EnumValues { get; private set; }

        public string Value
        {
            get { return value; }
            set
            {
                this.value = value;
                convertedValue = null;
                OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// The value as the object its Type names (an AppList, a FilePath, ...); setting it is
        /// SetValue.
        /// </summary>
        public object ConvertedValue
        {
            get
            {
                if (convertedValue == null)
                {
                    Type type;
                    if (!valueTypes.TryGetValue(Type ?? string.Empty, out type))
                        type = typeof(string);
                    convertedValue = string.IsNullOrEmpty(value) && type != typeof(string) ? Activator.CreateInstance(type) : FromText(value, type);
                }

                return convertedValue;
            }
            set { SetValue(value); }
        }

        /// <summary>
        /// The value as T, or defaultValue when there is none or it does not convert.
        /// </summary>
        public T GetValue<T>(T defaultValue = default(T))
        {
            if (string.IsNullOrEmpty(value))
                return defaultValue;
            try
            {
                return (T)FromText(value, typeof(T));
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Stores the value as text, tells Settings.SettingChanged and saves the user settings.
        /// </summary>
        public void SetValue(object newValue)
        {
            Value = ToText(newValue);
            convertedValue = newValue;
            OnPropertyChanged("ConvertedValue");
            Settings.OnSettingChanged(AppID, Key);
            Settings.Save();
        }

        /// <summary>
        /// Drops the typed value, so that ConvertedValue is read from Value again.
        /// </summary>
        public void Reset()
        {
            convertedValue = null;
        }

        private object FromText(string text, Type type)
        {
            if (type == typeof(string))
                return text;
            if (type == typeof(EnumValue))
                return EnumValues.FirstOrDefault(e => e.Value == text) ?? new EnumValue { Value = text, Localization = text };
            TypeConverter converter = TypeDescriptor.GetConverter(type);
            if (converter.CanConvertFrom(typeof(string)))
                return converter.ConvertFromInvariantString(text);
            using (var reader = new StringReader(text))
                return new XmlSerializer(type).Deserialize(reader);
        }

        /// <summary>
        /// Text as is, an EnumValue by its value, simple values (numbers, flags, colours) in the
        /// invariant culture, anything else as XML.
        /// </summary>
        private static string ToText(object newValue)
        {
            if (newValue == null || newValue is string)
                return (string)newValue;
            if (newValue is EnumValue)
                return ((EnumValue)newValue).Value;
            TypeConverter converter = TypeDescriptor.GetConverter(newValue.GetType());
            if (converter.CanConvertFrom(typeof(string)) && converter.CanConvertTo(typeof(string)))
                return converter.ConvertToInvariantString(newValue);
            var text = new StringWriter();
            using (var writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
                new XmlSerializer(newValue.GetType()).Serialize(writer, newValue);
            return text.ToString();
        }

        private void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
    }

    /// <summary>
    /// One of the values a setting allows, with its localized text.
    /// </summary>
    public class EnumValue
    {
        public string Value { get; set; }

        public string Localization { get; set; }

        public static implicit operator EnumValue(string value)
        {
            return value == null ? null : new EnumValue { Value = value, Localization = value };
        }

        public override string ToString()
        {
            return Localization ?? Value;
        }
    }

    /// <summary>
    /// A setting's ordered list of app ids.
    /// </summary>
    public class AppList : ObservableCollection<string>
    {
    }

    /// <summary>
    /// A setting that names an app.
    /// </summary>
    public class AppID
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// A setting that names a file.
    /// </summary>
    public class FilePath
    {
        public string Path { get; set; }
    }
}
