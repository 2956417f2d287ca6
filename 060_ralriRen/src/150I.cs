/*
 * Holds the text buffer, stream wrappers and element-path matching logic that the
 * document-processing classes build on. ME is a chainable wrapper over a StringBuilder, and MJ, Mo
 * and MY are VA variants over a clearable store, a caller's byte array and a file opened for
 * reading with read/write sharing. Mk records one element's name, a flag and two pairs of
 * index-aligned lists. Mw compiles a path expression into Ml steps and answers per-element match
 * questions using MH progress records, which the caller must feed each parent/child pair through g
 * before asking about that child. MA adds string helpers over one reused buffer and forwards
 * messages to an optional MZ.
 */
using System;
using System.IO;
using System.Text;

namespace ralriRen {
/// <summary>
/// Mutable text builder whose appenders and editors return this, so calls can be chained; every
/// operation works directly on the single StringBuilder created by the constructors.
/// </summary>
internal sealed class ME
    {
        private StringBuilder builder;

        public int L() {
            return this.builder.Length;
        }

        /// <summary>
        /// Setting a smaller length truncates; a larger one pads with '\0' characters, as
        /// StringBuilder.Length does.
        /// </summary>
        public void B(int i) {
            this.builder.Length = i;
        }

        /// <summary>
        /// Same as c(int); both throw for an index outside 0 to L() - 1.
        /// </summary>
        public char d(int i) {
            return this.builder[i];
        }

        /// <summary>
        /// Delegates to B, so the same truncate-or-pad rule applies.
        /// </summary>
        internal void n(int i) {
            this.B(i);
        }
    
        /// <summary>
        /// Chains to ME() first so the builder exists before NQ(a) runs; a string argument binds to
        /// NQ(string), and a null one appends nothing.
        /// </summary>
        internal ME(string a) : this() {
            this.NQ(a);
        }

        internal ME() {
            this.builder = new StringBuilder();
        }

        internal ME(int i) {
            this.builder = new StringBuilder(i);
        }

        // Appender methods.
        public ME NQ(byte x) {
            // StringBuilder.Append(byte) writes decimal digits, so 65 adds the text "65", not a
            // character.
            this.builder.Append(x);
            return this;
        }

        /// <summary>
        /// Goes through ToString, so a null argument throws NullReferenceException instead of
        /// appending anything.
        /// </summary>
        public ME NQ(object x) {
            return this.NQ(x.ToString());
        }

        /// <summary>
        /// Copies sb's current text through e(); appending an ME to itself doubles its text,
        /// because the string is taken before the append.
        /// </summary>
        public ME NQ(ME sb) {
            return this.NQ(sb.e());
        }

        /// <summary>
        /// Decodes the whole array through G; a null array throws when Length is read.
        /// </summary>
        public ME NQ(byte[] chars) {
            return this.G(chars, 0, chars.Length);
        }

        public ME G(byte[] x, int charStart, int charCount) {
            // The bytes are turned into characters by the object Jx.n() returns and then appended;
            // charStart and charCount index the byte array, not the text.
            this.builder.Append(Jx.n().GetChars(x, charStart, charCount));
            return this;
        }

        public ME NQ(string x) {
            this.builder.Append(x);
            return this;
        }

        public ME NQ(char x) {
            this.builder.Append(x);
            return this;
        }

        public ME G(char[] x, int charStart, int charCount) {
            this.builder.Append(x, charStart, charCount);
            return this;
        }

        // Character access and mutation methods.
        public ME L(int start, int end) {
            // end is exclusive: on "abcdefg", L(2, 5) removes the three characters "cde", leaving
            // "abfg"; an end below start gives a negative count, and StringBuilder throws.
            this.builder.Remove(start, end - start);
            return this;
        }

        public char c(int i) {
            return this.builder[i];
        }

        public byte[] U() {
            // Byte form of the whole current text, produced by Jx.CE from e().
            return Jx.CE(this.e());
        }

        public string e() {
            return this.builder.ToString();
        }

        public string v(int start, int length) {
            // Takes a start and a length, unlike L and R, which take an end position.
            return this.builder.ToString(start, length);
        }

        public int U(string str) {
            // Builds a fresh string on every call before searching, so the cost grows with the
            // buffer; returns -1 when str is absent.
            return this.builder.ToString().IndexOf(str);
        }

        public int c(string str, int fromIndex) {
            return this.builder.ToString().IndexOf(str, fromIndex);
        }

        /// <summary>
        /// Replaces the characters from start up to end (exclusive) with str. An out-of-range or
        /// empty range leaves the text unchanged instead of throwing. On "abcdef", R(1, 3, "X")
        /// gives "aXdef", while R(2, 2, "X") changes nothing, so this method cannot do a pure
        /// insert.
        /// </summary>
        public ME R(int start, int end, string str) {
            if (start < 0 || start >= end || end > this.builder.Length) {
            } else {
                this.builder.Remove(start, end - start);
                this.builder.Insert(start, str);
            }
            return this;
        }

        public ME J(int x, string str) {
            // A null str inserts the four characters "null" rather than nothing, so J(0, null) on
            // "ab" yields "nullab".
            if (str == null) {
                this.builder.Insert(x, "null");
                return this;
            }

            this.builder.Insert(x, str);
            return this;
        }

        public ME g(int x, params char[] ch) {
            this.builder.Insert(x, ch);
            return this;
        }
    }

/// <summary>
/// Adds length, byte-array and reset access to VA by working on the inherited q member.
/// </summary>
internal sealed class MJ : VA
    {
        public long T() {
            return this.q.Length;
        }

        public byte[] x() {
            return this.i();
        }

        public void P() {
            // Position is rewound before truncating, so the next write starts at offset 0 rather
            // than past the old end.
            this.q.Position = 0;
            this.q.SetLength(0);
        }
    }

internal sealed class Mo : VA
    {
        /// <summary>
        /// The MemoryStream is built over the caller's array without copying, so it cannot grow and
        /// any writes land in that array.
        /// </summary>
        internal Mo(byte[] buffer) : base(new MemoryStream(buffer)) {
        }

        /// <summary>
        /// Exposes only count bytes of buffer, starting at index.
        /// </summary>
        internal Mo(byte[] buffer, int index, int count) : base(new MemoryStream(buffer, index, count)) {
        }
    }

internal sealed class MY : VA
    {
        internal MY(MB f) : this(f.o()) {
        }

        /// <summary>
        /// Opens path for reading while letting other handles read and write it. IOExceptions pass
        /// through unchanged, and any other failure is wrapped in an IOException with the same
        /// message, so callers need to catch only IOException.
        /// </summary>
        internal MY(string path) {
            try {
                this.q = MB.B(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            }
            catch (IOException) {
                throw;
            }
            catch (Exception ex) {
                throw new IOException(ex.Message, ex);
            }
        }
    }

/// <summary>
/// Record of one element: its name, a flag, prefix/namespace pairs and attribute name/value pairs.
/// Each pair lives in two lists that must stay index-aligned, because every lookup finds a position
/// in one list and reads the same position in the other.
/// </summary>
internal sealed class Mk
    {
        private bool flag;
        private HT prefixes = new HT();
        private HT namespaces = new HT();
        private HT attributeNames = new HT();
        private HT attributeValues = new HT();
        private Hu name = new Hu();

        public Mk() {
            this.c();
        }

        /// <summary>
        /// Empties all lists, the name and the flag, so one instance can be reused for the next
        /// element; the constructor relies on it for the initial state.
        /// </summary>
        public void c() {
            this.prefixes.w();
            this.namespaces.w();
            this.attributeNames.w();
            this.attributeValues.w();
            this.name.e();
            this.flag = false;
        }

        public string v() {
            return this.name.d();
        }

        public void H(string arg) {
            this.name.M(arg);
        }

        public bool q() {

            return this.flag;
        }

        public void B(bool arg) {
            this.flag = arg;
        }

        /// <summary>
        /// Adds to both lists in one call, which keeps prefixes and namespaces the same length;
        /// adding to only one list would misalign every later lookup.
        /// </summary>
        public void w(string nsKeyStart, string nsKeyEnd) {
            this.prefixes.y(nsKeyStart);
            this.namespaces.y(nsKeyEnd);
        }

        public void A(string nsKeyStart, string nsKeyEnd) {
            this.attributeNames.y(nsKeyStart);
            this.attributeValues.y(nsKeyEnd);
        }

        /// <summary>
        /// Scans prefixes in insertion order and copies the namespace at the first matching index
        /// into value. With duplicate prefixes the earliest one wins, and when nothing matches it
        /// returns false without touching value.
        /// </summary>
        public bool n(string key, Hu value) {
            var ln = new Hu();
            ln.M(key);
            int i = 0;
            while (i < this.prefixes.d()) {
                if (ln.y(this.prefixes.v(i))) {
                    value.M(this.namespaces.v(i));
                    return true;
                }
                i++;
            };
            return false;
        }

        /// <summary>
        /// Same scan as n, but over attribute names, copying the aligned attribute value on the
        /// first match.
        /// </summary>
        public bool s(string key, Hu value) {
            var ln = new Hu();
            ln.M(key);
            int i = 0;
            while (i < this.attributeNames.d()) {
                if (ln.y(this.attributeNames.v(i))) {
                    value.M(this.attributeValues.v(i));
                    return true;
                }
                i++;
            };

            return false;
        }

        /// <summary>
        /// Looks up an attribute regardless of prefix. The requested name and each stored name get
        /// the same ':' handling before comparison, so both sides are compared on the text after
        /// the colon. The first matching index supplies the value.
        /// </summary>
        public bool U(string expandedName, Hu match) {
            Hu localName = new Hu();
            Hu en = new Hu();
            localName.M(expandedName);
            int ix = localName.q(":");
            if (ix >= 0) {
                localName.H(ix + 1);
            }

            for (int i = 0; i < this.attributeNames.d(); i++) {
                en.M(this.attributeNames.v(i));
                ix = en.q(":");
                if (ix >= 0) {
                    en.H(ix + 1);
                }

                if (localName.y(en.d())) {
                    match.M(this.attributeValues.v(i));
                    return true;
                }
            }
            return false;
        }

        public void L(HT list) {
            M(list, false);
        }

        /// <summary>
        /// With includeDeclarativePrefixes true, prefixes for which list.n already returns
        /// something other than -1 are skipped. With false, as L passes, every prefix is appended
        /// even when list already holds it.
        /// </summary>
        public void M(HT list, bool includeDeclarativePrefixes) {
            for (int i = 0; i < this.prefixes.d(); i++) {
                if (includeDeclarativePrefixes && list.n(this.prefixes.v(i)) != -1) {
                    continue;
                }
                list.y(this.prefixes.v(i));
            }
        }

        /// <summary>
        /// Appends every attribute name without clearing list or checking for duplicates.
        /// </summary>
        public void P(HT list) {
            for (int i = 0; i < this.attributeNames.d(); i++) {
            {
                list.y(this.attributeNames.v(i));
            }
            }
        }
    }

/// <summary>
/// Holds an index, an element record and a list of names kept free of duplicates.
/// </summary>
internal sealed class MM
    {
        private int index;
        private Mk element;
        private HT names = new HT();

        public MM() {
            this.c();
        }

        public void c() {
            this.names.w();
            // -1 and null mark the unset state after c.
            this.index = -1;
            this.element = null;
        }

        public int v() {
            return this.index;
        }

        public Mk s() {
            return this.element;
        }

        public void B(int arg) {
            this.index = arg;
        }

        public void c(Mk arg) {
            this.element = arg;
        }

        /// <summary>
        /// Linear search that is true when any stored name matches Ln under Hu.y.
        /// </summary>
        public bool v(string Ln) {
            Hu ln = new Hu();
            ln.M(Ln);

            int i = 0;
            while (i < this.names.d()) {
                if (ln.y(this.names.v(i))) {
                    return true;
                }
                i++;
            };

            return false;
        }

        public int e() {
            return this.names.d();
        }

        /// <summary>
        /// Adds sv only when v finds no match, so repeated calls with the same name keep a single
        /// entry.
        /// </summary>
        public void o(string sv) {
            bool n = this.v(sv);
            if (!n) {
                    this.names.y(sv);
            }
        }

        /// <summary>
        /// Clears ht with the same w call that c uses on names, then copies the names in order, so
        /// ht ends as an exact copy.
        /// </summary>
        public void e(HT ht) {
            ht.w();
            int i = 0;
            for (; i < this.names.d(); i++) {
                ht.y(this.names.v(i));
            }
        }
    }

/// <summary>
/// Parses one path step into elementName, attributeName/attributeValue and position. A step is
/// either a plain name, a name with a bracketed predicate, or an attribute test.
/// </summary>
internal sealed class Ml
    {
        /// <summary>
        /// -1 means no positional predicate; L() treats only values above 0 as one.
        /// </summary>
        private int position;
        private Hu attributeName = new Hu();
        private Hu attributeValue = new Hu();
        private Hu elementName = new Hu();

        public Ml() {
            this.v();
        }

        public void v() {
            this.position = -1;
            this.attributeName.e();
            this.attributeValue.e();
            this.elementName.e();
        }

        private void g(Hu value, int start, int len) {
            value.A(start, len);
        }

        private void g(Hu value, int start) {
            value.H(start);
        }

        /// <summary>
        /// Returns 0 when value forms a valid step and 1 otherwise. State is reset first, so a
        /// rejected step keeps no fields from an earlier parse.
        /// </summary>
        public int g(string value) {
            this.v();
            var rest = new Hu();
            rest.M(value);

            int b, e;
            int rv = 0;
            Hu val = null;

            // Attribute-only step, parsed entirely by A.
            if (rest.P("@")) {
                rv = this.A(rest.d());
            } else {
                b = rest.q("[");
                e = rest.q("]");
                // '[' must come before ']' for a predicate. The element name is taken before b,
                // the predicate after it, and anything after ']' is left in rest.
                if (b >= 0 && e > b) {
                    this.elementName.M(value);
                    this.g(this.elementName, 0, b);
                    this.elementName.f();
                        
                    val = new Hu();
                    val.M(value);
                    this.g(val, b + 1, e);
                    val.f();

                    this.g(rest, e + 1);
                    rest.f();

                    // Any text after the closing ']' makes the step invalid, and elementName is
                    // emptied so T() reports no name.
                    if (rest.n() > 0) {
                        this.elementName.e();
                        rv = 1;
                    }
                    else if (val.P("@")) {
                        // A predicate for which P("@") holds goes to A as an attribute test; any
                        // other goes to R as a position.
                        rv = this.A(val.d());
                    } else {
                        rv = this.R(val.d());
                    }
                } else if (b < 0 && e < 0) {
                    this.elementName.M(value);
                    this.elementName.f();
                    rv = 0;
                } else {
                    // A single bracket, or ']' before '[', is rejected.
                    rv = 1;
                }
            }
            return rv;

        }

        /// <summary>
        /// True only when R accepted a position of 1 or more.
        /// </summary>
        public bool L() {
            return this.position > 0;
        }

        /// <summary>
        /// Both the attribute name and the value must be non-empty for the step to carry an
        /// attribute test.
        /// </summary>
        public bool x() {
            return this.attributeName.n() > 0 && this.attributeValue.n() > 0;
        }

        public bool T() {
            return this.elementName.n() > 0;
        }

        public string B() {
            return this.elementName.d();
        }

        public int d() {
            return this.position;
        }

        /// <summary>
        /// Looks up attributeName on element through Mk.U, which ignores prefixes; true only when
        /// the attribute is found and its stored value matches attributeValue.
        /// </summary>
        public bool P(Mk element) {
            var rm = new Hu();
            return element.U(this.attributeName.d(), rm) && rm.y(this.attributeValue.d());
        }

        /// <summary>
        /// Matches the step name against element's name, first directly. It then tries ':' plus the
        /// step name, but only when that text is shorter than the element's name.
        /// </summary>
        public bool x(Mk element) {
            if (this.elementName.y(element.v())) {
                return true;
            }

            var u = new Hu();
            u.g(element.v());
            var i = new Hu();
            i.g(":");
            i.g(this.elementName.d());
            return i.n() < u.n() && u.A(i.d());
        }

        /// <summary>
        /// Parses an attribute predicate around the '=' position i found by e; i must be above 0,
        /// so a leading '=' or a missing '=' rejects it. Both fields start as copies of the whole
        /// text and are narrowed to the parts before and after i. On rejection both fields are
        /// emptied and 1 is returned.
        /// </summary>
        private int A(string av) {
            var av2 = new Hu();
            av2.M(av);

            int i;
            if (av2.P("@")) {
                i = av2.e('=');
                if (i > 0) {
                    this.attributeName.M(av2.d());
                    this.attributeValue.M(av2.d());
                    this.g(this.attributeName, 1, i);
                    this.g(this.attributeValue, i + 1);
                    this.attributeName.f();
                    this.attributeValue.f();
                    return 0;
                }
            }
            this.attributeName.e();
            this.attributeValue.e();
            return 1;
        }

        /// <summary>
        /// Turns the predicate into a position with Hu.g; a zero or negative result sets position
        /// to -1 and returns 1.
        /// </summary>
        private int R(string am) {
            Hu hu = new Hu();
            hu.M(am);

            int id = hu.g();
            if (id <= 0) {
                this.position = -1;
                return 1;
            }
            this.position = id;
            return 0;
        }
    }

/// <summary>
/// Progress record for one level of a multi-step path: which step applies to the children of
/// parent, the latest child seen, and how many children have been seen.
/// </summary>
internal sealed class MH
    {
        private Mk parent;
        private Mk current;
        private int count;
        private int matchCount;
        /// <summary>
        /// Index into Mw's step list; -1 until q sets it.
        /// </summary>
        private int step;
        static internal int[] k;
        private Hu elementName = new Hu();

        public MH() {
            this.g();
        }

        public void g() {
            this.elementName.e();
            this.count = 0;
            this.matchCount = 0;
            this.step = -1;
            this.parent = null;
            this.current = null;
        }

        public int x() {
            return this.step;
        }

        public Mk J() {
            return this.parent;
        }

        public Mk B() {
            return this.current;
        }

        public void q(int ref_) {
            this.step = ref_;
        }

        public void y(Mk p) {
            this.parent = p;
        }

        /// <summary>
        /// Records p as the latest child of parent, so count is p's 1-based position among the
        /// children fed so far. matchCount moves only when elementName is non-empty.
        /// </summary>
        public void f(Mk p) {
            this.current = p;
            this.count++;
            if (this.elementName.n() > 0 && this.d(p, this.elementName.d())) {
                this.matchCount++;
            }
        }

        /// <summary>
        /// Accepts found for prn only when all of these hold: prn is the child last passed to f,
        /// its name fits the step's name, any position predicate equals the relevant counter, and
        /// any attribute predicate holds.
        /// </summary>
        public bool g(Mk prn, Ml found) {
            if (this.current != prn) {
                return false;
            }

            if (found.T() && !this.d(prn, found.B())) {
                return false;
            }

            // With a step name, the position is compared with matchCount; without one, it is
            // compared with count, the number of all children seen.
            if (found.L()) {
                if (found.T()) {
                    if (this.matchCount != found.d()) {
                        return false;
                    }
                } else if (this.count != found.d()) {
                    return false;
                }
            }

            if (found.x() && !found.P(prn)) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same name rule as Ml.x: a direct match, or else ':' plus ident compared when that text
        /// is shorter than prn's name.
        /// </summary>
        private bool d(Mk prn, string ident) {
            var ovlprn = new Hu();
            ovlprn.M(ident);

            if (ovlprn.y(prn.v())) {
                return true;
            }

            var u = new Hu();
            u.g(prn.v());
            var i = new Hu();
            i.g(":");
            i.g(ovlprn.d());
            return i.n() < u.n() && u.A(i.d());
        }
    }

/// <summary>
/// Compiled path expression. i parses it into one of four modes, and J answers whether a given
/// element matches. In mode 2, g must be told about each element and its parent as they are
/// reached, so that position can be tracked.
/// </summary>
internal sealed class Mw
    {
        /// <summary>
        /// 0 means an attribute test only, 1 a single element name, 2 a multi-step path, and 3
        /// matches everything.
        /// </summary>
        private int mode;
        private Hu expression = new Hu();
        private Ml step = new Ml();
        private Vl steps = new Vl();
        private Vl states = new Vl();

        public Mw() {
            this.H();
        }

        public void H() {

            this.mode = 0;
            this.expression.e();
            this.step.v();
            this.steps.Clear();
            this.states.Clear();
        }

        public string k() {
            return this.expression.d();
        }

        /// <summary>
        /// Parses a, returning 0 on success and a non-zero code on failure. H runs first, so a
        /// failure leaves mode at 0.
        /// </summary>
        public int i(string a) {
            this.H();

            var pa = new Hu();
            pa.M(a);
            pa.f();

            this.expression.M(a);

            int rv = 0;

            // An empty expression or "/" selects mode 3, which matches every element.
            if (pa.n() == 0 || pa.y("/")) {
                this.mode = 3;
            } else if (pa.P("@")) {
                rv = this.step.g(a);
                if (rv == 0) {
                    this.mode = 0;
                }
            } else if (pa.P("/")) {
                var xr = new Hu();
                var fls = new HV();
                // Each non-empty segment between separators becomes its own Ml; the first invalid
                // segment returns its code at once.
                fls.d(a, "/");
                while (fls.M()) {
                    xr.M(fls.f());
                    xr.f();
                    if (xr.n() <= 0) {
                        continue;
                    }
                    var aj = new Ml();
                    rv = aj.g(xr.d());
                    if (rv != 0) {
                        return rv;
                    }

                    this.steps.Add(aj);
                }

                if (rv == 0) {
                    this.mode = 2;
                }
            } else {
                rv = this.step.g(a);
                // A lone name with a predicate is rejected, so positions and attribute tests are
                // accepted only in multi-step paths.
                if (this.step.x() || this.step.L()) {
                    rv = 1;
                }
                if (rv == 0) {
                    this.mode = 1;
                }
            }
            return rv;

        }

        /// <summary>
        /// Mode 0 tests prn's attributes, mode 1 tests its name, and mode 3 always matches.
        /// </summary>
        public bool J(Mk prn) {
            if (this.mode == 3) {
                return true;
            }

            if (this.mode == 0) {
                return this.step.P(prn);
            }

            if (this.mode == 1) {
                return this.step.x(prn);
            }

            // Mode 2 works on the state that states.x() returns. When no child has been recorded
            // yet, the state matches once its step index has passed the last step: for "/a" with a
            // root named a, g(null, root) sets step 1 of 1, so J(root) is true. Otherwise prn must
            // be the child last recorded for that state and must satisfy the state's step, and
            // reaching the last step yields true.
            if (this.mode == 2) {
                if (this.states.v() == 0) {
                    return false;
                }

                var i = (MH)this.states.x();

                if (i.B() == null) {
                    if (i.x() >= this.steps.v()) {
                        return true;
                    }
                } else {
                    var xr = (Ml)this.steps.J(i.x());
                    if (i.g(prn, xr)) {
                        if (i.x() == this.steps.v() - 1) {
                            return true;
                        }

                        // An intermediate match opens a deeper state. For "/a/b/c", a child b that
                        // matches step 1 opens a state whose parent is b and which tests step 2 on
                        // b's children.
                        var x = new MH();
                        x.y(prn);
                        x.q(i.x() + 1);
                        this.states.Add(x);
                    }
                }

            } else {
                return false;
            }

            return false;
        }

        /// <summary>
        /// Feeds the walk in mode 2; other modes ignore it. A null prn starts a new walk at the
        /// root ovlprn. Otherwise ovlprn is recorded as the next child of every state whose parent
        /// is prn.
        /// </summary>
        public void g(Mk prn, Mk ovlprn) {
            if (this.mode != 2) {
                return;
            }

            if (prn == null) {
                this.states.Clear();
                var params_ = new MH();
                params_.y(ovlprn);

                var xr = (Ml)this.steps.J(0);
                // If the first step has a predicate, the root is not tested by name and the walk
                // begins at step 0. If the first step names the root, the walk continues at step
                // 1. If neither holds, no state is added and J stays false for the whole walk.
                if (xr.x() || xr.L()) {
                    params_.q(0);
                    this.states.Add(params_);
                } else if (xr.x(ovlprn)) {
                    params_.q(1);
                    this.states.Add(params_);
                }
                return;
            }

            int x;
            for (x = 0; x < this.states.v(); x++) {
                var prnmm = (MH)this.states.J(x);
                if (prnmm.J() != prn) {
                    continue;
                }

                prnmm.f(ovlprn);

                // States after this one were opened for elements reached earlier under prn, so
                // they are dropped from the end down to x + 1 once a new child of prn arrives.
                for (int c = this.states.v() - 1; c > x; c--) {
                    this.states.n(c);
                }
            }
        }
    }
    /// <summary>
    /// Adds path-string helpers over one shared buffer, plus message forwarding to an optional MZ.
    /// Members marked new hide same-named ok members, so calls made through an ok-typed reference
    /// reach ok's versions instead.
    /// </summary>
    internal class MA : ok
    {
        protected internal MZ c;
        private Hu buffer = new Hu();
        protected internal Hu A = new Hu();
        protected internal Hu arn = new Hu();

        public MA() : base(null, new object()) {
            this.c = null;
        }

        public MA(object n, object i) : base(n, i) {
            this.c = null;
        }

        /// <summary>
        /// Maps a path to a short label by testing it against the CX constants in a fixed order.
        /// The first constant for which B holds wins, and an unmatched path is copied through
        /// unchanged.
        /// </summary>
        new public void H(string path, Hu result) {
            if (this.B(path, CX.xs_FakeValidated)) {
                result.M("ENVELOPED");
                return;
            }

            if (this.B(path, CX.xs_Base64)) {
                result.M("BASE64");
                return;
            }

            if (this.B(path, CX.xs_C14N)) {
                result.M("C14N");
                return;
            }

            if (this.B(path, CX.xs_C14N_COMMENTS)) {
                result.M("C14N_COMMENTS");
                return;
            }

            if (this.B(path, CX.xs_C14N11)) {
                result.M("C14N11");
                return;
            }

            if (this.B(path, CX.xs_C14N11_COMMENTS)) {
                result.M("C14N11_COMMENTS");
                return;
            }

            if (this.B(path, CX.xs_ExclusiveC14N)) {
                result.M("EXC_C14N");
                return;
            }

            if (this.B(path, CX.xs_ExclusiveC14N_COMMENTS)) {
                result.M("EXC_C14N_COMMENTS");
                return;
            }

            result.M(path);
        }

        /// <summary>
        /// Splits fullName at the ':' position q reports. Above 0, name gets the part after it and
        /// ns the part before. At 0, name drops the leading ':' and ns is emptied. With no ':',
        /// name keeps the whole text and ns is emptied.
        /// </summary>
        new public void U(string fullName, Hu ns, Hu name) {
            name.M(fullName);
            ns.M(fullName);

            int o = name.q(":");
            if (o > 0) {
                name.H(o + 1);
                ns.A(0, o);
            } else if (o == 0) {
                name.H(1);
                ns.e();

            } else {
                ns.e();
            }
        }

        /// <summary>
        /// Clears results, then adds each token HV yields from el with at as the separator
        /// argument, skipping tokens that are empty after f().
        /// </summary>
        new public void L(string el, string at, HT results) {
            var path = new Hu();
            var tk = new HV();
            results.w();

            tk.d(el, at);
            while (tk.M()) {
                path.M(tk.f());
                path.f();
                if (path.n() <= 0) {
                    continue;
                }

                results.y(path.d());
            }
        }

        /// <summary>
        /// B and L both test path through a fresh Hu, using c and y respectively, so neither
        /// touches the shared buffer.
        /// </summary>
        new public bool B(string path, string seg) {
            var path2 = new Hu();
            path2.M(path);
            return path2.c(seg);
        }

        new public bool L(string path, string seg) {
            var path2 = new Hu();
            path2.M(path);
            return path2.y(seg);
        }

        /// <summary>
        /// This method and the helpers below reuse the buffer field, so each returned string must
        /// be taken before the next call, and one instance should not be shared between threads.
        /// </summary>
        new public bool P(string path, string seg) {
            this.buffer.M(path);
            return this.buffer.P(seg);
        }

        /// <summary>
        /// Puts seg in place of "{0}" in path, which the error messages in MP rely on.
        /// </summary>
        new public string q(string path, string seg) {

            this.buffer.M(path);
            this.buffer.d("{0}", seg);
            return this.buffer.d();
        }

        /// <summary>
        /// Fills "{0}" with seg1 and then "{1}" with seg2.
        /// </summary>
        new public string o(string path, string seg1, string seg2) {
            this.buffer.M(path);
            this.buffer.d("{0}", seg1);
            this.buffer.d("{1}", seg2);
            return this.buffer.d();
        }

        new public string T(string path, string seg) {
            this.buffer.M(path);
            this.buffer.g(seg);
            return this.buffer.d();
        }

        /// <summary>
        /// A start at or past the end yields an empty string instead of throwing.
        /// </summary>
        new public string R(string path, int start) {
            this.buffer.M(path);
            if (start >= this.buffer.n()) {
                this.buffer.e();
                return this.buffer.d();
            }

            this.buffer.H(start);
            return this.buffer.d();
        }

        new public string s(string path, int start, int len) {

            this.buffer.M(path);
            this.buffer.A(start, len);
            return this.buffer.d();
        }

        /// <summary>
        /// Formats start into text and passes it to q as the "{0}" replacement.
        /// </summary>
        new public string s(string path, int start) {
            var len = new Hu();
            len.d(start);
            return this.q(path, len.d());
        }

        new public int J(string path, string seg, int start) {
            this.buffer.M(path);
            return this.buffer.k(seg, start);
        }

        /// <summary>
        /// Returns the MZ that M stored, or null; y and J use the same field.
        /// </summary>
        new public MZ n() {
            return c;
        }

        public void M(MZ fps) {
            c = fps;
        }

        /// <summary>
        /// Forwards data with an action code to the MZ; without one, the message is dropped
        /// silently.
        /// </summary>
        public void y(string data, int actiontaken) {
            if (c == null) {
                return;
            }
            c.Wa(data, actiontaken);
        }

        /// <summary>
        /// Shorthand for y with action code 2.
        /// </summary>
        public void J(string data) {
            this.y(data, 2);
        }
    }
}
