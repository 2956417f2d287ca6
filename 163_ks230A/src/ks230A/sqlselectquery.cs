/*
 * Holds the query objects the checkers walk. Pdu stores one SELECT's clauses and keeps its first
 * table both in byq and in tables. Whenever the constructors, k, Ix or Ir change that first table,
 * PtX.d rebuilds joins from it. Pdu.JB reports the query to the visitor, then hands the visitor to
 * each clause in a fixed order. Pdy adds a table and a field to Pdu. PdS pairs an upper query with
 * a unioned one, delegates most lookups to the upper query and gathers both queries' field lists
 * into byr. Copies are made by AD building a bare instance and Ir filling it, with each level
 * calling base.Ir first.
 */
namespace ks230A {
    /// <summary>
    /// Specifies a single SELECT query.
    /// </summary>
    internal class Pdu : PdC {
        /// <summary>
        /// The select items.
        /// </summary>
        private PoN<Por> selectItems;
        /// <summary>
        /// condition is read by s and set by b; unionExpression is the value AY, Ic and Iu work on.
        /// </summary>
        private PQl condition;
        private PQl unionExpression;
        private PoN<PNt> orderItems = new PoN<PNt>();
        private PoN<Pot> groupItems = new PoN<Pot>();
        private PoN<PdM> tables = new PoN<PdM>();
        private PoN<PNl> joins = new PoN<PNl>();
        private bool queryFlag = false;
        private bool groupFlag = false;
        /// <summary>
        /// Initializes a new instance of <see cref="Pdu"/> class.
        /// </summary>
        public Pdu(oF context) : base(context) { }
        public Pdu(oF context, int number) : base(context) => bys = number;

        /// <summary>
        /// Initializes a new instance of <see cref="Pdu"/> class.
        /// </summary>
        public Pdu(PoN<Por> items, PQl whereCondition, PQl union, PoN<PNt> order, PoN<Pot> group, bool grouped, PoN<PdM> sourceTables, PoN<PwF> fields, bool flag, Pot first, Pot second, bool option, oF context) : base(context)
        {
            selectItems = items;
            condition = whereCondition;
            unionExpression = union;
            orderItems = order;
            groupItems = group;
            groupFlag = grouped;
            tables = sourceTables;
            byr = fields;
            // This constructor keeps the caller's list as tables and takes byq from its entry 0.
            // The single-table constructor below adds its table to a list of its own instead. Both
            // then build joins from byq.
            byq = sourceTables.v(0);
            queryFlag = flag;
            K = first;
            c = second;
            caj = option;
            PtX.d(joins, byq);
        }
        public Pdu(PoN<Por> items, PQl whereCondition, PQl union, PoN<PNt> order, PoN<Pot> group, bool grouped, PdM sourceTable, PoN<PwF> fields, bool flag, Pot first, Pot second, bool option, oF context) : base(context)
        {
            selectItems = items;
            condition = whereCondition;
            unionExpression = union;
            orderItems = order;
            groupItems = group;
            groupFlag = grouped;
            byq = sourceTable;
            tables.Add(sourceTable);
            byr = fields;
            queryFlag = flag;
            K = first;
            c = second;
            caj = option;
            PtX.d(joins, byq);
        }

        /// <summary>
        /// Order: the visitor's JZ(PoS) for this query, then select items, tables, byt entries, the
        /// union expression, group items, the condition and order items. Group items are visited
        /// only when they are Por, and order items only when their P() is. Every clause but tables
        /// is skipped when null.
        /// </summary>
        public override void JB(Pbd visitor)
        {
            visitor.JZ((PoS)this);

            if (selectItems != null)
            {
                using (var iterator = selectItems.F())
                {
                    while (iterator.MoveNext())
                    {
                        var item = iterator.Current;
                        item.JB(visitor);
                    }
                }
            }

            using (var iterator = tables.F())
            {
                while (iterator.MoveNext())
                {
                    var table = iterator.Current;
                    table.JB(visitor);
                }
            }

            if (byt != null)
            {
                using (var iterator = byt.F())
                {
                    while (iterator.MoveNext())
                    {
                        var item = iterator.Current;
                        item.JB(visitor);
                    }
                }
            }
            if (unionExpression != null)
            {
                unionExpression.JB(visitor);
            }

            if (groupItems != null)
            {
                using (var iterator = groupItems.F())
                {
                    while (iterator.MoveNext())
                    {
                        var item = iterator.Current;
                        if(item is Por)
                        {
                            ((Por)item).JB(visitor);
                        }
                    }
                }
            }
            if (condition != null)
            {
                condition.JB(visitor);
            }
            if(orderItems!= null)
            {
                using (var iterator = orderItems.F())
                {
                    while (iterator.MoveNext())
                    {
                        var item = iterator.Current;
                        if(item.P() is Por)
                        {
                            ((Por)item.P()).JB(visitor);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the values specified for the SELECT clause.
        /// </summary>
        /// <returns>
        /// Returns the values specified for the SELECT clause.
        /// </returns>
        public override PoN<Por> AN() {
            // For a null selectItems, the empty result is a new list each time, so additions to it
            // are lost; otherwise the stored list itself is returned.
            PoN<Por> result;
            if (selectItems == null)
            {
                result = new PoN<Por>();
            }
            else
            {
                result = selectItems;
            }
            return result;
        }
        /// <summary>
        /// Returns the unioned query expression.
        /// </summary>
        /// <returns>
        /// Returns the unioned query expression.
        /// </returns>
        public override PQl AY() => unionExpression;       

        public override void Ic(PQl expression) => unionExpression = expression;        

        public override bool TJ() => queryFlag;

        public override void IV(bool value) => queryFlag = value;

        /// <summary>
        /// Uses entry 0 of tables when tables is non-null and tables.y() is above zero; otherwise
        /// falls back to byq.
        /// </summary>
        public override PdM Af()
        {
            PdM result;
            if(tables != null && tables.y() > 0)
            {
                result = tables.v(0);
            }
            else
            {
                result = byq;
            }
            return result;
        }

        public override PoN<Pot> TA() => groupItems;       

        public override bool TT() => groupFlag;
        

        public override void IG(PoN<PNt> items) => orderItems = items;
        

        public override PoN<PNt> TV() => orderItems;

        /// <summary>
        /// base.IS wins only for an alias that passes SH.PP. Otherwise matches[0] collects SH.EH
        /// hits on a table's g() and matches[1] hits on its y(). The chain from Af() is scanned
        /// first, then each table in R(), then each join's a() from TI(), stopping at the first
        /// matches[0] hit. matches[0] is preferred over matches[1], which may be null. For example,
        /// an alias passing on one table's y() and a later table's g() returns the later table.
        /// </summary>
        public override PdM IS(string alias)
        {
            var inherited = base.IS(alias);
            if (SH.PP(alias) && inherited != null)
            {
                return inherited;
            }
            var matches = new PdM[2];
            MatchAlias(Af(), alias, matches);
            if (matches[0] == null && R() != null)
            {
                using (var iterator = R().F())
                {
                    while (iterator.MoveNext())
                    {
                        var table = iterator.Current;
                        MatchAlias(table, alias, matches);
                        if (matches[0] != null)
                        {
                            break;
                        }
                    }
                }
            }
            if (matches[0] == null && TI() != null)
            {
                using (var iterator = TI().F())
                {
                    while (iterator.MoveNext())
                    {
                        var join = iterator.Current;
                        MatchAlias(join.a(), alias, matches);
                        if (matches[0] != null)
                        {
                            break;
                        }
                    }
                }
            }
            if (matches[0] != null)
            {
                return matches[0];
            }
            return matches[1];
        }

        /// <summary>
        /// Follows the chain by U().a() while Ab() holds, testing each table and its E() table. A
        /// g() hit fills slot 0 and ends the walk. A y() hit on the table itself fills slot 1 only
        /// when the slot is empty. A y() hit on the E() table overwrites slot 1, so the last such
        /// hit wins.
        /// </summary>
        private void MatchAlias(PdM table, string alias, PdM[] matches)
        {
            while(table != null)
            {
                if (SH.EH(alias, table.g())){
                    matches[0] = table;
                    break;
                }
                else if (matches[1] == null && SH.EH(alias, table.y()))
                {
                    matches[1] = table;
                }
                if (table.E() != null)
                {
                    var innerTable = table.E();
                    if (SH.EH(alias, innerTable.g()))
                    {
                        matches[0] = table.E();
                        break;
                    }
                    else if (SH.EH(alias, innerTable.y()))
                    {
                        matches[1] = table.E();
                    }
                }
                if (table.Ab())
                {
                    table = table.U().a();
                }
                else
                {
                    table = null;
                }
            }
            
        }

        public override PoN<PNl> TI() => joins;

        public override bool AK()
        {
            return PtX.H(this);
        }
        

        public void U(PdM table) => tables.Add(table);
       

        /// <summary>
        /// Successive calls nest to the left: Iu(a), Iu(b), Iu(c) leave PQC(PQC(a, PNy.S, b),
        /// PNy.S, c).
        /// </summary>
        public override void Iu(PQl expression)
        {
            if(unionExpression == null)
            {
                unionExpression = expression;
            }
            else
            {
                unionExpression = new PQC(unionExpression, PNy.S, expression);
            }
        }

        public PoN<PdM> R() => tables;

        /// <summary>
        /// byq is reset to the new entry 0 and byp to its y(), or both become null when tables.y()
        /// is zero. joins is cleared and rebuilt so it follows the new first table. Ix does the
        /// same for one table placed at position 0, adding it when tables.y() is zero.
        /// </summary>
        public void k(PoN<PdM> newTables) {
            tables = newTables;
            if(tables.y() > 0)
            {
                byq = tables.v(0);
                byp = byq != null ? byq.y() : null;
            }
            else
            {
                byq = null;
                byp = null;
            }
            joins.Clear();
            PtX.d(joins, byq);
        }
        public override void Ix(PdM table)
        {
            if(tables.y() == 0)
            {
                tables.Add(table);
            }
            else
            {
                tables.H(0, table);
            }
            byq = table;
            byp = table != null? table.y() : null;
            joins.Clear();
            PtX.d(joins, byq);
        }

        public PQl s() => condition;        

        public override void IL(PoN<Por> items) => selectItems = items;
        public void b(PQl whereCondition) => condition = whereCondition;

        public void C(PoN<PQX> items) => byt = items;
        public void g(PoN<Pot> group, bool grouped)
        {
            groupFlag = grouped;
            groupItems = group;
        }
        public override object AD()
        {
            var copy = new Pdu((oF)null);
            copy.Ir(this);
            object result = copy;
            return result;
        }

        /// <summary>
        /// Each non-null list and condition is replaced by its AD() result, and null ones stay
        /// null. joins is not taken from the source: the copy gets a new list rebuilt from its own
        /// first table. That list stays empty when tables has no entry.
        /// </summary>
        protected override void Ir(PoS source)
        {
            base.Ir(source);
            var other = (Pdu)source;
            selectItems = other.selectItems == null ? null : (PoN<Por>)other.selectItems.AD();
            condition = other.condition == null ? null : (PQl)other.condition.AD();
            unionExpression = other.unionExpression == null ? null : (PQl)other.unionExpression.AD();
            orderItems = other.orderItems == null ? null : (PoN<PNt>)other.orderItems.AD();
            groupItems = other.groupItems == null ? null : (PoN<Pot>)other.groupItems.AD();
            tables = other.tables == null ? null : (PoN<PdM>)other.tables.AD();
            joins = other.joins == null ? null : new PoN<PNl>();
            if(tables != null && tables.y() > 0)
            {
                PtX.d(joins, tables.v(0));
            }
            queryFlag = other.queryFlag;
            groupFlag = other.groupFlag;
        }
    }

    /// <summary>
    /// Pdu with an extra table and field, read back through k and X. AD is overridden so copies are
    /// built as Pdy, because Ir casts its source to Pdy and would throw on any other type.
    /// </summary>
    internal class Pdy : Pdu {
        private PdM extraTable;
        private PwF extraField;
        public Pdy(oF context) : base(context) { }
        public Pdy(PdM table, PwF field, PoN<Por> items, PQl whereCondition, PQl union, PoN<PNt> order, PoN<Pot> group, bool grouped, PoN<PdM> sourceTables, PoN<PwF> fields, bool flag, Pot first, Pot second, bool option, oF context) : base(items, whereCondition, union, order, group, grouped, sourceTables, fields, flag, first, second, option, context)
        {
            extraTable = table;
            extraField = field;
        }

        public PwF X() => extraField;        

        public PdM k() => extraTable;
        public override object AD()
        {
            var copy = new Pdy((oF)null);
            copy.Ir(this);
            object result = copy;
            return result;
        }

        /// <summary>
        /// base.Ir fills the Pdu state first; then the extra table and field are replaced by their
        /// AD() results.
        /// </summary>
        protected override void Ir(PoS source)
        {
            base.Ir(source);
            var other = (Pdy)source;
            extraTable = other.extraTable == null ? null : (PdM)other.extraTable.AD();
            extraField = other.extraField == null ? null : (PwF)other.extraField.AD();
        }
    }
    ///<summary>
    /// Represents a UNION or UNION ALL select statement.
    ///</summary>
    internal class PdS : PdC
    {
        /// <summary>
        /// range is set by X and read by E; Ir shares it with the source instead of calling AD.
        /// </summary>
        private PwS range;
        /// <summary>
        /// Upper query.
        /// </summary>
        private PdC upperQuery;
        /// <summary>
        /// Unioned query.
        /// </summary>
        private PdC unionedQuery;
        public void X(PwS value) => range = value;


        public PwS E() => range;


        /// <summary>
        /// Sets the unioned query statement.
        /// </summary>
        /// <param name="query">
        /// New value.
        /// </param>
        public void q(PdC query)
        {
            // Appends the unioned query's g() entries to byr after the upper query's, which the
            // constructor added. Calling q again appends again and leaves an earlier query's
            // entries in place.
            unionedQuery = query;
            if(unionedQuery != null && ((PoS)unionedQuery).g() != null)
            {
                using (var iterator = ((PoS)unionedQuery).g().F())
                {
                    while (iterator.MoveNext())
                    {
                        var field = iterator.Current;
                        byr.Add(field);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the upper query statement.
        /// </summary>
        /// <returns>
        /// Returns the upper query statement.
        /// </returns>
        public PdC U() => upperQuery;        

        /// <summary>
        /// Returns the unioned query statement.
        /// </summary>
        /// <returns>
        /// Returns the unioned query statement.
        /// </returns>
        public PdC a() => unionedQuery;
        /// <summary>
        /// orderItems has a null initializer further down. Field initializers run before the
        /// constructor body, though, so a new PdS holds the empty list assigned here.
        /// </summary>
        public PdS(PdC upper, oF context) : base(context)
        {
            orderItems = new PoN<PNt>();
            upperQuery = upper;
            if (upperQuery != null && ((PoS)upperQuery).g() != null)
            {
                using (var iterator = ((PoS)upperQuery).g().F())
                {
                    while (iterator.MoveNext())
                    {
                        var field = iterator.Current;
                        byr.Add(field);
                    }
                }
            }
        }

        private PoN<PNt> orderItems = null;
        /// <summary>
        /// Unlike Pdu.JB, no JZ(PoS) call is made for the union itself. The visitor reaches the
        /// upper query and then the unioned query through their own JB.
        /// </summary>
        public override void JB(Pbd visitor)
        {
            if(upperQuery != null)
            {
                upperQuery.JB(visitor);
            }
            if (unionedQuery != null)
            {
                unionedQuery.JB(visitor);
            }
        }

        /// <summary>
        /// IS, TI, AN, Af and IL go to upperQuery without a null check, so they need an upper query
        /// to be set. A PdS built by AD gets its upper query from Ir.
        /// </summary>
        public override PdM IS(string alias)
        {
            var table = upperQuery.IS(alias);

            return table;
        }

        public override PoN<PNl> TI()
        {
            PoN<PNl> result = U().TI();
            return result;
        }

        public override PoN<Por> AN()
        {
            PoN<Por> result = upperQuery.AN();
            return result;
        }

        public override PdM Af()
        {
            PdM result =  upperQuery.Af();
            return result;
        }

        public override void IL(PoN<Por> items) => U().IL(items);

        public override void IG(PoN<PNt> items) => orderItems = items;

        /// <summary>
        /// A null orderItems yields a new empty list on each call.
        /// </summary>
        public override PoN<PNt> TV()
        {
            PoN<PNt> result;
            if (orderItems == null)
            {
                result = new PoN<PNt>();
            }
            else
            {
                result = orderItems;
            }
            return result;
        }

        /// <summary>
        /// Passing null as the upper query means the constructor adds no fields; all state comes
        /// from Ir.
        /// </summary>
        public override object AD()
        {
            var copy = new PdS(null,null);
            copy.Ir(this);
            object result = copy;
            return result;
        }

        /// <summary>
        /// The upper and unioned queries and orderItems are replaced by their AD() results, while
        /// range is shared.
        /// </summary>
        protected override void Ir(PoS source)
        {
            base.Ir(source);
            var other = (PdS)source;
            orderItems = other.orderItems == null ? null : (PoN<PNt>)other.orderItems.AD();
            range = other.range;
            upperQuery = other.upperQuery == null ? null : (PdC)other.upperQuery.AD();
            unionedQuery = other.unionedQuery == null ? null : (PdC)other.unionedQuery.AD();
        }
    }
}
