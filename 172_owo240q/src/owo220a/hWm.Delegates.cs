/*
 * Declares delegate types nested in the partial class hWm. Callers must match these signatures
 * exactly. Most take an hWm.gn context first and return an int. Several hand values back through
 * ref parameters, and a few return IntPtr handles or byte arrays instead.
 */
using System;
using System.Text;

namespace owo220a
{
    internal partial class hWm
    {
        public delegate int rw(hWm.gn context, ref double value);

        public delegate int rd(hWm.gn context, string name, int length, StringBuilder buffer);

        public delegate int st(hWm.gn context, ref long value);

        public delegate int qt(hWm.gn context, string name, int length, ref int result);

        /// <summary>
        /// Because buffer is passed by ref, an implementation may replace the array itself, so
        /// callers should reread their variable after the call.
        /// </summary>
        public delegate int ru(hWm.gn context, int length, ref byte[] buffer);

        public delegate int sw(hWm.gn context, string name, long value);

        public delegate void rg(hWm.fK state, int code, short flags);

        public delegate int su(hWm.gn context, string name, long value);

        public delegate IntPtr ri(hWm.gn context, string name);

        public delegate int rt(hWm.gn context, IntPtr handle);

        public delegate int ov(hWm.gn context, string name, hWm.Vg target, int length, ref int result);

        public delegate int ou(hWm.Vg target, int value);

        public delegate void rp(hWm.qK item);

        public delegate byte[] rq(hWm.fK state, byte[] data, uint length, int offset);

        public delegate int tg(object value);

        public delegate void of(hWm.Vg target);

        public delegate IntPtr ro(hWm.gn context, IntPtr handle, string name);

        /// <summary>
        /// Passing state by ref lets an implementation assign the caller's own variable, unlike rg
        /// and rq.
        /// </summary>
        public delegate void rz(ref hWm.fK state);
    }
}
