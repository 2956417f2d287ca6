/*
 * Buffers result rows and, when a key mapping is supplied, groups them by key values so they can
 * be matched against another row's values and turned into a filter condition. Without a mapping,
 * AfD keeps rows in its own list and reads them back in order. With one, the nested fs hashes each
 * row's target key values into fQ groups. A caller adds rows with V until the capacity set by R is
 * reached, positions on a lookup row with S, then calls W until it returns null. fs.O turns the
 * stored groups into one Equal or IN condition, and Afn can apply a function to both sides.
 */
using System;
using InjPE;
using InEq2;
using AQB3G;
using iq0iS;
using In7uv;
using iwIP;
using IUrku;
using IOcls;
using xxIjN;
using ZB81u;
using AEj6T;
using ANvuL;
using Ioo5B;
using Ie4Ln;
using Q0gPW;
using AIjPK;
using AoBQa;
using IqNbj;
using A70_K;
using Io8io;
using AaZgl;
using AFmVH;
using I0UK2;

namespace rfo230H
{
    internal class AfD : IcB<AsZ>
    {
        /// <summary>
        /// The mapper is created only for a non-null map whose S() is positive; otherwise every
        /// method below falls back to the plain list inherited from IcB.
        /// </summary>
        public AfD(AWR mMap, IZf[] kParams, IZf[] vParams)
        {
            if (mMap != null && mMap.S() > 0)
                this.nMapper = new fs(mMap, kParams, vParams);
        }

        /// <summary>
        /// Returns null without a mapper. Otherwise the tableAlias argument reaches Afn as the name
        /// of the function to apply, so the condition text depends on it.
        /// </summary>
        public string p(int column, string tableAlias, Po sett)
        {
            return this.nMapper == null ? null : ((fs)this.nMapper).O
                (new Afn(column, tableAlias, sett));
        }

        /// <summary>
        /// Positions the mapper on the group whose key values match res, so the following W calls
        /// return only that group's rows. nIndex is reset either way so list mode restarts from the
        /// first row.
        /// </summary>
        public void S(AsZ res)
        {
            if (this.nMapper != null)
                this.nMapper.of(res);

            nIndex = 0;
        }

        /// <summary>
        /// In mapper mode the position set by S decides what comes back; in list mode rows come
        /// back in insertion order. Example: with 2 rows stored, the third call sees nIndex 2, and
        /// 2 + 1 = 3 exceeds Kw(), so it returns null.
        /// </summary>
        public AsZ W()
        {
            if (this.nMapper != null)
                return this.nMapper.wc();

            if (nIndex + 1 > Kw())
                return null;

            return lZ ( nIndex ++ ) ;
        }

        /// <summary>
        /// Null is rejected without being stored. Otherwise the row is stored and the result says
        /// whether there is room for more, so with the default capacity of 1 the first stored row
        /// already returns false. In mapper mode the count is of rows, not of groups.
        /// </summary>
        public bool V(AsZ res)
        {
            if (res == null)
                return false;

            if (this.nMapper != null)
            {
                this.nMapper.oA(res);
                return this.nMapper.wE() < nMaxLength;
            }

            Add(res);
            return Kw() < nMaxLength ;
        }

        /// <summary>
        /// Zero or negative counts are ignored, so the previous capacity stays.
        /// </summary>
        public void R(int count)
        {
            if (count > 0)
                nMaxLength = count;
        }

        /// <summary>
        /// Counts stored rows in both modes, since the mapper's count rises once per added row.
        /// </summary>
        public int I()
        {
            return this.nMapper != null ? this.nMapper.wE() : Kw();
        }

        /// <summary>
        /// The mapper's groups, row count and current group are reset before the base list is
        /// cleared.
        /// </summary>
        public override void Clear()
        {
            if (this.nMapper != null)
                this.nMapper.wv();

            base.Clear();
        }


        // private

        int nIndex = 0;
        /// <summary>
        /// Capacity checked by V; it starts at 1 and changes only through R.
        /// </summary>
        int nMaxLength = 1;


        /// <summary>
        /// Null when the constructor got no usable mapping; whether it is set selects grouped mode
        /// in every method.
        /// </summary>
        Afs nMapper = null;



        // QueryRes

        sealed class fQ : AMR, AQH
        {
            /// <summary>
            /// A group whose own values, added through k and bN, are the key columns used for
            /// hashing and matching, while m_QRes holds the rows sharing those keys and _Idx is the
            /// read cursor.
            /// </summary>
            public fQ(int x) : base(x)
            {
            }


            // private


            int _Idx = 0;

            IcB<AsZ> m_QRes = new IcB<AsZ>();


            // internal

            public void yJ()
            {
                // -1 so that the next yc, which increments first, returns the first row.
                _Idx = -1;
            }

            public AsZ yc()
            {
                // Incrementing before the bounds check lets yJ use -1 as the start; past the last
                // row null is returned.
                _Idx++;

                return _Idx >= m_QRes.Kw() ? null : 
                    m_QRes.lZ(_Idx);
            }

            public void Ur(AsZ ar)
            {
                m_QRes.Add(ar);
            }

            public void k(Asc a)
            {
                bN(a);
            }

            /// <summary>
            /// fs uses this value as the first probe slot when it files or looks up a group.
            /// </summary>
            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
        }

        // mapper

        sealed class fs : AcR<int, AQH>, Afs
        {
            /// <summary>
            /// Copies the mapping's keys into a list so every later pass walks them in the same
            /// order, keeping key positions aligned with the type arrays.
            /// </summary>
            public fs(AWR origMap, IZf[] kParams, IZf[] vParams)
            {
                IcB<AWB> keys = new IcB<AWB>();

                foreach (AWB key in origMap.Keys)
                    keys.Add(key);

                keyList = keys;

                map = origMap;

                this.InitTypes(kParams, vParams);
            }

            // private
            
            void InitTypes(IZf[] kParams, IZf[] vParams)
            {
                // Sample values are run through both key extractors while newTypes is still null,
                // so BoundaryKeys and TargetKeys return unconverted values whose types and scales
                // become origTypes and newTypes.
                AsZ ks = CreateKeys(vParams);
                AsZ kn = CreateKeys(kParams);

                AQH origKeys = BoundaryKeys(ks);
                AQH newKeys = TargetKeys(kn);

                // Both sides must yield the same number of values, because position i on one side
                // is compared with position i on the other.
                AssertHelper.L(origKeys.Count == newKeys.Count);

                int nc = origKeys.Count;

                // Once these arrays exist, later BoundaryKeys and TargetKeys calls convert each
                // value to newTypes[i] with newScales[i].
                newTypes = new int[nc];
                newScales = new int[nc];
                origTypes = new int[nc];
                origScales = new int[nc];

                for (int i = 0; i < nc; i++)
                {
                    Asc an = origKeys.lZ(i);
                    origTypes[i] = an.rg();
                    origScales[i] = an.rH();

                    Asc cn = newKeys.lZ(i);
                    newTypes[i] = cn.rg();
                    newScales[i] = cn.rH();
                }
            }

            AsZ CreateKeys(IZf[] pars)
            {
                // Builds one value per parameter, created by AsP.D from p.F() and the map's t(),
                // in parameter order.
                AsZ ss = new AMR(0);

                foreach (IZf p in pars)
                {
                    Asc c = AsP.D(p.F() , map.t());
                    ss.bN(c);
                }

                return ss;
            }

            /// <summary>
            /// Extracts one value from keys for each mapping key, using only the first element of
            /// the first entry in its mapped collection; a key with no entries contributes nothing.
            /// </summary>
            AQH BoundaryKeys(AsZ keys)
            {
                fQ ek = new fQ(0);

                int ic = 0;

                foreach (AWB key in this.keyList)
                {
                    AWE val = map.rN(key);

                    foreach (AWu w in val)
                    {
                        foreach (AWo tem in w)
                        {
                            AMJ bunds = tem.R().D();
                            AssertHelper.M(bunds != null && (bunds.rU() || bunds.@or() >= 0), "Incorrect boundaries");

                            Asc k = bunds.Ky(keys);

                            // ic advances only when a value is converted, so it indexes the type
                            // arrays by the position of the produced value.
                            if (newTypes != null)
                            {
                                k = AsP.F(k, newTypes[ic], newScales[ic], map.t());
                                ++ic;
                            }
                            ek.k(k);
                            // This break and the next one stop after the first element, so each
                            // mapping key yields at most one value.
                            break;
                        }
                        break;
                    }
                }

                return ek;
            }

            /// <summary>
            /// Extracts one value per mapping key from keys through the key's own D() descriptor;
            /// unlike BoundaryKeys, every key yields a value.
            /// </summary>
            AQH TargetKeys(AsZ keys)
            {
                fQ ek = new fQ(0);

                int ic = 0;

                foreach (AWB key in this.keyList)
                {
                    AMJ bunds = key.D();
                    AssertHelper.M(bunds != null && bunds.@or() >= 0, "Incorrect keys");

                    Asc k = key.D().Ky(keys);

                    // Same rule as in BoundaryKeys: values convert to the target column types once
                    // InitTypes has set newTypes.
                    if (newTypes != null)
                    {
                        k = AsP.F(k, newTypes[ic], newScales[ic], map.t());
                        ++ic;
                    }
                    ek.k(k);
                }

                return ek;
            }



            // interface



            public void oA(AsZ ks)
            {
                // Files a row under the group of its target key values and creates the group the
                // first time those values appear.
                AQH ck = TargetKeys(ks);

                // Groups are keyed by hash, probed forward until the key values match, so only
                // equal keys share a group.
                int key = ck.GetHashCode();
                // Example: if slot 42 holds a group with other values, 43 is tried next, and so on
                // until an empty slot or a matching group is found.
                while (ContainsKey(key) && !SameKeys(W(key), ck))
                    ++key;

                if (!ContainsKey(key))
                    Pi(key, ck);
                else
                    ck = W(key);

                ck.Ur(ks);

                // count tracks rows, not groups; V compares it against the capacity.
                ++count;
            }

            public void of(AsZ ks)
            {
                // With no stored rows the lookup is skipped and the current group is left as it
                // was.
                if (wE() == 0)
                    return;

                // The lookup side uses boundary values, converted to the same target types as the
                // stored keys, so both sides are compared in the same types.
                AQH ek = BoundaryKeys(ks);
                int key = ek.GetHashCode();
                while (ContainsKey(key) && !SameKeys(W(key), ek))
                    ++key;

                // A found group is rewound so W starts at its first row; no match leaves current
                // null, and W then returns null.
                if (ContainsKey(key))
                {
                    current = W(key);
                    current.yJ();
                }
                else
                    current = null;
            }

            /// <summary>
            /// Compares position by position on rf() with object.Equals, so two different key sets
            /// that share a hash never end up in one group.
            /// </summary>
            static bool SameKeys(AQH a, AQH b)
            {
                if (a.Count != b.Count)
                    return false;

                for (int i = 0; i < a.Count; i++)
                {
                    if (!object.Equals(a.lZ(i).rf(), b.lZ(i).rf()))
                        return false;
                }

                return true;
            }

            public AsZ wc()
            {
                return (current == null) ? null : current.yc();
            }

            /// <summary>
            /// Each group's own contents are cleared before the groups themselves are dropped, then
            /// the row count and current group are reset.
            /// </summary>
            public void wv()
            {
                foreach (AQH ar in Values)
                    ar.Clear();

                Clear();
                count = 0;
                current = null;
            }

            public int wE()
            {
                return count;
            }


            /// <summary>
            /// Builds the condition text that selects every stored group by its key values. When
            /// fn's column index u() is non-negative and Y() exceeds it, no condition is built and
            /// null is returned.
            /// </summary>
            public string O(Afn fn)
            {
                if (fn.u() >= 0 && Y() > fn.u())
                    return null;

                // klist collects condition expressions for the mapping keys whose first boundary
                // is not rU(). ii records, per key position, the original type of a used column,
                // or -1 for a skipped one.
                IcB<IQE> klist = new IcB<IQE>();
                int[] ii = new int[this.keyList.Kw()];
                int p=0;

                foreach (AWB key in this.keyList)
                {
                    AWE val = map.rN(key);
                    ii[p] = -1;

                    foreach (AWu w in val)
                    {
                        foreach (AWo tem in w)
                        {
                            AMJ bunds = tem.R().D();
                            AssertHelper.M(bunds != null && (bunds.rU() || bunds.@or() >= 0), "Incorrect boundaries");
                            if (bunds.rU())
                                break;

                            klist.Add (bunds.oK () ) ;
                            ii[p] = origTypes[p];
                            break;
                        }
                        break;
                    }
                    p++;
                }

                IQE[] conditionKeys = klist.q(typeof(IQE));

                IcB < IcB < IQE >> valsColl = new IcB< IcB<IQE>>();

                foreach (AQH ek in Values)
                {
                    IcB<IQE> vals = new IcB<IQE>();

                    for (int ix = 0; ix < ek.Kw(); ix++)
                    {
                        // Skipped columns are left out of each value tuple, so the tuples line up
                        // with conditionKeys.
                        if (ii[ix] < 0)
                            continue;

                        Asc pp = ek.lZ(ix);

                        // Stored keys are in target types; they are converted back to the original
                        // column type and scale before being formatted as text.
                        if (origTypes != null)
                            pp = AsP.F(pp, origTypes[ix], origScales[ix], map.t ());

                        string rf = map.t ().Uy (false).ic (pp.rf ()) ;

                        IQE v = new IkM(new Iks(Ikc.String, rf)) ;
                        // Only values of column type AsP.cw.i.t() go through the function,
                        // matching the condition columns wrapped below.
                        IQE v1 = fn.M() && ii[ix] == AsP.cw.i.t() ? fn.e(v) : v;

                        vals.Add(v1);
                    }

                    valsColl.Add(vals);
                }


                IWH[] valKeys = new IWH[valsColl.Kw()];

                for (int iii = 0; iii < valsColl.Kw(); iii++)
                {
                    IcB<IQE> val = valsColl.lZ(iii);

                    IQE[] iii_vals = val.q(typeof(IQE));

                    valKeys[iii] = new IWH(iii_vals);
                }


                // Wraps each used condition column of that one column type in the same function,
                // so both sides of the comparison get the same treatment.
                if (fn.M())
                {
                    IQB<IQE> subs = new IQB<IQE>();

                    // column counts only used columns, because conditionKeys holds nothing for
                    // skipped ones, while ii is indexed by key position.
                    int column = 0;
                    for (int i = 0; i < ii.Length; i++)
                    {
                        if (ii[i] < 0)
                            continue;

                        if (ii[i] == AsP.cw.i.t())
                        {
                            subs.Clear();
                            subs.Add(conditionKeys[column]);

                            IWo sq = new IWo(fn.B(), subs);

                            conditionKeys[column] = sq;
                        }
                        column++;
                    }
                }


                IQf where;

                // Example: one condition column and one stored group give an Equal comparison; any
                // other shape gives an IN of the column tuple against one value tuple per group.
                if (conditionKeys.Length == 1 && valKeys.Length == 1)
                    where = new IQf(conditionKeys[0], IPV.Equal, valKeys[0]);
                else
                    where = new IQf(new IWH(conditionKeys), IPV.In, new IWH(valKeys));


                string _s = "("+InZ.a().Dg(where)+")";


                return _s;
            }

            // private:

            int count = 0;
            AQH current;
            IcB<AWB> keyList;
            AWR map;
            int[] newTypes;
            int[] newScales;
            int[] origTypes;
            int[] origScales;
        }
    }

    /// <summary>
    /// Carries the column index used by O's cut-off check and an optional function, resolved from
    /// the name given as b, that is applied to string values and to condition columns.
    /// </summary>
    sealed class Afn
    {
        public Afn(int a, string b, Po d)
        {
            // No function is created when AkL.oi(b) holds; M() is then false and evalContext and
            // buffer stay unset.
            this.function = AkL.oi(b) ? null : CreateFunction(d, b);
            column = a;

            if (this.function != null)
            {
                // The cast through object needs d to be a PE at runtime; its fm() supplies the
                // context for evaluating the function locally.
                evalContext = new AWQ.fI(((PE)(object)d).fm());
                this.args = new object[1];
                buffer = new xxg();
            }
        }

        /// <summary>
        /// Resolves the function by building a call named name with one string placeholder argument
        /// and asking the resolver for the implementation bound to the settings' connection.
        /// </summary>
        fg CreateFunction(Po sett, string name)
        {
            IQB<IQE> callArgs = new IQB<IQE>();
            callArgs.Add(new IkM(Ikc.String , "any"));
            IWo call = new IWo(name, callArgs);
            WW resolver = Wo.v.fT(call);

            Zc conn = ((PE)(object)sett).fm() ;

            fg z = resolver.fZ(conn);

            fg func = z;

            return func;
        }

        public int u()
        {
            return this.column;
        }

        /// <summary>
        /// For a function where Po() holds, UPPER and LOWER are applied directly to the text and
        /// any other name is returned as a call expression around ko. Otherwise the function is
        /// evaluated locally on the text. A null or non-string result returns ko unchanged.
        /// </summary>
        public IQE e(IQE ko)
        {
            string text = ko.bA().W("");

            object result;

            if (function.Po())
            {
                if (AkL.e(this.function.PK(), "UPPER"))
                    result = text == null ? null : text.ToUpper();

                else if (AkL.e(this.function.PK(), "LOWER"))
                    result = text == null ? null : text.ToLower();

                else
                {
                    IQB<IQE> callArgs = new IQB<IQE>();
                    callArgs.Add(ko);

                    IWo call = new IWo(this.function.PK(), callArgs);

                    return call;
                }
            }
            else
            {
                // The one args array is refilled on each call.
                this.args[0] = text;
                result = this.function.mK(evalContext, this.args);
            }

            return (result is string) ? new IkM(new Iks(Ikc.String, (string)result)) : ko;
        }


        public bool M()
        {
            return function != null;
        }

        public string B()
        {
            if(function != null)
                return function.PK() ;

            return "";
        }

        // private

        int column;

        fg function;

        IxM evalContext;

        xxg buffer;
        object[] args = new object[1];
    }
}
