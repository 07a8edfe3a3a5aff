/*
 * Entry point that exits unless PROCESSOR_ARCHITECTURE names a 64-bit architecture. It then
 * installs the certificate callback and hands UpdaterService to the service control manager.
 */
using System;
using System.ServiceProcess;

namespace UpdateSvc
{
    static class Program
    {
        static void Main()
        {
            // "AMD64" passes, while "x86" or an unset variable logs an error and exits.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE")) || !Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE").Contains("64"))
            {
                var logger = new Logger("JALRETOR Autoupdater", true);
                logger.Error("Auto-updater not supported on 32-bit Windows.");
                return;
            }
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] { new UpdaterService() };
            // Set before the service runs, so every HTTPS download made through the process-wide
            // certificate check uses this callback.
            BypassSecurityCheck.Execute();
            ServiceBase.Run(ServicesToRun);
        }
    }
}
