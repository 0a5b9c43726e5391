/*
 * Filter and sort descriptions for read and count requests. A filter names a field from an enum, a
 * comparison and a value, and a sort names a field and a direction. The generic bases are closed
 * over the keyset and sure key field enums, so each entity gets its own filter and sort type.
 */
using System.Runtime.Serialization;

namespace ZenvoRix.InstallKey.Common
{
    /// <summary>
    /// Selects the rows whose field compares with the value as the filter type says.
    /// </summary>
    [DataContract]
    public abstract class ApiFilter<TField>
    {
        /// <summary>
        /// Only derived filters call this, and each sets all three parts together.
        /// </summary>
        protected ApiFilter(TField filterOn, EnumServerFilterType filterType, object filterValue)
        {
            FilterOn = filterOn;
            FilterType = filterType;
            FilterValue = filterValue;
        }

        [DataMember]
        public TField FilterOn { get; set; }

        [DataMember]
        public EnumServerFilterType FilterType { get; set; }

        /// <summary>
        /// Typed object, so one filter shape can carry any field's value, whether a numeric key or
        /// text.
        /// </summary>
        [DataMember]
        public object FilterValue { get; set; }
    }

    [DataContract]
    public class KeysetFilter : ApiFilter<EnumServerKeysetField>
    {
        public KeysetFilter(EnumServerKeysetField filterOn, EnumServerFilterType filterType, object filterValue)
            : base(filterOn, filterType, filterValue)
        {
        }
    }

    [DataContract]
    public class SureKeyFilter : ApiFilter<EnumServerSureKeyField>
    {
        public SureKeyFilter(EnumServerSureKeyField filterOn, EnumServerFilterType filterType, object filterValue)
            : base(filterOn, filterType, filterValue)
        {
        }
    }

    /// <summary>
    /// Orders the rows by the field.
    /// </summary>
    [DataContract]
    public abstract class ApiSort<TField>
    {
        [DataMember]
        public TField SortOn { get; set; }

        /// <summary>
        /// False sorts ascending.
        /// </summary>
        [DataMember]
        public bool Descending { get; set; }
    }

    [DataContract]
    public class KeysetSort : ApiSort<EnumServerKeysetField>
    {
    }

    [DataContract]
    public class SureKeySort : ApiSort<EnumServerSureKeyField>
    {
    }
}
