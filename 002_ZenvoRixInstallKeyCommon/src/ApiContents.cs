using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZenvoRix.InstallKey.Common
{
    /// <summary>
    /// The part that every API request's content shares: the login and its countersign.
    /// </summary>
    [DataContract]
    public abstract class ApiTransferObject : IApiTransferObject
    {
        [DataMember]
        public string Keyset { get; set; }

        [DataMember]
        public string Countersign { get; set; }
    }

    [DataContract]
    public class VersionContent : ApiTransferObject
    {
        [DataMember]
        public Version Version { get; set; }
    }

    [DataContract]
    public class ReadKeysetsContent : ApiTransferObject
    {
        public ReadKeysetsContent()
        {
            Filters = new List<KeysetFilter>();
            Sorts = new List<KeysetSort>();
            Keysets = new List<ApiKeyset>();
        }

        [DataMember]
        public List<KeysetFilter> Filters { get; private set; }

        [DataMember]
        public List<KeysetSort> Sorts { get; private set; }

        [DataMember]
        public int Skip { get; set; }

        [DataMember]
        public int Limit { get; set; }

        [DataMember]
        public bool ReturnProperties { get; set; }

        [DataMember]
        public List<ApiKeyset> Keysets { get; private set; }
    }

    [DataContract]
    public class ReadKeysetsCountContent : ApiTransferObject
    {
        public ReadKeysetsCountContent()
        {
            Filters = new List<KeysetFilter>();
        }

        [DataMember]
        public List<KeysetFilter> Filters { get; private set; }

        [DataMember]
        public int Count { get; set; }
    }

    [DataContract]
    public class CreateSureKeyContent : ApiTransferObject
    {
        public CreateSureKeyContent()
        {
            Properties = new List<ApiSureKeyProperty>();
        }

        [DataMember]
        public int PKKeyset { get; set; }

        [DataMember]
        public string CustomerName { get; set; }

        [DataMember]
        public int ViolationLimit { get; set; }

        [DataMember]
        public DateTime? TrialExpires { get; set; }

        [DataMember]
        public List<ApiSureKeyProperty> Properties { get; private set; }

        [DataMember]
        public int PKSureKey { get; set; }
    }

    [DataContract]
    public class UpdateSureKeyContent : ApiTransferObject
    {
        [DataMember]
        public int PKSureKey { get; set; }

        [DataMember]
        public EnumSureKeyUpdateType UpdateType { get; set; }

        [DataMember]
        public object Value { get; set; }
    }

    [DataContract]
    public class UpdateSureKeyPropertyContent : ApiTransferObject
    {
        [DataMember]
        public int PKSureKey { get; set; }

        [DataMember]
        public int PKSureKeyProperty { get; set; }

        [DataMember]
        public int PKPropertyDefinition { get; set; }

        [DataMember]
        public string Value { get; set; }
    }

    [DataContract]
    public class ReadSureKeysContent : ApiTransferObject
    {
        public ReadSureKeysContent()
        {
            Filters = new List<SureKeyFilter>();
            Sorts = new List<SureKeySort>();
            SureKeys = new List<ApiSureKey>();
        }

        [DataMember]
        public List<SureKeyFilter> Filters { get; private set; }

        [DataMember]
        public List<SureKeySort> Sorts { get; private set; }

        [DataMember]
        public int Skip { get; set; }

        [DataMember]
        public int Limit { get; set; }

        [DataMember]
        public bool ReturnProperties { get; set; }

        [DataMember]
        public List<ApiSureKey> SureKeys { get; private set; }
    }

    [DataContract]
    public class ReadSureKeysCountContent : ApiTransferObject
    {
        public ReadSureKeysCountContent()
        {
            Filters = new List<SureKeyFilter>();
        }

        [DataMember]
        public List<SureKeyFilter> Filters { get; private set; }

        [DataMember]
        public int Count { get; set; }
    }
}
