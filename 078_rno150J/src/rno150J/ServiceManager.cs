namespace rno150J
{
    using System;
    using System.Diagnostics;
    using System.Reflection;
    using EvdeFen.ODBC.Remoting;

    /// <summary>
    /// Installs and removes the remoting Windows service through the service control manager (sc.exe).
    /// </summary>
    internal static class ServiceManager
    {
        /// <summary>
        /// Removes the service.
        /// </summary>
        public static void H()
        {
            Run("delete \"" + ODBCRemotingConfig.REMOTING_SERVICE_NAME + "\"");
        }

        /// <summary>
        /// Installs the service to start this program with the given arguments.
        /// </summary>
        public static void H(string[] args)
        {
            string binPath = "\\\"" + Assembly.GetEntryAssembly().Location + "\\\" " + string.Join(" ", args);
            Run("create \"" + ODBCRemotingConfig.REMOTING_SERVICE_NAME + "\" binPath= \"" + binPath + "\" start= auto");
        }

        private static void Run(string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo("sc.exe", arguments);
            info.UseShellExecute = false;
            using (Process process = Process.Start(info))
            {
                process.WaitForExit();
            }
        }
    }
}
