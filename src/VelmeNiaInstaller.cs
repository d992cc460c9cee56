/*
 * Registers this executable as the SC_ServiceLauncher Windows service, running under LocalSystem
 * and starting automatically with a delayed start, when it is installed through installutil.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace VelmeNia
{
    [RunInstaller(true)]
    public class VelmeNiaInstaller : Installer
    {
        public VelmeNiaInstaller()
        {
            //Instantiate installers for process and services.
            var serviceProcessInstaller = new ServiceProcessInstaller
            {
                Account = ServiceAccount.LocalSystem
            };
            var serviceInstaller = new ServiceInstaller
            {
                Description = "Служба обновления компонентов SyreTo",
                ServiceName = "SC_ServiceLauncher",
                StartType = ServiceStartMode.Automatic,
                DelayedAutoStart = true
            };


            // This ServiceName must match the one set in SyreToClientServiceHost, so that the
            // installed service and the running ServiceBase agree.
            Installers.Add(serviceInstaller);
            Installers.Add(serviceProcessInstaller);
        }
    }
}
