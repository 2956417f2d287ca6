/*
 * Immutable record of column metadata with integer, string and flag fields and an optional
 * property list. Public constructors fill in defaults or convert their arguments and chain down to
 * the protected constructor, which stores the values. Seven boolean options are packed into the
 * single byte `o` by `EyG.K`, and each flag accessor tests one bit. Properties are read through
 * `EyG` helpers.
 */
using System.Collections;
using System.Collections.Generic;

namespace eg220n
{
    internal class Eyh : Eyw
    {
        protected readonly int c;
        protected readonly string esr;
        protected readonly string I;
        protected readonly string ess;
        protected readonly string Y;
        protected readonly int est;
        protected readonly int esu;
        protected readonly int n;
        protected readonly int esv;
        protected readonly int S;
        /// <summary>
        /// Bit flags: 1 `D`, 2 `i`, 4 `Z`, 8 `oe`, 0x10 `os`, 0x20 `U`, 0x40 `R`.
        /// </summary>
        protected readonly byte o;
        protected readonly string esw;
        protected readonly string esx;
        protected readonly IList<string> esy;

        /// <summary>
        /// Defaults: number -1, empty strings, `est` 16, `esu` 2000, all flags packed from the
        /// fixed values shown, and no properties.
        /// </summary>
        public Eyh(string a, string d)
            : this(-1, "", "", "", "", a, d, 16, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null)
        {
        }

        public Eyh(string a, int d, int f)
            : this(-1, "", "", "", "", a, null, d, f, 0, 0, false, false, false, true, true, false, false, null, null, null)
        {
        }

        public Eyh(string a, string d, string f, string h, int k, int l)
            : this(-1, "", "", a, d, f, h, k, l, 0, 0, false, false, false, true, true, false, false, null, null, null)
        {
        }

        /// <summary>
        /// Copies every field of `d` except the number, which is replaced by `a`. The same property
        /// list object is used by both instances.
        /// </summary>
        public Eyh(int a, Eyh d)
            : this(a, d.esr, d.I, d.ess, null, d.Y, null, d.est, d.esu, d.n, d.esv, d.S, d.o, d.esw, d.esx, d.esy)
        {
        }

        /// <summary>
        /// Passes `h` and `k` twice each, filling both positions of each pair in the next
        /// constructor.
        /// </summary>
        public Eyh(int a, string d, string f, string h, string k, int l, int p, int r, int u, bool v, bool y, bool z, bool ae, bool ai, bool ak, bool ap, string @as, string at, Hashtable av)
            : this(a, d, f, h, h, k, k, l, p, r, u, v, y, z, ae, ai, ak, ap, @as, at, av)
        {
        }

        /// <summary>
        /// Inserts 0 as the second integer, so callers of this overload can never set that value.
        /// </summary>
        public Eyh(int a, string d, string f, string h, string k, string l, string p, int r, int u, int v, int y, bool z, bool ae, bool ai, bool ak, bool ap, bool @as, bool at, string av, string az, Hashtable bd)
            : this(a, d, f, h, k, l, p, r, 0, u, v, y, z, ae, ai, ak, ap, @as, at, av, az, bd)
        {
        }

        /// <summary>
        /// Packs the seven booleans with `EyG.K` and converts the Hashtable into a property list
        /// with `EyG.w`.
        /// </summary>
        public Eyh(int a, string d, string f, string h, string k, string l, string p, int r, int u, int v, int y, int z, bool ae, bool ai, bool ak, bool ap, bool @as, bool at, bool av, string az, string bd, Hashtable be)
            : this(a, d, f, h, k, l, p, r, u, v, y, z, EyG.K(ae, ai, ak, ap, @as, at, av), az, bd, EyG.w(null, be))
        {
        }

        public Eyh(int a, string d, string f, string h, string k, int l, int p, int r, int u, int v, bool y, bool z, bool ae, bool ai, bool ak, bool ap, bool @as, string at, string av, IList<string> az)
            : this(a, d, f, h, null, k, null, l, p, r, u, v, EyG.K(y, z, ae, ai, ak, ap, @as), at, av, az)
        {
        }

        protected Eyh(int a, string d, string f, string h, string k, string l, string p, int r, int u, int v, int y, int z, byte ae, string ai, string ak, IList<string> ap)
        {
            c = a;
            esr = d;
            I = f;
            ess = h;
            Y = l;
            est = r;
            // Example: `est` 1 with `u` 0 stores `esu` 1. `est` 1 with `u` 5 stores 5, and any
            // other `est` stores `u` as given.
            var useDefaultSize = est == 1 && u == 0;
            if (useDefaultSize)
            {
                esu = 1;
            }
            else
            {
                esu = u;
            }

            n = v;
            esv = y;
            S = z;
            o = ae;
            esw = ai;
            esx = ak;
            esy = ap;
        }

        /// <summary>
        /// Builds a new instance from the given values but reuses the property list of `a`.
        /// </summary>
        public static Eyh V(Eyh a, int d, string f, string h, string k, string l, string p, string r, int u, int v, int y, int z, int ae, bool ai, bool ak, bool ap, bool @as, bool at, bool av, bool az, string bd, string be)
        {
            var result = new Eyh(d, f, h, k, l, p, r, u, v, y, z, ae, EyG.K(ai, ak, ap, @as, at, av, az), bd, be, a.esy);
            return result;
        }

        public int e()
        {
            var result = c;
            return result;
        }

        public string s()
        {
            var result = esr;
            return result;
        }

        public string N()
        {
            var result = I;
            return result;
        }

        public string L()
        {
            var result = ess;
            return result;
        }

        /// <summary>
        /// Base implementation returns null. It is virtual so a derived type can supply a value.
        /// </summary>
        public virtual string Pr()
        {
            var result = (string)null;
            return result;
        }

        public string B()
        {
            var result = Y;
            return result;
        }

        public virtual string PE()
        {
            var result = (string)null;
            return result;
        }

        public int Q()
        {
            var result = est;
            return result;
        }

        public int j()
        {
            var result = esu;
            return result;
        }

        public int g()
        {
            var result = n;
            return result;
        }

        public int x()
        {
            var result = esv;
            return result;
        }

        public int M()
        {
            var result = S;
            return result;
        }

        /// <summary>
        /// Returns null when there is no property list. Otherwise it looks up the "SystemDataType"
        /// property.
        /// </summary>
        public virtual string t()
        {
            var result = (esy == null) ? null : vb("SystemDataType");
            return result;
        }

        public bool U()
        {
            // Unsigned masks test one bit each, so every flag accessor is independent of the other
            // bits.
            var result = ((uint)o & 0x20u) > 0u;
            return result;
        }

        public bool R()
        {
            var result = ((uint)o & 0x40u) > 0u;
            return result;
        }

        public bool D()
        {
            var result = (o & 1) > 0;
            return result;
        }

        public bool i()
        {
            var result = (o & 2) > 0;
            return result;
        }

        public bool Z()
        {
            var result = (o & 4) > 0;
            return result;
        }

        public bool oe()
        {
            var result = (o & 8) > 0;
            return result;
        }

        public bool os()
        {
            var result = (o & 0x10) > 0;
            return result;
        }

        public string oN()
        {
            var result = esw;
            return result;
        }

        public string oL()
        {
            var result = esx;
            return result;
        }

        public string vb(string a)
        {
            var result = EyG.L(esy, a);
            return result;
        }

        public string[] Pd()
        {
            var result = EyG.e(esy);
            return result;
        }

        internal IList<string> oB()
        {
            var result = esy;
            return result;
        }
    }
}
