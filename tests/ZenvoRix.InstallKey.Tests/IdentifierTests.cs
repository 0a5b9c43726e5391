/*
 * Checks the client's machine identifiers. The default finders must report this machine's network
 * addresses and processor, hashed, and the same list must travel in an activation request.
 * MinCountClientIdentifierMatch must count only identifiers equal in both type and value. The
 * expected addresses come from /sys/class/net, so the first test needs a Linux host.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using ZenvoRix.InstallKey.ClientSide;
using ZenvoRix.InstallKey.Common;

namespace ZenvoRix.InstallKey.Tests
{
    public class IdentifierTests
    {
        [Fact]
        public void TheDefaultFindersGiveThisMachinesIdentifiersHashed()
        {
            ClientLicense license = Sample.Open(null);
            MasterFinder finder = new MasterFinder(license.IdentifierFinders);
            finder.Find();
            // Addresses made only of zeros and colons, such as a loopback's, are dropped, so only
            // adapters with a real address are expected.
            List<string> macAddresses = Directory.GetDirectories("/sys/class/net")
                .Select(f => File.ReadAllText(Path.Combine(f, "address")).Trim().ToUpperInvariant())
                .Where(a => a.Trim('0', ':').Length > 0).ToList();

            Assert.NotEmpty(macAddresses);
            foreach (string address in macAddresses)
                Assert.Contains(finder.InstallIdentifiers, i => i.IdentifierType == "MACAddress"
                    && i.HashedValue == new InstallIdentifier("MACAddress", address).HashedValue);
            Assert.Contains(finder.InstallIdentifiers, i => i.IdentifierType == "ProcessorId");
            // No hashed value may equal a raw address, so addresses are never reported unhashed.
            Assert.DoesNotContain(finder.InstallIdentifiers, i => macAddresses.Contains(i.HashedValue));

            Surety request = Surety.DeserializeSurety(license.GetUnvalidatedSurety(Sample.NewInstallKey()), Sample.Password);
            Assert.Equal(finder.InstallIdentifiers.Select(i => i.IdentifierType + i.HashedValue),
                request.InstallIdentifiers.Select(i => i.IdentifierType + i.HashedValue));
        }

        [Fact]
        public void MinCountMatchNeedsEnoughStoredIdentifiersOfTheSameTypeAndValue()
        {
            List<InstallIdentifier> stored = new List<InstallIdentifier>
            {
                new InstallIdentifier("MACAddress", "A"), new InstallIdentifier("MACAddress", "B"), new InstallIdentifier("ProcessorId", "C")
            };
            MinCountClientIdentifierMatch match = new MinCountClientIdentifierMatch(2);

            // Two stored identifiers match here, which meets the minimum of 2. In the last case C
            // is stored as ProcessorId, so under HardDiskSerial it does not count and only one
            // match remains.
            Assert.True(match.IsMatch(stored, new List<InstallIdentifier> { new InstallIdentifier("ProcessorId", "C"), new InstallIdentifier("MACAddress", "A") }));
            Assert.False(match.IsMatch(stored, new List<InstallIdentifier> { new InstallIdentifier("MACAddress", "A") }));
            Assert.False(match.IsMatch(stored, new List<InstallIdentifier> { new InstallIdentifier("MACAddress", "A"), new InstallIdentifier("HardDiskSerial", "C") }));
        }
    }
}
