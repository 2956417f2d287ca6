/*
 * Builds the provider's exceptions from numeric codes and holds a table of its message texts. The
 * static factory methods take a standard message from GetStandardMessage or from the caller,
 * optionally add caller text, and then create a SharePointException. Before building the
 * exception, they walk the inner-exception chain and copy detail values from the first
 * IErrorDetails found. One static instance holds the message table, which FormatMessage passes to
 * ResourceHelper and ResolveMessage reads.
 */
using System;
using System.Data.Common;
using System.Data.CData.SharePoint;

namespace SharePointConnector
{
    /// <summary>
    /// contains all the error msgs for the message
    /// <summary>
    internal class ProviderErrors : ProviderBase
    {
        /// <summary>
        /// Created when the type is initialized, so the table is filled before FormatMessage first
        /// passes the instance on.
        /// </summary>
        private static ProviderErrors instance = new ProviderErrors();

        /// <summary>
        /// Filled in the constructor; ResolveMessage reads it and falls back to its own input when
        /// no entry is returned.
        /// </summary>
        private MessageTable<string, string> messages = null;

        /// <summary>
        /// constructor
        /// <summary>
        public ProviderErrors()
        {
            // Each known English message is registered paired with the same second argument, so
            // the table is rebuilt for every instance constructed.
            this.messages = new MessageTable<string, string>();
            this.messages.S("More restrictions were provided than the requested schema ('{0}') supports.", "TBD");
            this.messages.S("The command could not be executed within the specified timeout.", "TBD");
            this.messages.S("The connection is already open.", "TBD");
            this.messages.S("Cannot execute a command on a closed connection.", "TBD");
            this.messages.S("You must specify a connection object before executing the command.", "TBD");
            this.messages.S("Cannot read a closed data reader.", "TBD");
            this.messages.S("Cannot access values on result set without calling Read() at least once.", "TBD");
            this.messages.S("Cannot read past the last record in the result set.", "TBD");
            this.messages.S("This method or property cannot be called on Null values.", "TBD");
            this.messages.S("The specified command cannot be executed when offline.", "TBD");
            this.messages.S("", "TBD");
            this.messages.S("A connection must be opened before it can be tested.", "TBD");
            this.messages.S("Invalid attempt to call NextResult when reader is closed.", "TBD");
            this.messages.S("The requested collection ({0}) is not defined.", "TBD");
            this.messages.S("The provider does not support bytes type now.", "TBD");
            this.messages.S("Invalid parameters.", "TBD");
        }

        #region Messages

        /// <summary>
        /// Helper function for getting standard error message
        /// <summary>
        private static string GetStandardMessage(int a)
        {
            // Maps a code to its fixed English text. For example, 201 gives "Cannot execute a
            // command on a closed connection.", while 500 and any unlisted code such as 999 give
            // empty text.
            switch (a)
            {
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

        #endregion

        #region Exception

        /// <summary>
        /// Helper function for processing unmanaged exception
        /// <summary>
        public static Exception WrapException(Exception a)
        {
            // get correct message based on exception type
            int b = 0;
            string c = "";
            Exception e = a;
            // Checks a, then a.InnerException, and so on, stopping at the first IErrorDetails.
            // When an outer exception wraps such an exception, the inner one's values are used;
            // with none in the chain, b stays 0 and c stays empty.
            do
            {   if (e == null)
                    break;
                if (e is IErrorDetails)
                {
                    b = ((IErrorDetails)e).a();
                    c = ((IErrorDetails)e).G();
                    break;
                }
                e = e.InnerException;
            }
            while (e != null);
            // The outer code is always 500, and the wrapped exception's own message is kept as the
            // message, with the exception itself as inner.
            Exception i = new SharePointException(500, b, c, a.Message, a);
            return i;
        }

        /// <summary>
        /// Helper function for getting localized error message
        /// <summary>
        public string ResolveMessage(string a, string b)
        {
            string c = b;
            // The table is consulted only when a equals ResourceHelper.s; otherwise b is returned
            // unchanged, and a null lookup result also leaves b.
            if (a.Equals(ResourceHelper.s))
            {
                string e = this.messages.S(b);
                if (e != null)
                    c = e;
            }
            return c;
        }

        /// <summary>
        /// Helper function for getting localized error message
        /// <summary>
        public static string FormatMessage(string a, params object[] b)
        {
            string c = ResourceHelper.k(instance, a, b);
            return c;
        }

        /// <summary>
        /// Helper function for getting a DbException
        /// <summary>
        public static DbException CreateDbException(int a, string b, params object[] c)
        {
            // Joins the standard text and b with "--"; code 201 with b "query" gives "Cannot
            // execute a command on a closed connection.--query". Only c[0] is used as inner, and
            // only when it is an Exception.
            DbException e = CreateSharePointException(a, ProviderErrors.GetStandardMessage(a) + "--" + b, (c != null && c.Length > 0) ? (c[0] as Exception) : null);
            return e;
        }

        /// <summary>
        /// Helper function for getting exception with given number
        /// <summary>
        public static SharePointException CreateExceptionFromCode(int a)
        {
            // No inner exception is passed, so the detail code is 0 and the detail text is empty.
            SharePointException b = CreateSharePointException(a, ProviderErrors.GetStandardMessage(a), null);
            return b;
        }

        /// <summary>
        /// Helper function for getting exception with given number and exception source
        /// <summary>
        public static SharePointException CreateExceptionWithMessage(int a, string b)
        {
            // The caller's text replaces the standard message for the code.
            SharePointException c = CreateSharePointException(a, b, null);
            return c;
        }

        /// <summary>
        /// Helper function for getting exception with given number, exception source
        /// and inner exception
        /// <summary>
        public static SharePointException CreateSharePointException(int a, string b, Exception c)
        {
            // get correct message based on exception type
            int e = 0;
            string i = "";
            Exception j = c;
            // Same chain walk as WrapException; a null c ends the loop at once with the defaults 0
            // and empty text.
            do
            {
                if (j == null)
                    break;
                if (j is IErrorDetails)
                {
                    e = ((IErrorDetails)j).a();
                    i = ((IErrorDetails)j).G();
                    break;
                }
                j = j.InnerException;
            }
            while (j != null);
            // Arguments are the caller's code, the detail code, the detail text, the message and
            // the original inner exception, in that order.
            SharePointException l = new SharePointException(a, e, i, b, c);
            return l;
        }

        #endregion
    }
}
