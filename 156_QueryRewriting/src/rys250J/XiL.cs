/*
 * Adapts the callbacks inherited from Xij to an optional Xet listener. Every override except tY
 * forwards its arguments to one listener method and does nothing when the constructor's target was
 * not an Xet. The overrides nat, Iv, tS, nav, Ia and nEo go through the public helpers q, s, d, c,
 * G and nfx, so a subclass such as XiS can replace either the override or the helper. tY is left
 * empty.
 */
namespace rys250J
{
    //建立事件监听
    class XiL : Xij
    {
        /// <summary>
        /// Stays null when the target is not an Xet, which turns every forwarding call into a
        /// no-op.
        /// </summary>
        Xet listener = null;

        public XiL(object target
            , object settings)
            : base(target, settings)
        {
            if (target is Xet)
            {
                this.listener = (Xet)target;
            }

            this.kyp = "RUDPClient_" + GetHashCode();
        }

        public void s(int code, string message)
        {
            if (listener != null)
            {
                listener.T(code, message);
            }
        }

        public void d(string address, int port, string detail)
        {
            if (listener != null)
            {
                listener.S(address, port, detail);
            }
        }

        public virtual void c(byte[] data)
        {
            if (listener != null)
            {
                listener.h(data);
            }
        }

        public void G(int code, string message)
        {
            if (listener != null)
            {
                listener.s(code, message);
            }
        }

        public override void v(int code, string message)
        {
            if (listener != null)
            {
                listener.f(code, message);
            }
        }

        public override void tY(int code, string address, string detail)
        {}

        public override void nfx()
        {
            if (listener != null)
            {
                listener.S();
            }
        }

        public void q(string message)
        {
            if (listener != null)
            {
                listener.f(message);
            }
        }

        public override void nat(string message)
        {
            q(message);
        }

        public override void Iv(int code, string message)
        {
            s(code, message);
        }

        public override void tS(string address, int port, string detail)
        {
            d(address, port, detail);
        }

        public override void nav(byte[] data)
        {
            c(data);
        }

        public override void Ia(int code, string message)
        {
            G(code, message);
        }

        public override void nEo()
        {
            nfx();
        }
    }
}
