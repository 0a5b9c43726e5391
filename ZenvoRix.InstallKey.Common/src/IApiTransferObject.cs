namespace ZenvoRix.InstallKey.Common
{
    /// <summary>
    /// Content of an API request: who sends it (the login in Keyset) and the countersign that
    /// proves it.
    /// </summary>
    public interface IApiTransferObject
    {
        string Keyset { get; set; }
        string Countersign { get; set; }
    }
}
