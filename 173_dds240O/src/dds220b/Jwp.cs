using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Data.Odbc;
using System.Runtime;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Web;

namespace dds220b
{
    // Class JwP
    internal partial class JwP
    {
        // Delegate Class ew
        public delegate int ew(xu v1, int l, int h, int i);
        // Delegate Class pb
        public delegate void pb(aag v1);
        // Delegate Class ir
        public delegate int ir(aaq v1, int l, ref byte[] i);
        // Delegate Class ng
        public delegate int ng(aaq v1, string l, long i);
        // Delegate Class jc
        public delegate int jc(aaq v1, ref long l);
    }

    // Class Jwq
    internal static class Jwq
    {
        /// <summary>
        /// Has no inputs and no branches, so every call returns false; callers that branch on it
        /// always take the false path.
        /// </summary>
        public static bool V()
        {
            // The result is fixed at false here and never reassigned before the return.
            bool vReturn = false;
            return vReturn;
        }
    }
}
