using System.Collections.Generic;

namespace branolix.m.Common
{
    /// <summary>
    /// A command line read as options: an argument that starts with "-" or "/" is an option,
    /// named as written (e.g. "--url"), and takes the next argument as its value unless that is
    /// an option too. Other arguments (the program path, "branolix://browser") are skipped.
    /// </summary>
    public class CommandLineArguments
    {
        private readonly Dictionary<string, string> options = new Dictionary<string, string>();

        public CommandLineArguments(string[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                if (IsOption(args[i]))
                {
                    options[args[i]] = i + 1 < args.Length && !IsOption(args[i + 1]) ? args[++i] : string.Empty;
                }
            }
        }

        /// <summary>
        /// The option's value; empty for an option given without one, null for one not given.
        /// </summary>
        public string this[string option]
        {
            get
            {
                string value;
                return options.TryGetValue(option, out value) ? value : null;
            }
        }

        private static bool IsOption(string arg)
        {
            return arg.StartsWith("-") || arg.StartsWith("/");
        }
    }
}
