using System.Collections.Generic;
using ZenvoRix.InstallKey.Common;

namespace ZenvoRix.InstallKey.ClientSide
{
    /// <summary>
    /// Gathers identifiers of this installation; Find fills InstallIdentifiers anew.
    /// </summary>
    public interface IIdentifierFinder
    {
        void Find();
        List<InstallIdentifier> InstallIdentifiers { get; }
    }
}
