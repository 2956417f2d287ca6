using System;
using System.Collections.Generic;

namespace dlo150p
{
    /// <summary>
    /// Script object named "_session" for reading and writing HTTP session values.
    /// </summary>
    internal sealed class CJS : Cak
    {
        public string E = "*";
        private CJB httpContext = null;

        public CJS()
            : base()
        {
            httpContext = Cmv.I();
            M = "_session";
        }


        public override Cat Rf(string encode, bool isNamed)
        {
            CJS dyContext = new CJS();
            dyContext.E = encode;
            Cat result = dyContext; ;

            return result;
        }

        /// <summary>
		/// Returns the value of the 'Value' attribute of the http session
		/// </summary>
		/// <param name="Value">The attribute name.</param>
		/// <returns>The value of the attribute.</returns>
		public override string Ol(string Value, bool isNamed)
        {
            string returnValue = null;

            if ((httpContext != null) && (httpContext.l() != null))
            {
                // Keys are lowercased on both read and write, so session names are
                // case-insensitive from scripts.
                returnValue = httpContext.l().r(Value.ToLower());
            }
            else
            {
                // Reading or writing without a session throws, whereas listing simply returns an
                // empty list.
                throw new CodedException("rsb:session", "An http session is not associated with the current request.");
            }

            return returnValue;
        }


        /// <summary>
        /// Lists all the properties of the current context.
        /// </summary>
        /// <returns>List of properties of the current context.</returns>
        public override ObjectList OO(string pattern, bool nested)
        {
            if (pattern == null)
                pattern = "*";
            ObjectList toReturn = new ObjectList();

            if ((httpContext != null) && (httpContext.l() != null))
            {
                string[] tmp = httpContext.l().u();

                for (int i = 0; i < tmp.Length; i++)
                {
                    // A name is listed only if it matches both the requested pattern and the
                    // pattern given to Rf.
                    if (Cre.c(tmp[i], pattern) && Cre.c(tmp[i], E))
                    {
                        toReturn.Add(tmp[i]);
                    }
                }
            }
            return toReturn;
        }

        /// <summary>
        /// Sets the value of an attribute.
        /// </summary>
        /// <param name="Value">The attribute name</param>
        /// <param name="value">The value of the attribute</param>
		public override void Ob(string Value, string value)
        {
            if ((httpContext != null) && (httpContext.l() != null))
            {
                httpContext.l().o((Value.ToLower()), value);
            }
            else
            {
                throw new CodedException("rsb:session", "An http session is not associated with the current request.");
            }

        }
    }
}
