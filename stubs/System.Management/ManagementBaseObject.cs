// Stand-in for WMI's System.Management off Windows: one instance read from WMI_INSTANCES_FILE
// (see ManagementObjectSearcher.cs).
using System.Collections.Generic;

namespace System.Management
{
    public class ManagementBaseObject
    {
        private readonly IDictionary<string, object> _properties;

        internal ManagementBaseObject(IDictionary<string, object> properties)
        {
            _properties = properties;
        }

        public object this[string propertyName]
        {
            get { return _properties.TryGetValue(propertyName, out object value) ? value : null; }
        }
    }
}
