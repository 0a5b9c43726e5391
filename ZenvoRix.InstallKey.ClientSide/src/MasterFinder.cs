/*
 * Runs each wrapped finder in list order and concatenates their identifiers into its own list;
 * duplicates across finders are kept.
 */
using System.Collections.Generic;

namespace ZenvoRix.InstallKey.ClientSide
{
    /// <summary>
    /// Runs every finder and gathers all their identifiers.
    /// </summary>
    public class MasterFinder : IdentifierFinder
    {
        private IList<IIdentifierFinder> _finders;

        public MasterFinder(IList<IIdentifierFinder> finders) : base()
        {
            _finders = finders;
        }

        public override void Find()
        {
            InstallIdentifiers.Clear();
            foreach (IIdentifierFinder finder in _finders)
            {
                finder.Find();
                // AddRange copies the entries, so the next Find's Clear on that finder leaves
                // these intact.
                InstallIdentifiers.AddRange(finder.InstallIdentifiers);
            }
        }
    }
}
