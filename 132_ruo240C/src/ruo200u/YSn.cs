/*
 * Wraps a YbX component. The constructor sets b(0), L(100), p(0), W(16) and an empty array through
 * N, ignoring YKM. S changes the W value, G runs component.T, v reads a byte array back, and AC
 * forwards messages to an optional YSv listener. Errors from S and G arrive as YSb, while v does
 * not catch; Dispose nulls the component.
 */
using System;
namespace ruo200u
{
    internal class YSn : YbC, System.IDisposable
    {
        private YbX component = null;
        private YSv listener = null;
        public YSn()
        : this(null)
        {
        }
        public YSn(YSv owner)
        : this(owner, null)
        {
        }
        public YSn(YSv owner, object source)
        {
            listener = owner;
            try
            {
                component = new YbX(this, source == null ? this : source);
                component.b(0);
                component.L(100);
                component.p(0);
                component.W(16);
                component.N(new byte[0]);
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
        public byte[] v()
        {
            byte[] data = component.v();
            return data;
        }
        /// <summary>
        /// Overwrites the value the constructor set to 16.
        /// </summary>
        public void S(int value)
        {
            try
            {
                component.W(value);
            }
            catch (YKM error)
            {
                throw new YSb(error);
            }

        }
        public void G()
        {
            try
            {
                component.T();
            }
            catch (YKM error)
            {
                throw new YSb(error);
            }

        }
        public virtual void AC(int code, string message)
        {
            bool noListener = listener == null;
            if (!noListener)
            {
                listener.C(code, message);
            }

        }
    }
}
