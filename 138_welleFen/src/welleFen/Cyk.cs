/*
 * Two pseudo items over request state. CyF reads HTTP header values from the exchange returned by
 * CdE.I() at construction. It lists header names filtered by both the requested pattern and its
 * own M pattern, and writes headers through exchange.q(). CyR answers a fixed set of
 * server-information names from the context, static fields and VU. Its wA always returns the same
 * list, and it discards writes.
 */
namespace welleFen
{
    using System;
    using System.Security.Cryptography;

    /// <summary>
    /// Pseudo item for HTTP Headers.
    /// </summary>
    sealed class CyF : CyU
    {
        private Cpl ctx = null;
        /// <summary>
        /// May be null; then wE returns null, wA returns an empty list, and wO only records the
        /// content type.
        /// </summary>
        private Cpw exchange = null;

        /// <summary>
        /// Name filter applied in wA besides the requested name; "*" by default and set by wi.
        /// </summary>
        public string M = "*";

        public CyF(Cpl c)
        {
            ctx = c;
            Q = "_httpheaders";
            exchange = CdE.I();
        }

        /// <summary>
        /// Returns a new view on the same context whose filter M is the requested name, not a copy
        /// of values; the flag is ignored.
        /// </summary>
        public override CyC wi(String n, bool y)
        {
            CyF i = new CyF(ctx);
            i.M = n;
            CyC child = i;
            return child;
        }

        public override String wE(string name, bool flag)
        {
            string v;

            if (exchange != null)
            {
                v = exchange.m().w(name);
            }
            else
            {
                v = null;
            }
            return v;
        }

        public override Cid wA(string name, bool flag)
        {
            Cid v = new Cid();

            if (name == null)
            {
                name = "*";
            }

            if (exchange != null)
            {
                string[] anName = exchange.m().R();
                for (int i = 0; i < anName.Length; i++)
                {
                    string kj = anName[i];
                    // A header name is kept only when CEV.T accepts it against both the requested
                    // name and the M filter.
                    if (CEV.T(kj, name) && CEV.T(kj, M))
                    {
                        v.Add(kj);
                    }
                }
            }
            return v;
        }

        public override void wO(String n, String s)
        {
            // The name is compared case-insensitively. The content type is mirrored into ctx.N.bfz
            // before the exchange check, so it is recorded even when there is no exchange.
            if (n.ToLower().Equals("content-type"))
            {
                ctx.N.bfz = s;
            }
            if (exchange != null)
            {
                exchange.q().N(n, s);
            }
        }
    }


    /// <summary>
    /// Pseudo item for Server Information.
    /// </summary>
    sealed class CyR : CyU
    {
        private Cpl ctx = null;

        /// <summary>
        /// Set by wi to the requested name.
        /// </summary>
        public string N = "*";

        internal Cid p = new Cid();

        public CyR(Cpl c)
        {
            Q = "_about";
            ctx = c;

            // These names form the list that wA returns.
            p.Add("nodeid");
            p.Add("ec2nodeid");
            p.Add("ec2instanceid");
            p.Add("sno");
            p.Add("approot");
            p.Add("appbin");
            p.Add("env");
        }

        public override CyC wi(String n, bool y)
        {
            CyR i = new CyR(ctx);
            i.N = n;
            CyC child = i;
            return child;
        }

        public override String wE(string name, bool flag)
        {
            string v;

            // Names are tested in this order through Cma.W. Known names with a null source give
            // "", and unknown names give null.
            if (Cma.W(name, "nodeid"))
            {
                v = (VU.v() == null) ? "" : VU.v();
            }
            else if (Cma.W(name, "sno"))
            {
                v = (ctx.N.bgb == null) ? "" : ctx.N.bgb;
            }
            else if (Cma.W(name, "approot"))
            {
                v = (ctx.N.c == null) ? "" : ctx.N.c;
            }
            else if (Cma.W(name, "appbin"))
            {
                v = (ctx.N.bgd == null) ? "" : ctx.N.bgd;
            }
            else if (Cma.W(name, "env"))
            {
                v = (CdV.cis == null) ? "" : CdV.cis;
            }
            else
            {
                v = null;
            }

            return v;
        }

        public override Cid wA(string name, bool flag)
        {
            if (name == null)
            {
                name = "*";
            }

            // Returns the instance's own list p, not a copy, whatever name is asked for.
            Cid v = p;

            return v;
        }

        /// <summary>
        /// Writes are discarded without throwing, so the inherited wl returns true for this item.
        /// </summary>
        public override void wO(String n, String s)
        {
            // can not back the attributes...
        }
    }

#pragma warning restore 1591

}
