/*
 * Exercises ClientLicense against the licensing service shared through LicensingServiceFixture,
 * which refuses every surety. The tests cover opening a keyset, online and offline activation,
 * what gets stored locally, and the time provider. Sample supplies the keyset, its password and
 * fresh install keys. Each test checks that the refusal is reported and that no licence results.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;
using ZenvoRix.InstallKey.ClientSide;
using ZenvoRix.InstallKey.ClientSide.InstallKeyValidator;
using ZenvoRix.InstallKey.Common;

namespace ZenvoRix.InstallKey.Tests
{
    [Collection("Licensing service")]
    public class ClientLicenseTests
    {
        private readonly LicensingServiceFixture _service;

        public ClientLicenseTests(LicensingServiceFixture service)
        {
            _service = service;
        }

        /// <summary>
        /// A new Guid on each call keeps runs from sharing a surety file.
        /// </summary>
        private static string TempFile() => Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");

        [Fact]
        public void OpeningAKeysetChecksPasswordKeysetNameAndFactorCode()
        {
            string name = Sample.Element("Name"), validationCode = Sample.Element("ValidationCode"), factorCode = Sample.Element("FactorCode");
            Assert.Equal(name, new ClientLicense(Sample.Password, Sample.KeysetXml).KeysetName);
            Assert.Equal(name, new ClientLicense(Sample.Password, name, validationCode, factorCode).KeysetName);

            // Each bad argument is identified through ParamName. A wrong password blames password,
            // while a different keyset name or a validation code that is not a hash both blame
            // keysetName.
            Assert.Equal("password", Assert.Throws<ArgumentException>(() => new ClientLicense("wrong", Sample.KeysetXml)).ParamName);
            Assert.Equal("keysetName", Assert.Throws<ArgumentException>(() => new ClientLicense(Sample.Password, "Other", validationCode, factorCode)).ParamName);
            Assert.Equal("keysetName", Assert.Throws<ArgumentException>(() => new ClientLicense(Sample.Password, name, "no hash", factorCode)).ParamName);
            // A factor code encrypted under another password must be reported against factorCode.
            string otherFactorCode = new Crypter("another password", KeysetFactor.KeysetVector).Encrypt("factor");
            Assert.Equal("factorCode", Assert.Throws<ArgumentException>(() => new ClientLicense(Sample.Password, name, validationCode, otherFactorCode)).ParamName);
        }

        /// <summary>
        /// Six cases: each of the three storages, once with a plain local surety and once with an
        /// encrypted one.
        /// </summary>
        public static IEnumerable<object[]> Storages()
        {
            foreach (bool encrypt in new[] { false, true })
                foreach (string storage in new[] { "SuretyStorageFile", "FileSuretyStorage", "IsolatedSuretyStorage" })
                    yield return new object[] { storage, encrypt };
        }

        [Theory]
        [MemberData(nameof(Storages))]
        public void OnlineActivationIsRefusedAndTheStoredSuretyGivesNoLicence(string storage, bool encrypt)
        {
            string file = TempFile();
            // The storage is built by a function, so the reopened license gets a fresh object on
            // the same file. For SuretyStorageFile the license gets null, and the surety is later
            // read through a new SuretyStorageFile, so the test expects null to fall back to that
            // storage.
            Func<ISuretyStorage> openStorage = storage == "FileSuretyStorage" ? () => new FileSuretyStorage(file)
                : storage == "IsolatedSuretyStorage" ? () => new IsolatedSuretyStorage { FilePath = Path.GetFileName(file) }
                : () => null;
            string installKey = Sample.NewInstallKey();
            ClientLicense license = Sample.Open(_service.ValidatorUrl);
            license.SuretyStorage = openStorage();
            license.EncryptLocalSurety = encrypt;

            // The refused surety must still be stored, since it is read back below.
            Assert.Equal(EnumValidationStatus.InvalidOrUnprovenSurety, license.ValidateAgainstServer(installKey));
            Assert.False(license.IsLicensed);

            ClientLicense reopened = Sample.Open(_service.ValidatorUrl);
            reopened.SuretyStorage = openStorage();
            ISuretyStorage stored = reopened.SuretyStorage ?? new SuretyStorageFile();
            stored.Initialize(reopened.KeysetName);
            string surety = stored.RestoreSurety();
            // An encrypted local surety is wrapped in an EncryptedSurety element, while a plain
            // one reads directly with the keyset password.
            Assert.Equal(encrypt, surety.StartsWith("<?xml version=\"1.0\" encoding=\"utf-8\"?><EncryptedSurety>"));
            if (!encrypt)
                Assert.Equal(EnumValidationStatus.InvalidOrUnprovenSurety, Surety.DeserializeSurety(surety, Sample.Password).ValidationStatus);
            Assert.False(reopened.IsLicensed);
            Assert.False(((IClientLicense)reopened).GetIsLicensed());
            // SuretyStorageFile keeps its file in the working directory under this name, so the
            // test removes it here.
            if (storage == "SuretyStorageFile")
                File.Delete("IKey" + reopened.KeysetName + ".xml");
            File.Delete(file);
        }

        [Fact]
        public void OfflineActivationIsRefusedAndAReplyForAnotherKeyStoresNothing()
        {
            string file = TempFile();
            string installKey = Sample.NewInstallKey();
            ClientLicense license = Sample.Open(_service.ValidatorUrl);
            license.SuretyStorage = new FileSuretyStorage(file);

            // Offline activation sends the unvalidated request to the Validator service directly
            // and applies its reply. The reply is refused as it stands, refused for a different
            // install key, and the request applied as a reply is refused too. The storage file
            // must never be created.
            string request = license.GetUnvalidatedSurety(installKey);
            string reply;
            using (Validator validator = new Validator { Url = _service.ValidatorUrl })
                reply = validator.ValidateSurety(request);

            Assert.Equal(EnumValidationStatus.InvalidOrUnprovenSurety, license.ApplyValidatedSurety(installKey, reply));
            Assert.Equal(EnumValidationStatus.InvalidOrUnprovenSurety, license.ApplyValidatedSurety(Sample.NewInstallKey(), reply));
            Assert.Equal(EnumValidationStatus.InvalidOrUnprovenSurety, license.ApplyValidatedSurety(installKey, request));
            Assert.False(File.Exists(file));
            Assert.False(license.IsLicensed);
        }

        [Fact]
        public void LicenceDetailsNeedALicenceAndThePropertyBagTravelsInTheRequest()
        {
            ClientLicense license = Sample.Open(_service.ValidatorUrl);
            license.SuretyStorage = new FileSuretyStorage(TempFile());

            // Every licence detail throws NotLicensedException while no surety has been accepted.
            Assert.Throws<NotLicensedException>(() => license.IsTrial);
            Assert.Throws<NotLicensedException>(() => license.TrialExpires);
            Assert.Throws<NotLicensedException>(() => license.IsTrialExpired());
            Assert.Throws<NotLicensedException>(() => license.InstallKey);
            Assert.Throws<NotLicensedException>(() => license.InstallCount);
            Assert.Throws<NotLicensedException>(() => license.MaxInstalls);
            Assert.Throws<NotLicensedException>(() => license.CustomerName);

            license.PropertyBag["Edition"] = "Pro";
            string installKey = Sample.NewInstallKey();
            // The request reads back with the keyset password and carries the property bag, the
            // keyset name and a starting status of InvalidOrUnprovenSurety.
            Surety request = Surety.DeserializeSurety(license.GetUnvalidatedSurety(installKey), Sample.Password);
            Assert.Equal("Pro", request.PropertyBag["Edition"]);
            Assert.Equal(license.KeysetName, request.Keyset);
            Assert.Equal(EnumValidationStatus.InvalidOrUnprovenSurety, request.ValidationStatus);
        }

        [Fact]
        public void AnInstallKeyMatchesOnlyItsOwnKeyset()
        {
            ClientLicense license = Sample.Open(_service.ValidatorUrl);
            string installKey = Sample.NewInstallKey();
            char[] mistyped = installKey.ToCharArray();
            // A key whose fourth character is A gets B there, and any other key gets A. The
            // changed key must not match, and building a request with it must throw.
            mistyped[3] = mistyped[3] == 'A' ? 'B' : 'A';

            Assert.True(license.DoesInstallKeyMatchKeyset(installKey));
            Assert.False(license.DoesInstallKeyMatchKeyset(new KeysetFactor("another factor").ConvertToInstallKey(Guid.NewGuid())));
            Assert.False(license.DoesInstallKeyMatchKeyset(new string(mistyped)));
            Assert.Throws<InstallKeyFormatException>(() => license.GetUnvalidatedSurety(new string(mistyped)));
        }

        [Fact]
        public void TheDefaultTimeProviderAsksTheValidatorService()
        {
            ClientLicense license = Sample.Open(_service.ValidatorUrl);

            // The window of one minute either side of the local clock allows for the time the call
            // takes.
            DateTime serverTime = license.TimeProvider.GetUtcTime();

            Assert.IsType<ServerTimeProvider>(license.TimeProvider);
            Assert.InRange(serverTime, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow.AddMinutes(1));
        }
    }
}
