using System.Collections.Generic;
using ZenvoRix.InstallKey.Common;

namespace ZenvoRix.InstallKey.ClientSide
{
    /// <summary>
    /// Matches when at least MinCount stored identifiers, type and hashed value alike, are among
    /// the found ones, so a few hardware changes don't lose the licence.
    /// </summary>
    public class MinCountClientIdentifierMatch : IClientIdentifierMatch
    {
        private int _minCount;

        public MinCountClientIdentifierMatch(int minCount)
        {
            _minCount = minCount;
        }

        public bool IsMatch(List<InstallIdentifier> storedIdentifiers, List<InstallIdentifier> foundIdentifiers)
        {
            int count = 0;
            foreach (InstallIdentifier stored in storedIdentifiers)
            {
                if (foundIdentifiers.Exists(found => found.IdentifierType == stored.IdentifierType
                                                     && found.HashedValue == stored.HashedValue))
                    count++;
            }
            return count >= _minCount;
        }
    }
}
