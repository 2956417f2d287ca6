/*
 * Installs an assembly into the GAC, removes one from it, or stops a Windows service, chosen by
 * the first argument with the second as its target. Main reads the flag into local variables and
 * calls one helper. On any exception it prints the error, and in the GAC modes it also writes the
 * error to a log file in the user's application data folder.
 */
using System;
using System.ServiceProcess;
using System.EnterpriseServices;
using System.EnterpriseServices.Internal;

namespace EvdeFen
{
	public class Program
	{
		public static void PrintUsage()
		{
			System.Console.WriteLine("usage: DesignDeploy.exe /g <assemblyFile>");
			System.Console.WriteLine("       DesignDeploy.exe /gu <assemblyFile>");
			System.Console.WriteLine("       DesignDeploy.exe /stop-service <serviceName>");
		}

		public static void Main(string[] args)
		{
			// Only the first two arguments are read; any further ones are ignored.
			if (args.Length < 2)
				PrintUsage();
			else
			{
				bool remove = false;
				bool stopService = false;
				string assemblyFile = null;
				string serviceName = null;

				if (args[0] == "/g")
					assemblyFile = args[1];
				else if (args[0] == "/gu")
				{
					remove = true;
					assemblyFile = args[1];
				}
				else if (args[0] == "/stop-service")
				{
					stopService = true;
					serviceName = args[1];
				}

				try
				{
					// Neither flag set means install, remove alone means uninstall, and
					// stopService means stop the service.
					if (!remove && !stopService)
						InstallToGac(assemblyFile);
					else if (remove && !stopService)
						RemoveFromGac(assemblyFile);
					else
						StopService(serviceName);
				}
				catch (Exception ex)
				{
					System.Console.WriteLine(ex);

					// Only the GAC modes set assemblyFile, so a failure while stopping a service
					// is printed but not written to the file.
					if(assemblyFile != null)
						WriteToFile(ex, assemblyFile);
				}
			}
		}

		private static void StopService(string serviceName)
		{
			ServiceController service = new ServiceController(serviceName);
			// A service in any other state, such as already stopped or pending, is left as it is.
			if (service.Status == ServiceControllerStatus.Running)
			{
				service.Stop();
				// WaitForStatus throws a timeout exception if the service has not stopped within
				// five seconds, and Main's catch block reports it.
				service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(5));
			}
		}

		private static void InstallToGac(string assemblyFile)
		{
			Publish p = new Publish();
			p.GacInstall(assemblyFile);
			System.Console.WriteLine("Assembly registered successfully in the GAC.");
		}

		private static void RemoveFromGac(string assemblyFile)
		{
			Publish p = new Publish();
			p.GacRemove(assemblyFile);
			System.Console.WriteLine("Assembly removed successfully from the GAC.");
		}

		private static void WriteToFile(Exception ex, string assemblyFile)
		{
			// Errors while logging are swallowed so they don't escape from Main's catch block.
			try
			{
				string msg = "Exception while deploying to the GAC:\r\n";
				msg += "Assembly file was: " + assemblyFile + "\r\n";
				msg += "Exception was:\r\n";
				msg += ex.ToString();

				string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
				folder = System.IO.Path.Combine(folder, "EvdeFen_deploy.log");
				// WriteAllText replaces any earlier log, so only the latest failure is kept.
				System.IO.File.WriteAllText(folder, msg);
			}
			catch
			{
				// can't do much here
			}
		}
	}
}
