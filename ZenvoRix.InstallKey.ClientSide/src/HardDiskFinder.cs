using ZenvoRix.InstallKey.Common;

namespace ZenvoRix.InstallKey.ClientSide
{
    /// <summary>
    /// Identifies an installation by the machine's disks' serial numbers, read through WMI.
    /// </summary>
    internal class HardDiskFinder : IdentifierFinder
    {
        private string _serialNumberQuery =
        @"SELECT SerialNumber FROM Win32_DiskDrive WHERE SerialNumber IS NOT NULL";

        public override void Find()
        {
            InstallIdentifiers.Clear();
            foreach (string value in GetWMIValues(_serialNumberQuery))
                InstallIdentifiers.Add(new InstallIdentifier("HardDiskSerial", value));
        }
    }
}
