using System;
using System.Runtime.Serialization;

namespace ZenvoRix.InstallKey.Common
{
    /// <summary>
    /// One named request to the licensing web service; the content is a transfer object
    /// serialized with the API key.
    /// </summary>
    [DataContract]
    public class ApiProcessorRequest
    {
        [DataMember]
        public string RequestName { get; set; }

        [DataMember]
        public string RequestContent { get; set; }

        [DataMember]
        public Version RequestVersion { get; set; }
    }
}
