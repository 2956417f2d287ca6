/*
 * Builds ExcelOnlineException instances from numeric error codes and message text, and looks up
 * translations of the provider's English messages. Create, FromCode and FromMessage all pass
 * through Build, which takes the kind and SQL state from the first AXY found along the inner
 * exception chain. Wrap does the same search for an arbitrary exception but always uses code 500.
 * A single static instance holds the translation table and is what Localize hands to YA.Lw.
 */
namespace lordaro {
    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Data.CData.ExcelOnline;
    internal class ErrorResources : N {
        /// <summary>
        /// Keys are the English message texts and values are their translations. Add throws on a
        /// repeated key, so each key must be unique or creating the static instance fails.
        /// </summary>
        private Dictionary<string, string> translations = null;
        private static ErrorResources instance = new ErrorResources();
        public ErrorResources() {
            this.translations = new Dictionary<string, string>();
            this.translations.Add("More restrictions were provided than the requested schema ('{0}') supports.", "TBD");
            this.translations.Add("The command could not be executed within the specified timeout.", "TBD");
            this.translations.Add("The connection is already open.", "TBD");
            this.translations.Add("Cannot execute a command on a closed connection.", "TBD");
            this.translations.Add("You must specify a connection object before executing the command.", "TBD");
            this.translations.Add("Cannot read a closed data reader.", "TBD");
            this.translations.Add("Cannot access values on result set without calling Read() at least once.", "TBD");
            this.translations.Add("Cannot read past the last record in the result set.", "TBD");
            this.translations.Add("This method or property cannot be called on Null values.", "TBD");
            this.translations.Add("The specified command cannot be executed when offline.", "TBD");
            this.translations.Add("", "TBD");
            this.translations.Add("A connection must be opened before it can be tested.", "TBD");
            this.translations.Add("Invalid attempt to call NextResult when reader is closed.", "TBD");
            this.translations.Add("The requested collection ({0}) is not defined.", "TBD");
            this.translations.Add("The provider does not support bytes type now.", "TBD");
            this.translations.Add("Invalid parameters.", "TBD");
        }
        /// <summary>
        /// Codes 101 to 450 map to fixed texts, while 500 and any unlisted code give an empty
        /// string, so FromCode(999) produces the message "[999] ".
        /// </summary>
        private static string GetMessage(int code) {
            switch (code) {
                case 101:
                    return "The command could not be executed within the specified timeout.";
                case 200:
                    return "The connection is already open.";
                case 201:
                    return "Cannot execute a command on a closed connection.";
                case 240:
                    return "You must specify a connection object before executing the command.";
                case 300:
                    return "Cannot read a closed data reader.";
                case 301:
                    return "Cannot access values on result set without calling Read() at least once.";
                case 302:
                    return "Cannot read past the last record in the result set.";
                case 401:
                    return "This method or property cannot be called on Null values.";
                case 450:
                    return "The specified command cannot be executed when offline.";
                case 500:
                    return "";
                default:
                    return "";
            }
        }
        public static Exception Wrap(Exception a) {
            int num;
            string message;
            // The exception itself is checked first; otherwise the search starts at its inner
            // exception and stops at the first AXY. When none is found, kind is 0 and the SQL
            // state is empty. A null argument fails at a.InnerException.
            if (a is AXY) {
                num = ((AXY) a).p();
                message = ((AXY) a).k();
            } else {
                message = "";
                num = 0;
                Exception innerException = a.InnerException;
                while (innerException != null) {
                    if (innerException is AXY) {
                        num = ((AXY) innerException).p();
                        message = ((AXY) innerException).k();
                        break;
                    }
                    innerException = innerException.InnerException;
                }
            }
            // The code is always 500 and the wrapped exception's own message is reused, so the
            // result reads "[500] " followed by that message.
            return new ExcelOnlineException(500, num, message, a.Message, a);
        }
        public string f(string a, string b) {
            string str = b;
            // A translation is used only when a equals YA.s and the table holds a non-null value
            // for b; otherwise b is returned unchanged.
            if (a.Equals(YA.s)) {
                string str2;
                if (this.translations.TryGetValue(b, out str2) && str2 != null) {
                    str = str2;
                }
            }
            return str;
        }
        public static string Localize(string a, params object[] b) {
            return YA.Lw(instance, a, b);
        }
        public static DbException Create(int a, string b, params object[] c) {
            // The GetMessage text and the caller's detail are joined with "--", so Create(300,
            // "id") gives "[300] Cannot read a closed data reader.--id". Only the first extra
            // argument is considered, as the inner exception, and only when it is an Exception.
            return Build(a, GetMessage(a) + "--" + b, ((c != null) && (c.Length > 0)) ? (c[0] as Exception) : null);
        }
        public static ExcelOnlineException FromCode(int a) {
            return Build(a, GetMessage(a), null);
        }
        public static ExcelOnlineException FromMessage(int a, string b) {
            return Build(a, b, null);
        }
        public static ExcelOnlineException Build(int a, string b, Exception X) {
            int num;
            string str;
            if (X is AXY) {
                num = ((AXY) X).p();
                str = ((AXY) X).k();
            } else {
                str = "";
                num = 0;
                // Unlike Wrap, the walk begins at X itself, and a null X leaves kind 0 and an
                // empty SQL state.
                Exception innerException = X;
                while (innerException != null) {
                    if (innerException is AXY) {
                        num = ((AXY) innerException).p();
                        str = ((AXY) innerException).k();
                        break;
                    }
                    innerException = innerException.InnerException;
                }
            }
            return new ExcelOnlineException(a, num, str, b, X);
        }
    }
}
