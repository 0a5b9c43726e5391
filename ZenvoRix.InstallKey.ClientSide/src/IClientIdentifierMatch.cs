using System.Collections.Generic;
using ZenvoRix.InstallKey.Common;

namespace ZenvoRix.InstallKey.ClientSide
{
    /// <summary>
    /// Decides whether the identifiers stored in a surety describe the installation found now.
    /// </summary>
    public interface IClientIdentifierMatch
    {
        bool IsMatch(List<InstallIdentifier> storedIdentifiers, List<InstallIdentifier> foundIdentifiers);
    }
}
