// Stand-in for Windows' WMI (System.Management), compiled into src where the OS is not Windows:
// only what ComTipsVM calls. It answers "select * from Win32_PnPEntity where Name like '…'" with the
// device names listed in the environment variable PNP_ENTITY_NAMES, separated by '|', that match
// the LIKE pattern.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObjectSearcher : IDisposable
    {
        readonly string _query;

        public ManagementObjectSearcher(string query)
        {
            _query = query;
        }

        public List<ManagementObject> Get()
        {
            Match like = Regex.Match(_query, @"where\s+Name\s+like\s+'(.*)'", RegexOptions.IgnoreCase);
            Regex pattern = new Regex("^" + LikeToRegex(like.Groups[1].Value) + "$", RegexOptions.IgnoreCase);
            string names = Environment.GetEnvironmentVariable("PNP_ENTITY_NAMES") ?? "";
            return names.Split('|', StringSplitOptions.RemoveEmptyEntries)
                .Where(name => pattern.IsMatch(name))
                .Select(name => new ManagementObject(name))
                .ToList();
        }

        /// <summary>
        /// WQL LIKE: % any run, _ one character, […] one character of a set.
        /// </summary>
        static string LikeToRegex(string like)
        {
            StringBuilder regex = new StringBuilder();
            for (int i = 0; i < like.Length; i++)
            {
                char c = like[i];
                int close = c == '[' ? like.IndexOf(']', i + 1) : -1;
                if (c == '%')
                    regex.Append(".*");
                else if (c == '_')
                    regex.Append('.');
                else if (close > i)
                {
                    regex.Append('[').Append(like, i + 1, close - i - 1).Append(']');
                    i = close;
                }
                else
                    regex.Append(Regex.Escape(c.ToString()));
            }
            return regex.ToString();
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObject
    {
        public Dictionary<string, PropertyData> Properties { get; } = new Dictionary<string, PropertyData>();

        public ManagementObject(string name)
        {
            Properties["Name"] = new PropertyData { Value = name };
        }
    }

    public class PropertyData
    {
        public object Value { get; set; }
    }
}
