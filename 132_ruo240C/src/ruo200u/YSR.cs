/*
 * Wraps a YRH component in the same pattern. The constructor applies initial settings and ignores
 * YKM, setters and two actions rethrow YKM as YSW, two getters do not catch, and one virtual
 * callback forwards to an optional YSX listener. Dispose nulls the component, so it must be the
 * last call.
 */
using System;
namespace ruo200u
{
    internal class YSR : YRS, System.IDisposable
    {
        internal static int[] LI;
        private YRH component = null;
        private YSX listener = null;
        public YSR()
        : this(null)
        {
        }
        public YSR(YSX owner)
        : this(owner, null)
        {
        }
        /// <summary>
        /// v starts as an empty array (changed through N) and S as 1 (changed through D). D and i
        /// start as empty strings, changed through v(string) and Y(string).
        /// </summary>
        public YSR(YSX owner, object source)
        {
            listener = owner;
            try
            {
                this.component = new YRH(this, source == null ? this : source);
                this.component.v(new byte[0]);
                this.component.S(1);
                this.component.D("");
                this.component.i("");
            }
            catch (YKM)
            {
            }

        }
        public void Dispose()
        {
            bool disposed = this.component == null;
            if (!disposed)
            {
                this.component.Dispose();
                this.component = null;
            }

        }
        /// <summary>
        /// T and Y() read component.S() and component.p() without catching.
        /// </summary>
        public byte[] T()
        {
            byte[] data = this.component.S();
            return data;
        }
        public void N(byte[] data)
        {
            try
            {
                this.component.v(data);
            }
            catch (YKM error)
            {
                throw new YSW(error);
            }

        }
        public byte[] Y()
        {
            byte[] data = this.component.p();
            return data;
        }
        public void D(int value)
        {
            try
            {
                this.component.S(value);
            }
            catch (YKM error)
            {
                throw new YSW(error);
            }

        }
        public void v(string value)
        {
            try
            {
                this.component.D(value);
            }
            catch (YKM error)
            {
                throw new YSW(error);
            }

        }
        public void Y(string value)
        {
            try
            {
                this.component.i(value);
            }
            catch (YKM error)
            {
                throw new YSW(error);
            }

        }
        /// <summary>
        /// e runs component.F and j runs component.K; both rethrow failures as YSW.
        /// </summary>
        public void e()
        {
            try
            {
                this.component.F();
            }
            catch (YKM error)
            {
                throw new YSW(error);
            }

        }
        public void j()
        {
            try
            {
                this.component.K();
            }
            catch (YKM error)
            {
                throw new YSW(error);
            }

        }
        /// <summary>
        /// Dropped when the listener is null.
        /// </summary>
        public virtual void ym(int code, string message)
        {
            bool noListener = listener == null;
            if (!noListener)
            {
                listener.t(code, message);
            }

        }
    }
}
