extern alias ODBCUtils;
using System;
using System.IO;
using Microsoft.Win32;
using Xunit;
using Program = ODBCUtils::EvdeFen.Program;

namespace Backend.Tests.ODBCUtilsProgram
{
    /// <summary>
    /// Writes one DSN of an old driver into each scope of Mono's registry (user, 64-bit and 32-bit
    /// system) and a new driver into both driver lists, runs ODBCUtils, and removes all of it.
    /// </summary>
    public class ODBCUtilsTests : IDisposable
    {
        const string Ini = @"SOFTWARE\ODBC\ODBC.INI";
        const string Ini32 = @"SOFTWARE\Wow6432Node\ODBC\ODBC.INI";
        const string Inst = @"SOFTWARE\ODBC\ODBCINST.INI";
        const string Inst32 = @"SOFTWARE\Wow6432Node\ODBC\ODBCINST.INI";

        readonly string id = Guid.NewGuid().ToString("N").Substring(0, 8);
        string OldDriver => "Old Driver " + id;
        string NewDriver => "New Driver " + id;
        string Dsn(string scope) => scope + id;

        public ODBCUtilsTests()
        {
            AddDsn(Registry.CurrentUser, Ini, Dsn("user"));
            AddDsn(Registry.LocalMachine, Ini, Dsn("system64"));
            AddDsn(Registry.LocalMachine, Ini32, Dsn("system32"));
            using (var key = Registry.LocalMachine.CreateSubKey(Inst + "\\" + NewDriver)) key.SetValue("Driver", "/new64.so");
            using (var key = Registry.LocalMachine.CreateSubKey(Inst32 + "\\" + NewDriver)) key.SetValue("Driver", "/new32.so");
        }

        void AddDsn(RegistryKey root, string ini, string dsn)
        {
            using (var key = root.CreateSubKey(ini + "\\ODBC Data Sources")) key.SetValue(dsn, OldDriver);
            using (var key = root.CreateSubKey(ini + "\\" + dsn)) key.SetValue("Driver", "/old.so");
        }

        public void Dispose()
        {
            foreach (var (root, ini, dsn) in Scopes())
            {
                using (var key = root.OpenSubKey(ini + "\\ODBC Data Sources", true)) key?.DeleteValue(dsn, false);
                root.DeleteSubKeyTree(ini + "\\" + dsn, false);
            }
            Registry.LocalMachine.DeleteSubKeyTree(Inst + "\\" + NewDriver, false);
            Registry.LocalMachine.DeleteSubKeyTree(Inst32 + "\\" + NewDriver, false);
        }

        (RegistryKey, string, string)[] Scopes() => new[] {
            (Registry.CurrentUser, Ini, Dsn("user")),
            (Registry.LocalMachine, Ini, Dsn("system64")),
            (Registry.LocalMachine, Ini32, Dsn("system32")) };

        static string Listed(RegistryKey root, string ini, string dsn)
        {
            using (var key = root.OpenSubKey(ini + "\\ODBC Data Sources")) return key?.GetValue(dsn) as string;
        }

        static string DriverFile(RegistryKey root, string ini, string dsn)
        {
            using (var key = root.OpenSubKey(ini + "\\" + dsn)) return key?.GetValue("Driver") as string;
        }

        [Fact]
        public void TooFewArgumentsPrintUsage()
        {
            string text = ProgramRun.Console(Program.Main);
            Assert.StartsWith("usage: ODBCUtils.exe /g <assemblyFile>", text);
            Assert.Contains("ODBCUtils.exe /removedsn \"<driver name>\" [/type all|user|system]", text);
        }

        // The user pass reads the 32-bit driver list first, so a user DSN takes the 32-bit file.
        [Theory]
        [InlineData(null, "/new32.so", "/new64.so", "/new32.so")]
        [InlineData("user", "/new32.so", null, null)]
        [InlineData("SYSTEM", null, "/new64.so", "/new32.so")]
        public void UpgradeMovesTheScopesDsnsToTheNewDriver(string type, string user, string system64, string system32)
        {
            string[] args = type == null
                ? new[] { "/upgrade", OldDriver, NewDriver }
                : new[] { "/upgrade", OldDriver, NewDriver, "/type", type };
            string text = ProgramRun.Console(Program.Main, args);

            var expected = new[] { user, system64, system32 };
            var scopes = Scopes();
            for (int i = 0; i < scopes.Length; i++)
            {
                var (root, ini, dsn) = scopes[i];
                Assert.Equal(expected[i] == null ? OldDriver : NewDriver, Listed(root, ini, dsn));
                Assert.Equal(expected[i] ?? "/old.so", DriverFile(root, ini, dsn));
                Assert.Equal(expected[i] != null, text.Contains("The Driver of DSN '" + dsn + "' is upgrated to '" + NewDriver + "'."));
            }
            Assert.EndsWith("Upgrade successfully." + Environment.NewLine, text);
        }

        [Fact]
        public void UpgradeWithoutNewDriverAsksForTheNames()
        {
            Assert.Equal("Please specify the driver names." + Environment.NewLine,
                ProgramRun.Console(Program.Main, "/upgrade", OldDriver));
            Assert.Equal(OldDriver, Listed(Registry.CurrentUser, Ini, Dsn("user")));
        }

        [Theory]
        [InlineData("all", true, true)]
        [InlineData("User", true, false)]
        [InlineData("system", false, true)]
        public void RemoveDsnDeletesTheScopesDsnsOfTheDriver(string type, bool user, bool system)
        {
            ProgramRun.Console(Program.Main, "/removedsn", OldDriver.ToUpperInvariant(), "/type", type);

            var gone = new[] { user, system, system };
            var scopes = Scopes();
            for (int i = 0; i < scopes.Length; i++)
            {
                var (root, ini, dsn) = scopes[i];
                Assert.Equal(gone[i] ? null : OldDriver, Listed(root, ini, dsn));
                Assert.Equal(gone[i] ? null : "/old.so", DriverFile(root, ini, dsn));
            }
        }

        [Fact]
        public void FailedGacInstallIsLogged()
        {
            string folder = ProgramRun.InAppData(Program.Main, "/g", "missing.dll");
            try
            {
                string log = File.ReadAllText(Path.Combine(folder, "EvdeFen_deploy.log"));
                Assert.StartsWith("Exception while deploying to the GAC:\r\nAssembly file was: missing.dll\r\nException was:\r\n", log);
            }
            finally { Directory.Delete(folder, true); }
        }
    }
}
