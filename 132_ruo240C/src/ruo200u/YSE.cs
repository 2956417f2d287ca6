/*
 * Follows the same wrapper shape as the other component classes here. A Wal component is
 * configured in the constructor, string setters and one action rethrow YKM as YSW, and three
 * virtual callbacks forward to an optional YSY listener. Construction swallows YKM, and Dispose
 * nulls the component, so later calls fail with a null reference.
 */
using System;
namespace ruo200u
{
    internal class YSE : YFH, System.IDisposable
    {
        private Wal component = null;
        private YSY listener = null;
        public YSE()
        : this(null)
        {
        }
        public YSE(YSY owner)
        : this(owner, null)
        {
        }
        /// <summary>
        /// Seeds the component: j, c, H and a, the members later reached by H, G, u and b, start as
        /// empty strings. Y(88), Jy(60) and T(false) have no setter in this class.
        /// </summary>
        public YSE(YSY owner, object source)
        {
            this.listener = owner;
            try
            {
                this.component = new Wal(this, source == null ? this : source);
                this.component.j("");
                this.component.Y(88);
                this.component.c("");
                this.component.H("");
                this.component.Jy(60);
                this.component.a("");
                this.component.T(false);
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
        /// Not wrapped; a YKM from the component propagates unchanged.
        /// </summary>
        public byte[] M()
        {
            byte[] data = this.component.N();
            return data;
        }
        /// <summary>
        /// Setter names differ from the component's: H goes to j, G to c, u to H, and b to a.
        /// </summary>
        public void H(string value)
        {
            try
            {
                this.component.j(value);
            }
            catch (YKM error)
            {
                throw new YSW(error);
            }

        }
        public void G(string value)
        {
            try
            {
                this.component.c(value);
            }
            catch (YKM error)
            {
                throw new YSW(error);
            }

        }
        public void u(string value)
        {
            try
            {
                this.component.H(value);
            }
            catch (YKM error)
            {
                throw new YSW(error);
            }

        }
        public void b(string value)
        {
            try
            {
                this.component.a(value);
            }
            catch (YKM error)
            {
                throw new YSW(error);
            }

        }
        public void L()
        {
            try
            {
                this.component.lS();
            }
            catch (YKM error)
            {
                throw new YSW(error);
            }

        }
        /// <summary>
        /// Each callback does nothing when no listener was given.
        /// </summary>
        public virtual void yy(int code, string message)
        {
            bool noListener = this.listener == null;
            if (!noListener)
            {
                this.listener.E(code, message);
            }

        }
        public virtual void UP(int code, string message, string detail)
        {
            bool noListener = this.listener == null;
            if (!noListener)
            {
                this.listener.B(code, message, detail);
            }

        }
        public virtual void yA(int code, string message)
        {
            bool noListener = this.listener == null;
            if (!noListener)
            {
                this.listener.T(code, message);
            }

        }
    }
}
