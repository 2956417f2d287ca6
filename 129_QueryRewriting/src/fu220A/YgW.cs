/*
 * Supplies message text for errors built through the static o factory, which passes the shared
 * instance r to nQ.X. x swaps in the mapped text only when the language equals nQ.O and pf.DY does
 * not reject the lookup result; otherwise the message is returned unchanged.
 */
using System;
namespace fu220A
{
    class YgW : I
    {
        cXs<string, string> messages = null;
        protected internal YgW()
        {
            // Each key maps to itself, so these texts come back unchanged.
            this.messages = new cXs<string, string>();
            this.messages.em("{0} column is required in INSERT statement.", "{0} column is required in INSERT statement.");
            this.messages.em("{0} operator is not supported.", "{0} operator is not supported.");
            this.messages.em("{0} is required in WHERE clause.", "{0} is required in WHERE clause.");
            this.messages.em("{0} connection parameter is required.", "{0} connection parameter is required.");
            this.messages.em("Invalid Datetime format specified (\" + {0} + \")", "Invalid Datetime format specified (\" + {0} + \")");
        }
        public string x(string language, string message)
        {
            string result = message;
            if (language.Equals(nQ.O))
            {
                string translated = this.messages.f(message);
                if (!pf.DY(translated))
                {
                    result = translated;
                }
            }
            return result;
        }
        public static Dg o(string code, string message, params object[] args)
        {
            Dg error = nQ.X(r, code, message, args);
            return error;
        }
        /// <summary>
        /// Created once with the type; o depends on it.
        /// </summary>
        public static YgW r = new YgW();
    }
}
