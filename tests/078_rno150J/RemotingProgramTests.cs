extern alias QuickBooksOnlineRemoting;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using EvdeFen.ODBC.Remoting;
using Xunit;
using Program = QuickBooksOnlineRemoting::EvdeFen.ODBC.Remoting.Program;

namespace Backend.Tests.QuickBooksOnlineRemoting
{
    /// <summary>
    /// Runs the ODBC Remoting program's Main. Mono reports no interactive user, so Main takes its
    /// service branch; mono-service is the host that runs that branch's service.
    /// </summary>
    public class RemotingProgramTests : IDisposable
    {
        public void Dispose()
        {
            ODBCRemotingConfig.PROTOCOL_TYPE = 1;
        }

        [Theory]
        [InlineData(new[] { "--version" }, true)]
        // The protocol option takes precedence: with it, the version is not printed.
        [InlineData(new[] { "-t", "TDS", "--version" }, false)]
        public void VersionOptionPrintsTheDriversFullName(string[] args, bool printed)
        {
            string output = RunMain(args);
            Assert.Equal(printed, output.Contains("EvdeFen ODBC Driver for QuickBooks Online"));
        }

        [Theory]
        [InlineData("tds", 2, "EvdeFen QuickBooks Online TDS Remoting")]
        [InlineData("MYSQL", 1, "EvdeFen QuickBooks Online MySQL Remoting")]
        public void ProtocolOptionSwitchesToTdsOnlyForTds(string protocol, int type, string serviceName)
        {
            RunMain("-t", protocol);
            Assert.Equal(type, ODBCRemotingConfig.PROTOCOL_TYPE);
            Assert.Equal(serviceName, ODBCRemotingConfig.REMOTING_SERVICE_NAME);
        }

        [Fact]
        public void ServiceListensOnLoopbackAtTheConfiguredPort()
        {
            int port = FreePort();
            string folder = NewFolder();
            string ini = Path.Combine(folder, "remoting.ini");
            File.WriteAllText(ini, "[mysqld]\nport=" + port + "\n[databases]\nqbo=Company Id=123;Use Sandbox=true\n[users]\nadmin=secret\n");

            string output = RunService(folder, "-f", ini, "-v", "2", "--", () =>
            {
                using (var client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, port);
                    Assert.True(client.Connected);
                }
            });
            Assert.Contains("Local port: " + port + ".", output);
        }

        [Fact]
        public void ServiceDoesNotStartWhenTheConnectionStringHasAnUnknownKey()
        {
            int port = FreePort();
            string folder = NewFolder();
            string output = RunService(folder, "-c", "NoSuchKey=1", "-P", port.ToString(), "--", null);
            Assert.Contains("Error: Keyword not supported: 'nosuchkey'", output);
            Assert.DoesNotContain("Local port", output);
            using (var client = new TcpClient())
            {
                Assert.ThrowsAny<SocketException>(() => client.Connect(IPAddress.Loopback, port));
            }
        }

        static string RunMain(params string[] args)
        {
            string directory = Directory.GetCurrentDirectory();
            var listeners = new System.Diagnostics.TraceListener[Trace.Listeners.Count];
            Trace.Listeners.CopyTo(listeners, 0);
            try
            {
                return ProgramRun.Console(Program.Main, args);
            }
            finally
            {
                // The service branch moves the working directory and adds its event-log listener.
                Directory.SetCurrentDirectory(directory);
                Trace.Listeners.Clear();
                Trace.Listeners.AddRange(listeners);
            }
        }

        /// <summary>
        /// Starts the program under mono-service with the arguments before "--", waits (at most 20 s)
        /// until it has logged its start or failure, runs the check, then stops it and returns its output.
        /// </summary>
        static string RunService(string folder, params object[] argsAndCheck)
        {
            int split = Array.IndexOf(argsAndCheck, "--");
            var args = new string[split];
            Array.Copy(argsAndCheck, args, split);
            var check = (Action)argsAndCheck[split + 1];
            string log = Path.Combine(folder, "out.txt");
            string exe = typeof(Program).Assembly.Location;
            var info = new ProcessStartInfo("/bin/sh", "-c \"exec mono-service --no-daemon -l:" + folder + "/lock " + exe + " " + string.Join(" ", args) + " > " + log + " 2>&1\"");
            info.UseShellExecute = false;
            // As from a console with no display: a start error is then not shown in a message box.
            info.EnvironmentVariables.Remove("DISPLAY");
            using (var process = Process.Start(info))
            {
                try
                {
                    var watch = Stopwatch.StartNew();
                    while (watch.Elapsed < TimeSpan.FromSeconds(20) && !process.HasExited && !Logged(log))
                        Thread.Sleep(200);
                    Assert.True(Logged(log), "no start logged");
                    if (check != null)
                        check();
                }
                finally
                {
                    if (!process.HasExited)
                    {
                        // SIGTERM: mono-service stops the service (OnStop) and ends.
                        Process.Start("kill", "-TERM " + process.Id).WaitForExit(5000);
                        if (!process.WaitForExit(10000))
                            process.Kill();
                    }
                }
            }
            string output = File.ReadAllText(log);
            Directory.Delete(folder, true);
            return output;
        }

        static bool Logged(string log)
        {
            if (!File.Exists(log))
                return false;
            string text;
            using (var stream = new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
                text = reader.ReadToEnd();
            return text.Contains("Local port:") || text.Contains("Error:");
        }

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "remoting-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
