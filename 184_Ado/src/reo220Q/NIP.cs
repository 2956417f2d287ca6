/*
 * Sorts the items of a loaded source into ranked categories by where each item occurs in a query
 * node, then answers questions about those categories and builds an execution plan. L must run
 * first. It fills the category map and files each item through GetCategory, which searches the
 * node's expression trees with the static I. It then lowers the stored level to the lowest
 * category present. The boolean queries read that level through GetState. D(query, ...) tries a
 * fixed chain of plan builders, and the last one uses a strategy that NIq.g picks from the level.
 */
namespace reo220Q
{
    internal partial class NIP
    {
        private UIJ node;

        /// <summary>
        /// True only when the source supplied its own category map. It decides whether
        /// reclassification runs, whether the later builders in D are tried, and how D(int) and I()
        /// answer.
        /// </summary>
        private bool hasGroups;

        /// <summary>
        /// Keyed values taken from the source and read by T. May be null, in which case T returns
        /// null for every key.
        /// </summary>
        private NKP<object, object> values;

        private Nvq helper;

        private NEI settings;

        private vW context;

        /// <summary>
        /// Lowest category key seen by UpdateLevel. It starts at eW and is only ever lowered, so
        /// keys ranking above eW never change it.
        /// </summary>
        private ULK level = ULK.eW;

        /// <summary>
        /// Maps each category to the items filed under it. A key may map to an empty list, and such
        /// a key still counts when the level is computed.
        /// </summary>
        private NKP<ULK, UOf<object>> groups = new NKP<ULK, UOf<object>>();

        /// <summary>
        /// Mode read from the source in L. eO and eP change how defaults are added and how D(int)
        /// and I() answer.
        /// </summary>
        private ULq mode = ULq.eO;

        public NIP(UIJ node, vW context, NEI settings)
        {
            this.node = node;
            this.helper = new Nvq(context);
            this.settings = settings;
            this.context = context;
        }

        /// <summary>
        /// Reads groups, items, mode and values from the source, in that order. Without a source
        /// map, mode eO or mode eP with no items forces the default eO group. Otherwise an empty yM
        /// group is added, and that key then takes part in the level.
        /// </summary>
        internal void L(UUN source, bool addDefault)
        {
            this.groups = source.HU();

            UOf<object> items = source.Hd();

            this.mode = source.HO();

            this.values = source.Hp();

            this.hasGroups = this.groups != null;

            if (!this.hasGroups)
            {
                this.groups = new NKP<ULK, UOf<object>>();

                if (this.mode == ULq.eO || (this.mode == ULq.eP && items == null))
                {
                    addDefault = true;
                }
                else
                {
                    this.groups.w(ULK.yM, new UOf<object>());
                }
            }

            // The default group holds only the UUU.H marker. It is not added when an eO group
            // already exists, so a source map's own eO list is kept.
            if (addDefault && !this.groups.ContainsKey(ULK.eO))
            {
                UOf<object> defaults = new UOf<object>();

                defaults.Add(UUU.H);

                this.groups.w(ULK.eO, defaults);
            }

            this.Classify(items);

            // Runs after Classify, so the eV and vn lists checked here hold both the source's
            // entries and any items just filed there.
            if (this.hasGroups)
            {
                this.Reclassify(ULK.eV);

                this.Reclassify(ULK.vn);
            }

            // Runs last so the level reflects every group, including the default one and any
            // reclassified items.
            this.UpdateLevel();
        }

        private void Classify(UOf<object> items)
        {
            if (items == null)
            {
                return;
            }

            foreach (object item in items)
            {
                ULK category = this.GetCategory(item);

                this.s(item, category);
            }
        }

        /// <summary>
        /// Appends the item to the category's list, creating and registering the list on first use.
        /// Duplicates are not filtered, so the same item can appear twice in one list.
        /// </summary>
        protected void s(object item, ULK category)
        {
            UOf<object> list = this.I(category);

            if (list == null)
            {
                list = new UOf<object>();

                this.groups.w(category, list);
            }

            list.Add(item);
        }

        private void UpdateLevel()
        {
            ULK lowest = ULK.eW;

            foreach (ULK key in this.groups.g())
            {
                if (lowest.CompareTo(key) > 0)
                {
                    lowest = key;
                }
            }

            if (this.level.CompareTo(lowest) > 0)
            {
                this.level = lowest;
            }
        }

        /// <summary>
        /// Checks run in a fixed order and the first hit wins. For example, an item found in
        /// node.xB() is filed under eO even if it also appears in a later tree. Items matching
        /// nothing fall through to eU.
        /// </summary>
        private ULK GetCategory(object item)
        {
            if (item == UUU.H)
            {
                return ULK.eO;
            }

            if (item == UUU.j)
            {
                return ULK.eQ;
            }

            if (I(this.node.xB(), item) != NIP.VX.vY)
            {
                return ULK.eO;
            }

            if (this.node is UqU)
            {
                NIP.VX match = I(((UqU)this.node).L(), item);

                if (match != NIP.VX.vY)
                {
                    // A plain hit (vW) files the item under vn, and a hit under a flagged call
                    // (vZ) files it under eQ. The later vW/vZ branches follow the same pattern.
                    return match == NIP.VX.vW ? ULK.vn : ULK.eQ;
                }
            }

            if (item is Uqb || item is UhU || item is UhT)
            {
                return ULK.vi;
            }

            if (item is Uhd)
            {
                return ULK.eP;
            }

            // Walks a linked chain: each entry's s() gives the list whose g() yields the next
            // entry, and the loop ends when g() returns null.
            UqJ list = this.node.xW();

            Uhd entry = list.g();

            while (entry != null)
            {
                list = entry.s();

                if (I(entry.X(), item) != NIP.VX.vY)
                {
                    return ULK.eP;
                }

                entry = list.g();
            }

            if (item is UPh)
            {
                return ULK.eU;
            }

            if (item is UIY)
            {
                // Only UIY items reach this lookup in the node's xV() parts.
                foreach (UIW part in this.node.xV())
                {
                    NIP.VX match = I(part, item);

                    if (match != NIP.VX.vY)
                    {
                        return match == NIP.VX.vW ? ULK.eV : ULK.eQ;
                    }
                }
            }

            if (item is UPq)
            {
                return ULK.eT;
            }

            // k() and b() are compared by reference. An item equal to k() goes to yL, and one
            // equal to b() goes to yM.
            if (this.node is UqU)
            {
                if (((UqU)this.node).k() == item)
                {
                    return ULK.yL;
                }

                if (((UqU)this.node).b() == item)
                {
                    return ULK.yM;
                }

                NIP.VX found = FindIn(((UqU)this.node).NM(), item);

                if (found != NIP.VX.vY)
                {
                    return found == NIP.VX.vW ? ULK.eT : ULK.eQ;
                }

                UIP<UIY> parts = ((UqU)this.node).Nd();

                if (parts != null)
                {
                    foreach (UIY part in parts)
                    {
                        // Any hit in an Nd() part files the item under eQ, whether the match was
                        // vW or vZ.
                        if (I(part, item) != NIP.VX.vY)
                        {
                            return ULK.eQ;
                        }
                    }
                }
            }

            if (this.node is UqT)
            {
                if (((UqT)this.node).k() == item)
                {
                    return ULK.yL;
                }

                if (((UqT)this.node).b() == item)
                {
                    return ULK.yM;
                }

                NIP.VX found = FindIn(((UqT)this.node).NM(), item);

                if (found != NIP.VX.vY)
                {
                    return found == NIP.VX.vW ? ULK.eT : ULK.eQ;
                }
            }

            return ULK.eU;
        }

        /// <summary>
        /// Re-runs GetCategory on each item in the category's list and files the item again under
        /// the result when that result ranks lower. The item stays in its original list as well, so
        /// it ends up in two groups. Added items go to a different key's list than the one being
        /// enumerated.
        /// </summary>
        private void Reclassify(ULK category)
        {
            UOf<object> items = this.groups.T(category);

            if (items == null)
            {
                return;
            }

            foreach (object item in items)
            {
                ULK actual = this.GetCategory(item);

                if (category.CompareTo(actual) <= 0)
                {
                    continue;
                }

                this.s(item, actual);
            }
        }

        /// <summary>
        /// Returns the first non-vY result found in any entry's b() tree. Returns vY when the list
        /// is null or nothing matches.
        /// </summary>
        private NIP.VX FindIn(UIP<UPq> list, object item)
        {
            if (list != null)
            {
                foreach (UPq entry in list)
                {
                    NIP.VX match = I(entry.b(), item);

                    if (match != NIP.VX.vY)
                    {
                        return match;
                    }
                }
            }

            return NIP.VX.vY;
        }

        private Nvf Create(NPb builder, NEg request)
        {
            Nvf result = builder.D(request);
            return result;
        }

        private void Release(Nvf plan)
        {
        }

        /// <summary>
        /// When the level equals the category, the result is gs only if the group exists, is
        /// non-empty and is not yL or yM; otherwise it is gr. A category ranking below the level
        /// gives nj, meaning no group with that key took part in setting the level. A category
        /// ranking above it gives gr.
        /// </summary>
        private NIP.Vm GetState(ULK category)
        {
            if (this.level.CompareTo(category) == 0)
            {
                UOf<object> items = this.I(category);

                if (items == null)
                {
                    return NIP.Vm.gr;
                }

                if (items.xU() <= 0 || category == ULK.yL || category == ULK.yM)
                {
                    return NIP.Vm.gr;
                }

                return NIP.Vm.gs;
            }

            return this.level.CompareTo(category) > 0 ? NIP.Vm.nj : NIP.Vm.gr;
        }

        /// <summary>
        /// Depth-first search of an expression tree for the item by reference, taking the first
        /// non-vY result from children in left-to-right order. The result is vY when the item is
        /// not found and vW for a plain hit. It is vZ when the hit is a flagged Uhh itself or lies
        /// inside the arguments of a Uhh for which NhY.u(g()) is true.
        /// </summary>
        public static NIP.VX I(UIY expression, object item)
        {
            if (expression == null)
            {
                return NIP.VX.vY;
            }

            if (item == expression)
            {
                bool flagged = expression is Uhh && NhY.u(((Uhh)expression).g());

                return flagged ? NIP.VX.vZ : NIP.VX.vW;
            }

            if (expression is UhC)
            {
                UhC pair = (UhC)expression;

                NIP.VX match = I(pair.g(), item);

                if (match != NIP.VX.vY)
                {
                    return match;
                }

                return I(pair.h(), item);
            }

            if (expression is UhN)
            {
                UhN binary = (UhN)expression;

                NIP.VX match = I(binary.v(), item);

                if (match != NIP.VX.vY)
                {
                    return match;
                }

                return I(binary.b(), item);
            }

            if (expression is UhS)
            {
                return I(((UhS)expression).D(), item);
            }

            if (expression is Uhh)
            {
                Uhh call = (Uhh)expression;

                bool flagged = NhY.u(call.g());

                // A Uhh whose arguments do not contain the item falls through to the final vY.
                foreach (UIY argument in call.j())
                {
                    NIP.VX match = I(argument, item);

                    if (match != NIP.VX.vY)
                    {
                        return flagged ? NIP.VX.vZ : match;
                    }
                }
            }
            else if (expression is UPh)
            {
                UPh range = (UPh)expression;

                NIP.VX match = I(range.e(), item);

                if (match != NIP.VX.vY)
                {
                    return match;
                }

                NIP.VX other = I(range.e(), item);

                if (other != NIP.VX.vY)
                {
                    return other;
                }
            }

            return NIP.VX.vY;
        }

        public bool n()
        {
            bool result = this.hasGroups;
            return result;
        }

        /// <summary>
        /// Without a source map, returns true only when the yL group is missing or empty, the mode
        /// is eP and count is zero or negative. With a source map, returns true when yL's state is
        /// nj.
        /// </summary>
        public bool D(int count)
        {
            if (!this.hasGroups)
            {
                UOf<object> items = this.I(ULK.yL);

                bool result = (items == null || items.xU() == 0) && this.mode == ULq.eP && !(count > 0);

                return result;
            }

            return this.GetState(ULK.yL) == NIP.Vm.nj;
        }

        public bool e()
        {
            bool result = this.GetState(ULK.yM) == NIP.Vm.nj;
            return result;
        }

        /// <summary>
        /// Returns true at once when eT's state is nj. Otherwise it needs a mode other than eO, an
        /// eO state other than gr, and no items under eT, eQ, vn or eP. With a source map that is
        /// enough. Without one, the node must be a UqU with xJ() false, no L() filter, no Nd()
        /// parts and at least one NM() entry. It must also have k() set with items under yL, or b()
        /// set with items under yM.
        /// </summary>
        public bool I()
        {
            if (this.GetState(ULK.eT) == NIP.Vm.nj)
            {
                return true;
            }

            if (this.mode == ULq.eO)
            {
                return false;
            }

            if (this.GetState(ULK.eO) == NIP.Vm.gr)
            {
                return false;
            }

            UOf<object> items = this.I(ULK.eT);

            if (items != null && items.xU() > 0)
            {
                return false;
            }

            items = this.I(ULK.eQ);

            if (items != null && items.xU() > 0)
            {
                return false;
            }

            items = this.I(ULK.vn);

            if (items != null && items.xU() > 0)
            {
                return false;
            }

            items = this.I(ULK.eP);

            if (items != null && items.xU() > 0)
            {
                return false;
            }

            if (this.hasGroups)
            {
                return true;
            }

            if (!(this.node is UqU))
            {
                return false;
            }

            UqU select = (UqU)this.node;

            if (select.xJ())
            {
                return false;
            }

            UIz filter = select.L();

            if (filter != null)
            {
                return false;
            }

            UIP<UIY> parts = select.Nd();

            if (parts != null && parts.b() > 0)
            {
                return false;
            }

            UIP<UPq> entries = select.NM();

            if (entries == null || entries.b() == 0)
            {
                return false;
            }

            UIY first = select.k();

            if (first != null)
            {
                items = this.I(ULK.yL);

                if (items != null && items.xU() > 0)
                {
                    return true;
                }
            }

            UIY second = select.b();

            if (second != null)
            {
                items = this.I(ULK.yM);

                if (items != null && items.xU() > 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True when eO is the level and its group is non-empty, or when eO ranks below the level.
        /// </summary>
        public bool h()
        {
            bool result = this.GetState(ULK.eO) != NIP.Vm.gr;
            return result;
        }

        /// <summary>
        /// Returns null for a missing group but an empty list for a group that exists with no
        /// items, which is why callers check both.
        /// </summary>
        public UOf<object> I(ULK category)
        {
            UOf<object> result = this.groups.ContainsKey(category) ? this.groups.T(category) : null;
            return result;
        }

        public ULq o()
        {
            ULq result = this.mode;
            return result;
        }

        public UIJ g()
        {
            UIJ result = this.node;
            return result;
        }

        public ULK Q()
        {
            ULK result = this.level;
            return result;
        }

        /// <summary>
        /// Tries builders in a fixed order and runs the first non-null plan with P(target, index).
        /// NPA, NPg, NPO and NPE are always tried. Without a source map the chain then stops with
        /// null. Otherwise NPL is tried when the query's f() is an Nhz, and finally NPK is tried
        /// with a strategy picked from the current level.
        /// </summary>
        public OS D(Ig query, ULP target, int index, NEg request, vW environment)
        {
            Nvf plan = null;

            try
            {
                UPR source = query.FG()
                              .D()
                              .o();

                // The info derived from the query's source is computed once and shared by every
                // builder in the chain.
                YC info = environment.Et(source);

                NPb builder = new NPA(query, info);

                plan = this.Create(builder, request);

                if (plan != null)
                {
                    return plan.P(target, index);
                }

                builder = new NPg(query, info);

                plan = this.Create(builder, request);

                if (plan != null)
                {
                    return plan.P(target, index);
                }

                builder = new NPO(query, info);

                plan = this.Create(builder, request);

                if (plan != null)
                {
                    return plan.P(target, index);
                }

                builder = new NPE(query, info);

                plan = this.Create(builder, request);

                if (plan != null)
                {
                    return plan.P(target, index);
                }

                if (!this.hasGroups)
                {
                    return null;
                }

                if (query.FG()
                     .D()
                     .f() is Nhz)
                {
                    builder = new NPL(query, info, this);

                    plan = this.Create(builder, request);

                    if (plan != null)
                    {
                        return plan.P(target, index);
                    }
                }

                NIq strategy = NIq.g(this);

                builder = new NPK(strategy, query, info);

                plan = this.Create(builder, request);

                if (plan != null)
                {
                    return plan.P(target, index);
                }

                return null;
            }
            finally
            {
                // Receives the last plan created, which may be null, also when a builder or P
                // throws.
                this.Release(plan);
            }
        }

        /// <summary>
        /// Returns null both when no values were loaded and when the key is absent.
        /// </summary>
        public object T(UvI key)
        {
            object result;

            if (this.values != null && this.values.ContainsKey(key))
            {
                result = this.values.T(key);
            }

            else
            {
                result = null;
            }

            return result;
        }

        public Nvq v()
        {
            Nvq result = this.helper;
            return result;
        }

        public NEI j()
        {
            NEI result = this.settings;
            return result;
        }

        public vW b()
        {
            vW result = this.context;
            return result;
        }
    }
}
