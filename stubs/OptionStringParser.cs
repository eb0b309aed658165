// Stand-in for the CAO host's library (ORiN2.CAO.Provider.Utility): the parser of CAO option
// strings such as "Key=Value,Key=Value".
using System;
using System.Collections.Generic;

namespace ORiN2.CAO.Provider.Utility
{
    /// <summary>
    /// Splits an option string into its keys and values. Keys are matched without regard to case;
    /// a key given without '=' is present with an empty value.
    /// </summary>
    public class OptionStringParser
    {
        private readonly Dictionary<string, string> options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public OptionStringParser(string option)
        {
            foreach (string item in (option ?? string.Empty).Split(','))
            {
                int index = item.IndexOf('=');
                string key = (index < 0 ? item : item.Substring(0, index)).Trim();
                if (key.Length > 0)
                {
                    options[key] = index < 0 ? string.Empty : item.Substring(index + 1).Trim();
                }
            }
        }

        public string this[string key]
        {
            get { return GetOption(key); }
        }

        public bool ContainsKey(string key)
        {
            return options.ContainsKey(key);
        }

        public string GetOption(string key)
        {
            return options[key];
        }
    }
}
