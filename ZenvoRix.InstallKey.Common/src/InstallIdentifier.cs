using System.Runtime.Serialization;

namespace ZenvoRix.InstallKey.Common
{
    /// <summary>
    /// One fact that identifies an installation, such as a MAC address. The value is kept only
    /// as its hash.
    /// </summary>
    [DataContract]
    public class InstallIdentifier
    {
        public InstallIdentifier(string identifierType, string value)
        {
            IdentifierType = identifierType;
            HashedValue = new Hasher(EnumHashSize.HashSize256).ComputeHash(value);
        }

        [DataMember]
        public string IdentifierType { get; private set; }

        [DataMember]
        public string HashedValue { get; private set; }
    }
}
