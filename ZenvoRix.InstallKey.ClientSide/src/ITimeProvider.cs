using System;

namespace ZenvoRix.InstallKey.ClientSide
{
    /// <summary>
    /// The source of the current UTC time that trial expiry is judged by.
    /// </summary>
    public interface ITimeProvider
    {
        DateTime GetUtcTime();
    }
}
