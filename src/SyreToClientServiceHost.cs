/*
 * Runs as the Windows service SC_ServiceLauncher and, when started without arguments, launches a
 * delayed background update through Updater. Its constructor hooks assembly resolution so that
 * referenced libraries not found on disk are loaded from GZip-compressed resources embedded in
 * this executable.
 */
using System;
using System.IO.Compression;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;

namespace VelmeNia
{
    public class SyreToClientServiceHost : ServiceBase
    {
        public SyreToClientServiceHost()
        {
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                var resName = "VelmeNia.lib_merge." + new AssemblyName(args.Name).Name + ".dll.compressed";
                var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resName);
                if (stream == null)
                {
                    return null;
                }

                var assemblyBytes = new byte[stream.Length];
                stream.Read(assemblyBytes, 0, assemblyBytes.Length);
                assemblyBytes = GetAssemblyByName(resName);
                return Assembly.Load(assemblyBytes);
            };
            this.ServiceName = "SC_ServiceLauncher";
        }

        public static byte[] GetAssemblyByName(string name)
        {
            var assembly = Assembly.GetExecutingAssembly();

            var resourceStream = assembly.GetManifestResourceStream(name);
            if (resourceStream == null)
            {
                return null;
            }

            var resourceBytes = new byte[resourceStream.Length];
            resourceStream.Read(resourceBytes, 0, resourceBytes.Length);

            // The resources are stored compressed, so their bytes are unpacked by ConvertBytes
            // before Assembly.Load can use them.
            resourceBytes = Compress.Compressor.ConvertBytes(resourceBytes, CompressionMode.Decompress);
            return resourceBytes;
        }

        public static void Main(string[] args)
        {
            Run(new SyreToClientServiceHost());
        }

        protected override void OnStart(string[] args)
        {
            ServiceSettings.Init();
            // Starting with any argument skips the update; a plain automatic start has none.
            if (args.Length == 0)
            {
                RunUpdate();
            }
        }

        private void RunUpdate()
        {
            var task = new Task(() =>
            {
                // Waits 30 seconds before contacting the update server. The work runs on a
                // thread-pool task so that OnStart returns promptly.
                Thread.Sleep(30000);
                var updater = new Updater();
                updater.MakeUpdate();
            });
            task.Start();
        }

        protected override void OnStop()
        {

        }
    }
}
