using ZenvoRix.InstallKey.Common;

namespace ZenvoRix.InstallKey.ClientSide
{
    /// <summary>
    /// Identifies an installation by the machine's network adapters' MAC addresses, read through WMI.
    /// </summary>
    internal class MacAddressFinder : IdentifierFinder
    {
        private string _macAddressQuery =
        @"SELECT MACAddress FROM Win32_NetworkAdapter WHERE MACAddress IS NOT NULL";

        public override void Find()
        {
            InstallIdentifiers.Clear();
            foreach (string value in GetWMIValues(_macAddressQuery))
                InstallIdentifiers.Add(new InstallIdentifier("MACAddress", value));
        }
    }
}
