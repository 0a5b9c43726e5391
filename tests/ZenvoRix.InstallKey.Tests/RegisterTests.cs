/*
 * Runs stubs/register.sh from the repository root on the built Register.exe. From the script's
 * output it checks that registry creation succeeded and that both library DLLs were found for
 * registration. It then checks that every listed value under the Settings key reads 0.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace ZenvoRix.InstallKey.Tests
{
    public class RegisterTests
    {
        [Fact]
        public void RegisterWritesTheSettingsAndAsksRegasmForBothDlls()
        {
            ProcessStartInfo start = new ProcessStartInfo("sh")
            {
                Arguments = "stubs/register.sh \"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Register.exe") + "\"",
                WorkingDirectory = Sample.RepositoryRoot,
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            string output;
            using (Process register = Process.Start(start))
            {
                // The output is read to its end before WaitForExit, so a full output pipe cannot
                // leave the child process waiting forever.
                output = register.StandardOutput.ReadToEnd();
                register.WaitForExit();
            }

            Assert.Contains("Registry Creation Successful", output);
            Assert.Matches(@"register \S+/ZenvoRix\.InstallKey\.Common\.dll \(found\)", output);
            Assert.Matches(@"register \S+/ZenvoRix\.InstallKey\.ClientSide\.dll \(found\)", output);
            using (RegistryKey settings = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\DallaFen\DallaFen\Settings"))
            {
                foreach (string name in new[] { "ConnectionNum", "ICSChecked", "Debug", "StartAtStartup", "StopOnClose", "Expired", "Licensed", "Trial", "NewInstall" })
                    Assert.Equal(0, settings.GetValue(name));
            }
        }
    }
}
