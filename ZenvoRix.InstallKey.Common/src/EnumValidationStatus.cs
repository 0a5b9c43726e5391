namespace ZenvoRix.InstallKey.Common
{
    /// <summary>
    /// The licence server's verdict on a surety. InvalidOrUnprovenSurety comes first so that a
    /// surety nobody has validated never defaults to Success.
    /// </summary>
    public enum EnumValidationStatus
    {
        InvalidOrUnprovenSurety,
        Success
    }
}
