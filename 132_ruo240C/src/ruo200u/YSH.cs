/*
 * Wraps a YbY component. The constructor sets initial values and ignores YKM, the setters and the
 * actions q and p rethrow YKM as YSb, and two virtual callbacks forward to an optional YSi
 * listener. Three methods feed the same component.b input in different forms: raw bytes, a slice,
 * or text encoded through YRK.K. Dispose releases the component once, and any later call
 * dereferences null.
 */
using System;
namespace ruo200u
{
    internal class YSH : YbS, Ybn, System.IDisposable
    {
        private YbY component = null;
        private YSi listener = null;
        public YSH()
        : this(null)
        {
        }
        public YSH(YSi owner)
        : this(owner, null)
        {
        }
        /// <summary>
        /// The initial values mirror the setters: L(0) for S(int), empty arrays for F, N and b,
        /// which p, K and the byte inputs change, and R(0) for M(int). The string and bool members
        /// set here (i, bL, e, O, D) have no setter in this class.
        /// </summary>
        public YSH(YSi owner, object source)
        {
            listener = owner;
            try
            {
                component = new YbY(this, source == null ? this : source);
                component.L(0);
                component.i("");
                component.F(new byte[0]);
                component.N(new byte[0]);
                component.b(new byte[0]);
                component.bL("");
                component.e("");
                component.O(false);
                component.R(0);
                component.D(false);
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
        public void S(int value)
        {
            try
            {
                component.L(value);
            }
            catch (YKM error)
            {
                throw new YSb(error);
            }

        }
        public void p(byte[] data)
        {
            try
            {
                component.F(data);
            }
            catch (YKM error)
            {
                throw new YSb(error);
            }

        }
        public void K(byte[] data)
        {
            try
            {
                component.N(data);
            }
            catch (YKM error)
            {
                throw new YSb(error);
            }

        }
        public void F(byte[] data)
        {
            try
            {
                component.b(data);
            }
            catch (YKM error)
            {
                throw new YSb(error);
            }

        }
        /// <summary>
        /// Slice form of F: YKd.L receives data, offset and count, and its result goes to
        /// component.b.
        /// </summary>
        public void S(byte[] data, int offset, int count)
        {
            try
            {
                component.b(YKd.L(data, offset, count));
            }
            catch (YKM error)
            {
                throw new YSb(error);
            }

        }
        /// <summary>
        /// The component is cast to WQt to get the value of G(), which YRK.K takes together with
        /// the text. A component that is not a WQt throws InvalidCastException, which falls outside
        /// the YKM catch.
        /// </summary>
        public void N(string text)
        {
            try
            {
                component.b(YRK.K(text, ((WQt)component).G()));
            }
            catch (YKM error)
            {
                throw new YSb(error);
            }

        }
        /// <summary>
        /// Not wrapped; a YKM from component.M reaches the caller unchanged.
        /// </summary>
        public byte[] b()
        {
            byte[] data = component.M();
            return data;
        }
        public void M(int value)
        {
            try
            {
                component.R(value);
            }
            catch (YKM error)
            {
                throw new YSb(error);
            }

        }
        public void q()
        {
            try
            {
                component.lK();
            }
            catch (YKM error)
            {
                throw new YSb(error);
            }

        }
        public void p()
        {
            try
            {
                component.lp();
            }
            catch (YKM error)
            {
                throw new YSb(error);
            }

        }
        /// <summary>
        /// Both callbacks do nothing when the instance was built without a listener.
        /// </summary>
        public virtual void Ah(int code, string message)
        {
            bool noListener = listener == null;
            if (!noListener)
            {
                listener.L(code, message);
            }

        }
        public virtual void AV(long processed, int percent)
        {
            bool noListener = listener == null;
            if (!noListener)
            {
                listener.v(processed, percent);
            }

        }
    }
}
