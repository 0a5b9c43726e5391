using System.Collections.Generic;
using System.Management;
using ZenvoRix.InstallKey.Common;

namespace ZenvoRix.InstallKey.ClientSide
{
    /// <summary>
    /// Base of the finders; GetWMIValues runs a WMI query and gives the values it selects.
    /// </summary>
    public abstract class IdentifierFinder : IIdentifierFinder
    {
        private List<InstallIdentifier> _installIdentifiers;

        protected IdentifierFinder()
        {
            _installIdentifiers = new List<InstallIdentifier>();
        }

        public List<InstallIdentifier> InstallIdentifiers
        {
            get { return _installIdentifiers; }
        }

        public abstract void Find();

        /// <summary>
        /// Null values are left out.
        /// </summary>
        protected List<string> GetWMIValues(string query)
        {
            List<string> values = new List<string>();
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
            {
                foreach (ManagementBaseObject row in searcher.Get())
                    foreach (PropertyData property in row.Properties)
                        if (property.Value != null)
                            values.Add(property.Value.ToString());
            }
            return values;
        }
    }
}
