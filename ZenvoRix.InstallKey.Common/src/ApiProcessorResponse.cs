using System.Runtime.Serialization;

namespace ZenvoRix.InstallKey.Common
{
    /// <summary>
    /// The licensing web service's answer to one request. ResponseResult holds an EnumApiResult
    /// name; with Fault, ResponseContent holds the server's reason.
    /// </summary>
    [DataContract]
    public class ApiProcessorResponse
    {
        [DataMember]
        public string ResponseName { get; set; }

        [DataMember]
        public string ResponseResult { get; set; }

        [DataMember]
        public string ResponseContent { get; set; }
    }
}
