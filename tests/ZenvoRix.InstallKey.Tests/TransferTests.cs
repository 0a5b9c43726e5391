/*
 * Checks two encrypted round trips: a ReadSureKeysContent through TransferObjectSerializer under
 * an API key, and a Surety through its static serialize and deserialize methods under a password.
 * Each test compares the fields that come back, then expects TransferObjectException when the key
 * or password differs.
 */
using System;
using Xunit;
using ZenvoRix.InstallKey.Common;

namespace ZenvoRix.InstallKey.Tests
{
    public class TransferTests
    {
        [Fact]
        public void TransferObjectSerializerGivesBackItsContentAndRejectsAnotherKey()
        {
            ReadSureKeysContent content = new ReadSureKeysContent { Keyset = "login", Countersign = "sign", Limit = 10 };
            content.Filters.Add(new SureKeyFilter(EnumServerSureKeyField.PKSureKey, EnumServerFilterType.NotEqualTo, 7));
            content.SureKeys.Add(new ApiSureKey { CustomerName = "Customer", TrialExpires = new DateTime(2030, 1, 2) });

            // The two serializer instances share only the key string, so the text must carry
            // everything needed to read the content back.
            string text = new TransferObjectSerializer<ReadSureKeysContent>("api key").Serialize(content);
            ReadSureKeysContent back = new TransferObjectSerializer<ReadSureKeysContent>("api key").Deserialize(text);

            Assert.Equal(("login", "sign", 10), (back.Keyset, back.Countersign, back.Limit));
            // With 7 boxed as object, the tuples match only if FilterValue comes back equal to a
            // boxed int 7, so a long or string 7 would fail.
            Assert.Equal((EnumServerSureKeyField.PKSureKey, EnumServerFilterType.NotEqualTo, (object)7),
                (back.Filters[0].FilterOn, back.Filters[0].FilterType, back.Filters[0].FilterValue));
            Assert.Equal(("Customer", new DateTime(2030, 1, 2)), (back.SureKeys[0].CustomerName, back.SureKeys[0].TrialExpires.Value));
            // Same text, different key: reading it back must fail with this exception type.
            Assert.Throws<TransferObjectException>(() => new TransferObjectSerializer<ReadSureKeysContent>("another key").Deserialize(text));
        }

        [Fact]
        public void SuretyGivesBackWhatItWasGivenAndRejectsAnotherPassword()
        {
            Surety surety = new Surety
            {
                InstallGuid = Guid.NewGuid(), Keyset = "Keyset", IsTrial = true, TrialExpires = new DateTime(2030, 1, 2, 0, 0, 0, DateTimeKind.Utc),
                InstallCount = 2, MaxInstalls = 3, CustomerName = "Customer"
            };
            surety.InstallIdentifiers.Add(new InstallIdentifier("MACAddress", "02:00:00:00:00:01"));
            surety.PropertyBag["Seats"] = 5;

            string xml = Surety.SerializeSurety(surety, "password");
            Surety back = Surety.DeserializeSurety(xml, "password");

            Assert.Equal((surety.InstallGuid, "Keyset", true, surety.TrialExpires, 2, 3, "Customer"),
                (back.InstallGuid, back.Keyset, back.IsTrial, back.TrialExpires, back.InstallCount, back.MaxInstalls, back.CustomerName));
            Assert.Equal(surety.InstallIdentifiers[0].HashedValue, back.InstallIdentifiers[0].HashedValue);
            Assert.Equal(5, back.PropertyBag["Seats"]);
            // A plain customer name absent from the XML shows the surety is not written in clear
            // text.
            Assert.DoesNotContain("Customer", xml);
            Assert.Throws<TransferObjectException>(() => Surety.DeserializeSurety(xml, "another password"));
            // Malformed content under the right password also gives TransferObjectException rather
            // than some other exception.
            Assert.Throws<TransferObjectException>(() => Surety.DeserializeSurety("<EncryptedSurety>x</EncryptedSurety>", "password"));
        }
    }
}
