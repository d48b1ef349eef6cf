using System;
using branolix.m.Sdk;

namespace branolix.m.UI
{
    [Serializable]
    public class UIInfo
    {
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor, so keep this one.
        /// </summary>
        public UIInfo()
        {
        }

        public string Name { get; set; }
        public string ID { get; set; }
        public string Path { get; set; }
        public string Directory { get; set; }
        public string PreviewImagePath { get; set; }
        /// <summary>
        /// This stays null until assigned, so check it before use. SettingsList is not
        /// serializable, so it does not cross from UISearcher's domain.
        /// </summary>
        [field: NonSerialized]
        public SettingsList Settings { get; set; }
    }
}
