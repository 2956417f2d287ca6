extern alias DesignDeploy;
using System.IO;
using Xunit;
using Program = DesignDeploy::EvdeFen.Program;

namespace Backend.Tests.DesignDeployProgram
{
    public class DesignDeployTests
    {
        [Fact]
        public void TooFewArgumentsPrintUsage()
        {
            string text = ProgramRun.Console(Program.Main, "/g");
            Assert.StartsWith("usage: DesignDeploy.exe /g <assemblyFile>", text);
            Assert.Contains("DesignDeploy.exe /stop-service <serviceName>", text);
        }

        [Fact]
        public void FailedRemoveFromGacIsLogged()
        {
            string folder = ProgramRun.InAppData(Program.Main, "/gu", "missing.dll");
            try
            {
                string log = File.ReadAllText(Path.Combine(folder, "EvdeFen_deploy.log"));
                Assert.StartsWith("Exception while deploying to the GAC:\r\nAssembly file was: missing.dll\r\n", log);
            }
            finally { Directory.Delete(folder, true); }
        }
    }
}
