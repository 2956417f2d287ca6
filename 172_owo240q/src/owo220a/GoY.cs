/*
 * Writes log lines tagged with a connection. Both methods read "Logfile" from the dG and return
 * without output if the check on it fails. Otherwise they prefix "[Connection: ", jdbc.U() and "]
 * " to the text, and C first fills the format with its arguments.
 */
namespace owo220a
{
    /* Logging helpers for ODBC actions. */
    internal class GoY
    {

        public static void j(dG jdbc, int level, string message)
        {
            string logPath = jdbc.XH("Logfile");
            if (IF.Uq(logPath))
            {
                return;
            }
            VCR b = new VCR();
            b.AT("[Connection: ").AT(jdbc.U()).AT("] ").AT(message);
            AE.F(logPath).I(level, b.ToString());
        }

        public static void C(dG jdbc, int level, string format, string[] args)
        {
            string logPath = jdbc.XH("Logfile");
            if (IF.Uq(logPath))
            {
                return;
            }
            VCR b = new VCR();
            b.AT("[Connection: ").AT(jdbc.U()).AT("] ").AT(IF.sf(format, args));
            AE.F(logPath).I(level, b.ToString());
        }
    }
}
