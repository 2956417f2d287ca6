/*
 * Builds the provider's SQLException objects. Numeric codes map to fixed message text, and any
 * wrapped exception's InnerException chain is searched for the first GEm, whose k() and I() become
 * the exception's kind and SQL state. The public helpers e, y and V all funnel into O, while E
 * does the same chain walk with a fixed code of 500. A single static instance is handed to al.E by
 * f, and d is the per-value hook that can swap a message for its entry in the sqlStates table.
 */
using System;
using System.Data.CData.SQL;

namespace ruo240C
{
    internal class G : H
    {
        /// <summary>
        /// Created once at type initialization; it is the instance f passes to al.E, so d on this
        /// object is the one that runs.
        /// </summary>
        static G instance = new G();

        private GYl<string, string> sqlStates = null;

        public G()
        {
            // Each known message text is paired with "TBD" here; d looks a value up in this table.
            sqlStates = new GYl<string, string>();

            sqlStates.f("More restrictions were provided than the requested schema ('{0}') supports.", "TBD");
            sqlStates.f("The command could not be executed within the specified timeout.", "TBD");
            sqlStates.f("The connection is already open.", "TBD");
            sqlStates.f("Cannot execute a command on a closed connection.", "TBD");
            sqlStates.f("You must specify a connection object before executing the command.", "TBD");
            sqlStates.f("Cannot read a closed data reader.", "TBD");
            sqlStates.f("Cannot access values on result set without calling Read() at least once.", "TBD");
            sqlStates.f("Cannot read past the last record in the result set.", "TBD");
            sqlStates.f("This method or property cannot be called on Null values.", "TBD");
            sqlStates.f("The specified command cannot be executed when offline.", "TBD");
            sqlStates.f(C.f(64), "TBD");
            sqlStates.f("A connection must be opened before it can be tested.", "TBD");
            sqlStates.f("Invalid attempt to call NextResult when reader is closed.", "TBD");
            sqlStates.f("The requested collection ({0}) is not defined.", "TBD");
            sqlStates.f("The provider does not support bytes type now.", "TBD");
            sqlStates.f("Invalid parameters.", "TBD");
        }

        /// <summary>
        /// Codes outside the listed cases, including 0 and negative values, all fall to the default
        /// text. For example, 300 returns "Cannot read a closed data reader.", and 999 returns
        /// C.f(24).
        /// </summary>
        private static string GetMessage(int pr)
        {
            switch (pr)
            {
                case 101:
                    {
                        return "The command could not be executed within the specified timeout.";
                    }
                case 200:
                    {
                        return "The connection is already open.";
                    }
                case 201:
                    {
                        return "Cannot execute a command on a closed connection.";
                    }
                case 240:
                    {
                        return "You must specify a connection object before executing the command.";
                    }
                case 300:
                    {
                        return "Cannot read a closed data reader.";
                    }
                case 301:
                    {
                        return "Cannot access values on result set without calling Read() at least once.";
                    }
                case 302:
                    {
                        return "Cannot read past the last record in the result set.";
                    }
                case 401:
                    {
                        return "This method or property cannot be called on Null values.";
                    }
                case 450:
                    {
                        return "The specified command cannot be executed when offline.";
                    }
                case 500:
                    {
                        return C.f(64);
                    }
                default:
                    {
                        return C.f(24);
                    }
            }
        }

        /// <summary>
        /// The caller's error must not be null, because its Message is read. The result always
        /// carries code 500, with the original error kept as the inner exception.
        /// </summary>
        public static Exception E(Exception error)
        {
            int errorCode = 0;
            string errorState = "";

            Exception curr = error;
            // Only the outermost GEm in the chain is used. If none is found, kind stays 0 and the
            // SQL state stays empty.
            while (curr != null)
            {
                if (curr is GEm)
                {
                    errorCode = ((GEm)curr).k();
                    errorState = ((GEm)curr).I();
                    break;
                }
                else
                {
                    curr = curr.InnerException;
                }
            }

            Exception e = new SQLException(500, errorCode, errorState, error.Message, error);
            return e;
        }

        public string d(string attr
            , string value)
        {
            string v = value;
            // The lookup happens only for the attribute equal to al.att. A null result keeps the
            // original value, so messages missing from the table pass through unchanged.
            if (attr.Equals(al.att))
            {
                string pv = sqlStates.E(value);
                if (pv != null)
                {
                    v = pv;
                }
            }
            return v;
        }

        public static string f(string earr
        , params object[] yr)
        {
            string vy = al.E(instance, earr, yr);
            return vy;
        }

        public static System.Data.Common.DbException e(int error
        , string message, params object[] list)
        {
            // The table text and the caller's text are joined with "--". For example, e(201, "x")
            // gives "Cannot execute a command on a closed connection.--x", and the SQLException
            // constructor then prefixes "[201] ". Only list[0] is considered as the inner
            // exception, and only when it is an Exception; anything else yields null.
            System.Data.Common.DbException be = O(error, GetMessage(error) + "--"
                + message
                , list != null && list.Length > 0 ? list[0] as Exception : null
                );
            return be;
        }

        public static SQLException y(int code)
        {
            // Uses only the table text for the code, with no inner exception, so kind is 0 and the
            // state is empty.
            SQLException re = O(code, GetMessage(code), null);
            return re;
        }

        public static SQLException V(int code
        , string message)
        {
            // The caller's message is used as given; the message table is not consulted.
            SQLException re = O(code, message, null);
            return re;
        }

        public static SQLException O(int code
        , string message, Exception ex)
        {
            int ec = 0;
            string es = "";

            Exception curr = ex;
            // Same chain walk as E. A null ex skips the loop, leaving kind 0 and an empty state.
            while (curr != null)
            {
                if (curr is GEm)
                {
                    ec = ((GEm)curr).k();
                    es = ((GEm)curr).I();
                    break;
                }
                else
                {
                    curr = curr.InnerException;
                }
            }

            SQLException re = new SQLException(code, ec, es, message, ex);
            return re;
        }
    }
}
