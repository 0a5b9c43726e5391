/*
 * Checks the client Api against the licensing service shared through LicensingServiceFixture. Each
 * Api call must reach the service and come back as an InstallKeyException carrying the service's
 * refusal. Calls with bad arguments must throw on the client. The xUnit collection gives these
 * tests the same fixture instance as the other classes in the "Licensing service" collection and
 * keeps them from running in parallel with those classes.
 */
using System;
using System.Collections.Generic;
using Xunit;
using ZenvoRix.InstallKey.ClientSide;
using ZenvoRix.InstallKey.Common;

namespace ZenvoRix.InstallKey.Tests
{
    [Collection("Licensing service")]
    public class ApiTests
    {
        private readonly LicensingServiceFixture _service;

        public ApiTests(LicensingServiceFixture service)
        {
            _service = service;
        }

        /// <summary>
        /// Each key is the request name the test expects the Api call to send, which need not be
        /// the method name: ReadKeyset must send ReadKeysets and UpdateSureKeyTrialExpiresDate must
        /// send UpdateSureKey. The name is part of the expected message, so a wrong name fails the
        /// assertion.
        /// </summary>
        public static IEnumerable<object[]> Requests()
        {
            var calls = new Dictionary<string, Action<Api>>
            {
                ["ServerVersion"] = api => { Version version = api.ServerVersion; },
                ["ReadKeysets"] = api => api.ReadKeyset("SampleKeyset"),
                ["ReadKeysetsCount"] = api => api.ReadKeysetsCount(new KeysetFilter(EnumServerKeysetField.PKKeyset, EnumServerFilterType.EqualTo, 1)),
                ["CreateSureKey"] = api => api.CreateSureKey(1, "Customer", 1, DateTime.UtcNow, new[] { new ApiSureKeyProperty { Value = "x" } }),
                ["UpdateSureKey"] = api => api.UpdateSureKeyTrialExpiresDate(1, null),
                ["DeleteSureKey"] = api => api.DeleteSureKey(1),
                ["ReadSureKeys"] = api => api.ReadSureKeys(new SureKeyFilter(EnumServerSureKeyField.CustomerName, EnumServerFilterType.EqualTo, "Customer"), new SureKeySort(), 0, 10),
                ["ReadSureKeysCount"] = api => api.ReadSureKeysCount((SureKeyFilter)null),
                ["CreateSureKeyProperty"] = api => api.CreateSureKeyProperty(1, 2, "x"),
                ["UpdateSureKeyProperty"] = api => api.UpdateSureKeyProperty(1, 2, "x"),
                ["DeleteSureKeyProperty"] = api => api.DeleteSureKeyProperty(1, 2),
            };
            foreach (var call in calls)
                yield return new object[] { call.Key, call.Value };
        }

        [Theory]
        [MemberData(nameof(Requests))]
        public void EveryRequestIsSentAndTheRefusalRaisedWithItsReason(string requestName, Action<Api> call)
        {
            Api api = new Api(_service.ApiUrl, "api key", "login", "secret");

            InstallKeyException refusal = Assert.Throws<InstallKeyException>(() => call(api));

            // The expected text is the service's refusal content after the Api's own prefix, with
            // two spaces between the sentences.
            Assert.Equal("The API request failed.  The licensing service stand-in refuses " + requestName + ".", refusal.Message);
        }

        [Fact]
        public void ClientSideChecksThrowBeforeAnythingIsSent()
        {
            // The URL uses a port from Sample.FreePort instead of the shared service, so no
            // outcome here depends on that service's replies.
            Api api = new Api(new Uri("http://127.0.0.1:" + Sample.FreePort() + "/Api.svc"), "api key", "login", "secret");

            Assert.Throws<ArgumentNullException>(() => api.CreateSureKey(1, null, 1, null, null));
            Assert.Throws<ArgumentException>(() => api.CreateSureKey(1, "Customer", 0, null, null));
            Assert.Throws<ArgumentNullException>(() => api.UpdateSureKeyCustomerName(1, null));
            // A filter value whose type does not suit its field, the string "1" for PKKeyset or
            // the number 1 for Name, must raise InstallKeyException.
            Assert.Throws<InstallKeyException>(() => api.ReadKeysets(new KeysetFilter(EnumServerKeysetField.PKKeyset, EnumServerFilterType.EqualTo, "1"), null, 0, 1));
            Assert.Throws<InstallKeyException>(() => api.ReadKeysets(new KeysetFilter(EnumServerKeysetField.Name, EnumServerFilterType.EqualTo, 1), null, 0, 1));
            Assert.Throws<InstallKeyException>(() => api.ReadSureKeys(new SureKeyFilter(EnumServerSureKeyField.CustomerName, EnumServerFilterType.EqualTo, 5), null, 0, 1));
        }
    }
}
