/*
 * Wraps a YiH component. The constructor applies a fixed set of defaults, including the strings
 * "3DES" and "SHA256", and ignores YKM. v passes a string through component.e with YKM rethrown as
 * YSb, x reads a string from component.x(), and three virtual callbacks forward to an optional YSM
 * listener. Dispose nulls the component.
 */
using System;
using System.Security.Cryptography;
namespace ruo200u
{
    internal class YSj : YbQ, System.IDisposable
    {
        private YiH component = null;
        private YSM listener = null;
        public YSj()
        : this(null)
        {
        }
        public YSj(YSM owner)
        : this(owner, null)
        {
        }
        public YSj(YSM owner, object source)
        {
            this.listener = owner;
            try
            {
                component = new YiH(this, source == null ? this : source);
                component.T(true);
                component.j("3DES");
                component.v(true);
                component.p(false);
                component.N(false);
                component.Tq("");
                component.Tj(new byte[0]);
                component.u("");
                component.Tw("");
                component.R(true);
                component.a("SHA256");
                component.b(false);
                component.M(false);
            }
            catch (YKM)
            {
            }

        }
        public void Dispose()
        {
            bool disposed = component == null;
            if (!disposed)
            {
                component.Dispose();
                component = null;
            }

        }
        /// <summary>
        /// Not wrapped, and it calls Ny on whatever component.x() returns, so a null there throws
        /// NullReferenceException.
        /// </summary>
        public string x()
        {
            string value = component.x().Ny();
            return value;
        }
        /// <summary>
        /// Returns the component's result directly; only YKM is converted.
        /// </summary>
        public string v(string value)
        {
            try
            {
                return component.e(value);
            }
            catch (YKM error)
            {
                throw new YSb(error);
            }

        }
        public virtual void AA(int code, string message)
        {
            bool noListener = this.listener == null;
            if (!noListener)
            {
                this.listener.N(code, message);
            }

        }
        /// <summary>
        /// The string and byte-array callbacks share the same three leading string arguments and
        /// differ only in the type of the value.
        /// </summary>
        public virtual void Vl(string kind, string name, string format, string value)
        {
            bool noListener = this.listener == null;
            if (!noListener)
            {
                this.listener.s(kind, name, format, value);
            }

        }
        public virtual void Vd(string kind, string name, string format, byte[] data)
        {
            bool noListener = this.listener == null;
            if (!noListener)
            {
                this.listener.b(kind, name, format, data);
            }

        }
    }
}
