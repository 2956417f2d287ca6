using System.Runtime.InteropServices;
using System.Text;
using Xunit;

namespace Backend.Tests.DsnSetupProgram
{
    public class DsnSetupTests
    {
        [DllImport("libodbcinst.so.2")]
        static extern short SQLInstallerError(ushort error, out uint code, StringBuilder message, ushort max, out ushort length);

        // The program's request reaches unixODBC's installer, which looks the driver up and, as
        // no such driver is installed here, keeps an error for it instead of the program failing
        // to find ODBCCP32.dll.
        [Fact]
        public void ConfigureDataSourceReachesTheInstaller()
        {
            MelmeTro.Program.Main(new string[0]);

            var message = new StringBuilder(512);
            short rc = SQLInstallerError(1, out uint code, message, 512, out ushort _);
            Assert.True(rc == 0 || rc == 1, "no installer error: " + rc);
            Assert.NotEqual(0u, code);
        }
    }
}
