/*
 * Transport owned by one XiA. It replaces three XiL callbacks so that Iv's connect code goes to
 * owner.q, nav's data goes to owner.h and Ia goes to owner.T, while the other callbacks keep XiL's
 * listener forwarding.
 */
using System.Net.Sockets;

namespace rys250J
{
    //数据传输类。负责报文进出栈
    sealed class XiS : XiL
    {
        XiA owner = null;

        public XiS(XiA owner
            , object target
            , object settings) : base(target, settings)
        {
            this.owner = owner;
        }

        public override void Iv(int code, string message)
        {
            if (owner != null)
            {
                owner.q(code);
            }
        }

        public override void nav(byte[] data)
        {
            if (owner != null)
            {
                owner.h(data);
            }
        }

        public override void Ia(int code, string message)
        {
            if (owner != null)
            {
                owner.T(code, message);
            }
        }
    }
}
