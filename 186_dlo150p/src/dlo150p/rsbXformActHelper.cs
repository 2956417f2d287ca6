using System;

namespace dlo150p {
    /// <summary>
    /// Writes errors of actions to the log.
    /// </summary>
    internal sealed class rsbXformActHelper {

        /// <summary>
        /// The log used by rsbXformActHelper to log information.
        /// </summary>
        private rsbXformLogger log = null;

        /// <summary>Constructor</summary>
        /// <param name="log">The log to be used.</param>
        internal rsbXformActHelper(rsbXformLogger log) {
            this.log = log;
        }

        /// <summary>
        /// Logs an error.
        /// </summary>
        /// <param name="info">A message written before the description of the exception.</param>
        /// <param name="e">The exception that was caught.</param>
        public void err(string info, System.Exception e) {
            err("", info, e);
        }

        /// <summary>
        /// Logs an error with an extra message indicating what might have caused the exception.
        /// </summary>
        /// <param name="script">The script under which the error is logged.</param>
        /// <param name="info">A custom message specifying what might have caused the exception to be thrown, and why.</param>
        /// <param name="e">The exception that was caught.</param>
        public void err(string script, string info, System.Exception e) {
            string message = "";

            // The caller's info goes first, followed by a line break, and then the exception
            // details.
            if (info != null) message = message + info + " \n";

            // Quiet exceptions produce no log entry at all, even when info is given.
            if (e is rsbXformQuietException)
            {
                return;   //quiet exceptions are not logged
            }

            if (e is rsbXformException)
            {
                rsbXformException wrsbe = (rsbXformException)e;
                message = message + wrsbe.mid() + ": " + wrsbe.msg() + " \n" + wrsbe.trc();
            }
            else if (e is rsbXformDInputException)
            {
                rsbXformDInputException wrsbe = (rsbXformDInputException)e;
                message = message + wrsbe.mid() + ": " + wrsbe.msg();
            }
            else
            {
                message = message + rsbXformStackTrace.format(e);
            }

            write(script, "error", message);
        }

        /// <summary>
        /// Writes a message to the log.
        /// </summary>
        /// <param name="key">The script under which the message is logged.</param>
        /// <param name="type">The type of the message.</param>
        /// <param name="message">The message describing the cause of the error.</param>
        public void write(string key, string type, string message) {
            // An empty or null message is never logged.
            if (message != null && message.Length > 0) {
                if (new rsbXformXURL(key).isLocalPath()) {
                    key = rsbXformScriptUtil.toLocalPath(key);
                    key = key.Replace("\\", "/");
                    // Local script paths are normalised to "~/..." form, so "scripts/a.rsb" and
                    // "/scripts/a.rsb" both become "~/scripts/a.rsb".
                    if (key.StartsWith("/")) {
                        key = "~" + key;
                    }
                    if (!key.StartsWith("~")) {
                        key = "~/" + key;
                    }
                }

                rsbXformItem logspec = new rsbXformItem();
                logspec.set("script", key);
                logspec.set("type", type);
                logspec.set("message", message);
                logspec.set("timestamp", timestamp());

                // Without a log the entry is built and then dropped.
                if (log != null) {
                    log.write("log", logspec, null);
                }
            }

        }

        /// <summary>
        /// Gets the current date/time in ISO8601 format (with millisecond granularity).
        /// </summary>
        /// <returns></returns>
        public static string timestamp() {
            string dateString = new rsbXformDate().format("yyyy-MM-dd'T'HH:mm:ss.fff zzzz");

            return dateString;
        }

        /// <summary>
        /// The log channel on which Log messages are emitted.
        /// </summary>
        public static string RSLOG_CH = rsbXformConstants.LOG_CHANNEL;
   }
}
