/*
 * Starts and stops Windows services by name through ServiceController. Each call waits up to the
 * given timeout for the target status and discards any exception, so callers get no signal of
 * failure.
 */
using System;
using System.ServiceProcess;

namespace VelmeNia
{
    class ServiceUtil
    {
        /// <summary>
        /// Выполняет запуск службы по ее имени
        /// </summary>
        /// <param name="serviceName">Имя службы</param>
        /// <param name="timeoutMilliseconds">Таймаут выполнения</param>
        /// <param name="args">Аргументы запуска</param>
        public static void StartService(string serviceName, int timeoutMilliseconds, string[] args)
        {
            // The ServiceController is disposed after the try/catch, whether or not the start
            // succeeded.
            using (var service = new ServiceController(serviceName))
            try
            {
                var timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);
                // A null args starts the service with no arguments; otherwise the array is passed
                // to the service's OnStart.
                if (args != null)
                {
                    service.Start(args);
                }
                else
                {
                    service.Start();
                }

                // WaitForStatus throws a timeout exception once the timeout passes, and the empty
                // catch below swallows it.
                service.WaitForStatus(ServiceControllerStatus.Running, timeout);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Останавливает службу по ее имени
        /// </summary>
        /// <param name="serviceName">Имя службы</param>
        /// <param name="timeoutMilliseconds">Таймаут выполнения</param>
        public static void StopService(string serviceName, int timeoutMilliseconds)
        {
            using (var service = new ServiceController(serviceName))
            try
            {
                var timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);
                service.Stop();
                service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
            }
            catch (Exception)
            {
            }

        }
    }

}
