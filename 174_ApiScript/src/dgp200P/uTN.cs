/*
 * Sends the command uSB builds for statement b and returns one row holding the _id value that was
 * sent. When b has no _id column and E.czh is set, a generated _id column tagged with the static
 * metadata W is added to b first. Any entries that uSB leaves in the YaP i stop the call before
 * uro is created. A write error in the reply is thrown as an exception.
 */
using System;
using EvdeFen.Nb91;
using EvdeFen.Ukg2;
using EvdeFen.Ul59;
using EvdeFen.Wuu1;
using EvdeFen.Ykb3;
using EvdeFen.Ykb3.IO;

namespace dgp200P
{
    internal sealed class uTN : uNM
    {
        /// <summary>
        /// This is an instance field, so each ES call on the same object appends one more row to
        /// it.
        /// </summary>
        private readonly uIE n = new uIE(new laK[]
        {
            new laK(0, new laK("_id", 16, 2000))
        });

        private static laK F;

        private static lTQ W;

        /// <summary>
        /// F and W are built once for the type and shared by every uTN instance.
        /// </summary>
        static uTN()
        {
            F = null;
            W = null;
            lST<string> e = new lST<string>();
            e.Add("SystemDataType");
            e.Add("bson:ObjectId");
            e.Add("__SOURCE_BSON_TYPE_NAME");
            e.Add("bson:ObjectId");
            F = new laK(0, null, null, null, "_id", 16, 0, 2000, 0, 0, false, false, false, false, false, false, false, null, null, e);
            W = new lTQ(F);
        }

        protected internal uTN(IE e, uha f, lNM g, lXQ h) : base(e, f, g, h)
        {
        }

        protected internal override Io ES()
        {
            bool e = false;
            lTE f = null;
            lTT<lTE> x = b.UK().u();
            try
            {
                while (x.MoveNext())
                {
                    lTE g = x.get_Current();
                    // Only the first column that NJ.wP matches to _id is kept.
                    if (NJ.wP("_id", g.s()))
                    {
                        e = true;
                        f = g;
                        break;
                    }
                }
            }
            finally
            {
                if (x != null)
                {
                    ((System.IDisposable)x).Dispose();
                }
            }
            if (!e && this.E.czh)
            {
                // f keeps the new column, so the returned row reads its _id from the same literal
                // that was added to b.
                string h = uru.t();
                f = new lrh("_id", new lEN(new lEh(lET.Yo, h)));
                f.u(W);
                b.UK().Add(f);
            }
            YaP i = new YaP();
            C = new uSB(I, this.E, new YQB[0], i);
            C.Ah(b);
            urv j = new urv(k, uNN.O, this.E.czg);
            j.U = -1;
            j.W = C.AV();
            j.e = C.AK();
            // The check follows AV and AK, so problems recorded while the command was prepared
            // stop the call before any reply is read.
            if (i.B() > 0)
            {
                throw uNS.u(null, "Failed to write bson, {0}", new object[]
                {
                    i.ToString()
                });
            }
            YQB l = lud.M();
            // With no _id column and E.czh unset, f stays null and the returned row has no _id
            // entry.
            if (f != null)
            {
                l.rP("_id", f.YJ().Yh().u(""));
            }
            n.n.Add(l);
            urM m = new urP(this.E, urI.j("ok, n, writeErrors.0.index, writeErrors.0.code, writeErrors.0.errmsg", "ok, n, writeErrors.0.index, writeErrors.0.code, writeErrors.0.errmsg"));
            uro o = new uro(X, j, m);
            o.AX();
            // Ar(2) is writeErrors.0.index; a missing code or errmsg becomes an empty string
            // through string.Concat.
            string p = o.Ar(2) != null ? string.Concat(o.Ar(2)) : null;
            string r = string.Concat(o.Ar(3));
            string s = string.Concat(o.Ar(4));
            o.EI();
            // Unless NJ.ih accepts p, the index, code and errmsg are thrown together as one
            // message.
            if (!NJ.ih(p))
            {
                throw uNS.u(null, "Error Message: index:{0}, code:{1}, errmsg: \"{2}\".", new object[]
                {
                    p,
                    r,
                    s
                });
            }
            Io t = new uII(n);
            Io w = t;
            return w;
        }
    }
}
