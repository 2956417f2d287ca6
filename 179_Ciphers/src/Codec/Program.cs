/*
 * Starts the program in one of several modes, chosen by whether it runs interactively. An
 * interactive first instance opens a windowed options form; later instances restart a service or
 * open a browser at an address built from settings. A non-interactive run hosts a Windows service,
 * gated by an administrator check and an operating-system version check. A named mutex, kept in a
 * static field and closed at the end of Main, decides which interactive instance is first. Trace
 * logging is rebuilt from application settings before the form or service runs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using kwo170F;
using ZalroRex;

namespace Codec {
	internal static class Program {
		/// <summary>
		/// Builds the launch address for a page: a prefix, a port, a separator and the page. Each
		/// port comes from a setting when one is present, otherwise from a fixed prefix plus the
		/// Block9 value.
		/// </summary>
		private static string GetServerType(string command_line) {
			XmlConfig cfg = new XmlConfig();
			string port;
			if (cfg.GetAppSetting(CollectionVisitor.DecodeString(1539191335, 12, 1, '7')) != null)
				port = cfg.GetAppSetting(CollectionVisitor.DecodeString(1539191333, 9, 3, '\u00B1'));
			else
			  port = string.Concat(StringResolver.Decode(2, typeof(PathHelper.ResourceLabelT), 2007796682, command_line), Block9.GetPort());
			string sslPort;
			if (cfg.GetAppSetting(ErrorFormatter.Decode(7, 1143084657, command_line, 6)) != null)
				sslPort = cfg.GetAppSetting(ErrorFormatter.Decode(7, 1143084657, null, 6));
			else
			  sslPort = string.Concat(StringResolver.Decode(1, typeof(CryptoStubs), 2007796681, null), Block9.GetSslPort());
			
			bool enableSSL = false;
			if (cfg.GetAppSetting(MelmeTro.core.ConfigSetting.Decode(1, 233230694, typeof(Sha512Hasher))) != null && cfg.GetAppSetting(MelmeTro.core.ConfigSetting.Decode(3, 233230692, typeof(RegexPattern))).ToLower() == ConstantLookup.Decode(4, 824807747, 7)) enableSSL = true;
			if (cfg.GetAppSetting(ErrorFormatter.Decode(14, 1143084665, null, 4)) != null && cfg.GetAppSetting(ErrorFormatter.Decode(7, 1143084668, null, 1)).ToLower() == ConstantLookup.Decode(2, 824807749, 27)) enableSSL = false;
			// A page with no extension, and without the checked ending, gets an ending appended
			// before it is placed into either address form.
			if (!Path.HasExtension(command_line) && !command_line.EndsWith(CollectionVisitor.DecodeString(1539191354, 3, 8, '\u0018')))
				command_line += CollectionVisitor.DecodeString(1539191354, 0, 8, 'Z');
			if (enableSSL)
				return string.Concat(StringResolver.Decode(5, typeof(StateBuffer), 2007796696, command_line), sslPort, CollectionVisitor.DecodeString(1539191354, 14, 8, '}'), command_line);
			return string.Concat(ErrorFormatter.Decode(6, 1143084643, command_line, 1), port, CollectionVisitor.DecodeString(1539191345, 5, 3, 'l'), command_line);
		}

		/// <summary>
		/// Outside service mode, every other process with the decoded name is killed and the form
		/// is opened in this process. In service mode, settings are imported only after the first
		/// matching service has stopped. Then the second matching service is started if it is
		/// stopped.
		/// </summary>
		private static void ManageChildren(string[] CommandLine)
		{
			Process[] processJava;
			int i;

			if (!ServiceConfigException.IsRunAsService(new XmlConfig()))
			{
				processJava = System.Diagnostics.Process.GetProcessesByName(BlockTransformer.DecodeString(208576883, null, 27, 6));
				for (i = 0; i <= processJava.Length - 1; i++)
				{
					// Comparing Ids keeps the loop from killing the current process, which shares
					// the name.
					if (processJava[i].Id != System.Diagnostics.Process.GetCurrentProcess().Id)
					{
						processJava[i].Kill();
					}
				}
				StartForm(CommandLine);
				return;
			}

			ServiceController[] scServices = ServiceController.GetServices();
			ServerOptionsForm consoleOptions = new ServerOptionsForm();

			for (i = 0; i <= scServices.Length - 1; i++)
			{
				if (scServices[i].ServiceName == StringResolver.Decode(3, typeof(Crc32), 2007796680, null))
				{
					if (scServices[i].Status != ServiceControllerStatus.Stopped)
					{
						ServiceController svcRSB = scServices[i];
						svcRSB.Stop();
						// WaitForStatus has no timeout here, so this call blocks until the service
						// reports Stopped.
						svcRSB.WaitForStatus(ServiceControllerStatus.Stopped);
					}
				}
			}
			consoleOptions.ImportSettings(CommandLine);
			for (i = 0; i <= scServices.Length - 1; i++)
			{
				if (scServices[i].ServiceName == StringResolver.Decode(5, typeof(TextConverter), 2007796686, null))
				{
					if (scServices[i].Status == ServiceControllerStatus.Stopped)
					{
						ServiceController svcRSB = scServices[i];
						svcRSB.Start();
						svcRSB.WaitForStatus(ServiceControllerStatus.Running);
					}
				}
			}
		}

		/// <summary>
		/// Created with initial ownership and held for the whole run; Main closes it only on exit.
		/// </summary>
		private static System.Threading.Mutex mutex;
		/// <summary>
		/// Set only by StartForm; LogException writes nothing until it holds a ServerOptionsForm,
		/// so earlier exceptions are only flushed.
		/// </summary>
		private static Form uh;

		[DllImport("kernel32.dll", EntryPoint = "FreeConsole")]
		public static extern bool FreeConsole();

		/// <summary>
		/// Main registers the resolver again, so both paths see it before any decoded string is
		/// used.
		/// </summary>
		static Program()
		{
			PacketCodec.RegisterResourceResolver();
		}

		public static void OnThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
		{
			LogException(e.Exception);
			Trace.Flush();
		}
		public static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			LogException((Exception)e.ExceptionObject);
			Trace.Flush();
		}

		public static void LogException(Exception e)
		{
			string name = AssemblyLoader.DecodeString(127055220, 6, null);
			if (uh != null && uh is ServerOptionsForm)
				Qog.e(name + CollectionVisitor.DecodeString(1539191328, 13, 3, '\u0081') + e.ToString());

		}
        
		#region Main
		[STAThread]
		public static void Main (string[] args)
		{
			PacketCodec.RegisterResourceResolver();
			OperatingSystem os = Environment.OSVersion;
			WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());

			// A non-interactive run is one started by the service control manager.
			if (Environment.UserInteractive)
			{
				if (TryAcquireMutex())
				{
					StartForm(args);
				}
				else if (args.Length == 1 && string.IsNullOrEmpty(args[0]) && Path.GetExtension(args[0]) == NodeWriter.DecryptString(typeof(MelmeTro.core.j2cs.JavaArrayList), 4, 2032560776, '4'))
				{
					if (ChainedWriter.CheckSshGateway(new XmlConfig()))
						MessageBox.Show(AssemblyLoader.DecodeSecondary('\u0094', 695922777, 4, 15));
					else
						ManageChildren(args);
				}
				else
				{
					// One flag consumes the next argument as the page, but only if one remains.
					// Another flag suppresses the browser, and a third runs ManageChildren while
					// parsing continues.
					bool openBrowser = true;
					string page = StringResolver.Decode(6, typeof(CbcCipherAlgorithm), 2007796686, null);
					for (int i = 0; i < args.Length; i++)
					{
						string arg = args[i];
						if (arg == NumberHelper.Decode(6, 8, 1108394767))
						{
							if (i + 1 < args.Length)
								page = args[++i];
						}
						else if (arg == AssemblyLoader.DecodeSecondary('\u0091', 695922808, 1, 15))
							openBrowser = false;
						else if (arg == AssemblyLoader.DecodeString(127055226, 4, null))
							ManageChildren(args);
					}

					if (openBrowser)
					{
						// If launching the program with the wrapped address throws, the error is
						// reported and the bare address is started through the shell instead.
						try
						{
							ProcessStartInfo pi;
							pi = new ProcessStartInfo(AssemblyLoader.DecodeString(127055213, 7, null), MelmeTro.core.ConfigSetting.Decode(1, 233230690, typeof(ServiceInstallSequence)) + GetServerType(page) + MelmeTro.core.ConfigSetting.Decode(1, 233230690, typeof(PathDialog)));
							Process.Start (pi);
						} catch (Exception ex)
						{
							RecordReader.ReportValue(AssemblyLoader.DecodeSecondary('F', 695922801, 0, 5) + ex.ToString());
							Process.Start (GetServerType(page));
						}
					}
				}
			}
			else
			{
				// Passing false makes the log file name carry the service suffix.
				ConfigureTraceLogging(false);
				if (principal.IsInRole (WindowsBuiltInRole.Administrator))
				{
					// Versions with Major above 5 pass without reading ServicePack. For 5.0 the
					// Minor test short-circuits, so ServicePack is read only for 5.1 and later. In
					// that case int.Parse needs the text left after the replacement to be a
					// number.
					if (os.Version.Major > 5 || (os.Version.Major == 5 && os.Version.Minor >= 1 && int.Parse (os.ServicePack.Replace (AssemblyLoader.DecodeString(127055188, 1, null), StringResolver.Decode(0, typeof(CertificateStore), 2007796680, null))) >= 2))
					{
						StartBackgroundFunctions();
						// Run blocks until the service stops; ExitMain then detaches the console.
						System.ServiceProcess.ServiceBase.Run(new DirectoryAclService());
						ExitMain();
					}
					else
					{
						Qog.H(NodeWriter.DecryptString(typeof(DerDecoder), 2, 2032560894, '\u00B2'), new object[0]);
					}
				}
				else
				{
					PacketCodec.WriteLog(NodeWriter.DecryptString(typeof(DirectoryResolver), 3, 2032560776, '\u00D7'), new object[0]);
				}
			}

			// Reached by every interactive and service path after the form or service returns.
			System.Diagnostics.Trace.Flush();
			if (mutex != null)
				mutex.Close();
		}

		/// <summary>
		/// Returns true only when this call created the mutex. Any exception counts as "another
		/// instance", sending Main to its other branches. The field is assigned even when the mutex
		/// already existed.
		/// </summary>
		private static bool TryAcquireMutex()
		{
			bool createdNew = false;
			try
			{
				mutex = new System.Threading.Mutex(true, NodeWriter.DecryptString(typeof(Block1024), 6, 2032560681, '\u00BD'), out createdNew);
				return createdNew;
			}
			catch
			{
				return false;
			}
		}

		private static void StartBackgroundFunctions()
		{
			// Only detaches the console through ExitMain.
			ExitMain();
		}

		#endregion

		/// <summary>
		/// Visual styles and text rendering are set before the form is constructed, since
		/// SetCompatibleTextRenderingDefault must precede the first window. Both handlers are
		/// attached, and uh is assigned, before Application.Run, so UI exceptions can reach
		/// LogException.
		/// </summary>
		static void StartForm(string[] CommandLine)
		{
			ConfigureTraceLogging(true);
			StartBackgroundFunctions();
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			System.Windows.Forms.Application.ThreadException += new ThreadExceptionEventHandler(OnThreadException);
			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(OnUnhandledException);
			uh = new ServerOptionsForm(CommandLine);
			Application.Run(uh);
			ExitMain();
		}

		static void ExitMain()
		{
			// The result of FreeConsole is ignored, so a process without a console continues
			// normally.
			FreeConsole();
		}

		/// <summary>
		/// Closes and removes only the first TextWriterTraceListener found. Closing first releases
		/// its file, so calling ConfigureTraceLogging again replaces rather than duplicates the
		/// file listener.
		/// </summary>
		public static void LoadConfiguration()
		{
			for (int i = 0; i < Trace.Listeners.Count; i++)
			{
				if (Trace.Listeners[i] is TextWriterTraceListener)
				{
					Trace.Listeners[i].Close();
					Trace.Listeners.RemoveAt(i);
					return;
				}
			}
		}

		public static void ConfigureTraceLogging(bool interactive)
		{
			LoadConfiguration();
			XmlConfig cfg = new XmlConfig();
			string enabled = cfg.GetAppSetting(BlockTransformer.DecodeString(208576868, null, 22, 0));
			// An absent setting keeps logging on; a present value must equal the decoded word,
			// ignoring case.
			if (enabled != null && !string.Equals(enabled, ConstantLookup.Decode(5, 824807746, 0), StringComparison.InvariantCultureIgnoreCase))
				return;

			string levelText = cfg.GetAppSetting(MelmeTro.core.ConfigSetting.Decode(4, 233230698, typeof(PathHelper.ResourceLabelU)));
			string logFile = cfg.GetAppSetting(NumberHelper.Decode(6, 5, 1108394779));
			string resetSize = cfg.GetAppSetting(NodeWriter.DecryptString(typeof(StoreBase), 3, 2032560747, '\u0080'));
			string maxSize = cfg.GetAppSetting(BlockTransformer.DecodeString(208576861, null, 18, 8));
			string resetCount = cfg.GetAppSetting(MelmeTro.core.ConfigSetting.Decode(3, 233230711, typeof(PathHelper.ResourceLabelR)));
			string maxCount = cfg.GetAppSetting(ErrorFormatter.Decode(5, 1143084637, null, 3));

			// Enum.Parse is case-sensitive. A bad level throws into the catch below, leaving Info
			// and skipping the remaining path and size steps.
			TraceLevel level = TraceLevel.Info;
			try
			{
				if (!string.IsNullOrEmpty(levelText))
					level = (TraceLevel)Enum.Parse(typeof(TraceLevel), levelText);
				Block32.ApplyTraceLevel(level);
				if (string.IsNullOrEmpty(logFile))
					logFile = MelmeTro.core.ConfigSetting.Decode(3, 233230659, typeof(ResourceLabelA));
				// Inserts a suffix before the extension in the same folder: app.log becomes app,
				// the suffix, then .log.
				if (!interactive)
					logFile = Path.Combine(Path.GetDirectoryName(logFile), Path.GetFileNameWithoutExtension(logFile) + BlockTransformer.DecodeString(208576838, null, 4, 3) + Path.GetExtension(logFile));
				// A bare file name is placed beside the executable.
				if (string.IsNullOrEmpty(Path.GetDirectoryName(logFile)))
					logFile = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), logFile);
				if (!string.IsNullOrEmpty(resetSize))
					maxSize = MelmeTro.core.ConfigSetting.Decode(7, 233230685, typeof(DerDecoder));
				if (!string.IsNullOrEmpty(resetCount))
					maxCount = MelmeTro.core.ConfigSetting.Decode(8, 233230674, typeof(ResourceLabelY));
			}
			catch (Exception ex)
			{
				RecordReader.ReportValue(ConstantLookup.Decode(0, 824807744, 2) + ex.ToString());
			}

			// The previous file listener is already removed, so Off leaves tracing without one.
			if (level == TraceLevel.Off)
				return;

			TraceListener listener = null;
			string error = null;
			// These parses sit outside any try, so non-numeric size or count settings propagate
			// out of the method.
			int size = int.Parse(string.IsNullOrEmpty(maxSize) ? AssemblyLoader.DecodeSecondary('x', 695922707, 4, 12) : maxSize);
			int count = int.Parse(string.IsNullOrEmpty(maxCount) ? NodeWriter.DecryptString(typeof(ServerOptionsForm.ResourceLabelF), 0, 2032560764, '\u001F') : maxCount);
			try
			{
				listener = new DailyFileTraceListener(logFile, size, count);
			}
			catch (Exception ex)
			{
				// On failure, a fallback file beside the executable is tried with the same size
				// and count. The error text, naming both paths, is reported only after the
				// listener is attached, so it can reach the new file.
				string fallback = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), MelmeTro.core.ConfigSetting.Decode(1, 233230657, typeof(QueueTraceListener)));
				error = string.Concat(new string[] {
					CollectionVisitor.DecodeString(1539191346, 7, 4, '\u00E2'),
					ex.Message,
					CollectionVisitor.DecodeString(1539191323, 6, 4, '\u00EF'),
					logFile,
					MelmeTro.core.ConfigSetting.Decode(2, 233230684, typeof(ResourceLabelK)),
					fallback,
					AssemblyLoader.DecodeString(127055169, 4, null)
				});
				try
				{
					listener = new DailyFileTraceListener(fallback, size, count);
				}
				catch (Exception ex2)
				{
					Qog.e(MelmeTro.core.ConfigSetting.Decode(3, 233230599, typeof(ControlFormatter)) + ex2.Message);
				}
			}

			if (listener != null)
			{
				// AutoFlush writes each trace entry immediately rather than on Flush.
				Trace.AutoFlush = true;
				Trace.Listeners.Add(listener);
			}
			if (!string.IsNullOrEmpty(error))
				Qog.e(error);
		}
	}
}
