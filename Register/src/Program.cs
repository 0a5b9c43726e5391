/*
 * Prepares a machine for a set of COM-visible libraries by writing default settings to the local
 * machine registry and then running regasm on assemblies in the program's own folder. Main first
 * calls the registry setup and ignores its result, then reuses one Process object, rewriting its
 * StartInfo before each launch. Only the unregister run is awaited. The other runs start without
 * waiting.
 */
using System;
using System.Reflection;
using System.IO;
using System.Diagnostics;
using System.Security.AccessControl;
using System.Security.Principal;
using Microsoft.Win32;

namespace Register
{
    class Program
    {
        static void Main(string[] args)
        {
            //
            // Initial Registry Keys
            //
            CreateInitialRegistryKeys();

            //
            // Register COM DLLs
            //
            Assembly assembly = Assembly.GetEntryAssembly();
            // The DLLs are expected in the same directory as the running executable.
            string assemblyPath = Path.GetDirectoryName(assembly.Location);

            string arguments;
            Process process = new Process();
            // Shell execution is turned off so the regasm path is started directly.
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.FileName = "C:\\Windows\\Microsoft.NET\\Framework\\v2.0.50727\\regasm";
            // Registers the library for COM, exports a type library beside it, and records the
            // file path with /codebase.
            arguments = "\"" +
                assemblyPath +
                "\\ZenvoRix.InstallKey.Common.dll \"  /tlb:";
            arguments +=
            "\"" + assemblyPath + "\\ZenvoRix.InstallKey.Common.tlb\" /codebase";
            process.StartInfo.Arguments = arguments;
            process.Start();

            process.StartInfo.FileName = "C:\\Windows\\Microsoft.NET\\Framework\\v2.0.50727\\regasm";
            arguments = "\"" +
                assemblyPath + 
                "\\ZenvoRix.InstallKey.ClientSide.dll \" /tlb:";
            arguments +=
            "\"" + assemblyPath + "\\ZenvoRix.InstallKey.ClientSide.tlb\" /codebase";
            process.StartInfo.Arguments = arguments;
            process.Start();

          process.StartInfo.FileName = "C:\\Windows\\Microsoft.NET\\Framework\\v2.0.50727\\regasm";
            arguments = " /u \"" + assemblyPath + "\\UtilityLib.dll \"";
            process.StartInfo.Arguments = arguments;
            process.Start();
            // Waiting here makes the unregister finish before the same library is registered again
            // below.
            process.WaitForExit();

          process.StartInfo.FileName = "C:\\Windows\\Microsoft.NET\\Framework\\v2.0.50727\\regasm";
            arguments = "\"" + assemblyPath + "\\UtilityLib.dll \"   /tlb:";
		arguments = arguments + "\"" + assemblyPath + "\\UtilityLib.tlb\"    /codebase";
            process.StartInfo.Arguments = arguments;
            process.Start();


	}

        /// <summary>
        /// Returns true only when the settings key was opened or created and all default values
        /// were written.
        /// </summary>
        private static bool CreateInitialRegistryKeys()
        {
            bool isSuccess = false;
            RegistryKey regKey = Registry.LocalMachine;

            string identity = "BUILTIN\\Users";
            RegistrySecurity security = new RegistrySecurity();

            // ContainerInherit lets subkeys created under this key inherit full control for the
            // local Users group.
            RegistryAccessRule rule = new RegistryAccessRule(identity, RegistryRights.FullControl, InheritanceFlags.ContainerInherit, PropagationFlags.None, AccessControlType.Allow);
            security.AddAccessRule(rule);

            RegistryKey k1 = regKey.CreateSubKey("SOFTWARE\\DallaFen\\DallaFen\\Settings", RegistryKeyPermissionCheck.ReadWriteSubTree, security);

            if (k1 != null)
            {
                // Integer values are stored as DWORDs, and every run resets these flags to zero,
                // overwriting existing values.
                k1.SetValue("ConnectionNum", 0);
                k1.SetValue("ICSChecked", 0);
                k1.SetValue("Debug", 0);
                k1.SetValue("StartAtStartup", 0);
                k1.SetValue("StopOnClose", 0);
                k1.SetValue("Expired", 0);
                k1.SetValue("Licensed", 0);
                k1.SetValue("Trial", 0);
                k1.SetValue("NewInstall", 0);

                isSuccess = true;

                Console.WriteLine("Registry Creation Successful");
            }
            else
            {
                Console.WriteLine("Registry Creation NOT Successful!!!!");

            }

            return isSuccess;

        }

    }
}
