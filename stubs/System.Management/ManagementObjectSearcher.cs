// Stand-in for WMI's System.Management, built in off Windows where WMI does not exist. It answers
// "Select <Property> from <Class> [where <Property> = '<value>' | where <Property> like '<pattern>']"
// from an XML file of instances (an element an instance, named by its class, its properties as
// attributes) named by the environment variable WMI_INSTANCES_FILE; with no file there are none.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace System.Management
{
    public class ManagementObjectSearcher : IDisposable
    {
        private static readonly Regex QueryPattern = new Regex(
            @"^\s*select\s+(?<property>\w+)\s+from\s+(?<class>\w+)(\s+where\s+(?<where>\w+)\s*(?<op>=|like)\s*'(?<value>[^']*)')?\s*$",
            RegexOptions.IgnoreCase);

        private readonly string _query;

        public ManagementObjectSearcher(string query)
        {
            _query = query;
        }

        public ManagementObjectCollection Get()
        {
            Match query = QueryPattern.Match(_query);
            if (!query.Success)
                throw new ArgumentException("Unsupported query: " + _query);

            string file = Environment.GetEnvironmentVariable("WMI_INSTANCES_FILE");
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
                return new ManagementObjectCollection(new List<ManagementBaseObject>());

            Regex valuePattern = null;
            if (query.Groups["where"].Success)
            {
                string value = query.Groups["value"].Value;
                string pattern = query.Groups["op"].Value == "="
                                 ? Regex.Escape(value)
                                 : string.Join(".*", value.Split('%').Select(Regex.Escape));
                valuePattern = new Regex("^" + pattern + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            }

            return new ManagementObjectCollection(XDocument.Load(file).Root.Elements()
                .Where(instance => string.Equals(instance.Name.LocalName, query.Groups["class"].Value, StringComparison.OrdinalIgnoreCase))
                .Where(instance => valuePattern == null
                                   || valuePattern.IsMatch(Attribute(instance, query.Groups["where"].Value) ?? ""))
                .Select(instance => new ManagementBaseObject(instance.Attributes()
                    .ToDictionary(attribute => attribute.Name.LocalName, attribute => (object)attribute.Value, StringComparer.OrdinalIgnoreCase)))
                .ToList());
        }

        // The stand-in holds nothing native.
        public void Dispose()
        {
        }

        private static string Attribute(XElement instance, string name)
        {
            return instance.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, name, StringComparison.OrdinalIgnoreCase))?.Value;
        }
    }
}
