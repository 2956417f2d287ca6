/*
 * Gives t, which builds OW errors through BQ.y using the shared static instance L, and a message
 * table that C consults.
 */
using System;

namespace belmelia
{
    internal class AHS : U
    {

        private vJd<string, string> messages = null;
        protected internal AHS()
        {
            messages = new vJd<string, string>();
            messages.k("Column {0} is required", "");
            messages.k("Operator {0} not supported", "");
        }

        /// <summary>
        /// Returns message unchanged unless language equals BQ.H and the table's entry passes
        /// rH.Le; a null language throws NullReferenceException from Equals.
        /// </summary>
        public string C(string language, string message)
        {
            string result = message;

            if (language.Equals(BQ.H))
            {
                string translated = messages.b(message);
                if (!rH.Le(translated))
                {
                    result = translated;
                }
            }

            return result;
        }

        public static OW t(string code, string message, params object[] args)
        {
            OW error = BQ.y(L, code, message, args);

            return error;
        }

        public static AHS L = new AHS();
    }
}
