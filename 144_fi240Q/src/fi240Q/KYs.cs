/*
 * Declares callback signatures nested in the partial class KYs. Most take a dbr or drI as the
 * first argument and return an int, and some pass extra results back to the caller through ref
 * parameters.
 */
using System;

namespace fi240Q
{
    internal partial class KYs
    {
        /// <summary>
        /// Because value is passed by ref, the callee can overwrite it, and the caller sees the new
        /// double after the call.
        /// </summary>
        public delegate int dwS(dbr context, ref double value);

        /// <summary>
        /// The types dwT, dwj and dwl share this exact signature but are distinct delegate types,
        /// so a dwT instance cannot be assigned to a dwj variable without wrapping it.
        /// </summary>
        public delegate int dwT(dbr context, string name, long value);

        public delegate int dwX(dbr context, int index, ref byte[] data);

        public delegate int dwa(drI item, int option);

        public delegate int dwb(dbr context, string name, int option);

        public delegate int dwd(drI item, int first, int second, int third, ref object result);

        public delegate void dwe(drG target);

        public delegate int dwh(dbr context, int index, ref string text);

        public delegate int dwj(dbr context, string name, long value);

        public delegate int dwk(dbr context, ref long value);

        public delegate int dwl(dbr context, string name, long value);

        public delegate int dwm(dbr context, int index);

        public delegate int dwn(dbr context, string name, int index, ref int result);

        public delegate void dwp(dbm target);

        public delegate int dwr(dbr context, string name, drI item, int option, ref int result);

        public delegate IntPtr dwu(dbr context, IntPtr pointer, string name);

        public delegate void dwv(drI item);

        public delegate int dww(drI item, int first, int second, int third);

        public delegate byte[] dwy(dIT state, byte[] data, uint length, int mode);

        public delegate void dwz(dIT state, int code, short value);
    }
}
