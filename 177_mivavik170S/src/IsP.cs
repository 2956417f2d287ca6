/*
 * Keeps a table of error message texts, each keyed by itself, and returns the table's text for a
 * message only when the requested name equals Rk.s; otherwise it returns the given default. c
 * passes the shared instance N and its own arguments on to Rk.k.
 */
using System;
using System.Data.CData.MongoDB;

namespace mivavik170S
{
    internal class IsP : AO
    {
        private AAz<string, string> A = null;

        protected internal IsP()
        {
            // Every entry maps a message to the identical text, so a lookup hit returns the same
            // wording as the default it replaces.
            this.A = new AAz<String, String>();
            this.A.j("Invalid JSON markup.", "Invalid JSON markup.");
            this.A.j("Expects a colon.", "Expects a colon.");
            this.A.j("Expects a quote.", "Expects a quote.");
            this.A.j("The function is not defined.", "The function is not defined.");
            this.A.j("The BSON message is invalid.", "The BSON message is invalid.");
            this.A.j("The element name can't be empty.",
                "The element name can't be empty.");
            this.A.j("The element is not supported.",
                "The element is not supported.");
            this.A.j("The element is Deprecated.",
                "The element is Deprecated.");
            this.A.j("'{0}' is invalid value for type '{1}'.",
                "'{0}' is invalid value for type '{1}'.");
            this.A.j("The key can't be empty.",
                "The key can't be empty.");
            this.A.j("The type is not supported. ({0})",
                "The type is not supported. ({0})");
            this.A.j("The types do not match. ",
                "The types do not match. ");
            this.A.j("The element doesn't exist. ",
                "The element doesn't exist. ");
            this.A.j("Cannot read bytes from the stream.",
                "Cannot read bytes from the stream.");
            this.A.j("Cannot write bytes to the stream.",
                "Cannot write bytes to the stream.");
            this.A.j("The index is out of range.",
                "The index is out of range.");
            this.A.j("The object type is not supported.",
                "The object type is not supported.");
        }

        /// <summary>
        /// Starts from de_falut and replaces it only when bname equals Rk.s and the table lookup
        /// gives a non-null text. bname must not be null, because Equals is called on it.
        /// </summary>
        public string Z(String bname, String de_falut)
        {
            string tResult = de_falut;
            if (bname.Equals(Rk.s))
            {
                string tNewResult = A.a(de_falut);
                if (tNewResult != null)
                {
                    tResult = tNewResult;
                }
            }
            return tResult;
        }

        /// <summary>
        /// Built once when the type is initialized and passed by c on every call, so all callers
        /// share this one table.
        /// </summary>
        public static IsP N = new IsP();
        public static RU c(string str, string str2, params object[] objArr)
        {
            RU rResult = Rk.k(N, str, str2, objArr);
            return rResult;
        }
    }
}
