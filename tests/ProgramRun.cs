using System;
using System.IO;

namespace Backend.Tests
{
    /// <summary>Runs a program's Main in this process and returns what it printed.</summary>
    static class ProgramRun
    {
        public static string Console(Action<string[]> main, params string[] args)
        {
            var saved = System.Console.Out;
            var text = new StringWriter();
            System.Console.SetOut(text);
            try { main(args); }
            finally { System.Console.SetOut(saved); }
            return text.ToString();
        }

        /// <summary>Runs Main with ApplicationData pointed at a new temporary folder, which it returns.</summary>
        public static string InAppData(Action<string[]> main, params string[] args)
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            string saved = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
            try { Console(main, args); }
            finally { Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", saved); }
            return folder;
        }
    }
}
