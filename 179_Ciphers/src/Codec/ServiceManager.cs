using System;
using System.Configuration.Install;
using System.Reflection;
using System.ServiceProcess;
using Microsoft.Win32;

namespace Codec {
    /// <summary>
    /// Controls a single Windows service. Each public method builds its own ServiceController, so
    /// no handle outlives a call.
    /// </summary>
    internal sealed class ServiceManager {
        private static bool installBeforeStart;
        /// <summary>
        /// Starts the service only if it is Stopped, so a service that is starting, pausing or
        /// already running is left as it is.
        /// </summary>
        public static void EnsureServiceRunning() {
            // The static constructor sets this flag, so every start from Stopped runs the install step first.
            if (installBeforeStart && GetServiceStatus() == ServiceControllerStatus.Stopped) {
                InstallService();
            }
            ServiceController controller = new ServiceController(StringResolver.Decode(2, typeof(ConfigEntryType), 2007796681, null));
            if (ClientBase.GetServiceStatus<ServiceController>(controller as ServiceController, 318, 'ą') == ServiceControllerStatus.Stopped) {
                ClientBase.StartService<ServiceController>(controller, 416, 457);
                // WaitForStatus throws System.ServiceProcess.TimeoutException if the service is
                // not Running within 40 seconds.
                controller.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(40));
            }
        }
        /// <summary>
        /// Returns the registry path without surrounding double quotes. Returns null when the key
        /// or the value is missing.
        /// </summary>
        public static string ReadImagePath() {
            string imagePath = null;
            object serviceKey = PrimeSieve.OpenSubKey<string, RegistryKey>(Microsoft.Win32.Registry.LocalMachine, ConstantLookup.Decode(6, 824807712, 8), 'ƨ', 400);
            if (serviceKey as RegistryKey != null) {
                imagePath = DirectoryResolver.ReadValue<string, RegistryKey>(serviceKey as RegistryKey, StringResolver.Decode(3, typeof(PathDialog), 2007796587, null), '¦', '¯') as string;
                EncodedTextValue.CloseKey<RegistryKey>((RegistryKey)serviceKey, 'ɚ', 522);
            }
            if (imagePath != null) {
                // Trim strips every leading and trailing double quote, so a quoted path containing
                // spaces comes back bare.
                imagePath = imagePath.Trim(new char[] { '"' });
            }
            return imagePath;
        }
        public static void EnsureServiceStopped() {
            ServiceController controller = new ServiceController(StringResolver.Decode(6, typeof(IEntrySelector), 2007796685, null));
            if (ClientBase.GetServiceStatus<ServiceController>(controller, 863, '\u0364') == ServiceControllerStatus.Running) {
                CryptoUtilities.StopService<ServiceController>(controller, 395, 418);
                // Allows only 5 seconds to stop, against 40 to start. A timeout throws instead of
                // returning.
                controller.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(5));
            }
        }
        /// <summary>
        /// Any failure, such as the service not being installed, is reported as Stopped. Callers
        /// cannot tell "absent" apart from "stopped".
        /// </summary>
        public static ServiceControllerStatus GetServiceStatus() {
            try {
                ServiceController controller = new ServiceController(StringResolver.Decode(8, typeof(NumericEditor), 2007796675, null));
                return ClientBase.GetServiceStatus<ServiceController>(controller, 692, 'ʏ');
            } catch {
                return ServiceControllerStatus.Stopped;
            }
        }
        public static void InstallService() {
            ServiceController controller = new ServiceController(StringResolver.Decode(5, typeof(PathHelper.Segment), 2007796686, null));
            try {
                ServiceNameReader.GetServiceName<ServiceController>(controller, 310, 269);
                // Installs only when the service has no dependents. The uninstall step stops the
                // service first.
                if (ServiceProbe.GetDependentServices<ServiceController>(controller as ServiceController, '\u0326', '\u0316').Length == 0) {
                    BuildInstallArguments();
                    string[] arguments = new string[2];
                    arguments[0] = ErrorFormatter.Decode(3, 1143084550, null, 0);
                    arguments[1] = ChunkSerializer.GetAssemblyName<Assembly>(FrameWriter.GetAssembly<Type>(typeof(DirectoryAclService), '\u032D', 858), 702, 'ʭ');
                    ManagedInstallerClass.InstallHelper(arguments);
                }
            } catch (Exception) {
                string[] arguments = new string[2];
                arguments[0] = ErrorFormatter.Decode(6, 1143084545, null, 7);
                arguments[1] = typeof(DirectoryAclService).Assembly.FullName;
                ManagedInstallerClass.InstallHelper(arguments);
            }
        }
        /// <summary>
        /// Errors are logged and swallowed, so InstallService continues even if this step fails.
        /// </summary>
        public static void BuildInstallArguments() {
            try {
                EnsureServiceStopped();
                string[] arguments = new string[3];
                arguments[0] = ErrorFormatter.Decode(11, 1143084791, null, 1);
                arguments[1] = ErrorFormatter.Decode(2, 1143084550, null, 0);
                arguments[2] = ChunkSerializer.GetAssemblyName<Assembly>(FrameWriter.GetAssembly<Type>(typeof(DirectoryAclService), 'Ĥ', 339), 106, 'y');
                ManagedInstallerClass.InstallHelper(arguments);
            } catch (Exception e) {
                kwo170F.Qog.b(NodeWriter.DecryptString(typeof(Hash224BlockVariant), 4, 2032561045, '¶'), (object)e);
            }
        }
        static ServiceManager() {
            PacketCodec.RegisterResourceResolver();
            installBeforeStart = true;
        }
    }
}
