/*
 * Formats log messages and exceptions into entries with script, type, message and timestamp
 * fields. Each entry is handed to the writer given at construction under the name "log"; with a
 * null writer, entries are built but discarded. n and R build error text from an exception, and j
 * normalises the script path and writes the entry.
 */
using System;

namespace dyo150f
{
    internal sealed class SHi
    {
        private SbF logWriter = null;

        internal SHi(SbF writer)
        {
            logWriter = writer;
        }

        public static string q = SMv.g;

        public void n(string message, System.Exception error)
        {
            R("", message, error);
        }

        public void R(string script, string message, System.Exception error)
        {
            string text = "";
            SrY scriptError;
            Srj runError;

            if (message != null)
            {
                text += message + " \n";
            }

            // An SPt error discards the whole entry, including the message passed with it.
            if (error is SPt)
            {
                return;
            }

            // SrY adds P(), S() and K() on a new line; Srj adds P() and S(); anything else is
            // formatted by SFD.o.
            if (error is SrY)
            {
                scriptError = (SrY) error;
                text += scriptError.P() + ": " + scriptError.S() + " \n" + scriptError.K();
            }
            else if (error is Srj)
            {
                runError = (Srj) error;
                text += runError.P() + ": " + runError.S();
            }
            else
            {
                text += SFD.o(error);
            }

            j(script, "error", text);
        }

        public void j(string script, string type, string message)
        {
            SPr entry;

            // Null or empty messages produce no entry.
            if (message == null ||
                message.Length <= 0)
            {
                return;
            }

            // Paths become "~"-rooted with forward slashes. For example, "/x/a.rsb" becomes
            // "~/x/a.rsb", and "x\a.rsb" becomes "~/x/a.rsb", after Stg.XY.
            if (new Sbv(script).T())
            {
                script = Stg.XY(script);
                script = script.Replace("\\", "/");
                if (script.StartsWith("/"))
                {
                    script = "~" + script;
                }

                if (!script.StartsWith("~"))
                {
                    script = "~/" + script;
                }
            }

            entry = new SPr();
            entry.hb("script", script);
            entry.hb("type", type);
            entry.hb("message", message);
            entry.hb("timestamp", A());

            if (logWriter != null)
            {
                logWriter.S("log", entry, null);
            }
        }

        public static string A()
        {
            // Millisecond precision with the UTC offset; 'T' is quoted so it is written literally.
            string timestamp = new Scn().AS("yyyy-MM-dd'T'HH:mm:ss.fff zzzz");
            return timestamp;
        }
    }
}
