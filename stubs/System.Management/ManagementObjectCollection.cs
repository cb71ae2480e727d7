// Stand-in for WMI's System.Management off Windows: the instances that a query answered (see
// ManagementObjectSearcher.cs).
using System.Collections;
using System.Collections.Generic;

namespace System.Management
{
    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementBaseObject> _instances;

        internal ManagementObjectCollection(List<ManagementBaseObject> instances)
        {
            _instances = instances;
        }

        public IEnumerator GetEnumerator()
        {
            return _instances.GetEnumerator();
        }

        // The stand-in holds nothing native.
        public void Dispose()
        {
        }
    }
}
