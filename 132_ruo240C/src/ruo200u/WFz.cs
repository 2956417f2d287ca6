/*
 * Moves a protocol layer to the next row by reading tokens until it finds a row token or reaches
 * the end of the stream, and lets a running query be cancelled.
 */
using System;

namespace ruo200u
{
    #region Type: TDSProtocolLayer
    internal sealed class WFz : WFO
    {
        public WFz(WEb connection, WWR command)
            : base(connection, command)
        {
        }

        /// <summary>
        /// Returns true at a 0xD2 or 0xD1 token, and each 0xFD token adds its v to the running
        /// count v: two such tokens with 3 and 2 add 5. At the end of the stream it calls
        /// dij.XA(true) and returns false, but a stream that is already empty returns false without
        /// that call.
        /// </summary>
        public override bool XJ()
        {
            if (din == true)
            {
                throw WRn.x(null, "The query was canceled.", new object[0]);
            }
            if (dih.og() == false)
            {
                return false;
            }

            do
            {
                WXp token = p(dih, dii.K);
                var result = token.I;
                if (result == 0xD2)
                {
                    return true;
                }
                else
                {
                    if (result == 0xD1)
                    {
                        return true;
                    }
                    if (result == 0xFD)
                    {
                        WbR done = (WbR)token;
                        v += done.v;
                    }
                }

            } while (dih.og() == true);
            dij.XA(true);
            return false;
        }

        protected internal override void Xr()
        {
            // din is set before the cancel request is sent, so every later XJ call throws.
            din = true;
            dij.ow().od().Xt(dii.K);
        }
    }
    #endregion
}
