/*
 * Enumerations shared by the API: result kinds, filter comparisons, the keyset and sure key fields
 * that filters and sorts use, and the kinds of sure key update.
 */
namespace ZenvoRix.InstallKey.Common
{
    public enum EnumApiResult
    {
        Success,
        Exception,
        Fault
    }

    public enum EnumServerFilterType
    {
        NOT_SET,
        EqualTo,
        NotEqualTo
    }

    public enum EnumServerKeysetField
    {
        PKKeyset,
        Name
    }

    public enum EnumServerSureKeyField
    {
        PKSureKey,
        PKKeyset,
        CustomerName,
        SerialNumber
    }

    public enum EnumSureKeyUpdateType
    {
        IsRevoked,
        ViolationLimit,
        TrialExpires,
        CustomerName
    }
}
