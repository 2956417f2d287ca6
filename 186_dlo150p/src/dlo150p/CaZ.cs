/*
 * Exposes the _response object, which reads and changes the HTTP response through httpContext.D().
 * A name may carry a prefix before its first colon. The prefix matters only for header; all other
 * properties are chosen by the text after the colon. Every action is skipped when no httpContext
 * was obtained at construction, so reads then return null and writes do nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace dlo150p
{
    internal sealed class CaZ : Cak
    {
        public string n = "*";
        private ChJ thread = null;
        private CJB httpContext = null;

        public CaZ(ChJ uriThread)
            : base()
        {
            thread = uriThread;
            httpContext = Cmv.I();
            M = "_response";

        }

        public override Cat Rf(string encode, bool isNamed)
        {
            CaZ dyContext = new CaZ(thread);
            // encode is stored in n on the new instance, and the thread is shared with the
            // original.
            dyContext.n = encode;
            Cat result = dyContext; ;

            return result;
        }

        /// <summary>
        /// Returns the value of the 'Value' attribute of the http response
        /// </summary>
        /// <param name="Value">The attribute name.</param>
        /// <returns>The value of the attribute.</returns>
        public override string Ol(string Value, bool isNamed)
        {
            string context = "";
            string contextValue = Value;

            string returnValue = null;

            // For example, "response:redirect" and "redirect" both reach the redirect branch.
            // Names other than redirect and buffer give null.
            int colonIndex = Value.IndexOf(':');

            if (colonIndex != -1)
            {
                context = Cuo.t(Value, 0, colonIndex).ToLower();
                contextValue = Cuo.c(Value, colonIndex + 1);
            }

            if (contextValue.Equals("redirect"))
            {
                if (httpContext != null)
                {
                    returnValue = httpContext.D().j();
                }
            }
            else if (contextValue.Equals("buffer"))
            {
                if (httpContext != null)
                {
                    returnValue = httpContext.D().s().ToString();
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Lists all the properties of the current context.
        /// </summary>
        /// <returns>List of properties of the current context.</returns>
        public override ObjectList OO(string pattern, bool nested)
        {
            // The same four names are returned for any pattern; a null pattern is replaced by "*"
            // but never applied.
            if (pattern == null)
                pattern = "*";

            ObjectList toReturn = new ObjectList();
            string[] tmpArray1 = new string[] { "writefile", "header", "redirect", "statuscode" };

            for (int i = 0; i < tmpArray1.Length; i++)
            {
                toReturn.Add(tmpArray1[i]);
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
            string context = "";
            string contextValue = Value;

            int colonIndex = Value.IndexOf(':');

            if (colonIndex != -1)
            {
                context = Cuo.t(Value, 0, colonIndex).ToLower();
                contextValue = Cuo.c(Value, colonIndex + 1);
            }

            // A header: prefix sets the header named after the colon. This check stands apart from
            // the chain below, so that name is still compared with the property names that follow.
            if (context.Equals("header"))
            {
                if (httpContext != null)
                {
                    httpContext.D().s(contextValue, value);
                }
            }

            if (contextValue.Equals("statuscode"))
            {
                if (httpContext != null)
                {
                    // The value goes through Pnh.D and is cast to int before being set as the
                    // status code.
                    httpContext.D().J((int)Pnh.D(value));
                }
            }
            else if (contextValue.Equals("statusdescription"))
            {
                if (httpContext != null)
                {
                    httpContext.D().d(value);
                }
            }
            else if (contextValue.Equals("redirect"))
            {
                if (httpContext != null)
                {
                    try
                    {
                        httpContext.D().m(value);
                    }
                    catch(IOException ioe)
                    {
                        // An IOException from the redirect is rethrown as a CodedException with
                        // code _response.redirect, with the exception text appended.
                        throw new CodedException("_response.redirect", "Could not redirect." + CxP.p(ioe));
                    }
                }
            }
            else if (contextValue.Equals("writefile"))
            {
                if (httpContext != null)
                {
                    // The value is resolved against the thread by Cff.Q before it is written. An
                    // IOException becomes a CodedException with code _response.writefile.
                    string filename = Cff.Q(thread, value);

                    try
                    {
                        httpContext.D().t(filename);
                    }
                    catch (IOException ioe)
                    {
                        throw new CodedException("_response.writefile", "Could not write the file to response." + CxP.p(ioe));
                    }
                }
            }
            else if (contextValue.Equals("buffer"))
            {
                if (httpContext != null)
                {
                    // The value is converted by Pnh.Y before it is handed to the response.
                    // Unrecognised names fall through the whole chain with no error.
                    httpContext.D().W(Pnh.Y(value));
                }
            }
        }
    }
}
