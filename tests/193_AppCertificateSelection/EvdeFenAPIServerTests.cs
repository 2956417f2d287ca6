using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using ZalroRex;

namespace Backend.Tests.EvdeFenAPIServerProgram
{
    /// <summary>
    /// The API server program and its window. Its settings file, EvdeFenAPIServer.exe.config
    /// beside the program, is kept and put back after each test, as are the trace listeners the
    /// program adds.
    /// </summary>
    public class EvdeFenAPIServerTests : IDisposable
    {
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        static readonly string Folder = Path.GetDirectoryName(typeof(XmlConfig).Assembly.Location);
        static readonly string ConfigFile = Path.Combine(Folder, "EvdeFenAPIServer.exe.config");

        readonly string savedConfig = File.Exists(ConfigFile) ? File.ReadAllText(ConfigFile) : null;
        readonly TraceListener[] savedListeners = Trace.Listeners.Cast<TraceListener>().ToArray();

        public void Dispose()
        {
            foreach (TraceListener listener in Trace.Listeners.Cast<TraceListener>().Except(savedListeners).ToArray())
            {
                Trace.Listeners.Remove(listener);
                listener.Close();
            }
            foreach (TraceListener listener in savedListeners.Except(Trace.Listeners.Cast<TraceListener>()).ToArray())
                Trace.Listeners.Add(listener);
            if (savedConfig == null) File.Delete(ConfigFile); else File.WriteAllText(ConfigFile, savedConfig);
        }

        static void Set(params string[] pairs)
        {
            var config = new XmlConfig();
            for (int i = 0; i < pairs.Length; i += 2) config.SetValue(pairs[i], pairs[i + 1]);
            config.SaveSettings();
        }

        static T Field<T>(object form, string name) => (T)typeof(ServerOptionsForm).GetField(name, Private).GetValue(form);

        static object Call(Type type, object target, string name, params object[] args)
        {
            try { return type.GetMethod(name, Private).Invoke(target, args); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Runs the form's message loop until done says so, for at most ten seconds.</summary>
        static void RunUntil(Form form, Func<bool> done)
        {
            var watch = Stopwatch.StartNew();
            var timer = new Timer { Interval = 100 };
            timer.Tick += delegate { if (done() || watch.Elapsed.TotalSeconds > 10) { timer.Stop(); form.Dispose(); } };
            timer.Start();
            Application.Run(form);
            timer.Dispose();
        }

        // On opening, the window starts the server in this process on the saved plain port and
        // shows it running; --omit-admin-console keeps it from opening a browser.
        [Fact]
        public void WindowOpensAndStartsTheServer()
        {
            int port = FreePort();
            Set("PlainPort", port.ToString(), "RunAsService", "false");
            var form = new ServerOptionsForm(new[] { "--omit-admin-console" });
            try
            {
                RunUntil(form, () => Field<bool>(form, "_started"));
                Assert.True(Field<bool>(form, "_started"));
                Assert.IsType<LocalWorker>(Field<IConnectionStatus>(form, "_worker"));
                using (var client = new TcpClient()) client.Connect(IPAddress.Loopback, port);
            }
            finally
            {
                Field<IConnectionStatus>(form, "_worker")?.Stop();
            }
        }

        // What Save writes to the settings file, a new window reads back; the file's other
        // elements (the runtime's dllmap) stay.
        [Fact]
        public void SettingsAreSavedAndReadBack()
        {
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EvdeFenAPIServer.exe.config"), ConfigFile, true);
            var form = new ServerOptionsForm(new string[0]);
            Field<NumericUpDown>(form, "numHTTPPlainPort").Value = 9191;
            Field<CheckBox>(form, "cbRunAsService").Checked = true;
            Field<TextBox>(form, "txtSSHHost").Text = "gateway.test";
            Assert.True((bool)Call(typeof(ServerOptionsForm), form, "SaveSettings"));
            form.Dispose();

            Assert.Contains("<dllmap dll=\"kernel32.dll\">", File.ReadAllText(ConfigFile));
            Assert.Equal("9191", new XmlConfig().GetValue("PlainPort"));
            Assert.True(new XmlConfig().GetRunAsService());
            var again = new ServerOptionsForm(new string[0]);
            Assert.Equal(9191, Field<NumericUpDown>(again, "numHTTPPlainPort").Value);
            Assert.True(Field<CheckBox>(again, "cbRunAsService").Checked);
            Assert.Equal("gateway.test", Field<TextBox>(again, "txtSSHHost").Text);
            again.Dispose();
        }

        // Saving the authentication rewrites each restrict tag of api.rsc; its other attributes
        // keep their quotes, so the next save finds the tag again.
        [Fact]
        public void SavingRewritesTheRestrictTagsOfApiRsc()
        {
            string rsc = Path.GetTempFileName();
            try
            {
                File.WriteAllText(rsc, "<rsb:restrict user=\"old\" methods=\"GET,POST\" role=\"r\"/>");
                for (int save = 0; save < 2; save++)
                    Call(typeof(ServerOptionsForm), null, "UpdateApiRsc",
                        rsc, new List<string> { "bob" }, new List<string>(), false);
                Assert.Equal("<rsb:restrict user=\"bob\" methods=\"GET,POST\" role=\"melmetro_admin\"/>", File.ReadAllText(rsc));
            }
            finally { File.Delete(rsc); }
        }

        // A lone .2qb file given to the window (as the restart hands it on) is imported once the
        // user agrees: the gateway is enabled with the file's SSH settings.
        [Fact]
        public void A2qbFileIsImportedIntoTheSettings()
        {
            Set("EnableSSHGatway", "false");
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".2qb");
            File.WriteAllText(file, "<SSHSettings><Host>ssh.gateway.test</Host><Port>2222</Port><User>qb</User>"
                + "<Userkey>" + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("-----BEGIN KEY-----")) + "</Userkey>"
                + "<ForwardingPort>9444</ForwardingPort></SSHSettings>");
            var timer = new Timer { Interval = 100 };
            int ticks = 0;
            timer.Tick += delegate { AnswerMessageBox(++ticks < 100 ? "Yes" : "No"); };
            timer.Start();
            ServerOptionsForm form;
            try { form = new ServerOptionsForm(new[] { file }); }
            finally { timer.Dispose(); File.Delete(file); }

            var config = new XmlConfig();
            Assert.True(config.GetEnableSSHGateway());
            Assert.Equal("ssh.gateway.test", config.GetValue("SSHHost"));
            Assert.Equal("2222", config.GetValue("SSHPort"));
            Assert.Equal("Public Key", config.GetValue("SSHAuthMode"));
            Assert.Equal("-----BEGIN KEY-----", config.GetValue("SSHClientCertStore"));
            Assert.Equal("9444", config.GetValue("SSHRemotePort"));
            Assert.True(Field<CheckBox>(form, "cbEnableSSHGateway").Checked);
            Assert.Equal("ssh.gateway.test", Field<TextBox>(form, "txtSSHHost").Text);
            form.Dispose();
        }

        static void AnswerMessageBox(string answer)
        {
            foreach (Form open in Application.OpenForms.Cast<Form>().ToArray())
                foreach (Button button in open.Controls.OfType<Button>())
                    if (button.Text.Replace("&", "") == answer) { button.PerformClick(); return; }
        }

        // --restart outside a service starts the window anew (its console freed through the
        // dllmap of FreeConsole), and the window starts its server.
        [Fact]
        public void RestartOutsideAServiceStartsTheWindowAgain()
        {
            int port = FreePort();
            Set("RunAsService", "false", "PlainPort", port.ToString(), "UsePlain", "true");
            bool served = false;
            var timer = new Timer { Interval = 100 };
            var watch = Stopwatch.StartNew();
            timer.Tick += delegate
            {
                var form = Application.OpenForms.OfType<ServerOptionsForm>().FirstOrDefault();
                if (form == null) return;
                served = Field<bool>(form, "_started");
                if (!served && watch.Elapsed.TotalSeconds < 10) return;
                timer.Stop();
                Field<IConnectionStatus>(form, "_worker")?.Stop();
                form.Dispose();
            };
            timer.Start();
            try { Call(typeof(Program), null, "RestartServer", (object)new[] { "--restart", "--omit-admin-console" }); }
            finally { timer.Dispose(); }
            Assert.True(served);
        }

        // The admin console's URL for --app admin: http on the plain port, https on the SSL port
        // when SSL is on, and http again when UsePlain is on as well. The window saves these
        // settings under its own names (PlainPort, UseSSL, ...), which the URL reads back.
        [Theory]
        [InlineData("false", "false", "http://localhost:8101/admin/")]
        [InlineData("true", "false", "https://localhost:8102/admin/")]
        [InlineData("true", "true", "http://localhost:8101/admin/")]
        public void AdminConsoleUrl(string useSsl, string usePlain, string url)
        {
            Set("PlainPort", "8101", "SSLPort", "8102", "UseSSL", useSsl, "UsePlain", usePlain);
            Assert.Equal(url, Call(typeof(Program), null, "GetURL", "admin"));
        }

        // Under mono-service, Main's service branch serves on the configured port while RunAsService
        // is set, and SIGTERM stops it; without the setting it logs why and serves nothing (and
        // waits, as mono-service's loop ends only on a signal).
        [Theory]
        [InlineData(true, "Win32 Service started.")]
        [InlineData(false, "The server is not configured to run as a service.")]
        public void ServiceRunsUnderMonoServiceWhenConfiguredTo(bool runAsService, string logged)
        {
            string folder = CopyProgram();
            try
            {
                int port = FreePort();
                string config = Path.Combine(folder, "EvdeFenAPIServer.exe.config");
                File.WriteAllText(config, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EvdeFenAPIServer.exe.config")).Replace("</configuration>", "<appSettings><add key=\"PlainPort\" value=\""
                    + port + "\" />" + (runAsService ? "<add key=\"RunAsService\" value=\"true\" />" : "") + "</appSettings></configuration>"));
                string log = Path.Combine(folder, "EvdeFen.APIServer-service.log");
                var start = new ProcessStartInfo("mono-service", "--no-daemon -l:" + folder + "/lock " + Path.Combine(folder, "EvdeFenAPIServer.exe"));
                start.UseShellExecute = false;
                start.WorkingDirectory = folder;
                using (var process = Process.Start(start))
                {
                    var watch = Stopwatch.StartNew();
                    while (watch.Elapsed.TotalSeconds < 20 && !process.HasExited && !(File.Exists(log) && ReadShared(log).Contains(logged)))
                        System.Threading.Thread.Sleep(200);
                    Assert.Contains(logged, ReadShared(log));
                    using (var client = new TcpClient())
                        if (runAsService) client.Connect(IPAddress.Loopback, port);
                        else Assert.ThrowsAny<SocketException>(() => client.Connect(IPAddress.Loopback, port));
                    Process.Start("kill", "-TERM " + process.Id).WaitForExit(5000);
                    bool exited = process.WaitForExit(10000);
                    if (!exited) process.Kill();
                    Assert.True(exited);
                }
                if (runAsService) Assert.Contains("Web server stopped.", ReadShared(log));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        static string ReadShared(string file)
        {
            using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }

        /// <summary>A new folder holding the program and the library.</summary>
        static string CopyProgram()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            foreach (string name in new[] { "EvdeFenAPIServer.exe", "Backend.dll" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name), Path.Combine(folder, name));
            return folder;
        }

        // Started outside an interactive session (always so under Mono) by an account that is no
        // administrator, the program refuses to run as the service and logs why.
        [Fact]
        public void ServiceRefusesAnAccountThatIsNoAdministrator()
        {
            string folder = CopyProgram();
            try
            {
                string exe = Path.Combine(folder, "EvdeFenAPIServer.exe");
                bool root = Environment.UserName == "root";
                if (root) Process.Start("chmod", "-R 777 " + folder).WaitForExit();
                var start = root
                    ? new ProcessStartInfo("setpriv", "--reuid=65534 --regid=65534 --clear-groups mono " + exe)
                    : new ProcessStartInfo("mono", exe);
                start.UseShellExecute = false;
                using (var process = Process.Start(start))
                {
                    bool exited = process.WaitForExit(30000);
                    if (!exited) process.Kill();
                    Assert.True(exited);
                    Assert.Equal(0, process.ExitCode);
                }
                Assert.Contains("Error: Invalid permissions. An account with Administrative permissions is required to run this server.",
                    File.ReadAllText(Path.Combine(folder, "EvdeFen.APIServer-service.log")));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
