/*
 * Collects the BIOS version strings that WMI reports and stores them as install identifiers,
 * replacing any identifiers held before.
 */
using System;
using System.Collections.Generic;
using ZenvoRix.InstallKey.Common;

namespace ZenvoRix.InstallKey.ClientSide
{
    internal class BiosFinder : IdentifierFinder
  {
      private string _biosVersionQuery = 
      @"SELECT Version FROM Win32_BIOS WHERE Version IS NOT NULL";

      public BiosFinder() : base() 
      {
      }

      public override void Find()
      {
        List<string> i = GetWMIValues(_biosVersionQuery);

        // The list is cleared only after the query returns, then one identifier named BIOSVersion
        // is added per non-null value.
        InstallIdentifiers.Clear();

        InstallIdentifier ii;
        foreach (string tmp in i)
        {
            ii = new InstallIdentifier("BIOSVersion", tmp);
            InstallIdentifiers.Add(ii);
        }
      }
  }
}
