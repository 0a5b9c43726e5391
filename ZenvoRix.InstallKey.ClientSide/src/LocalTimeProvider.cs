using System;

namespace ZenvoRix.InstallKey.ClientSide
{
    /// <summary>
    /// Gives the local system clock's UTC time.
    /// </summary>
    public class LocalTimeProvider : ITimeProvider
    {
        public DateTime GetUtcTime()
        {
            return DateTime.UtcNow;
        }
    }
}
