/*
 * Runs Mono's installutil on VelmeNia.exe from the folder the assembly was loaded from. It expects
 * exit code 0 and OnCommitted in the output, which shows the installer ran through its commit
 * step.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace VelmeNia.Tests
{
    public class VelmeNiaInstallerTests
    {
        [Fact]
        public void InstallutilRunsTheInstaller()
        {
            var installutil = Process.Start(new ProcessStartInfo("mono", "/usr/lib/mono/4.5/installutil.exe VelmeNia.exe")
            {
                WorkingDirectory = Path.GetDirectoryName(typeof(VelmeNiaInstaller).Assembly.Location),
                RedirectStandardOutput = true,
                UseShellExecute = false
            });
            var output = installutil.StandardOutput.ReadToEnd();
            installutil.WaitForExit();

            Assert.Equal(0, installutil.ExitCode);
            Assert.Contains("OnCommitted", output);
        }
    }
}
