/*
 * Request contents for the licensing API. Each derives from ApiTransferObject, so it carries the
 * sender's keyset login and countersign, and the create, update, read and count contents add their
 * own fields. Read contents take filters, sorts, a skip and a limit, and return rows, which
 * concrete read classes expose under a typed name. Count contents take only filters and return a
 * number instead of rows.
 */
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

    /// <summary>
    /// A read of one page of rows: the filters and sorts that select it, and the rows that come
    /// back.
    /// </summary>
    [DataContract]
    public abstract class ReadContent<TFilter, TSort, TRow> : ApiTransferObject
    {
        /// <summary>
        /// The lists are created here because their setters are private. DataContractSerializer
        /// does not run constructors when reading, so a deserialized object's lists come from the
        /// message.
        /// </summary>
        protected ReadContent()
        {
            Filters = new List<TFilter>();
            Sorts = new List<TSort>();
            Rows = new List<TRow>();
        }

        [DataMember]
        public List<TFilter> Filters { get; private set; }

        [DataMember]
        public List<TSort> Sorts { get; private set; }

        [DataMember]
        public int Skip { get; set; }

        [DataMember]
        public int Limit { get; set; }

        [DataMember]
        public bool ReturnProperties { get; set; }

        /// <summary>
        /// Protected, so each concrete read exposes the rows under its own name, such as Keysets.
        /// DataMember still makes the serializer write them as Rows.
        /// </summary>
        [DataMember]
        protected List<TRow> Rows { get; private set; }
    }

    /// <summary>
    /// A count of the rows that the filters select.
    /// </summary>
    [DataContract]
    public abstract class CountContent<TFilter> : ApiTransferObject
    {
        protected CountContent()
        {
            Filters = new List<TFilter>();
        }

        [DataMember]
        public List<TFilter> Filters { get; private set; }

        [DataMember]
        public int Count { get; set; }
    }

    [DataContract]
    public class ReadKeysetsContent : ReadContent<KeysetFilter, KeysetSort, ApiKeyset>
    {
        /// <summary>
        /// Gives the same list instance as Rows, so adding to Keysets fills the serialized rows.
        /// </summary>
        public List<ApiKeyset> Keysets
        {
            get { return Rows; }
        }
    }

    /// <summary>
    /// Adds nothing but fixes the filter type to KeysetFilter, so the request has a concrete type
    /// that can be built and serialized.
    /// </summary>
    [DataContract]
    public class ReadKeysetsCountContent : CountContent<KeysetFilter>
    {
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

        /// <summary>
        /// Nullable, so a key can be created without a trial expiry.
        /// </summary>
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

        /// <summary>
        /// Typed object, so one content shape can carry a value for any EnumSureKeyUpdateType.
        /// </summary>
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
    public class ReadSureKeysContent : ReadContent<SureKeyFilter, SureKeySort, ApiSureKey>
    {
        /// <summary>
        /// Gives the same list instance as Rows, as Keysets does.
        /// </summary>
        public List<ApiSureKey> SureKeys
        {
            get { return Rows; }
        }
    }

    [DataContract]
    public class ReadSureKeysCountContent : CountContent<SureKeyFilter>
    {
    }
}
