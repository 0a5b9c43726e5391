/*
 * Supplies the tests' shared inputs: the repository root, found by walking up from the test binary
 * folder to the one holding Security.sln, and the sample keyset there with its password, fresh
 * install keys and a ClientLicense aimed at a given validator. The fixture runs the licensing
 * service on a free loopback port and closes it on dispose, and xUnit shares one fixture instance
 * across the "Licensing service" collection.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;
using Xunit;
using ZenvoRix.InstallKey.ClientSide;
using ZenvoRix.InstallKey.Common;

namespace ZenvoRix.InstallKey.Tests
{
    /// <summary>
    /// The sample keyset, and install keys made for it at run time.
    /// </summary>
    public static class Sample
    {
        /// <summary>
        /// Static fields initialize in textual order, so RepositoryRoot is set before KeysetXml
        /// reads from it.
        /// </summary>
        public static readonly string RepositoryRoot = FindRoot(AppDomain.CurrentDomain.BaseDirectory);
        public static readonly string KeysetXml = File.ReadAllText(Path.Combine(RepositoryRoot, "sample", "SampleKeyset.xml"));

        /// <summary>
        /// Parses KeysetXml again on each call; a missing element makes Element return null and
        /// .Value throw.
        /// </summary>
        public static string Element(string name) => XElement.Parse(KeysetXml).Element(name).Value;

        public static string Password => Element("Password");

        /// <summary>
        /// Each call uses a new Guid, so each key is for a different install.
        /// </summary>
        public static string NewInstallKey() =>
            new KeysetFactor(new Crypter(Password, KeysetFactor.KeysetVector).Decrypt(Element("FactorCode"))).ConvertToInstallKey(Guid.NewGuid());

        public static ClientLicense Open(string validatorUrl)
        {
            return new ClientLicense(Password, KeysetXml) { ValidatorUrl = validatorUrl };
        }

        public static int FreePort()
        {
            // Port 0 lets the OS choose an unused port, which is read back before the listener
            // stops.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// TrimEnd makes "/a/b/" go up to "/a" rather than give "/a/b" again; with no Security.sln
        /// up to the root, GetDirectoryName returns null and Path.Combine throws.
        /// </summary>
        private static string FindRoot(string folder) =>
            File.Exists(Path.Combine(folder, "Security.sln")) ? folder : FindRoot(Path.GetDirectoryName(folder.TrimEnd('/', '\\')));
    }

    /// <summary>
    /// The licensing service's stand-in on a free port of 127.0.0.1, for the tests of one collection.
    /// </summary>
    public sealed class LicensingServiceFixture : IDisposable
    {
        private readonly HttpListener _listener;
        private readonly string _baseUrl;

        public LicensingServiceFixture()
        {
            int port = Sample.FreePort();
            _listener = LicensingService.Program.Start(port, Sample.Password);
            _baseUrl = "http://127.0.0.1:" + port;
        }

        public string ValidatorUrl => _baseUrl + LicensingService.Program.ValidatorPath;

        public string ApiUrl => _baseUrl + LicensingService.Program.ApiPath;

        public void Dispose() => _listener.Close();
    }

    [CollectionDefinition("Licensing service")]
    public class LicensingServiceCollection : ICollectionFixture<LicensingServiceFixture>
    {
    }
}
