/*
 * Command-line entry point that does one of three jobs: it installs or removes an assembly in the
 * global assembly cache, stops a Windows service, or rewrites ODBC data source registrations. Main
 * maps the first argument to a mode and the second to that mode's target, then calls one static
 * helper. The ODBC modes turn a /type value into a list of ODBCDSNTypes scopes and create one
 * ODBCRegistry per scope. Any exception from a helper is printed, and in the two assembly modes it
 * is also saved to a log file in the user's application data folder.
 */
using System;
using System.IO;
using System.ServiceProcess;
using System.EnterpriseServices;
using System.EnterpriseServices.Internal;
using OdbcCoreInternal;

namespace EvdeFen
{
    public class Program
    {
        public static void PrintUsage()
        {
            Console.WriteLine("usage: ODBCUtils.exe /g <assemblyFile>");
            Console.WriteLine("       ODBCUtils.exe /gu <assemblyFile>");
            Console.WriteLine("       ODBCUtils.exe /stop-service <serviceName>");
            Console.WriteLine("       ODBCUtils.exe /upgrade \"<old driver>\" \"<new driver>\" [/type all|user|system]");
            Console.WriteLine("       ODBCUtils.exe /removedsn \"<driver name>\" [/type all|user|system]");
        }

        public static void Main(String[] args)
        {
            // Every mode needs a target in args[1], so fewer than two arguments only prints usage.
            if (args.Length < 2)
            {
                PrintUsage();
                return;
            }

            bool deployToGACAssemblyOnly = false;
            bool stopService = false;
            bool upgrade = false;
            bool removeDSN = false;

            string assemblyFile = null;
            string serviceName = null;
            string oldDriver = null;
            string newDriver = null;
            string driver = null;
            // This is the scope used when no /type pair follows; Upgrade and RemoveDSN both
            // understand all, user and system.
            string dsnType = "all";

            // Mode flags are matched exactly and case-sensitively. /g sets no flag and reaches the
            // install branch below because neither the GAC-only flag nor the stop flag is set.
            if (args[0] == "/g")
            {
                assemblyFile = args[1];
            }
            else if (args[0] == "/gu")
            {
                deployToGACAssemblyOnly = true;
                assemblyFile = args[1];
            }
            else if (args[0] == "/stop-service")
            {
                stopService = true;
                serviceName = args[1];
            }
            else if (args[0] == "/upgrade")
            {
                upgrade = true;
                oldDriver = args[1];
                // Without a third argument newDriver stays null, and Upgrade then only prints a
                // message asking for the driver names.
                newDriver = args.Length > 2 ? args[2] : null;
                // The optional pair must come right after the new driver. For /upgrade "A" "B"
                // /type user, args.Length is 5 and args[3] is /type, so dsnType becomes user. Only
                // the flag is lowercased here, not its value.
                if (args.Length > 4 && "/type".Equals(args[3].ToLower()))
                {
                    dsnType = args[4];
                }
            }
            else if (args[0] == "/removedsn")
            {
                removeDSN = true;
                driver = args[1];
                // Here the pair comes right after the single driver name. For /removedsn "A" /type
                // system, args.Length is 4, so args[2] is checked and args[3] is taken as the
                // value.
                if (args.Length > 3 && "/type".Equals(args[2].ToLower()))
                {
                    dsnType = args[3];
                }
            }

            try
            {
                // The ODBC modes are tested first; the three remaining branches are told apart
                // only by the GAC-only and stop-service flags.
                if (upgrade)
                {
                    Upgrade(oldDriver, newDriver, dsnType);
                }
                else if (removeDSN)
                {
                    RemoveDSN(driver, dsnType);
                }
                else if (!deployToGACAssemblyOnly && !stopService)
                {
                    InstallToGac(assemblyFile);
                }
                else if (deployToGACAssemblyOnly && !stopService)
                {
                    RemoveFromGac(assemblyFile);
                }
                else
                {
                    StopService(serviceName);
                }
            }
            catch (System.Exception ex)
            {
                Console.WriteLine(ex);

                // Only /g and /gu set assemblyFile, so only GAC failures are written to the log
                // file.
                if (assemblyFile != null)
                    WriteToFile(ex, assemblyFile);
            }
        }

        /// <summary>
        /// Only a running service is stopped. WaitForStatus throws a timeout exception if the
        /// service has not reached Stopped within five seconds, and Main then prints it.
        /// </summary>
        static private void StopService(string serviceName)
        {
            ServiceController sc = new ServiceController(serviceName);
            if (sc.Status == ServiceControllerStatus.Running)
            {
                sc.Stop();
                sc.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(5));
            }
        }

        static private void InstallToGac(string assemblyFile)
        {
            System.EnterpriseServices.Internal.Publish gac = new System.EnterpriseServices.Internal.Publish();
            gac.GacInstall(assemblyFile);
            Console.WriteLine("Assembly registered successfully in the GAC.");
        }

        static private void RemoveFromGac(string assemblyFile)
        {
            Publish gac = new Publish();
            gac.GacRemove(assemblyFile);
            Console.WriteLine("Assembly removed successfully from the GAC.");
        }

        /// <summary>
        /// File.WriteAllText replaces any earlier log, so the file holds only the latest failure.
        /// Any error while logging is swallowed, and the exception has already been printed by
        /// Main.
        /// </summary>
        static private void WriteToFile(System.Exception ex, string assemblyFile)
        {
            try
            {
                string exText = "Exception while deploying to the GAC:\r\n";
                exText += "Assembly file was: " + assemblyFile + "\r\n";
                exText += "Exception was:\r\n";
                exText += ex.ToString();
                string tempPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                tempPath = Path.Combine(tempPath, "EvdeFen_deploy.log");
                File.WriteAllText(tempPath, exText);
            }
            catch
            {
            }
        }

        private static void Upgrade(string oldDriver, string newDriver, string dsnType)
        {
            if (!string.IsNullOrEmpty(oldDriver) && !string.IsNullOrEmpty(newDriver))
            {
                // Lowercasing lets /type System work. A value other than all, system or user
                // leaves types empty, so no scope is touched.
                dsnType = dsnType.ToLower();
                ODBCDSNTypes[] types = new ODBCDSNTypes[] {};
                if ("all".Equals(dsnType))
                {
                    // For all, the machine scopes are processed before the user scopes.
                    types = new ODBCDSNTypes[] { ODBCDSNTypes.LocalMachine32, ODBCDSNTypes.LocalMachine64,
                        ODBCDSNTypes.User32, ODBCDSNTypes.User64
                    };
                }
                else if ("system".Equals(dsnType))
                {
                    types = new ODBCDSNTypes[] { ODBCDSNTypes.LocalMachine32, ODBCDSNTypes.LocalMachine64 };
                }
                else if ("user".Equals(dsnType))
                {
                    types = new ODBCDSNTypes[] { ODBCDSNTypes.User32, ODBCDSNTypes.User64 };
                }
                // User32 and User64 open the same HKEY_CURRENT_USER key, but they look up the new
                // driver's file in different driver lists. Once one pass has rewritten a DSN, the
                // other pass no longer lists that DSN under the old driver.
                foreach (var type in types)
                {
                    var registry = new ODBCRegistry(type);
                    string[] dsns = registry.UpgradeDSN(oldDriver, newDriver);
                    foreach (string dsn in dsns)
                    {
                        Console.WriteLine("The Driver of DSN '" + dsn + "' is upgrated to '" + newDriver + "'.");
                    }
                }
                Console.WriteLine("Upgrade successfully.");
            }
            else
            {
                Console.WriteLine("Please specify the driver names.");
            }
        }

        private static void RemoveDSN(string driver, string dsnType)
        {
            if (!string.IsNullOrEmpty(driver))
            {
                // The default is all four scopes. Unlike Upgrade, any value other than system or
                // user keeps all four, and the comparison ignores case.
                var types = new ODBCDSNTypes[] {
                    ODBCDSNTypes.User32, ODBCDSNTypes.User64,
                    ODBCDSNTypes.LocalMachine32, ODBCDSNTypes.LocalMachine64
                };
                if ("system".Equals(dsnType, StringComparison.InvariantCultureIgnoreCase))
                {
                    types = new ODBCDSNTypes[] { ODBCDSNTypes.LocalMachine32, ODBCDSNTypes.LocalMachine64 };
                }
                else if ("user".Equals(dsnType, StringComparison.InvariantCultureIgnoreCase))
                {
                    types = new ODBCDSNTypes[] { ODBCDSNTypes.User32, ODBCDSNTypes.User64 };
                }
                foreach (var type in types)
                {
                    var registry = new ODBCRegistry(type);
                    // ListDSNs returns an empty array when a scope's key cannot be read, so that
                    // scope is skipped. For the user scopes, the second pass finds nothing the
                    // first pass has already deleted.
                    string[] dsns = registry.ListDSNs(driver);
                    if (dsns != null)
                    {
                        foreach (string dsn in dsns)
                        {
                            // This removes both the data-source entry and the DSN's settings key.
                            registry.DeleteDSN(dsn);
                        }
                    }
                }
            }
        }
    }
}
