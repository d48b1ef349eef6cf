using IniParser;
using IniParser.Model;

namespace branolix.m.Data
{
    /// <summary>
    /// An INI file, read once (ini-parser).
    /// </summary>
    public class IniFile
    {
        private readonly IniData data;

        public IniFile(string path)
        {
            data = new FileIniDataParser().ReadFile(path);
        }

        /// <summary>
        /// The key's value in the section; null where either is missing.
        /// </summary>
        public string Get(string section, string key)
        {
            return data[section]?[key];
        }
    }
}
