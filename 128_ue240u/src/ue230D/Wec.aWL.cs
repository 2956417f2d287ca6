/*
 * Declares the delegate signatures nested in WeL that other code can use to hold and invoke
 * matching methods, plus a static helper with one method. The delegates share no state and have no
 * bodies, so any order of calls and every behaviour comes from the methods bound to them.
 */
using System.Security;
using System.Web;
using System.Xml.XPath;
 
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using System.Runtime.ExceptionServices;
using System.Management;
using System.Diagnostics.Tracing;
using System.Reflection.Emit;
using System.Runtime.Remoting;
using System.Security.Cryptography;

namespace ue230D {
    internal partial class WeL {

            /// <summary>
            /// Because value is passed by ref, the bound method can write a number back into the
            /// caller's variable as well as return an int.
            /// </summary>
            public delegate int sl(zn handle, ref int value);

            public delegate int sn(zn handle, int value);

            public delegate int so(object value);

            public delegate void sr(object target, string value);

            public delegate int ss(zn handle, long value);

            public delegate int st(zn handle);

            public delegate int su(zn handle, int value);

            /// <summary>
            /// Only result is passed by ref, so the bound method can hand an object back alongside
            /// its int return.
            /// </summary>
            public delegate int sz(zn handle, int value, int first, int second, ref object result);

            public delegate void zE(object target);

            public delegate void zJ(XEQ owner, int index);

            public delegate void zK(XEQ owner, XEu item, uint first, uint second);

            public delegate int zP(XEQ owner);

            public delegate XEQ zX(int index, bool flag);

            public delegate XEu zY(XEQ owner, uint position, int count);

            /// <summary>
            /// Passing owner by ref lets the bound method replace the caller's reference itself,
            /// not only change the object it points to.
            /// </summary>
            public delegate void zb(ref XEQ owner);

            public delegate void zo(XEQ owner, XEu item, bool flag);

            public delegate void zr(XEQ owner, uint position);

            public delegate void si(XPn item);

    }
   

    static class Wec {

        /// <summary>
        /// The local is set to false and never reassigned, so every call returns false and touches
        /// no other state.
        /// </summary>
        public static bool  g() {

            bool result = false;
			
            return result;
        }       
    }

}
