/*
 * Holds a 24-character text that D accepts in two forms. One is the wrapped form ObjectId("...");
 * the other, when the mode is default, is a bare 24-character string. D does the parsing and
 * returns null for anything it rejects, and w is D with the default mode. T returns the stored
 * text as it is, or passes it through lms.j when the mode is lNK.I.
 */
using System;
using System.ComponentModel.Design;
using System.Transactions;
using System.Web.Security;
using System.Security.Cryptography;
using System.Runtime.Serialization.Json;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Linq.Expressions;
using Microsoft.VisualBasic;
using System.Management;
using System.Management.Instrumentation;
using System.Runtime.CompilerServices;
namespace dgp220H
{
    /// <summary>
    /// Represent ObjectId value in ordinary string format
    /// 
    /// </summary>
    internal sealed class lrK
    {
        private static string Prefix = yh.bh("ObjectId(\"");
        private string value;

        /// <summary>
        /// Initializes a new instance of the  class.
        /// </summary> 

        private lrK(string value)
        {
            this.value = value;
        }

        /// <summary>
        /// Attempts to construct ObjectIdValue
        /// </summary> 
        /// <param name="text"></param>
        /// <returns></returns>
        public static lrK w(string text)
        {
            lrK result = D(text, default(lNK));
            return result;
        }
        public static lrK D(string text, lNK mode)
        {
            string trimmed = yh.bh(text);
            lrK result;
            bool notWrapped = !trimmed.StartsWith(lrK.Prefix) || !trimmed.EndsWith("\")");
            if (!notWrapped)
            {
                trimmed = aKX.T(trimmed, Prefix.Length, trimmed.Length - 2);
                // When the wrapped inner part is not 24 characters, trimmed already holds that
                // stripped part. The bare check below then tests it again and fails on length too,
                // so such input always ends in null.
                notWrapped = !(trimmed.Length == 24);
                if (!notWrapped)
                {
                    return new lrK(trimmed);
                }
            }
            // A bare string is accepted only when mode equals default(lNK) and its length is 24;
            // any other mode accepts nothing but the wrapped form.
            notWrapped = mode != default(lNK) || !(trimmed.Length == 24);
            if (!notWrapped)
            {
                result = new lrK(trimmed);
            }
            else
            {
                result = null;
            }
            return result;
        }
        public string T(lNK mode)
        {
            string result;
            bool plain = !(lNK.I == mode);
            if (!plain)
            {
                result = lms.j(lms.q, value, true);
            }
            else
            {
                result = value;
            }
            return result;
        }
    }
}
