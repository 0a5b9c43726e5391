/*
 * Data contracts for the records that the licensing web service returns: keysets, sure keys and
 * their properties. Read contents return them in their rows, and sure key properties also go out
 * in create contents.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZenvoRix.InstallKey.Common
{
    [DataContract]
    public class ApiKeyset
    {
        [DataMember]
        public int PKKeyset { get; set; }

        [DataMember]
        public string Name { get; set; }
    }

    /// <summary>
    /// A licence key as the licensing web service keeps it.
    /// </summary>
    [DataContract]
    public class ApiSureKey
    {
        /// <summary>
        /// The constructor runs only for objects built in code. DataContractSerializer does not
        /// call it when reading, so a read object's list is whatever the message held.
        /// </summary>
        public ApiSureKey()
        {
            Properties = new List<ApiSureKeyProperty>();
        }

        [DataMember]
        public int PKSureKey { get; set; }

        [DataMember]
        public int PKKeyset { get; set; }

        [DataMember]
        public string SerialNumber { get; set; }

        [DataMember]
        public string CustomerName { get; set; }

        [DataMember]
        public bool IsRevoked { get; set; }

        [DataMember]
        public int ViolationLimit { get; set; }

        /// <summary>
        /// Nullable, so a key may carry no trial expiry date.
        /// </summary>
        [DataMember]
        public DateTime? TrialExpires { get; set; }

        [DataMember]
        public List<ApiSureKeyProperty> Properties { get; private set; }
    }

    [DataContract]
    public class ApiSureKeyProperty
    {
        [DataMember]
        public int PKSureKeyProperty { get; set; }

        [DataMember]
        public int PKPropertyDefinition { get; set; }

        [DataMember]
        public string Value { get; set; }
    }
}
