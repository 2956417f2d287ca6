/*
 * Builds the provider's exceptions and the text they carry. The factory methods turn a numeric
 * code into a fixed English default text and all pass through CreateError. CreateError searches
 * the inner-exception chain for the first ProviderErrorInfo and copies its kind and SQL state into
 * a new ServiceNowException. WrapException does the same walk on an already thrown exception,
 * always under code 500. A single static instance hands each English message text to
 * translations.D; Format passes that instance to Localizer.S, and Translate swaps in a looked-up
 * text only under one condition.
 */
using System;
using System.Data.Common;
using System.Data.CData.ServiceNow;

namespace QueryRewriting {
    internal class ServiceNowMessages : ProviderBase {
        /// <summary>
        /// Created once during type initialization, so the constructor has run before Format first
        /// passes this instance to Localizer.S.
        /// </summary>
        private static ServiceNowMessages instance = new ServiceNowMessages();

        private ContextVariableDictionary<string, string> translations = null;
        /// <summary>
        /// Pairs each non-empty text that GetDefaultMessage can return, plus a few others, with a
        /// value through translations.D; Translate later looks entries up by the same English
        /// strings.
        /// </summary>
        public ServiceNowMessages() {
            translations = new ContextVariableDictionary<string,string>();
            translations.D("More restrictions were provided than the requested schema ('{0}') supports.", "TBD");
            translations.D("The command could not be executed within the specified timeout.", "TBD");
            translations.D("The connection is already open.", "TBD");
            translations.D("Cannot execute a command on a closed connection.", "TBD");
            translations.D("You must specify a connection object before executing the command.", "TBD");
            translations.D("Cannot read a closed data reader.", "TBD");
            translations.D("Cannot access values on result set without calling Read() at least once.", "TBD");
            translations.D("Cannot read past the last record in the result set.", "TBD");
            translations.D("This method or property cannot be called on Null values.", "TBD");
            translations.D("The specified command cannot be executed when offline.", "TBD");
            translations.D("", "TBD");
            translations.D("A connection must be opened before it can be tested.", "TBD");
            translations.D("Invalid attempt to call NextResult when reader is closed.", "TBD");
            translations.D("The requested collection ({0}) is not defined.", "TBD");
            translations.D("The provider does not support bytes type now.", "TBD");
            translations.D("Invalid parameters.", "TBD");
        }

        /// <summary>
        /// Code 500 and any code without a case, such as 999, give an empty string, so callers then
        /// show only their own text.
        /// </summary>
        private static string GetDefaultMessage(int code) {
            string message = "";
            switch (code) {
            case 101:
                message = "The command could not be executed within the specified timeout.";
                break;
            case 200:
                message = "The connection is already open.";
                break;
            case 201:
                message = "Cannot execute a command on a closed connection.";
                break;
            case 240:
                message = "You must specify a connection object before executing the command.";
                break;
            case 300:
                message = "Cannot read a closed data reader.";
                break;
            case 301:
                message = "Cannot access values on result set without calling Read() at least once.";
                break;
            case 302:
                message = "Cannot read past the last record in the result set.";
                break;
            case 401:
                message = "This method or property cannot be called on Null values.";
                break;
            case 450:
                message = "The specified command cannot be executed when offline.";
                break;
            case 500:
                message = "";
                break;
            default:
                message = "";
                break;
            }
            return message;
        }

        /// <summary>
        /// Checks e first, then each InnerException in turn, and stops at the first
        /// ProviderErrorInfo, whose T() and m() values become kind and SQL state; if none is found
        /// they stay 0 and empty. The result reuses e.Message and keeps e as its inner exception,
        /// so e must not be null.
        /// </summary>
        public static Exception WrapException(Exception e) {
            int kind = 0;
            string sqlState = "";
            Exception e1 = e;
            do {
                if(e1 == null)
                    break;
                if(e1 is ProviderErrorInfo) {
                    kind = ((ProviderErrorInfo)e1).T();
                    sqlState = ((ProviderErrorInfo)e1).m();
                    break;
                }
                e1 = e1.InnerException;
            }while(e1 != null);

            Exception e2 = new ServiceNowException(500, kind, sqlState, e.Message, e);
            return e2;
        }
        /// <summary>
        /// Returns b unchanged unless a equals Localizer.r and translations.m(b) gives a non-null
        /// value, which then replaces it; a must not be null, since Equals is called on it.
        /// </summary>
        public string Translate(string a, string b) {
            string s = b;
            if(a.Equals(Localizer.r)) {
                string m6 = translations.m(b);
                if(m6 != null)
                    s = m6;
            }
            return s;
        }

        public static string Format(string a, params object [] nX) {
            return Localizer.S(instance, a, nX);
        }

        /// <summary>
        /// Joins the code's default text and the caller's text with "--": code 201 with "x" gives
        /// "Cannot execute a command on a closed connection.--x", and an unmapped code gives just
        /// "--x". A first extra argument becomes the inner exception only if it is an Exception;
        /// all other arguments are ignored.
        /// </summary>
        public static DbException CreateDbException(int code, string defaultMessage, params object [] a) {
            DbException e = CreateError(code, GetDefaultMessage(code) + "--" + defaultMessage, a != null && a.Length > 0 ? a[0] as Exception : null);
            return e;
        }

        /// <summary>
        /// Uses only the default text, so an unmapped code produces a message of just "[code] "
        /// once the constructor adds its prefix.
        /// </summary>
        public static ServiceNowException CreateFromCode(int code) {
            ServiceNowException e = CreateError(code, GetDefaultMessage(code), null);
            return e;
        }

        public static ServiceNowException CreateWithMessage(int code, string message) {
            ServiceNowException e = CreateError(code, message, null);
            return e;
        }

        /// <summary>
        /// The same chain search as WrapException, but it starts at inner; a null inner leaves kind
        /// 0 and an empty SQL state. The code passed in is kept as given.
        /// </summary>
        public static ServiceNowException CreateError(int code, string message, Exception inner) {
            int kind = 0;
            string sqlState = "";
            Exception e1 = inner;
            do {
                if(e1 == null)
                    break;
                if(e1 is ProviderErrorInfo) {
                    kind = ((ProviderErrorInfo)e1).T();
                    sqlState = ((ProviderErrorInfo)e1).m();
                    break;
                }
                e1 = e1.InnerException;
            }while(e1 != null);

            ServiceNowException e = new ServiceNowException(code, kind, sqlState, message, inner);
            return e;
        }
    }
}
