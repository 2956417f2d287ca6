/*
 * Follows a JSON token stream while keeping two path builders, MainPath and AuxPath, in step with
 * the position so that keys from G can be matched as values arrive. ScanKeyFlags notes whether G's
 * keys use brackets. ProcessValue and ProcessEndToken move the paths forward and back.
 * EmitPendingKey writes matched keys through E.N or E.R. In IndexedMode, AssignKeyIndex writes
 * generated id values, counted per path in NamingMode 1 or per level in NamingMode 2.
 * FlushElements builds one result from drk per pass of E.F(). ProcessValue and ProcessEndToken
 * store caught exceptions in dqt and do nothing while it is set.
 */
using System;
namespace App.Failures
{
    #pragma warning disable 1591

    internal class JsonStreamIndexed : JsonStreamBase
    {
        /// <summary>
        /// Compared against E.p() by UpdateMainPath, which rebuilds it from drc when MainPath.Y()
        /// is not above E.p().Length.
        /// </summary>
        protected internal JsonPathBuilder MainPath;

        protected internal TextBuilder MainSegments;

        /// <summary>
        /// Moves only when UseAuxPath is set. UpdateAuxPath does not compare it with E.p() or
        /// rebuild it from drc.
        /// </summary>
        protected internal JsonPathBuilder AuxPath;

        protected internal TextBuilder AuxSegments;

        /// <summary>
        /// Set by ScanKeyFlags when some key of G has '[' after its first character. It makes
        /// EmitPendingKey try MainPath and AuxPath as keys.
        /// </summary>
        protected internal bool HasArrayKeys = false;

        /// <summary>
        /// Set by ScanKeyFlags when some key of G ends with ']'. It makes EmitPendingKey try each
        /// path with the last drl index appended.
        /// </summary>
        protected internal bool EndsWithArray = false;

        /// <summary>
        /// Together with a nonzero NamingMode, this turns on AssignKeyIndex.
        /// </summary>
        protected internal bool IndexedMode = false;

        /// <summary>
        /// Appended to paths to form id keys and, after separator, to NamingMode 1 id names, giving
        /// names that end in ":_id".
        /// </summary>
        protected internal string IdSuffix = "_id";

        protected internal bool UseAuxPath = false;

        /// <summary>
        /// Path length used by NamingMode 2. A path of exactly this length adds to counters[0], and
        /// shorter paths are ignored.
        /// </summary>
        private int rootDepth = -1;

        /// <summary>
        /// When non-empty, NamingMode 2 also writes an id named parentName + IdSuffix, and
        /// FlushElements may hold rows back.
        /// </summary>
        private string parentName = null;

        /// <summary>
        /// A value of 0 disables id generation. A value of 1 counts per distinct E.p() through
        /// pathSlots. A value of 2 uses counters[0] and counters[1] directly.
        /// </summary>
        protected internal int NamingMode = 0;

        private string separator = ":";

        /// <summary>
        /// Per-slot running counts, parallel to idNames. GrowSlots keeps both arrays the same
        /// length.
        /// </summary>
        private int[] counters = new int[12];

        private string[] idNames = new string[12];

        /// <summary>
        /// Maps each E.p() seen in NamingMode 1 to its slot in counters and idNames.
        /// </summary>
        private OrderedMap<string, int> pathSlots = new OrderedMap<string, int>();

        /// <summary>
        /// Index from E.L() of the NamingMode 2 id name, stored on its first write and read by
        /// FlushElements. It stays -1 until then.
        /// </summary>
        private int idColumn = -1;

        public JsonStreamIndexed(IOperationContext a)
        : base(a)
        {
            MainPath = new JsonPathBuilder(drb);
            MainSegments = MainPath.p();
            AuxPath = new JsonPathBuilder(drb);
            AuxSegments = AuxPath.p();
        }

        /// <summary>
        /// The loop only sets the two flags and never clears them. For example, "/a/b[2]" sets
        /// both. "[2]" sets EndsWithArray but not HasArrayKeys, because IndexOf returns 0 there and
        /// the test needs '[' after the first character.
        /// </summary>
        public override void ScanKeyFlags(ElementMap a)
        {
            base.ScanKeyFlags(a);
            bool n = !dre;
            if (!n)
            {
                DictionaryCursor f = base.G.F();
                while (f.Zm())
                {
                    string k = (string)f.BZ();
                    n = EndsWithArray || !k.EndsWith("]");
                    if (!n)
                    {
                        EndsWithArray = true;
                    }

                    n = HasArrayKeys || !(k.IndexOf('[') > 0);
                    if (!n)
                    {
                        HasArrayKeys = true;
                    }
                }
            }
        }

        public override void OnActiveChanged(bool a)
        {
            base.OnActiveChanged(a);
            MainPath.T(a);
            AuxPath.T(a);
        }

        /// <summary>
        /// AuxPath moves first, whatever E.T() is, and a failure there is stored in dqt and returns
        /// before MainPath is touched. MainPath moves only when E.T() holds. In IndexedMode an o
        /// token then calls CompleteIndexing, which a subclass may override.
        /// </summary>
        public override void ProcessValue(string a)
        {
            bool k = dqt != null;
            if (!k)
            {
                base.ProcessValue(a);
                a = wH(a);
                k = !UseAuxPath;
                if (!k)
                {
                    try
                    {
                        this.UpdateAuxPath(a, drn, o);
                    }
                    catch (System.Exception n)
                    {
                        System.Exception f = n;
                        dqt = f;
                        return;
                    }
                }

                k = !this.E.T();
                if (!k)
                {
                    try
                    {
                        UpdateMainPath(a, drn, o);
                        k = !IndexedMode || !o;
                        if (!k)
                        {
                            CompleteIndexing();
                        }
                    }
                    catch (System.Exception u)
                    {
                        System.Exception f = u;
                        dqt = f;
                    }
                }
            }
        }

        /// <summary>
        /// For a TU token, UpdateMainPath(f, false, false) runs only while MainPath.Y() is not
        /// above E.p().Length. With both flags false, it always takes its rebuild branch and calls
        /// j() and then h(drc). The base handler runs next. Only after it do non-TU tokens call U()
        /// on MainPath and, with UseAuxPath, on AuxPath.
        /// </summary>
        public override void ProcessEndToken(string a)
        {
            bool n = dqt != null;
            if (!n)
            {
                string f = wH(a);
                try
                {
                    n = !StringHelpers.TU(f) || MainPath.Y() > this.E.p().Length;
                    if (!n)
                    {
                        UpdateMainPath(f, false, false);
                    }

                    base.ProcessEndToken(a);
                    n = StringHelpers.TU(f);
                    if (!n)
                    {
                        MainPath.U();
                        n = !UseAuxPath;
                        if (!n)
                        {
                            AuxPath.U();
                        }
                    }
                }
                catch (System.Exception k)
                {
                    dqt = k;
                }
                finally
                {
                }
            }
        }

        /// <summary>
        /// Tries the path plus the last drl index (EndsWithArray with TU(a)), then MainPath or
        /// AuxPath as they stand (HasArrayKeys). A HasArrayKeys match returns at once, calling
        /// XC(a, true) only if the matched builder's R() holds and its string length differs from
        /// drc.Y(). Next, with base.d and E.T(), the base handler takes over when base.H holds and
        /// base.j contains E.p(). Otherwise MainPath goes to E.R. Each remaining route ends with
        /// XC(a, true).
        /// </summary>
        protected internal override void EmitPendingKey(string a)
        {
            bool z = !EndsWithArray || !StringHelpers.TU(a);
            if (!z)
            {
                int f = drl.R() - 1;
                MainPath.d(drl.b(f));
                string k = MainPath.ToString();
                MainPath.U();
                z = !base.G.ContainsKey(k);
                if (!z)
                {
                    this.E.N(k, (string)base.G.d(k), dra);
                }

                z = !UseAuxPath;
                if (!z)
                {
                    // AuxPath reuses the drl index f taken for MainPath.
                    AuxPath.d(drl.b(f));
                    string n = AuxPath.ToString();
                    AuxPath.U();
                    z = !base.G.ContainsKey(n);
                    if (!z)
                    {
                        this.E.N(n, (string)base.G.d(n), dra);
                    }
                }
            }

            z = !HasArrayKeys;
            if (!z)
            {
                string t = MainPath.ToString();
                z = !base.G.ContainsKey(t);
                if (!z)
                {
                    this.E.N(t, (string)base.G.d(t), dra);
                    z = !MainPath.R() || t.Length == drc.Y();
                    if (!z)
                    {
                        base.XC(a, true);
                    }

                    return;
                }
                else
                {
                    z = !UseAuxPath;
                    if (!z)
                    {
                        string u = AuxPath.ToString();
                        z = !base.G.ContainsKey(u);
                        if (!z)
                        {
                            this.E.N(u, (string)base.G.d(u), dra);
                            z = !AuxPath.R() || u.Length == drc.Y();
                            if (!z)
                            {
                                base.XC(a, true);
                            }

                            return;
                        }
                    }
                }
            }

            z = !base.d || !this.E.T();
            if (!z)
            {
                z = !base.H || !base.j.Contains(this.E.p());
                if (!z)
                {
                    base.EmitPendingKey(a);
                    return;
                }
                else
                {
                    // Nothing is written here when dre is set and G holds MainPath's string.
                    string x = MainPath.ToString();
                    z = dre && base.G.ContainsKey(x);
                    if (!z)
                    {
                        this.E.R(x, dra);
                    }
                }
            }

            base.XC(a, true);
        }

        protected internal override void FlushElements()
        {
            bool a = false;
            ObjectList f = null;
            while (this.E.F())
            {
                U();
                JsonResultBuilder k = drk.BX();
                k.lZ(true);
                k.BH(this.E.d());
                k.Bm(this.E.L());
                bool u;
                if (NamingMode == 2 && !StringHelpers.TU(parentName) && (idColumn < 0 || StringHelpers.TU(k.lD(idColumn))))
                {
                    f = k.BS() as ObjectList;
                }
                else
                {
                    a = true;
                    u = drm == null;
                    if (!u)
                    {
                        drm.oC(drk);
                    }
                    else
                    {
                        drk.By();
                    }
                }
            }

            bool c = a || !drj || !dqy;
            if (!c)
            {
                JsonResultBuilder t = drk.BX();
                t.lZ(true);
                bool u;
                if (f != null)
                {
                    ElementMap n = this.E.L();
                    int x;
                    // The first time, x is E.L().b() and is stored under @isoutervalue, so later
                    // flushes reuse the same x.
                    c = n.ContainsKey("@isoutervalue");
                    if (!c)
                    {
                        x = n.b();
                        n.h("@isoutervalue", n.b());
                    }
                    else
                    {
                        x = (int)n.d("@isoutervalue");
                    }

                    // Pads f with null entries until f.O() exceeds x, so f.M(x, "true") has an
                    // entry to set.
                    while (f.O() <= x)
                    {
                        f.Add(null);
                    }

                    f.M(x, "true");
                    t.BH(f);
                }
                else
                {
                    // Without a kept row, the marker is added through E.N and E.g() before E.d()
                    // is read.
                    this.E.N("/json/@isoutervalue", "@isoutervalue", "true");
                    this.E.g();
                    t.BH(this.E.d());
                }

                t.Bm(this.E.L());
                u = drm == null;
                if (!u)
                {
                    drm.oC(drk);
                }
                else
                {
                    drk.By();
                }
            }
        }

        /// <summary>
        /// f and k receive drn and o from ProcessValue. While MainPath.Y() exceeds E.p().Length, a
        /// drn or o token adds the drl entry at R() - 2: its index b(n) when N(n) is "[", or
        /// through L() otherwise. Other tokens are appended with U(a). For example, with drl.R() at
        /// 4 the entry at 2 is used. Otherwise only a drn token with JsonHelpers.U on the last
        /// entry adds it, and anything else rebuilds MainPath from drc.
        /// </summary>
        private void UpdateMainPath(string a, bool f, bool k)
        {
            bool t = MainPath.Y() <= this.E.p().Length;
            if (!t)
            {
                t = !f && !k;
                if (!t)
                {
                    int n = drl.R() - 2;
                    t = !drl.N(n).Equals("[");
                    if (!t)
                    {
                        MainPath.d(drl.b(n));
                    }
                    else
                    {
                        MainPath.L();
                    }
                }
                else
                {
                    MainPath.U(a);
                }
            }
            else
            {
                t = !f || !JsonHelpers.U(drl, drl.R() - 1);
                if (!t)
                {
                    int n = drl.R() - 2;
                    t = !drl.N(n).Equals("[");
                    if (!t)
                    {
                        MainPath.d(drl.b(n));
                    }
                    else
                    {
                        MainPath.L();
                    }
                }
                else
                {
                    MainPath.j();
                    MainPath.h(drc.ToString());
                }
            }
        }

        /// <summary>
        /// Moves the same way as the deep branch of UpdateMainPath. Any drn or o token adds the drl
        /// entry at R() - 2, and other tokens are appended with U(a). There is no comparison with
        /// E.p() and no rebuild from drc.
        /// </summary>
        private void UpdateAuxPath(string a, bool f, bool k)
        {
            bool t = !f || !JsonHelpers.U(drl, drl.R() - 1);
            if (!t)
            {
                int n = drl.R() - 2;
                t = !drl.N(n).Equals("[");
                if (!t)
                {
                    AuxPath.d(drl.b(n));
                }
                else
                {
                    AuxPath.L();
                }
            }
            else
            {
                t = !f && !k;
                if (!t)
                {
                    int n = drl.R() - 2;
                    t = !drl.N(n).Equals("[");
                    if (!t)
                    {
                        AuxPath.d(drl.b(n));
                    }
                    else
                    {
                        AuxPath.L();
                    }
                }
                else
                {
                    AuxPath.U(a);
                }
            }
        }

        /// <summary>
        /// Passes false, so the NamingMode 2 level check needs the path length to equal
        /// E.p().Length exactly.
        /// </summary>
        protected internal override void CompleteIndexing()
        {
            this.AssignKeyIndex(false);
        }

        /// <summary>
        /// Returns at once unless IndexedMode holds and NamingMode is nonzero. It then acts only
        /// when MainPath.Y() equals E.p().Length, or when base.H holds and base.j contains E.p().
        /// Flag a adds 2 in the NamingMode 2 level check. For example, a 10-character path matches
        /// a 12-character E.p() only when a is true.
        /// </summary>
        protected internal void AssignKeyIndex(bool a)
        {
            bool c = IndexedMode && NamingMode != 0;
            if (!c)
            {
                return;
            }

            bool t = MainPath.Y() != this.E.p().Length && (!base.H || !base.j.Contains(this.E.p()));
            if (!t)
            {
                t = NamingMode == 2;
                if (!t)
                {
                    if (NamingMode == 1)
                    {
                        // NamingMode 1: a new E.p() gets slot ba from pathSlots.O(), a zeroed
                        // counter and an id name. The arrays grow first if ba has reached their
                        // length.
                        t = pathSlots.ContainsKey(this.E.p());
                        int ba;
                        if (!t)
                        {
                            ba = pathSlots.O();
                            t = ba < counters.Length;
                            if (!t)
                            {
                                GrowSlots();
                            }

                            pathSlots.Qr(this.E.p(), ba);
                            counters[ba] = 0;
                            idNames[ba] = KeyNameHelpers.T(this.E.p(), separator, base.H) + separator + IdSuffix;
                            t = !base.H;
                            // With base.H, a name equal to an earlier slot's name is rebuilt with
                            // KeyNameHelpers.N(..., true), and the scan stops at the first match.
                            if (!t)
                            {
                                int bb = ba - 1;
                                while (bb >= 0)
                                {
                                    t = !idNames[ba].Equals(idNames[bb]);
                                    if (!t)
                                    {
                                        idNames[ba] = KeyNameHelpers.N(this.E.p(), separator, base.H, true) + separator + IdSuffix;
                                        break;
                                    }

                                    bb--;
                                }
                            }
                        }
                        else
                        {
                            ba = pathSlots.x(this.E.p());
                        }

                        // A new slot goes from 0 to 1 here, so the first call for a path writes
                        // StringHelpers.To(1) and the second writes To(2).
                        counters[ba]++;
                        string u;
                        // The key is E.p() + "/" + IdSuffix when base.j lists E.p(). Otherwise
                        // IdSuffix is added to MainPath with U only long enough to read the
                        // string.
                        t = !base.H || !base.j.Contains(this.E.p());
                        if (!t)
                        {
                            u = this.E.p() + "/" + IdSuffix;
                        }
                        else
                        {
                            MainPath.U(IdSuffix);
                            u = MainPath.ToString();
                            MainPath.U();
                        }

                        // A name stored in G for that key takes precedence over the generated
                        // idNames entry.
                        t = !base.G.ContainsKey(u);
                        if (!t)
                        {
                            this.E.N(u, (string)base.G.d(u), StringHelpers.To(counters[ba]));
                        }
                        else
                        {
                            this.E.N(u, idNames[ba], StringHelpers.To(counters[ba]));
                        }
                    }

                    return;
                }

                // NamingMode 2 uses drc instead of MainPath when MainPath.Y() is 0 and base.H is
                // set.
                JsonPathBuilder f = MainPath.Y() == 0 && base.H ? drc : MainPath;
                string k = f.ToString();
                int n = k.Length;
                t = n < rootDepth;
                if (!t)
                {
                    t = n != rootDepth;
                    if (!t)
                    {
                        counters[0]++;
                    }
                    else
                    {
                        // At E.p()'s level, counters[0] supplies the parent id when parentName is
                        // set, and counters[1] is incremented for this element. The first id name
                        // found in E.L() is kept in idColumn.
                        t = k.Length + (a ? 2 : 0) != this.E.p().Length;
                        if (!t)
                        {
                            t = StringHelpers.TU(parentName);
                            if (!t)
                            {
                                f.U(parentName + IdSuffix);
                                string x = f.ToString();
                                f.U();
                                t = !base.G.ContainsKey(x);
                                if (!t)
                                {
                                    this.E.N(x, (string)base.G.d(x), StringHelpers.To(counters[0]));
                                }
                                else
                                {
                                    this.E.N(x, parentName + IdSuffix, StringHelpers.To(counters[0]));
                                }
                            }

                            counters[1]++;
                            f.U(IdSuffix);
                            string z = f.ToString();
                            f.U();
                            t = !base.G.ContainsKey(z);
                            if (!t)
                            {
                                string bb = (string)base.G.d(z);
                                this.E.N(z, bb, StringHelpers.To(counters[1]));
                                t = idColumn >= 0 || !this.E.L().ContainsKey(bb);
                                if (!t)
                                {
                                    idColumn = (int)this.E.L().d(bb);
                                }
                            }
                            else
                            {
                                this.E.N(z, IdSuffix, StringHelpers.To(counters[1]));
                                t = idColumn >= 0 || !this.E.L().ContainsKey(IdSuffix);
                                if (!t)
                                {
                                    idColumn = (int)this.E.L().d(IdSuffix);
                                }
                            }
                        }
                        else
                        {
                            // At other lengths the keys are built from JsonPathBuilder.e(k, dqx)
                            // and E.p(), and they are written only when JsonPathBuilder.U(E.p(),
                            // ba) holds.
                            string ba = JsonPathBuilder.e(k, dqx);
                            t = !JsonPathBuilder.U(this.E.p(), ba);
                            if (!t)
                            {
                                t = StringHelpers.TU(parentName);
                                if (!t)
                                {
                                    string bc = this.E.p() + "/" + JsonPathBuilder.h(parentName + IdSuffix, dqx);
                                    t = !base.G.ContainsKey(bc);
                                    if (!t)
                                    {
                                        this.E.N(bc, (string)base.G.d(bc), StringHelpers.To(counters[0]));
                                    }
                                    else
                                    {
                                        this.E.N(bc, parentName + IdSuffix, StringHelpers.To(counters[0]));
                                    }
                                }

                                counters[1]++;
                                string bd = ba + "/" + JsonPathBuilder.h(IdSuffix, dqx);
                                t = !base.G.ContainsKey(bd);
                                if (!t)
                                {
                                    string be = (string)base.G.d(bd);
                                    this.E.N(bd, be, StringHelpers.To(counters[1]));
                                    t = idColumn >= 0 || !this.E.L().ContainsKey(be);
                                    if (!t)
                                    {
                                        idColumn = (int)this.E.L().d(be);
                                    }
                                }
                                else
                                {
                                    this.E.N(bd, IdSuffix, StringHelpers.To(counters[1]));
                                    t = idColumn >= 0 || !this.E.L().ContainsKey(IdSuffix);
                                    if (!t)
                                    {
                                        idColumn = (int)this.E.L().d(IdSuffix);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Doubles both arrays together, for example from 12 to 24, copying the entries below
        /// pathSlots.O(). AssignKeyIndex calls it before adding the new slot, so that slot is
        /// written into the larger arrays.
        /// </summary>
        private void GrowSlots()
        {
            int a = counters.Length * 2;
            int[] f = new int[a];
            string[] k = new string[a];
            int n = 0;
            while (n < pathSlots.O())
            {
                f[n] = counters[n];
                k[n] = idNames[n];
                n++;
            }

            counters = f;
            idNames = k;
        }
    }
}
