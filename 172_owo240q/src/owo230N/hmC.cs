/*
 * Writes a log line prefixed with the connection's Mo() value under a fixed Th.F.l category, but
 * only when OK.ip(Logfile) is false and connection.Lg() returns a logger.
 */
namespace owo230N {
using elD.yx.cp.frm.j6;
using elD.yx.cp.frm.twpt;
internal class hmC {
    public static void D(Af connection, int level, string format, string[] args)
    {
        string logFile = connection.Ln("Logfile");
        hhb message;
        IJ logger;
        bool hasLogFile = !OK.ip(logFile);
        if (hasLogFile) {
            message = new hhb();
            message.kE("[Connection: ").kE(connection.Mo()).kE("] ").kE(OK.pW(format, args));
            logger = connection.Lg();
            if (logger != null) {
                logger.r(level, (Tr)Th.F.l("Snowflake"), message.ToString(), new object[0]);
            }
        }
    }

}
}
