/*
 * Exposes the _request object, a mostly read-only view of the HTTP request taken from
 * httpContext.w(). Ol splits the name at its first colon and uses the lowercased prefix to pick
 * the source: none, qstring or querystring, form, server, auth or other. OO lists the names those
 * sources offer, with their prefixes. Ob accepts only transfer. With no httpContext, Ol returns
 * null, OO returns an empty list, and a transfer does nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace dlo150p
{
    internal sealed class Caq : Cak
    {
        private CJB httpContext = null;

        public Caq()
            : base()
        {
            httpContext = Cmv.I();
            M = "_request";
        }

        public override Cat Rf(string encode, bool isNamed)
        {
            // encode is ignored; each call returns a fresh instance, which calls Cmv.I() again.
            Caq dyContext = new Caq();
            Cat result = dyContext; ;

            return result;
        }

        /// <summary>
		/// Gets the value of the attribute name passes as Value.
		/// </summary>
		/// <param name="Value">The attribute name.</param>
		public override string Ol(string Value, bool isNamed)
        {
            string context = "";
            string contextValue = Value;

            string returnValue = null;

            int colonIndex = Value.IndexOf(':');

            // Only the prefix is lowercased; the name after the colon is passed on as written. For
            // example, "QString:id" selects the qstring branch with the name id.
            if (colonIndex != -1)
            {
                context = Cuo.t(Value, 0, colonIndex).ToLower();
                contextValue = Cuo.c(Value, colonIndex + 1);
            }

            if (httpContext != null)
            {
                CJt request = httpContext.w();

                if (context.Equals(""))
                {
                    // With no prefix, body in any case is read through q, and an IOException is
                    // rethrown as a CodedException with code _request.body. Any other name goes to
                    // N.
                    if (Value.ToLower().Equals("body"))
                    {
                        try
                        {
                            return request.q();
                        }
                        catch (IOException ioe)
                        {
                            throw new CodedException("_request.body", "Could not read request body." + CxP.p(ioe));
                        }
                    }
                    else
                        returnValue = request.N(contextValue);
                }
                else if (context.Equals("qstring") || context.Equals("querystring"))
                {
                    // qstring and querystring are treated as the same prefix.
                    returnValue = request.c(contextValue);
                }
                else if (context.Equals("form"))
                {
                    returnValue = request.p(contextValue);
                }
                else if (context.Equals("server"))
                {
                    returnValue = request.F(contextValue);
                }
                else if (context.Equals("auth"))
                {
                    // Only isauthenticated is recognised here, returned as the ToString of B();
                    // other names give null.
                    if (contextValue.ToLower().Equals("isauthenticated"))
                    {
                        returnValue = (request.B()).ToString();
                    }
                }
                else if (context.Equals("other"))
                {
                    if (contextValue.ToLower().Equals("applicationpath"))
                    {
                        // A null application path is returned as an empty string, so callers get
                        // text rather than null for this name.
                        returnValue = (request.M() == null) ? "" : request.M();
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Returns a list of all properties in the current structure.
        /// </summary>
        /// <returns>List of proeprties in the current context.</returns>
        public override ObjectList OO(string pattern, bool nested)
        {
            if (pattern == null)
                pattern = "*";

            ObjectList toReturn = new ObjectList();

            string tmp = "";
            string[] tmpArray1 = new string[] { "body" };

            // Each candidate is prefixed with qstring:, form: or server: and kept only when Cre.c
            // accepts it against pattern. body is checked last, and only when a context exists.
            if (httpContext != null)
            {
                string[] tmpArray2 = httpContext.w().U();
                for (int i = 0; i < tmpArray2.Length; i++)
                {
                    tmp = "qstring:" + tmpArray2[i];
                    if (Cre.c(tmp, pattern))
                        toReturn.Add(tmp);
                }

                tmpArray2 = httpContext.w().o();
                for (int i = 0; i < tmpArray2.Length; i++)
                {
                    tmp = "form:" + tmpArray2[i];
                    if (Cre.c(tmp, pattern))
                        toReturn.Add(tmp);
                }

                tmpArray2 = httpContext.w().T();
                for (int i = 0; i < tmpArray2.Length; i++)
                {
                    tmp = "server:" + tmpArray2[i];
                    if (Cre.c(tmp, pattern))
                        toReturn.Add(tmp);
                }

                for (int i = 0; i < tmpArray1.Length; i++)
                {
                    tmp = tmpArray1[i];

                    if (Cre.c(tmp, pattern))
                        toReturn.Add(tmp);
                }
            }

            return toReturn;
        }

        /// <summary>
        /// Assigns the value to the Context object attribute named in 'Value'.
        /// </summary>
        /// <param name="Value">The attribute name.</param>
        /// <param name="value">The value to be assigned.</param>
		public override void Ob(string Value, string value)
        {
            string context = "";
            string contextValue = Value;

            int colonIndex = Value.IndexOf(':');

            if (colonIndex != -1)
            {
                context = Cuo.t(Value, 0, colonIndex).ToLower();
                contextValue = Cuo.c(Value, colonIndex + 1);
            }

            // The prefix is ignored, so "x:transfer" also reaches transfer. Every other name
            // throws, even when no httpContext exists.
            if (contextValue.Equals("transfer"))
            {
                if (httpContext != null)
                {
                    httpContext.w().u(value);
                }
            }
            else
                throw new CodedException("rsb:item", "You cannot set this attribute of the http request.");
        }
    }
}
