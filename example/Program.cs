using System;
using System.IO;
using ZenvoRix.InstallKey.ClientSide;

namespace Example
{
    /// <summary>
    /// The library's example: opens a keyset file with its password, says whether the install
    /// key belongs to the keyset, and if so activates it against the Validator web service.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.Error.WriteLine("usage: Example.exe KEYSET_FILE PASSWORD VALIDATOR_URL INSTALL_KEY");
                return 2;
            }
            ClientLicense license = new ClientLicense(args[1], File.ReadAllText(args[0]));
            license.ValidatorUrl = args[2];
            if (!license.DoesInstallKeyMatchKeyset(args[3]))
            {
                Console.WriteLine("The install key is not of keyset " + license.KeysetName);
                return 1;
            }
            Console.WriteLine("ValidateAgainstServer: " + license.ValidateAgainstServer(args[3]));
            Console.WriteLine("IsLicensed: " + license.IsLicensed);
            return 0;
        }
    }
}
