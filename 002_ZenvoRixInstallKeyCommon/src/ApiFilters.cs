using System.Runtime.Serialization;

namespace ZenvoRix.InstallKey.Common
{
    /// <summary>
    /// Selects keysets whose field compares with the value as the filter type says.
    /// </summary>
    [DataContract]
    public class KeysetFilter
    {
        public KeysetFilter(EnumServerKeysetField filterOn, EnumServerFilterType filterType, object filterValue)
        {
            FilterOn = filterOn;
            FilterType = filterType;
            FilterValue = filterValue;
        }

        [DataMember]
        public EnumServerKeysetField FilterOn { get; set; }

        [DataMember]
        public EnumServerFilterType FilterType { get; set; }

        [DataMember]
        public object FilterValue { get; set; }
    }

    /// <summary>
    /// Selects licence keys whose field compares with the value as the filter type says.
    /// </summary>
    [DataContract]
    public class SureKeyFilter
    {
        public SureKeyFilter(EnumServerSureKeyField filterOn, EnumServerFilterType filterType, object filterValue)
        {
            FilterOn = filterOn;
            FilterType = filterType;
            FilterValue = filterValue;
        }

        [DataMember]
        public EnumServerSureKeyField FilterOn { get; set; }

        [DataMember]
        public EnumServerFilterType FilterType { get; set; }

        [DataMember]
        public object FilterValue { get; set; }
    }

    [DataContract]
    public class KeysetSort
    {
        [DataMember]
        public EnumServerKeysetField SortOn { get; set; }

        [DataMember]
        public bool Descending { get; set; }
    }

    [DataContract]
    public class SureKeySort
    {
        [DataMember]
        public EnumServerSureKeyField SortOn { get; set; }

        [DataMember]
        public bool Descending { get; set; }
    }
}
