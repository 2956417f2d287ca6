/*
 * Abstract row of child expressions, held as the list's own items, with per-column weights and
 * null weights used to order rows against each other. Ax and j evaluate each child against a row
 * and gather the results into a fresh XjF made by AK, while Ar returns the row itself. AS must run
 * before MM, since it pads both weight arrays to AT() entries. Most flag queries either return a
 * constant or defer to the parent, yielding false when there is none.
 */
namespace ks230A {
    internal abstract class XMw : XMj, XMy, XMi, XMv, XMd {
        private XMi parent;
        /// <summary>
        /// Read by MM to settle ties and passed to the copies that Ax builds.
        /// </summary>
        private bool unordered;
        private string name;
        private int[] weights;
        private int[] nullWeights;
        /// <summary>
        /// Shared by all XMw subclasses and separate from XMj's counter; each row's baseCode and
        /// currentCode start at its value.
        /// </summary>
        private static int instanceCount = 0;
        public static XjF F(bool unordered, string name, XMi parent, int[] weights, int[] nullWeights) {
            XjF result = new XjF(unordered, name, parent, weights, nullWeights);
            return result;
        }
        /// <summary>
        /// Starts at -1 until Au sets it; XMe redirects Au to its parent.
        /// </summary>
        private int position = -1;
        protected XMw(string name, XMi parent, bool unordered, int[] weights, int[] nullWeights)
            : base(instanceCount++) {
            this.parent = parent;
            this.unordered = unordered;
            this.name = name;
            this.weights = weights;
            this.nullWeights = nullWeights;
        }
        protected XMw(string name, XMi parent)
            : this(name, parent, false, null, null) {
        }
        protected XMw(string name, XMi parent, bool unordered)
            : this(name, parent, unordered, null, null) {
        }
        private int[] NormalizeWeights(int[] source) {
            // An array that is already long enough is returned as is. Otherwise the given entries
            // are kept and the rest filled with 1, so {3} with an AT() of 3 becomes {3, 1, 1} and
            // null becomes {1, 1, 1}.
            if (source != null && source.Length >= AT()) {
                return source;
            }
            int[] result = new int[AT()];
            int index = 0;
            if (source != null) {
                for (; index < source.Length; index++) {
                    result[index] = source[index];
                }
            }
            for (; index < result.Length; index++) {
                result[index] = 1;
            }
            return result;
        }
        protected bool X() {
            bool result = unordered;
            return result;
        }
        protected int[] k() {
            int[] result = weights;
            return result;
        }
        protected int[] y() {
            int[] result = this.nullWeights;
            return result;
        }
        public void AY(bool value) {
            unordered = value;
        }
        public void IB(object value) {
        }
        public bool IZ(object value) {
            // A null value never matches.
            if (value == null) {
                return false;
            }
            // Each child from wV must be an XMv; the first one whose IZ accepts the value ends the
            // search with true.
            using (lXr<XMy> iterator = wV().n()) {
                while (iterator.MoveNext()) {
                    XMi child = iterator.get_Current();
                    if (((XMv)child).IZ(value)) {
                        return true;
                    }
                }
            }
            return false;
        }
        public bool IZ(PjN<object> values) {
            if (values == null) {
                return false;
            }
            using (lXr<object> iterator = values.n()) {
                while (iterator.MoveNext()) {
                    object value = iterator.get_Current();
                    if (IZ(value)) {
                        return true;
                    }
                }
            }
            return false;
        }
        public virtual XMd AK(bool unordered) {
            // The copy keeps the name and weights but has no parent, and it takes the given
            // ordering flag.
            XMd result = F(unordered, name, null, weights, nullWeights);
            return result;
        }
        public XMi wG() {
            XMi result = parent;
            return result;
        }
        public virtual void rB(XMy oldChild, XMy newChild) {
            // A null oldChild appends newChild; otherwise the first item that is the same object
            // is replaced at its index, and nothing changes when there is none.
            if (oldChild != null) {
                int index = 0;
                using (lXr<XMP> iterator = n()) {
                    while (iterator.MoveNext()) {
                        XMP item = iterator.get_Current();
                        if ((object)item == (object)oldChild) {
                            Remove((XMP)oldChild);
                            n(index, (XMP)newChild);
                            return;
                        }
                        index++;
                    }
                }
            }
            else {
                Add((XMP)newChild);
            }
        }
        public bool wJ() {
            // Each item must be an XMi; an empty row returns true.
            using (lXr<XMP> iterator = n()) {
                while (iterator.MoveNext()) {
                    XMP item = iterator.get_Current();
                    if (!((XMi)item).wJ()) {
                        return false;
                    }
                }
            }
            return true;
        }
        public virtual bool wI() {
            bool result = false;
            return result;
        }
        public virtual bool wA() {
            bool result = false;
            return result;
        }
        public bool wT() {
            bool result = false;
            return result;
        }
        public bool ww() {
            bool result = false;
            return result;
        }
        public bool we() {
            // we, wQ, wD and wf all defer to the parent and give false for a row without one.
            bool result = (wG() != null) && wG().we();
            return result;
        }
        public bool wQ() {
            bool result = (wG() != null) && wG().wQ();
            return result;
        }
        public virtual bool wD() {
            bool result = (wG() != null) && wG().wD();
            return result;
        }
        public virtual bool wf() {
            bool result = (wG() != null) && wG().wf();
            return result;
        }
        public virtual void AL(Xoj context) {
        }
        public virtual void AS(Xoe context) {
            // Normalizes both weight arrays, replacing them with padded copies when they are
            // short, before passing the context to every child.
            weights = NormalizeWeights(weights);
            this.nullWeights = NormalizeWeights(nullWeights);
            using (lXr<XMP> iterator = n()) {
                while (iterator.MoveNext()) {
                    XMP item = iterator.get_Current();
                    ((XMy)item).AS(context);
                }
            }
        }
        public virtual XMP Ax(XMM row) {
            // The result keeps this row's ordering flag; XMj.AQ flattens any child value that is
            // itself an XMM, so nested rows add their elements rather than themselves.
            XMd result = AK(unordered);
            using (lXr<XMP> iterator = n()) {
                while (iterator.MoveNext()) {
                    XMP item = iterator.get_Current();
                    XMP value = ((XMy)item).Ax(row);
                    result.AQ(value);
                }
            }
            XMP evaluated = result;
            return evaluated;
        }
        public virtual XMP Ar(XMM row) {
            XMP result = this;
            return result;
        }
        public XMP j(XMM row) {
            // Unlike Ax, the copy is always ordered and takes each child's Ar result.
            XMd result = AK(false);
            using (lXr<XMP> iterator = n()) {
                while (iterator.MoveNext()) {
                    XMP item = iterator.get_Current();
                    result.AQ(((XMy)item).Ar(row));
                }
            }
            XMP evaluated = result;
            return evaluated;
        }
        public void Ip(object value) {
        }
        public void IO(object value) {
        }
        public bool wc() {
            // True only when every child's wc is true, so an empty row gives true.
            using (lXr<XMP> iterator = n()) {
                while (iterator.MoveNext()) {
                    XMP item = iterator.get_Current();
                    if (!item.wc()) {
                        return false;
                    }
                }
            }
            return true;
        }
        protected virtual int Ah(XMP other) {
            // Only the sign of this hash comparison matters to rO; XjP returns 0 here.
            int result = GetHashCode().CompareTo(other.GetHashCode());
            return result;
        }
        public virtual int rO(XMP other, Xoe context) {
            // A null other sorts this row after it, and the same object compares equal.
            if (other == null) {
                return 2147483647;
            }
            if ((object)this == (object)other) {
                return 0;
            }
            // Without context.fr(), rows are ordered by hash code first, so content is compared
            // only when the hashes are equal.
            if (!context.fr()) {
                int difference = Ah(other);
                if (difference != 0) {
                    return difference;
                }
            }
            // other must be an XMd, and columns are compared in order up to AT(); the first
            // nonzero result decides.
            XMd otherRow = (XMd)other;
            for (int index = 0; index < AT(); index++) {
                XMP left = Jw(index);
                XMP right = otherRow.Jw(index);
                int comparison = left.rO(right, context);
                if (comparison != 0) {
                    return comparison;
                }
            }
            return 0;
        }
        /// <summary>
        /// Same null and identity rules as rO but without the hash pre-check; weights and
        /// nullWeights must already cover each compared column, as AS leaves them.
        /// </summary>
        public virtual int MM(XMd other, Xoe context) {
            if (other == null) {
                return 2147483647;
            }
            if ((object)this == (object)other) {
                return 0;
            }
            for (int index = 0; index < AT(); index++) {
                XMP left = Jw(index);
                XMP right = other.Jw(index);
                int comparison = left.rO(right, context);
                if (comparison != 0) {
                    // The first differing column is scaled by its weight, and also by its null
                    // weight when either side's wc() is true: a -1 at a column with weight 4 and
                    // null weight 2 becomes -8.
                    comparison *= weights[index];
                    if (right.wc() || left.wc()) {
                        comparison *= nullWeights[index];
                    }
                    return comparison;
                }
            }
            // Equal columns give 0 when unordered; otherwise the earlier-built row, which has the
            // smaller baseCode, sorts first, unless Af has changed a baseCode.
            int result = unordered ? 0 : (eJ() - other.eJ());
            return result;
        }
        public int wu() {
            int result = XMX.uV.R.a();
            return result;
        }
        public int wS() {
            int result = -99;
            return result;
        }
        public PjN<XMy> wV() {
            // Builds a new list on every call, casting each item to XMy; callers get no cached
            // copy.
            PjN<XMy> children = new PjN<XMy>();
            using (lXr<XMP> iterator = n()) {
                while (iterator.MoveNext()) {
                    XMP item = iterator.get_Current();
                    children.Add((XMy)item);
                }
            }
            PjN<XMy> result = children;
            return result;
        }
        public string wN() {
            string result = null;
            return result;
        }
        public string wY() {
            string result = null;
            return result;
        }
        public int wh() {
            int result = position;
            return result;
        }
        public virtual void Au(int value) {
            position = value;
        }
        public void Ac(int value) {
        }
        public int wK() {
            int result = int.MaxValue;
            return result;
        }
        public virtual Pzi rZ(int columnNumber, int index) {
            string label = wY();
            Pzi result;
            // An index outside 0 to AT() describes the row itself with its name and AT(); wY()
            // returns null here, so the label is the empty string.
            if ((index < 0) || (index >= AT())) {
                if ((label == null)) {
                    label = "";
                }
                result = new Pzr(
                            columnNumber
                        , ""
                        , ""
                        , label
                        , label
                        , wM()
                        , wN()
                        , 13
                        , 0
                        , AT()
                        , 0
                        , 0
                        , false
                        , false
                        , false
                        , true
                        , true
                        , false
                        , false
                        , null
                        , null
                        , null
                );
            }
            else {
                // An index in range hands the request to that child, keeping columnNumber and
                // passing 0 as its index.
                result = ((XMy)Jw(index)).rZ(columnNumber, 0);
            }
            return result;
        }
        public string wM() {
            string result = name;
            return result;
        }
        public virtual XMi[] wp() {
            PjN<XMi> items = new PjN<XMi>();
            // The children's arrays are concatenated in child order.
            using (lXr<XMy> iterator = wV().n()) {
                while (iterator.MoveNext()) {
                    XMi child = iterator.get_Current();
                    XMi[] childItems = child.wp();
                    foreach (XMi childItem in childItems) {
                        items.Add(childItem);
                    }
                }
            }
            XMi[] result = items.C(typeof(XMi));
            return result;
        }
        public bool ML(XMi other, Xoe context) {
            // XMu.a is reached only after SH.EH accepts the two names.
            bool sameName = SH.EH(wM(), other.wM());
            if (!sameName) {
                return false;
            }
            else {
                return XMu.a(this, other, context);
            }
        }
        public void AM(XMP value) {
        }
        public XMP wO() {
            XMP result = null;
            return result;
        }
        public virtual bool wZ() {
            bool result = false;
            return result;
        }
        public bool eL() {
            bool result = false;
            return result;
        }
        /// <summary>
        /// Stores the arrays as given; AS must run again before MM if they are shorter than AT().
        /// </summary>
        public void C(int[] weights, int[] nullWeights) {
            this.weights = weights;
            this.nullWeights = nullWeights;
        }
        public virtual void Ap(Xoj context) {
        }
        public virtual void wB() {
        }
    }
}
