using ZenvoRix.InstallKey.Common;

namespace ZenvoRix.InstallKey.ClientSide
{
    /// <summary>
    /// Identifies an installation by the machine's processor ID, read through WMI.
    /// </summary>
    internal class ProcessorFinder : IdentifierFinder
    {
        private string _processorIdQuery =
        @"SELECT ProcessorId FROM Win32_Processor WHERE ProcessorId IS NOT NULL";

        public override void Find()
        {
            InstallIdentifiers.Clear();
            foreach (string value in GetWMIValues(_processorIdQuery))
                InstallIdentifiers.Add(new InstallIdentifier("ProcessorId", value));
        }
    }
}
