/*
 * Formats messages and exceptions into log entries with script, type, message and timestamp
 * fields, and passes them to the Bmk given at construction under the name log. j builds the text
 * according to the exception's kind, b adjusts the script path and writes the entry, and w calls j
 * with an empty script.
 */
using System;

namespace rno150c
{
    internal sealed class BDt
    {
        private Bmk logTarget = null;

        internal BDt(Bmk target)
        {
            logTarget = target;
        }

        public void w(string message, Exception error)
        {
            j("", message, error);
        }

        public void j(string script, string message, Exception error)
        {
            string text = "";
            if (message != null)
            {
                text = text + message + " \n";
            }
            // A BYX produces no entry, even when a message was given, because this return comes
            // before b is called.
            if (error is BYX)
            {
                return;
            }
            if (error is BYv)
            {
                BYv parseError = (BYv)error;
                text = text + parseError.j() + ": " + parseError.A() + " \n" + parseError.x();
            }
            else if (error is BYm)
            {
                BYm scriptError = (BYm)error;
                text = text + scriptError.j() + ": " + scriptError.A();
            }
            else
            {
                text += Boe.c(error);
            }
            b(script, "error", text);
        }

        public void b(string script, string type, string message)
        {
            // An entry with null or empty text is dropped without reaching the log target.
            if (message == null || message.Length == 0)
            {
                return;
            }
            // When Bvu(script).D() is true, backslashes in the result of Bgn.WG become slashes and
            // the path is made to start with ~. a\b becomes ~/a/b, and /a/b also becomes ~/a/b.
            if (new Bvu(script).D())
            {
                script = Bgn.WG(script);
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
            BYF entry = new BYF();
            entry.sQ("script", script);
            entry.sQ("type", type);
            entry.sQ("message", message);
            entry.sQ("timestamp", m());
            if (logTarget != null)
            {
                logTarget.w("log", entry, (Bgm)null);
            }
        }

        public static string m()
        {
            return new BXB().Z("yyyy-MM-dd'T'HH:mm:ss.fff zzzz");
        }

        public static string P = BRu.v;
    }
}
