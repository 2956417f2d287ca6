/*
 * These writers turn parser callbacks into calls on ajl. They build string keys in C and u, look
 * those keys up in l or aks, and write the mapped name together with a value or counter.
 * JsonElementWriter updates the keys from strings and property names through UpdatePath and
 * UpdateAlternatePath. Its OnEndContainer runs WriteNestedValue to bump per-path counters in p,
 * and FlushPendingElements moves rows from ajl into V. JsonArrayWriter adds array tracking through
 * its own member i and the set A of keys not yet seen. Its string, number and property-name
 * handlers store exceptions in e rather than throw, and return at once once e is set.
 */
using System;
using System.Collections.Generic;

namespace Ado.Email {
    internal class JsonElementWriter : lQ {
        public override void OnStartObject(UserInputStore b) {
            base.OnStartObject(b);
            NodeEnumerator d;
            string g;
            // The key scan runs only when c is set. It only ever raises i and G and never clears
            // them, so once a flag is on it stays on for later objects.
            bool v = !c;
            if (!v) {
                d = this.l.X();
                while (d.OY()) {
                    g = (string)d.QZ();
                    // i is set by any key ending in "]". For example, "items[0]" sets both flags,
                    // while "[x]" sets i but not G because its '[' is at index 0.
                    v = i || !g.EndsWith("]");
                    if (!v) {
                        i = true;
                    }
                    v = G || !(g.IndexOf('[') > 0);
                    if (!v) {
                        G = true;
                    }
                }
            }
        }
        public override void OnBoolean(bool b) {
            base.OnBoolean(b);
            // The same boolean goes to both C and u so the two key builders stay in step.
            C.P(b);
            u.P(b);
        }
        public override void OnString(string b) {
            System.Exception d;
            // Once a failure has been stored in e, later strings are ignored. The first exception
            // is kept rather than overwritten.
            bool g = ((lH)this).e == null;
            if (!g) {
                return;
            }
            base.OnString(b);
            // The value is transformed by w before any key update, but base.OnString receives the
            // raw value.
            b = w(b);
            // The alternate key u is updated first, only when F is set. A failure here skips the
            // main update of C.
            g = !F;
            if (!g) {
                try {
                    UpdateAlternatePath(b, s, ajw);
                } catch (System.Exception v) {
                    d = v;
                    ((lH)this).e = d;
                    return;
                }
            }
            // Returns without touching C unless ajl.J() holds.
            g = ajl.J();
            if (!g) {
                return;
            }
            try {
                UpdatePath(b, s, ajw);
                // When both m and ajw are set, the string also closes a container through
                // OnEndContainer, which runs WriteNestedValue(false).
                g = !m || !ajw;
                if (!g) {
                    this.OnEndContainer();
                }
            } catch (System.Exception ac) {
                d = ac;
                ((lH)this).e = d;
            }
        }
        public override void OnPropertyName(string b) {
            string d;
            bool v = ((lH)this).e == null;
            if (!v) {
                return;
            }
            d = w(b);
            try {
                // UpdatePath runs before base.OnPropertyName, using the transformed name d. It is
                // skipped when StringUtil2.DZ(d) is false or when C.b() already exceeds the length
                // of ajl.K().
                v = !StringUtil2.DZ(d) || C.b() > ajl.K().Length;
                if (!v) {
                    UpdatePath(d, false, false);
                }
                base.OnPropertyName(b);
                // After the base call, C.U() is applied when DZ(d) holds, and u.U() is also
                // applied when F is set.
                v = StringUtil2.DZ(d);
                if (!v) {
                    C.U();
                    v = !F;
                    if (!v) {
                        u.U();
                    }
                }
            } catch (System.Exception g) {
                ((lH)this).e = g;
            }
        }
        protected internal override void lY(string b) {
            int d;
            string g, v, z, ac, ad;
            // Only applies when i is set and StringUtil2.DZ(b) holds. The key is the string form
            // of C taken between C.q(aju.S(last index)) and C.U(). It is written to ajl only if l
            // maps it, and the same is repeated for u when F is set.
            bool ae = !i || !StringUtil2.DZ(b);
            if (!ae) {
                d = aju.I() - 1;
                C.q(aju.S(d));
                g = C.ToString();
                C.U();
                ae = !this.l.ContainsKey((object)g);
                if (!ae) {
                    ajl.J(g, (string)this.l.y(g), a);
                }
                ae = !F;
                if (!ae) {
                    u.q(aju.S(d));
                    v = u.ToString();
                    u.U();
                    ae = !this.l.ContainsKey((object)v);
                    if (!ae) {
                        ajl.J(v, (string)this.l.y(v), a);
                    }
                }
            }
            // When G is set, a key from C that l maps wins outright. ajl receives the mapped name,
            // base.kO runs only if C.J() holds and the key length differs from ajn.b(), and the
            // method returns. The u key is tried only if the C key is not mapped.
            ae = !G;
            if (!ae) {
                z = C.ToString();
                ae = !this.l.ContainsKey((object)z);
                if (!ae) {
                    ajl.J(z, (string)this.l.y(z), a);
                    ae = !C.J() || z.Length == ajn.b();
                    if (!ae) {
                        base.kO(b, true);
                    }
                    return;
                }
                ae = !F;
                if (!ae) {
                    ac = u.ToString();
                    ae = !this.l.ContainsKey((object)ac);
                    if (!ae) {
                        ajl.J(ac, (string)this.l.y(ac), a);
                        ae = !u.J() || ac.Length == ajn.b();
                        if (!ae) {
                            base.kO(b, true);
                        }
                        return;
                    }
                }
            }
            // With A and ajl.J() both set, a path ajl.K() listed in ajg (when ajp is set) is
            // handed to base.lY, which is the only route to it. Otherwise C's key goes to ajl.X
            // unless c is set and l already maps it.
            ae = !A || !ajl.J();
            if (!ae) {
                ae = !ajp || !ajg.Contains((object)ajl.K());
                if (!ae) {
                    base.lY(b);
                    return;
                }
                ad = C.ToString();
                ae = c && this.l.ContainsKey((object)ad);
                if (!ae) {
                    ajl.X(ad, a);
                }
            }
            // Every path that does not return earlier ends with base.kO(b, true).
            base.kO(b, true);
        }
        protected internal override void FlushPendingElements() {
            bool b = false;
            RowValues d = null;
            RowItem g;
            UserInputStore v;
            int z;
            bool ac;
            // Drains ajl one row at a time, filling each row from V.QD() with ajl.F() and ajl.r().
            while (ajl.U()) {
                w();
                g = V.QD();
                g.Rf(true);
                g.RG(ajl.F());
                g.Rc(ajl.r());
                // With ako == 2 and StringUtil2.DZ(t) false, a row is held back in d instead of
                // emitted whenever R < 0 or DZ(g.aZ(R)) holds. Only the last held row survives the
                // loop.
                ac = ako != 2 || StringUtil2.DZ(t) || R >= 0 && !StringUtil2.DZ(g.aZ(R));
                if (!ac) {
                    d = g.QB() as RowValues;
                } else {
                    // b records that at least one row was emitted. Rows go to ajv.e when ajv is
                    // set, or to V.QG otherwise.
                    b = true;
                    ac = !(ajv == null);
                    if (!ac) {
                        V.QG();
                    } else {
                        ajv.e(V);
                    }
                }
            }
            // A final row is added only when no row was emitted and both base.m and ajj are set.
            ac = b || !base.m || !ajj;
            if (!ac) {
                g = V.QD();
                g.Rf(true);
                ac = d == null;
                if (!ac) {
                    v = ajl.r();
                    // The column index for "@isoutervalue" is reused if ajl.r() already has it.
                    // Otherwise the current v.w() value becomes the index and is registered under
                    // that name.
                    ac = !v.ContainsKey((object)"@isoutervalue");
                    if (!ac) {
                        z = (int)v.y("@isoutervalue");
                    } else {
                        z = v.w();
                        v.w((object)"@isoutervalue", (object)v.w());
                    }
                    // Nulls are added while d.n() <= z so index z exists first. For example, with
                    // z = 3 and d.n() starting at 1 and growing by one per Add, three nulls are
                    // added.
                    while (d.n() <= z) {
                        d.Add((object)null);
                    }
                    d.d(z, (object)"true");
                    g.RG(d);
                } else {
                    // With no held row, the marker is written through ajl under
                    // "/json/@isoutervalue" and the row takes its values from ajl.F() after
                    // ajl.S().
                    ajl.J("/json/@isoutervalue", "@isoutervalue", "true");
                    ajl.S();
                    g.RG(ajl.F());
                }
                g.Rc(ajl.r());
                ac = !(ajv == null);
                if (!ac) {
                    V.QG();
                } else {
                    ajv.e(V);
                }
            }
        }
        /// <summary>
        /// d and g are the s and ajw values from OnString, while OnPropertyName passes false for
        /// both.
        /// </summary>
        private void UpdatePath(string b, bool d, bool g) {
            int v;
            // When C.b() exceeds ajl.K().Length, a set d or g makes C take aju's entry two from
            // the end if that entry is "[", or call C.C() otherwise. With neither set, the name is
            // passed to C.b.
            bool z = C.b() <= ajl.K().Length;
            if (!z) {
                z = !d && !g;
                if (!z) {
                    v = aju.I() - 2;
                    z = !aju.b(v).Equals("[");
                    if (!z) {
                        C.q(aju.S(v));
                    } else {
                        C.C();
                    }
                } else {
                    C.b(b);
                }
            } else {
                // Within the length, the "[" check applies only when d is set and lH.y accepts
                // aju's last index. Otherwise C is rebuilt by C.X() followed by C.t(ajn's string).
                z = !d || !lH.y(aju, aju.I() - 1);
                if (!z) {
                    v = aju.I() - 2;
                    z = !aju.b(v).Equals("[");
                    if (!z) {
                        C.q(aju.S(v));
                    } else {
                        C.C();
                    }
                } else {
                    C.X();
                    C.t(ajn.ToString());
                }
            }
        }
        /// <summary>
        /// Mirrors UpdatePath for u but has no length test. The lH.y check comes first, then the
        /// d-or-g check, and finally u.b(b).
        /// </summary>
        private void UpdateAlternatePath(string b, bool d, bool g) {
            int v;
            bool z = !d || !lH.y(aju, aju.I() - 1);
            if (!z) {
                v = aju.I() - 2;
                z = !aju.b(v).Equals("[");
                if (!z) {
                    u.q(aju.S(v));
                } else {
                    u.C();
                }
            } else {
                z = !d && !g;
                if (!z) {
                    v = aju.I() - 2;
                    z = !aju.b(v).Equals("[");
                    if (!z) {
                        u.q(aju.S(v));
                    } else {
                        u.C();
                    }
                } else {
                    u.b(b);
                }
            }
        }
        protected internal override void OnEndContainer() {
            WriteNestedValue(false);
        }
        protected internal void WriteNestedValue(bool b) {
            fZ d;
            string g;
            int v;
            string z, ac, ad, ae;
            int ah, ai;
            // Does nothing unless m is set and ako is non-zero. Mode 2 uses the fixed counters
            // p[0] and p[1], and mode 1 uses one counter slot per ajl.K() path.
            bool aj = m && ako != 0;
            if (!aj) {
                return;
            }
            // Continues only when C.b() equals the length of ajl.K(), or when ajp is set and ajg
            // lists ajl.K().
            aj = C.b() != ajl.K().Length && (!ajp || !ajg.Contains((object)ajl.K()));
            if (!aj) {
                aj = !(ako == 2);
                if (!aj) {
                    // Uses ajn instead of C only when C.b() is 0 and ajp is set.
                    d = C.b() == 0 && ajp ? ajn : C;
                    g = d.ToString();
                    v = g.Length;
                    // The key length is compared with J. A shorter key writes nothing, an equal
                    // length only increments p[0], and a longer key writes counters.
                    aj = v < J;
                    if (!aj) {
                        aj = !(v == J);
                        if (!aj) {
                            p[0]++;
                        } else {
                            // b adds 2 to the key length. For example, a key of length 8 against
                            // an ajl.K() of length 10 matches only for WriteNestedValue(true);
                            // OnEndContainer passes false.
                            aj = !(g.Length + (b ? 2 : 0) == ajl.K().Length);
                            if (!aj) {
                                // When t passes the StringUtil2.DZ check, t + f is written with
                                // p[0]. Then p[1] is incremented and f is written with it. In each
                                // case the name comes from l when l maps the key, and from the
                                // literal otherwise.
                                aj = StringUtil2.DZ(t);
                                if (!aj) {
                                    d.b(string.Concat(t, this.f));
                                    z = d.ToString();
                                    d.U();
                                    aj = !this.l.ContainsKey((object)z);
                                    if (!aj) {
                                        ajl.J(z, (string)this.l.y(z), StringUtil2.DI(p[0]));
                                    } else {
                                        ajl.J(z, string.Concat(t, this.f), StringUtil2.DI(p[0]));
                                    }
                                }
                                p[1]++;
                                d.b(this.f);
                                ac = d.ToString();
                                d.U();
                                aj = !this.l.ContainsKey((object)ac);
                                if (!aj) {
                                    ad = (string)this.l.y(ac);
                                    ajl.J(ac, ad, StringUtil2.DI(p[1]));
                                    // R is set only once, to the column index of the written name
                                    // in ajl.r(). Later calls keep it because R >= 0.
                                    aj = R >= 0 || !ajl.r().ContainsKey((object)ad);
                                    if (!aj) {
                                        R = (int)ajl.r().y(ad);
                                    }
                                } else {
                                    ajl.J(ac, this.f, StringUtil2.DI(p[1]));
                                    aj = R >= 0 || !ajl.r().ContainsKey((object)this.f);
                                    if (!aj) {
                                        R = (int)ajl.r().y(this.f);
                                    }
                                }
                            } else {
                                // For longer keys, the same two writes use explicit keys: ajl.K()
                                // + "/" + fZ.S(t + f) and ae + "/" + fZ.S(f). They happen only
                                // when fZ.w accepts ajl.K() against ae.
                                ae = fZ.X(g, base.i);
                                aj = !fZ.w(ajl.K(), ae);
                                if (!aj) {
                                    aj = StringUtil2.DZ(t);
                                    if (!aj) {
                                        z = string.Concat(ajl.K(), "/", fZ.S(string.Concat(t, this.f), base.i));
                                        aj = !this.l.ContainsKey((object)z);
                                        if (!aj) {
                                            ajl.J(z, (string)this.l.y(z), StringUtil2.DI(p[0]));
                                        } else {
                                            ajl.J(z, string.Concat(t, this.f), StringUtil2.DI(p[0]));
                                        }
                                    }
                                    p[1]++;
                                    ac = string.Concat(ae, "/", fZ.S(this.f, base.i));
                                    aj = !this.l.ContainsKey((object)ac);
                                    if (!aj) {
                                        ad = (string)this.l.y(ac);
                                        ajl.J(ac, ad, StringUtil2.DI(p[1]));
                                        aj = R >= 0 || !ajl.r().ContainsKey((object)ad);
                                        if (!aj) {
                                            R = (int)ajl.r().y(ad);
                                        }
                                    } else {
                                        ajl.J(ac, this.f, StringUtil2.DI(p[1]));
                                        aj = R >= 0 || !ajl.r().ContainsKey((object)this.f);
                                        if (!aj) {
                                            R = (int)ajl.r().y(this.f);
                                        }
                                    }
                                }
                            }
                        }
                    }
                } else {
                    aj = !(ako == 1);
                    if (!aj) {
                        // The first time a path appears, it gets the next slot, ah = akq.S(). The
                        // slot's counter starts at 0 and is incremented to 1 below, so the first
                        // write carries 1.
                        aj = akq.ContainsKey((object)ajl.K());
                        if (!aj) {
                            ah = akq.S();
                            aj = ah < p.Length;
                            if (!aj) {
                                GrowCounters();
                            }
                            akq.S(ajl.K(), ah);
                            p[ah] = 0;
                            // y[ah] is the default name written when l has no mapping for the key.
                            this.y[ah] = string.Concat(fk.I(ajl.K(), akp, ajp), akp, this.f);
                            // With ajp set, a default name equal to an earlier slot's name is
                            // rebuilt through fk.H(..., true). Only the first clash found while
                            // scanning downward is handled.
                            aj = !ajp;
                            if (!aj) {
                                ai = ah - 1;
                                while (ai >= 0) {
                                    aj = !this.y[ah].Equals(this.y[ai]);
                                    if (!aj) {
                                        this.y[ah] = string.Concat(fk.H(ajl.K(), akp, ajp, true), akp, this.f);
                                        break;
                                    }
                                    ai--;
                                }
                            }
                        } else {
                            ah = akq.y(ajl.K());
                        }
                        p[ah]++;
                        // The lookup key is ajl.K() + "/" + f for paths listed in ajg. Otherwise
                        // it is C's string after C.b(f), with C.U() applied afterwards.
                        aj = !ajp || !ajg.Contains((object)ajl.K());
                        if (!aj) {
                            ac = string.Concat(ajl.K(), "/", this.f);
                        } else {
                            C.b(this.f);
                            ac = C.ToString();
                            C.U();
                        }
                        aj = !this.l.ContainsKey((object)ac);
                        if (!aj) {
                            ajl.J(ac, (string)this.l.y(ac), StringUtil2.DI(p[ah]));
                        } else {
                            ajl.J(ac, this.y[ah], StringUtil2.DI(p[ah]));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Doubles both parallel arrays and copies only the first akq.S() slots, which keeps p and
        /// y index-aligned. For example, a length of 4 becomes 8 with the used slots unchanged.
        /// </summary>
        private void GrowCounters() {
            int b = p.Length * 2;
            int[] d = new int[b];
            string[] g = new string[b];
            int v = 0;
            while (v < akq.S()) {
                d[v] = p[v];
                g[v] = this.y[v];
                v++;
            }
            p = d;
            this.y = g;
        }
    }
    internal class JsonArrayWriter : JsonElementWriter {
        /// <summary>
        /// In this class, C is a boolean member separate from base.C used further down. When C is
        /// false, array start clears M and discards A.
        /// </summary>
        public override void OnStartArray(ResultList<string> b) {
            base.OnStartArray(b);
            bool d = C;
            if (!d) {
                this.M = false;
                d = A == null;
                if (!d) {
                    A.Clear();
                    A = null;
                }
            }
        }
        public override void OnStartObject(UserInputStore b) {
            base.OnStartObject(b);
            NodeEnumerator d;
            bool v = !c;
            // When c is set, A is seeded with every key of l mapped to "". lY removes keys from A
            // as they are seen, and when A becomes empty, M is cleared.
            if (!v) {
                A = new UserInputStore(this.l.w());
                d = this.l.X();
                while (d.OY()) {
                    A.w((object)(string)d.QZ(), (object)"");
                }
                this.M = true;
            } else {
                this.M = false;
            }
        }
        public override void OnNumber(string b) {
            bool v = ((lH)this).e == null;
            if (!v) {
                return;
            }
            base.OnNumber(b);
            try {
                // A number is stashed in S only while i.P() is false. OnPropertyName passes S to
                // i.P(d, S) and then always clears it.
                v = i.P();
                if (!v) {
                    S = b;
                }
            } catch (System.Exception d) {
                ((lH)this).e = d;
            }
        }
        public override void OnString(string b) {
            string d;
            bool v;
            string z;
            bool ad = ((lH)this).e == null;
            if (!ad) {
                return;
            }
            base.OnString(b);
            b = w(b);
            d = ajn.ToString();
            // When ajt is off, W.P() is positive, s or ajw is set, and fZ.A(W, d) accepts the
            // current ajn string, that string goes to i and M and akr are set.
            ad = ajt || W.P() <= 0 || !s && !ajw || !fZ.A(W, d);
            if (!ad) {
                i.P(d);
                this.M = true;
                akr = true;
            } else {
                // Otherwise, the method returns unless ajl.J() or H holds. It also returns when s
                // is set, ajn.b() equals ajl.K().Length and lH.n rejects aju's last index.
                ad = ajl.J() || this.H;
                if (!ad) {
                    return;
                }
                ad = !s || ajn.b() != ajl.K().Length || lH.n(aju, aju.I() - 1);
                if (!ad) {
                    return;
                }
            }
            // v is true only if L is set and ajn.A accepts ajl.K(). It becomes the d argument of
            // the tracking helpers.
            v = L && ajn.A(ajl.K());
            try {
                ad = !s && !ajw;
                if (!ad) {
                    z = ajn.ToString();
                    // Mapped tracking through aks runs when g is set. It also covers base.C when V
                    // is set, and base.C extended by aju's last entry when O is set.
                    // PushParentPath then follows.
                    ad = !g;
                    if (!ad) {
                        this.TrackMappedPath(z, v);
                        ad = !V;
                        if (!ad) {
                            this.TrackMappedPath(base.C.ToString(), false);
                            ad = !O;
                            if (!ad) {
                                base.C.q(aju.S(aju.I() - 1));
                                this.TrackMappedPath(base.C.ToString(), false);
                                base.C.U();
                            }
                        }
                        PushParentPath();
                    }
                    // While M is set, the key is also tracked against l and the parent path is
                    // pushed again.
                    ad = !this.M;
                    if (!ad) {
                        TrackPath(z, v);
                        PushParentPath();
                    }
                }
            } catch (System.Exception ac) {
                ((lH)this).e = ac;
            }
        }
        public override void OnPropertyName(string b) {
            string d;
            bool z = ((lH)this).e == null;
            if (!z) {
                return;
            }
            d = w(b);
            try {
                // Closing brackets are handled only while i.P() is false. For both "]" and "}", a
                // closed entry from i is written to ajl with the i.X() value, or its i.X() is kept
                // in x when akr is set and fZ.A(W, i.n()) holds.
                z = i.P();
                if (!z) {
                    z = !d.Equals("]");
                    if (!z) {
                        i.o();
                        z = !i.g();
                        if (!z) {
                            z = !akr || !fZ.A(W, i.n());
                            if (!z) {
                                x = i.X();
                                akr = false;
                            } else {
                                // The written name comes from aks when g is set and aks has i.n(),
                                // and from l otherwise.
                                z = !g || !aks.ContainsKey((object)i.n());
                                if (!z) {
                                    ajl.J(i.n(), (string)aks.y(i.n()), i.X());
                                } else {
                                    ajl.J(i.n(), (string)this.l.y(i.n()), i.X());
                                }
                            }
                            // Only "]" resets j after i.U(); "}" does not.
                            i.U();
                            j = false;
                        }
                    } else {
                        z = !d.Equals("}");
                        if (!z) {
                            i.y();
                            z = !i.g();
                            if (!z) {
                                z = !akr || !fZ.A(W, i.n());
                                if (!z) {
                                    x = i.X();
                                    akr = false;
                                } else {
                                    z = !g || !aks.ContainsKey((object)i.n());
                                    if (!z) {
                                        ajl.J(i.n(), (string)aks.y(i.n()), i.X());
                                    } else {
                                        ajl.J(i.n(), (string)this.l.y(i.n()), i.X());
                                    }
                                }
                                i.U();
                            }
                        } else {
                            // Any other name that fails StringUtil2.DZ, or any name when aju.j()
                            // is neither 0 nor 1, is pushed with the stashed number S, and a is
                            // set, unless i.g() already holds.
                            z = !StringUtil2.DZ(d) && (aju.j() == 0 || aju.j() == 1);
                            if (!z) {
                                z = i.g();
                                if (!z) {
                                    i.P(d, S);
                                    a = true;
                                }
                            }
                        }
                    }
                }
                base.OnPropertyName(b);
            } catch (System.Exception v) {
                ((lH)this).e = v;
            } finally {
                // The finally clears S and a even after a stored exception, so a is true only
                // during the rest of this call, including base.OnPropertyName.
                S = null;
                a = false;
            }
        }
        protected internal override void lY(string b) {
            int d;
            string v, z, ac, ad, ae;
            // The first branch applies when a is set and StringUtil2.DZ(b) holds. If M and base.i
            // are set, it writes the base.C and u keys with base.a; otherwise it calls base.lY
            // only when aks exists and lacks base.C's string.
            bool ah = !a || !StringUtil2.DZ(b);
            if (!ah) {
                ah = !this.M || !base.i;
                if (!ah) {
                    d = aju.I() - 1;
                    base.C.q(aju.S(d));
                    v = base.C.ToString();
                    base.C.U();
                    ah = !this.l.ContainsKey((object)v);
                    if (!ah) {
                        ajl.J(v, (string)this.l.y(v), base.a);
                    }
                    d = aju.I() - 1;
                    u.q(aju.S(d));
                    z = u.ToString();
                    u.U();
                    ah = !this.l.ContainsKey((object)z);
                    if (!ah) {
                        ajl.J(z, (string)this.l.y(z), base.a);
                    }
                } else {
                    ah = aks == null || aks.ContainsKey((object)base.C.ToString());
                    if (!ah) {
                        base.lY(b);
                    }
                }
            } else {
                ah = !this.M;
                if (!ah) {
                    ah = this.I || !this.M || A == null || !(A.w() > 0);
                    if (!ah) {
                        ac = ajn.ToString();
                        ah = !A.ContainsKey((object)ac);
                        if (!ah) {
                            A.Remove(ac);
                        }
                        ah = !G;
                        if (!ah) {
                            ad = base.C.ToString();
                            ah = !A.ContainsKey((object)ad);
                            if (!ah) {
                                A.Remove(ad);
                            }
                            ae = u.ToString();
                            ah = !A.ContainsKey((object)ae);
                            if (!ah) {
                                A.Remove(ae);
                            }
                        }
                        // Once every seeded key has been seen, A is dropped and M is cleared,
                        // which stops OnString's M-driven tracking.
                        ah = !(A.w() == 0);
                        if (!ah) {
                            A = null;
                            this.M = false;
                        }
                    }
                }
                base.lY(b);
            }
        }
        private void TrackPath(string b, bool d) {
            bool v;
            string z, ac;
            // For a key that l maps, it is pushed when d is set, when i.P() holds, or when i.n()
            // does not start with b. For example, with i.P() false, i.n() = "/json/items/name" and
            // b = "/json/items", no push happens when d is false.
            bool ad = !this.l.ContainsKey((object)b);
            if (!ad) {
                v = i.P() || !i.n().StartsWith(b);
                ad = !v && !d;
                if (!ad) {
                    ad = !d || i.P() || !ajn.A(i.n());
                    if (!ad) {
                        i.U();
                    }
                    i.P(b);
                    A = null;
                }
            } else {
                // For an unmapped key, b + "/" + lH.w is used instead. This requires d or i.P(),
                // ajw or lH.n accepting aju's last index, and l mapping the extended key.
                ad = !d && !i.P() || !ajw && !lH.n(aju, aju.I() - 1) || !this.l.ContainsKey((object)string.Concat(b, "/", lH.w));
                if (!ad) {
                    b = string.Concat(b, "/", lH.w);
                    // Before pushing, i.U() runs only when d is set, i.P() is false and the
                    // current entry passes the fZ.w check. Each push discards A.
                    ad = !d || i.P() || !fZ.w(b, i.n());
                    if (!ad) {
                        i.U();
                    }
                    i.P(b);
                    A = null;
                }
            }
            // When G is set, base.C and u keys that l maps are also pushed, unless i.P() is false
            // and fZ.w already accepts i.n() against them.
            ad = !G;
            if (!ad) {
                z = base.C.ToString();
                ad = !this.l.ContainsKey((object)z);
                if (!ad) {
                    ad = !i.P() && fZ.w(i.n(), z);
                    if (!ad) {
                        i.P(z);
                        A = null;
                    }
                }
                ac = u.ToString();
                ad = !this.l.ContainsKey((object)ac);
                if (!ad) {
                    ad = !i.P() && fZ.w(i.n(), ac);
                    if (!ad) {
                        i.P(ac);
                        A = null;
                    }
                }
            }
        }
        private void PushParentPath() {
            bool b = i.P();
            if (!b) {
                b = !s;
                if (!b) {
                    // Nothing is pushed while i.P() holds. Otherwise, s pushes through i.t and ajw
                    // pushes through i.U, both using this.P(aju.I() - 2, null), with s taking
                    // precedence.
                    i.t(this.P(aju.I() - 2, (string)null));
                } else {
                    b = !ajw;
                    if (!b) {
                        i.U(this.P(aju.I() - 2, (string)null));
                    }
                }
            }
        }
        /// <summary>
        /// Works like TrackPath but is limited to keys present in aks, and it leaves A untouched.
        /// </summary>
        private void TrackMappedPath(string b, bool d) {
            bool v = !aks.ContainsKey((object)b);
            if (!v) {
                // The push is skipped when i.P() is false and fZ.w already accepts i.n() against
                // b.
                v = !i.P() && fZ.w(i.n(), b);
                if (!v) {
                    v = !d || i.P() || !ajn.A(i.n());
                    if (!v) {
                        i.U();
                    }
                    i.P(b);
                }
            }
        }
    }
}
