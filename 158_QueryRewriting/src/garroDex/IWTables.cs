/*
 * Sorts the parts of a parsed query into numbered categories and keeps the smallest category
 * number seen as the level, then uses that level to answer questions and pick a rewrite helper. h
 * fills the categories map: it classifies the supplied items with Classify, rechecks any lists it
 * was given, files gXS sources under 0, and lets UpdateLevel lower the level. The predicates L, T,
 * r and j read the level through GetState. M tries a fixed chain of builders and falls back to a
 * DTH subclass chosen from the level. DTH caches one gSY per instance and offers static helpers
 * for splitting expressions and making names.
 */
using System;

namespace garroDex
{
    internal partial class DTO
    {
        /// <summary>
        /// Set once in the constructor; Classify, AddSources and r all inspect it.
        /// </summary>
        private gqS query;

        /// <summary>
        /// True only when h received a non-null category map from its info; it makes h recheck
        /// lists, lets M try more builders, and changes the answers of L and r.
        /// </summary>
        private bool categoriesGiven;

        private DCz<object, object> properties;

        private DXO dataContext;

        private Dqm settings;

        private wR provider;

        /// <summary>
        /// Starts at 12 and UpdateLevel only ever lowers it, so it ends as the smallest category
        /// key present, or stays 12 when no key is lower.
        /// </summary>
        private Dpk level = (Dpk)12;

        /// <summary>
        /// Maps a category to the objects filed under it; p appends and creates the list on first
        /// use, so after Reclassify an object can sit under more than one category.
        /// </summary>
        private DCz<Dpk, gYD<object>> categories = new DCz<Dpk, gYD<object>>();

        /// <summary>
        /// Replaced by h; the values 1 and 2 decide which defaults h creates and change the answers
        /// of L and r.
        /// </summary>
        private Dpw scope = (Dpw)1;

        /// <summary>
        /// The same source both backs the new DXO and is kept as provider, which DTH.T later
        /// reaches through M().
        /// </summary>
        public DTO(gqS statement, wR source, Dqm options)
        {
            query = statement;
            dataContext = new DXO(source);
            settings = options;
            provider = source;
        }

        /// <summary>
        /// Run this before the predicates or M; until then level stays 12 and the categories map is
        /// empty. A second call replaces the map, but the level can only drop further.
        /// </summary>
        internal void h(gnk info, bool forceDefault)
        {
            categories = info.iA();
            gYD<object> items = info.ix();
            scope = info.iD();
            properties = info.iO();
            categoriesGiven = categories != null;
            // Without given categories a fresh map is built. Scope 1, or scope 2 with null items,
            // forces the default entry; any other case adds an empty list under 8. Example: scope
            // 2 with items null sets forceDefault, so key 2 gets a list holding gni.q.
            if (!categoriesGiven)
            {
                categories = new DCz<Dpk, gYD<object>>();
                if (scope != (Dpw)1 && (scope != (Dpw)2 || items != null))
                {
                    categories.p((Dpk)8, new gYD<object>());
                }
                else
                {
                    forceDefault = true;
                }
            }
            // The default is added only when key 2 is missing, so a given map that already has key
            // 2 keeps its own list.
            if (forceDefault && !categories.ContainsKey((Dpk)2))
            {
                gYD<object> defaults = new gYD<object>();
                defaults.Add(gni.q);
                categories.p((Dpk)2, defaults);
            }
            AddItems(items);
            // Given lists under 11 and 5 are run through Classify again, after the new items are
            // in place, so members that belong to a lower category are also filed there.
            if (categoriesGiven)
            {
                Reclassify((Dpk)11);
                Reclassify((Dpk)5);
            }
            // Sources come after the items so the gXS filtering sees the 11 list in its final
            // form. UpdateLevel runs last so it counts every key added above, including 0.
            AddSources(query.AY());
            UpdateLevel();
        }

        /// <summary>
        /// Null items are ignored; otherwise each item goes to the one category Classify picks.
        /// </summary>
        private void AddItems(gYD<object> items)
        {
            if (items == null)
            {
                return;
            }
            foreach (object item in items)
            {
                Dpk category = Classify(item);
                p(item, category);
            }
        }

        /// <summary>
        /// Each gXS source is filed under 0, which drops the level to 0 and lets M reach the
        /// level-based handler. The gXS entries are then removed from the 11 list, but if removing
        /// them leaves nothing, the original list is kept.
        /// </summary>
        private void AddSources(gXD<gXi> sources)
        {
            foreach (gXi source in sources.B())
            {
                if (source is gXS)
                {
                    p(source, (Dpk)0);
                }
            }
            gYD<object> listed = categories.L((Dpk)11);
            if (listed != null)
            {
                gYD<object> filtered = new gYD<object>();
                foreach (object item in listed)
                {
                    if (!(item is gXS))
                    {
                        filtered.Add(item);
                    }
                }
                if (filtered.AO() > 0)
                {
                    categories.p((Dpk)11, filtered);
                }
            }
        }

        protected void p(object item, Dpk category)
        {
            gYD<object> items = v(category);
            if (items == null)
            {
                items = new gYD<object>();
                categories.p(category, items);
            }
            items.Add(item);
        }

        /// <summary>
        /// Example: keys {8, 2, 11} give lowest 2, while a level already at 0 from a gXS source
        /// stays 0. An empty map leaves lowest at 12.
        /// </summary>
        private void UpdateLevel()
        {
            Dpk lowest = (Dpk)12;
            foreach (Dpk category in categories.h())
            {
                if (lowest.CompareTo(category) > 0)
                {
                    lowest = category;
                }
            }
            if (level.CompareTo(lowest) > 0)
            {
                level = lowest;
            }
        }

        private Dpk Classify(object item)
        {
            if (item == gni.q)
            {
                return (Dpk)2;
            }
            if (item == gni.i)
            {
                return (Dpk)4;
            }
            // A hit in query.Ab() outranks every test below, including the type checks.
            if (I(query.Ab(), item) != 0)
            {
                return (Dpk)2;
            }
            if (query is gSX)
            {
                Rp match = I(((gSX)query).d(), item);
                if (match != 0)
                {
                    return (Dpk)(match == (Rp)1 ? 5 : 4);
                }
            }
            if (item is gSH || item is gXw || item is gXX)
            {
                return (Dpk)9;
            }
            if (item is gTC)
            {
                return (Dpk)3;
            }
            // Walks the table chain: c() yields the current gTC, its r() supplies the next chain,
            // and the walk ends when c() returns null.
            gSj tables = query.AJ();
            gTC table = tables.c();
            while (table != null)
            {
                tables = table.r();
                if (I(table.p(), item) != 0)
                {
                    return (Dpk)3;
                }
                table = tables.c();
            }
            if (item is gSn)
            {
                return (Dpk)1;
            }
            // For a gXv, a hit in any source decides the result: (Rp)1 gives 11 and (Rp)2 gives 4.
            // With no hit, the checks below still run.
            if (item is gXv)
            {
                foreach (gXi source in query.AY().B())
                {
                    Rp match = I(source, item);
                    if (match != 0)
                    {
                        return (Dpk)(match == (Rp)1 ? 11 : 4);
                    }
                }
            }
            if (item is gSv)
            {
                return (Dpk)6;
            }
            if (query is gSX)
            {
                gSX select = (gSX)query;
                if (select.e() == item)
                {
                    return (Dpk)7;
                }
                if (select.c() == item)
                {
                    return (Dpk)8;
                }
                Rp match = FindIn(select.OD(), item);
                if (match != 0)
                {
                    return (Dpk)(match == (Rp)1 ? 6 : 4);
                }
                gXD<gXv> expressions = select.OA();
                if (expressions is { })
                {
                    foreach (gXv expression in expressions.B())
                    {
                        if (I(expression, item) != 0)
                        {
                            return (Dpk)4;
                        }
                    }
                }
            }
            if (query is gSS)
            {
                gSS statement = (gSS)query;
                if (statement.e() == item)
                {
                    return (Dpk)7;
                }
                if (statement.c() == item)
                {
                    return (Dpk)8;
                }
                Rp match = FindIn(statement.OD(), item);
                if (match != 0)
                {
                    return (Dpk)(match == (Rp)1 ? 6 : 4);
                }
            }
            return (Dpk)1;
        }

        /// <summary>
        /// Only moves items downward: an item is added under its Classify result when that is below
        /// category, and it also stays in its current list. Example: an item in 11 that Classify
        /// puts at 3 ends up in both 11 and 3.
        /// </summary>
        private void Reclassify(Dpk category)
        {
            gYD<object> items = categories.L(category);
            if (items == null)
            {
                return;
            }
            foreach (object item in items)
            {
                Dpk actual = Classify(item);
                if (category.CompareTo(actual) > 0)
                {
                    p(item, actual);
                }
            }
        }

        private Rp FindIn(gXD<gSv> entries, object item)
        {
            if (entries is { })
            {
                foreach (gSv entry in entries.B())
                {
                    Rp match = I(entry.f(), item);
                    if (match != 0)
                    {
                        return match;
                    }
                }
            }
            return (Rp)0;
        }

        private DXH Build(DYq builder, DqR request)
        {
            DXH result = builder.r(request);
            return result;
        }

        private void Release(DXH result)
        {
        }

        /// <summary>
        /// Since level is the smallest key, a category below the level has no list, and that case
        /// yields (Rl)2. At the level itself the result is (Rl)1 only for a list that passes the
        /// AO() check outside categories 7 and 8; above the level it is (Rl)0. Example: level 2
        /// with a list under 2 gives 1 for category 2, 2 for category 0 and 0 for category 7.
        /// </summary>
        private Rl GetState(Dpk category)
        {
            if (level.CompareTo(category) == 0)
            {
                gYD<object> items = v(category);
                if (items == null)
                {
                    return (Rl)0;
                }
                if (items.AO() > 0 && category != (Dpk)7 && category != (Dpk)8)
                {
                    return (Rl)1;
                }
                return (Rl)0;
            }
            return level.CompareTo(category) > 0 ? (Rl)2 : (Rl)0;
        }

        /// <summary>
        /// Searches expression for item by reference, going down through the children of gXY, gXq,
        /// gXT, gTn and gSn. It returns 0 when the item is absent and 1 for a plain hit. It returns
        /// 2 when the item is a gTn whose f() passes DOp.o, or lies inside such a gTn's arguments.
        /// A hit in the first operand skips the second.
        /// </summary>
        public static Rp I(gXv expression, object item)
        {
            if (expression is null)
            {
                return (Rp)0;
            }
            if (item == expression)
            {
                bool aggregate = expression is gTn && DOp.o(((gTn)expression).f());
                return aggregate ? (Rp)2 : (Rp)1;
            }
            if (expression is gXY)
            {
                gXY binary = (gXY)expression;
                Rp match = I(binary.OD(), item);
                return match == 0 ? I(binary.Oi(), item) : match;
            }
            if (expression is gXq)
            {
                gXq pair = (gXq)expression;
                Rp match = I(pair.r(), item);
                return match == 0 ? I(pair.Q(), item) : match;
            }
            if (expression is gXT)
            {
                return I(((gXT)expression).K(), item);
            }
            if (expression is gSH)
            {
                // A gSH matches only when its p() is the item itself; its p() is not searched any
                // deeper.
                if (((gSH)expression).p() == item)
                {
                    return (Rp)1;
                }
            }
            if (expression is gTn)
            {
                gTn function = (gTn)expression;
                bool aggregate = DOp.o(function.f());
                foreach (gXv argument in function.c().B())
                {
                    Rp match = I(argument, item);
                    if (match != 0)
                    {
                        return aggregate ? (Rp)2 : match;
                    }
                }
                return (Rp)0;
            }
            if (expression is gSn)
            {
                gSn node = (gSn)expression;
                Rp match = I(node.d(), item);
                if (match != 0)
                {
                    return match;
                }
                Rp second = I(node.d(), item);
                return second;
            }
            return (Rp)0;
        }

        public bool e()
        {
            return categoriesGiven;
        }

        /// <summary>
        /// Without given categories, this is true only for scope 2 with nothing filed under 7 and a
        /// count of zero or less. With given categories, it is true when the level is above 7, so
        /// no list exists for 7 or any lower category.
        /// </summary>
        public bool L(int count)
        {
            if (!categoriesGiven)
            {
                gYD<object> items = v((Dpk)7);
                bool empty = items is null || items.AO() == 0;
                return empty && scope == (Dpw)2 && count <= 0;
            }
            return GetState((Dpk)7) == (Rl)2;
        }

        /// <summary>
        /// True when the level is above 8, meaning no category from 0 through 8 holds a list.
        /// </summary>
        public bool T()
        {
            return GetState((Dpk)8) == (Rl)2;
        }

        /// <summary>
        /// A level above 6 returns true at once. Otherwise scope 1, a zero GetState for 2, or a
        /// list passing AO() under 6, 4, 5 or 3 each give false before the remaining checks.
        /// </summary>
        public bool r()
        {
            if (GetState((Dpk)6) == (Rl)2)
            {
                return true;
            }
            if (scope == (Dpw)1)
            {
                return false;
            }
            // GetState(2) is nonzero either when the level is 2 with a non-empty list there, or
            // when the level is above 2.
            if (GetState((Dpk)2) == (Rl)0)
            {
                return false;
            }
            gYD<object> items = v((Dpk)6);
            if (items is { } && items.AO() > 0)
            {
                return false;
            }
            items = v((Dpk)4);
            if (items is { } && items.AO() > 0)
            {
                return false;
            }
            items = v((Dpk)5);
            if (items is { } && items.AO() > 0)
            {
                return false;
            }
            items = v((Dpk)3);
            if (items is { } && items.AO() > 0)
            {
                return false;
            }
            // Past this point only a map built by h itself is left, and the answer depends on the
            // shape of a gSX query.
            if (categoriesGiven)
            {
                return true;
            }
            if (!(query is gSX))
            {
                return false;
            }
            gSX select = (gSX)query;
            if (select.AF())
            {
                return false;
            }
            if (select.d() is { })
            {
                return false;
            }
            gXD<gXv> expressions = select.OA();
            if (expressions is { } && expressions.X() > 0)
            {
                return false;
            }
            gXD<gSv> entries = select.OD();
            if (entries == null || entries.X() == 0)
            {
                return false;
            }
            // Either e() with items under 7 or c() with items under 8 is enough for true; if
            // neither holds, the result is false.
            gXv first = select.e();
            if (first is { })
            {
                items = v((Dpk)7);
                if (items is { } && items.AO() > 0)
                {
                    return true;
                }
            }
            gXv second = select.c();
            if (second is { })
            {
                items = v((Dpk)8);
                if (items is { } && items.AO() > 0)
                {
                    return true;
                }
            }
            return false;
        }

        public bool j()
        {
            return GetState((Dpk)2) != (Rl)0;
        }

        /// <summary>
        /// Returns null rather than an empty list for a missing key, which is why GetState and r
        /// test for both.
        /// </summary>
        public gYD<object> v(Dpk category)
        {
            gYD<object> items = categories.ContainsKey(category) ? categories.L(category) : null;
            return items;
        }

        public Dpw X()
        {
            Dpw result = scope;
            return result;
        }

        public gqS f()
        {
            gqS result = query;
            return result;
        }

        public Dpk Q()
        {
            Dpk result = level;
            return result;
        }

        /// <summary>
        /// Builders are tried in a fixed order, and the first non-null result supplies the answer
        /// through U(index); no later builder is made once one succeeds. DHi is tried only with
        /// given categories and a DOk e(), and the level-based handler only with given categories
        /// or level 0. Null means no attempt produced a result. Release gets the last result, which
        /// may be null, on every exit, including an exception.
        /// </summary>
        public Af M(Dqk command, int index, DqR request, wR source)
        {
            DXH result = null;
            try
            {
                gSY statement = command.lb().a().X();
                jg model = source.PA(statement);
                DYq builder = new DOY(command, model);
                result = Build(builder, request);
                if (result is { })
                {
                    return result.U(index);
                }
                builder = new DOw(command, model);
                result = Build(builder, request);
                if (result is { })
                {
                    return result.U(index);
                }
                builder = new DOX(command, model);
                result = Build(builder, request);
                if (result is { })
                {
                    return result.U(index);
                }
                builder = new DYT(command, model);
                result = Build(builder, request);
                if (result is { })
                {
                    return result.U(index);
                }
                if (categoriesGiven)
                {
                    if (command.lb().a().e() is DOk)
                    {
                        builder = new DHi(command, model, this);
                        result = Build(builder, request);
                        if (result is { })
                        {
                            return result.U(index);
                        }
                    }
                }
                if (categoriesGiven || level == (Dpk)0)
                {
                    // DTH.p picks the subclass from the current level, so the choice reflects the
                    // categories only after h has run.
                    DTH handler = DTH.p(this);
                    builder = new DOq(handler, command, model);
                    result = Build(builder, request);
                    if (result is { })
                    {
                        return result.U(index);
                    }
                }
                return null;
            }
            finally
            {
                Release(result);
            }
        }

        /// <summary>
        /// Gives null both when there is no properties map and when the key is absent.
        /// </summary>
        public object n(gqp key)
        {
            if (properties is { } && properties.ContainsKey(key))
            {
                return properties.L(key);
            }
            return null;
        }

        public DXO o()
        {
            DXO result = dataContext;
            return result;
        }

        public Dqm n()
        {
            Dqm result = settings;
            return result;
        }

        public wR M()
        {
            wR result = provider;
            return result;
        }
    }

    /// <summary>
    /// Base for the handlers that DTH.p picks by level; each subclass supplies sP, and c keeps its
    /// first non-null result for the life of the handler.
    /// </summary>
    internal abstract class DTH
    {
        private DTO owner;

        /// <summary>
        /// Filled by the first call of c that gets a non-null result; after that, the command
        /// passed to c is ignored.
        /// </summary>
        private gSY cached;

        protected abstract gSY sP(DTO analysis, Dqk command);

        public DTH(DTO analysis)
        {
            owner = analysis;
        }

        /// <summary>
        /// When sP returns null nothing is stored, so the next call builds again.
        /// </summary>
        public gSY c(Dqk command)
        {
            if (cached is null)
            {
                cached = Create(command);
            }
            return cached;
        }

        private gSY Create(Dqk command)
        {
            gSY result = sP(owner, command);
            return result;
        }

        public virtual bool Jk()
        {
            return false;
        }

        /// <summary>
        /// Looks up info for a function through the model that the analysis's provider builds for
        /// its query; PA is called again on every call.
        /// </summary>
        protected static SX T(gTn function, DTO analysis)
        {
            gqS statement = analysis.f();
            wE source = analysis.M();
            jg model = source.PA(statement);
            SX info = model.ER(function);
            return info;
        }

        /// <summary>
        /// Wraps select as a gSj under alias, takes the single source from its Ak(), and returns a
        /// new gSX built from select.a() with that source, the table list and condition.
        /// </summary>
        internal static gSX c(gSX select, string alias, gXv condition)
        {
            gSj tables = new gSj(select, alias);
            gXi source = new gOb(tables.Ak());
            gXD<gXi> sources = new gXD<gXi>();
            sources.Add(source);
            gSX result = new gSX(select.a());
            result.im(sources);
            result.xW(tables);
            result.p(condition);
            return result;
        }

        /// <summary>
        /// Collects into parts the largest subexpressions that can be handed on as-is. An
        /// expression is unusable when it contains one of items, which is only tested when check is
        /// true, or when it is a function whose info is missing or rejects it via EG(). Unusable
        /// expressions are split and their children examined.
        /// </summary>
        protected static void c(gXv expression, gYD<object> items, gXD<gXi> parts, DTO analysis, bool check)
        {
            // gOm and gSH are neither collected nor searched into.
            if (expression is gOm || expression is gSH)
            {
                return;
            }
            bool usable = true;
            if (check && items is { })
            {
                foreach (object item in items)
                {
                    if (DTO.I(expression, item) != 0)
                    {
                        usable = false;
                        break;
                    }
                }
            }
            if (expression is gTn)
            {
                SX info = T((gTn)expression, analysis);
                if (info == null || !info.EG())
                {
                    usable = false;
                }
            }
            // A usable gXi is collected whole and its children are skipped. Otherwise each child
            // is visited with check set to !usable, so items are tested again below an unusable
            // node but not below a usable non-gXi node. Example: a gTn rejected by EG() whose
            // argument is a gXi holding none of the items adds that argument to parts.
            if (usable && expression is gXi)
            {
                parts.Add((gXi)expression);
            }
            else if (expression is gTn)
            {
                foreach (gXv argument in ((gTn)expression).c().B())
                {
                    c(argument, items, parts, analysis, !usable);
                }
            }
            else if (expression is gXY)
            {
                gXY binary = (gXY)expression;
                c(binary.OD(), items, parts, analysis, !usable);
                c(binary.Oi(), items, parts, analysis, !usable);
            }
            else if (expression is gXq)
            {
                gXq pair = (gXq)expression;
                c(pair.r(), items, parts, analysis, !usable);
                c(pair.Q(), items, parts, analysis, !usable);
            }
            else if (expression is gXT)
            {
                c(((gXT)expression).K(), items, parts, analysis, !usable);
            }
            else if (expression is gTE)
            {
                foreach (gXv element in ((gTE)expression).r())
                {
                    c(element, items, parts, analysis, !usable);
                }
            }
        }

        /// <summary>
        /// Maps each level to a handler subclass; level 1 and any value not listed fall to DTj.
        /// Level 12, which stays when no category lies below it, gets DSk.
        /// </summary>
        public static DTH p(DTO analysis)
        {
            switch (analysis.Q())
            {
                case (Dpk)0:
                    return new DTf(analysis);
                case (Dpk)2:
                    return new DTz(analysis);
                case (Dpk)3:
                    return new DTu(analysis);
                case (Dpk)4:
                    return new DSp(analysis);
                case (Dpk)5:
                    return new DSg(analysis);
                case (Dpk)6:
                    return new DSD(analysis);
                case (Dpk)8:
                    return new DSn(analysis);
                case (Dpk)7:
                    return new DSE(analysis);
                case (Dpk)9:
                    return new DSR(analysis);
                case (Dpk)10:
                    return new DSv(analysis);
                case (Dpk)11:
                    return new DSi(analysis);
                case (Dpk)12:
                    return new DSk(analysis);
                default:
                    return new DTj(analysis);
            }
        }

        /// <summary>
        /// Appends a counter shared by all calls, which starts at 1000 and goes up by one each
        /// call. Example: Q("t") gives "t1000" and the next call gives "t1001".
        /// </summary>
        public static string Q(string prefix)
        {
            string name = prefix + (counter++);
            return name;
        }

        private static int counter = 1000;

        /// <summary>
        /// Records the parts list given to r for each expression and hands it back from a; a
        /// returns null for an expression that was never recorded.
        /// </summary>
        public sealed class Ri
        {
            public void r(gXv expression, gXD<gXi> parts)
            {
                map.p(expression, parts);
            }

            public gXD<gXi> a(gXi expression)
            {
                gXD<gXi> parts = map.ContainsKey(expression) ? map.L(expression) : null;
                return parts;
            }

            private DCz<gXv, gXD<gXi>> map = new DCz<gXv, gXD<gXi>>();
        }
    }
}
