/*
 * Turns a parsed query into the parts of an SAP table read: a comma-separated field list, a
 * SQL-like WHERE text and a count mode, or instead a list of FilterOption entries with option
 * codes such as EQ or GT. Callers set the table with a, the read function with b and initial-value
 * handling with w, then call T(query, checkRowSize) or r(query, addAll) and read results through
 * the getters. selectedColumns and filters are never cleared, so repeated calls on one instance
 * add to them. Date columns (K() == 5) are reformatted with pattern A, and date columns bounded on
 * one side only are closed with a fixed bound.
 */
using System;

namespace rys220G
{
    partial class Hiv
    {
        /// <summary>
        /// GetCountMode runs first, so a count under RFC_READ_TABLE throws before any column work.
        /// The table must already be set through a, because BuildColumnList indexes it directly
        /// when the select list holds an FvT.
        /// </summary>
        public void T(FxK query, bool checkRowSize) {
            this.countMode = this.GetCountMode(query);
            this.columnList = this.BuildColumnList(query, checkRowSize);
            this.whereClause = this.BuildWhereClause(query);
        }

	    public void r(FxK query, bool addAll) {
            // BuildFilterOptions never appends to the builder it returns, so whereClause gets that
            // builder's text and the entries land in filters.
            this.whereClause = this.BuildFilterOptions(query, addAll);
	    }

	    /// <summary>
	    /// Any countMode other than CountOnly or InlineCount, including None, reports "None".
	    /// </summary>
	    public String T() {
            switch(this.countMode) {
            case NG.CountOnly:
		    return "CountOnly";
            case NG.InlineCount:
		    return "InlineCount";
	    }
	    return "None";
	    }

	    public Fgc<String> r() {
		    return this.selectedColumns;
	    }

	    public String f() {
		    return this.columnList;
	    }

	    public String X() {
		    return this.whereClause;
	    }

	    public Fgc<FilterOption> e() {
		    return this.filters;
	    }

	    public void b(String function) {
		    this.readTableFunction = function;
	    }

	    public void a(TN table) {
		    this.table = table;
	    }

	    public void w(bool handleInitialValues) {
		    this.handleInitialValues = handleInitialValues;
	    }

	    NG GetCountMode(FxK query) {
		    NG mode = NG.None;
            using (Fqx<FqJ> items = query.Hy().T())
            {
                while (items.MoveNext())
                {
                    FqJ item = items.Current;
			        // Only the first Fcq whose b() matches "count" counts; the scan stops at it.
			        if(item is Fcq && As.UM(item.b(), "count")) {
                        if (As.UM("RFC_READ_TABLE", readTableFunction))
                        {
                            // With RFC_READ_TABLE a count query fails outright instead of falling
                            // back.
                            throw HeA.N("RFC Get Table", "Count is not supported when the Read Table Function is set to RFC_READ_TABLE. Try installing the Z_CUSTOM_READ_TABLE. See the included help for instructions.");
                        }
                        this.countAlias = item.a();
				        // CountOnly when the count is the only select item; with any other item
				        // present the count rides along as InlineCount. For example, SELECT
				        // COUNT(*) gives CountOnly, while SELECT A, COUNT(*) gives InlineCount.
				        if(query.Hy().b() == 1) {
                            mode = NG.CountOnly;
				        }
				        else {
                            mode = NG.InlineCount;
				        }
				        break;
			        }
                }
		    }
		    return mode;
	    }

	    String BuildColumnList(FxK query, bool checkRowSize) {
		    PbZ list = new PbZ();
		    int rowLength = 0;
            using (Fqx<FqJ> items = query.Hy().T())
            {
                while (items.MoveNext())
                {
                    FqJ item = items.Current;
			        // An FvT item expands to every table column except ReplicateDateTimeColumn and
			        // ends the scan, so later select items are ignored.
			        if(item is FvT) {
				        // Truncates the builder to length 0, dropping columns that earlier items
				        // already appended.
				        list.p(0);
                        for(int index = 0; index < this.table.dt(); index++) {
                            if(this.table.D(index).L().Equals("ReplicateDateTimeColumn")) {
						        continue;
					        }
                            String name = Hex.D(this.table.D(index));
					        if(index > 0) {
						        list.vE(",");
					        }
					        list.vE(name);
                            this.selectedColumns.Add(name);
                            // Lengths from "other:leng" count only under RFC_READ_TABLE, with 0 as
                            // the default passed to As.Ud.
                            if (PbT.w(this.readTableFunction, "RFC_READ_TABLE"))
                            {
						        rowLength += As.Ud(this.table.ny(index, "other:leng"),0);
					        }
				        }
                        break;
			        }
			        else if(item is Fcx) {
                        // ReplicateDateTimeColumn is never selected, whether it comes in
                        // explicitly or through an FvT.
                        if(As.UM(item.b(), "ReplicateDateTimeColumn")) {
					        continue;
				        }
				        rowLength += this.AddColumn(query, (Fcx)item, this.selectedColumns, list);
			        }
			        else if(item is Fcq) {
				        rowLength += this.AddAggregateColumns(query, (Fcq)item, this.selectedColumns, list);
			        }
                }
		    }
		    // The 512-byte ceiling is enforced only under RFC_READ_TABLE and only when
		    // checkRowSize is true. For example, three 200-byte fields total 600 and throw, while
		    // two total 400 and pass.
		    if(PbT.w(this.readTableFunction, "RFC_READ_TABLE") && rowLength > 512 && checkRowSize) {
			    throw HeA.N("RFC Get Table", "You have selected to return {0} bytes worth of data per row. However, SAP only allows 512 bytes to be returned. Select fewer columns to avoid this error. If you need to select more than 512 bytes of data, you can install the Z_CUSTOM_READ_TABLE function to SAP and update the connection to refer to it.", rowLength);
		    }
		    String result = list.ToString();
		    return result;
	    }

	    /// <summary>
	    /// Adds the column only when column.w() is empty or equals query.p(), and only once per
	    /// resolved name. It returns the column's "other:leng" under RFC_READ_TABLE and 0
	    /// otherwise, including when the column was already added.
	    /// </summary>
	    int AddColumn(FxK query, Fcx column, Fgc<String> added, PbZ list) {
		    int length = 0;
            if (query.p().Equals(column.w()) || As.Uz(column.w()))
            {
			    FTu info = ll.SQ(column.b(), this.table);
			    String name = Hex.D(info);
			    if(!added.Contains(name)) {
				    this.AppendColumn(name, list);
                    if (PbT.w(this.readTableFunction, "RFC_READ_TABLE"))
                    {
					    length = As.Ud(info.cv("other:leng"), 0);
				    }
				    added.Add(name);
			    }
		    }
		    return length;
	    }

        /// <summary>
        /// Recurses through nested Fcq arguments and adds each Fcx argument as a column through
        /// AddColumn. FvT arguments add nothing, and the lengths of every added column are summed.
        /// </summary>
        int AddAggregateColumns(FxK query, Fcq aggregate, Fgc<string> added, PbZ list)
        {
            int length = 0;
            using (Fqx<Fql> arguments = aggregate.Y().T())
            {
                while (arguments.MoveNext())
                {
                    Fql argument = arguments.Current;
                    if (argument is Fcq)
                    {
                        length += this.AddAggregateColumns(query, (Fcq)argument, added, list);
                    }
                    else if (argument is FvT)
                    {
                        continue;
                    }
                    else if (argument is Fcx)
                    {
                        length += this.AddColumn(query, (Fcx)argument, added, list);
                    }
                }
            }
            int total = length;
            return total;
        }

	    /// <summary>
	    /// A comma is written only when the builder already holds text, so the first column has no
	    /// leading separator.
	    /// </summary>
	    void AppendColumn(String name, PbZ list) {
		    bool empty = list.o() <= 0;
		    if(!empty) {
			    list.vE(",");
		    }
		    list.vE(name);
	    }

	    /// <summary>
	    /// Writes the criteria tree first, then closes each date column that has only one bound. A
	    /// column bounded only from below gets &lt;= '99991231', and one bounded only from above
	    /// gets &gt;= '00000000'. For example, COL &gt;= '20200101' becomes COL &gt;= '20200101'
	    /// AND COL &lt;= '99991231'. A column with both bounds, or with neither, gets nothing.
	    /// </summary>
	    String BuildWhereClause(FxK query) {
		    PbZ clause = new PbZ();
		    Pdb<String,DateRange> dateRanges = new Pdb<String,DateRange>();
		    if(query.Ht() != null) {
			    AppendCriteria(query, clause, query.Ht(), dateRanges);
		    }
            PbR keys = dateRanges.w();
            while (keys.Wt())
            {
                String name = (String)keys.Wy();
                DateRange range = dateRanges.f(name);
                if (range.Y && !range.T)
                {
					    clause.vE(" AND ").vE(name).vE(" <= '99991231'");
				    }
                else if (range.T && !range.Y)
                {
					    clause.vE(" AND ").vE(name).vE(" >= '00000000'");
				    }
			    }
		    String result = clause.ToString();
		    return result;
	    }

	    /// <summary>
	    /// Writes criteria text into output and returns true when the criterion could not be
	    /// expressed and was left out. Binary nodes are built in their own group buffer, so the
	    /// parent can drop or trim them before anything reaches output.
	    /// </summary>
	    bool AppendCriteria(FxK query, PbZ output, Fql criteria, Pdb<String,DateRange> dateRanges) {
		    bool skipped = false;
		    if(criteria is FqZ) {
			    FqZ binary = (FqZ)criteria;
			    PbZ group = new PbZ();
			    group.vE("( ");
			    bool leftSkipped = this.AppendCriteria(query, group, binary.h(), dateRanges);
			    bool rightSkipped = false;
			    FxF logic = binary.D();
			    if(logic == FxF.And) {
				    group.vE(" AND ");
			    }
			    else if(logic == FxF.Or) {
				    group.vE(" OR ");
			    }
			    rightSkipped = this.AppendCriteria(query, group, binary.U(), dateRanges);
			    group.vE(" )");
			    // The group is reported skipped when both sides were skipped, when the left side
			    // was skipped, or when the right side was skipped under OR; it is then not
			    // written.
			    if(leftSkipped && rightSkipped) {
				    skipped = true;
			    }
			    else if(!(!leftSkipped && (!rightSkipped || logic != FxF.Or))) {
				    skipped = true;
			    }
			    else if(!(!leftSkipped && (!rightSkipped || logic != FxF.And))) {
				    // This branch is reached when only the right side was skipped under AND. If
				    // output ends in "NOT ", that NOT is removed. Otherwise a trailing "AND NOT
				    // )", "OR NOT  )" or "AND  )" is cut and ")" is added back. For example, "( A
				    // = '1' AND  )" becomes "( A = '1' )".
				    if(output.Y("NOT ") == (output.o() - 4)) {
					    output.p(output.o() - 4);
				    }
				    else if(group.Y("AND NOT  )") == (group.o() - 10)) {
					    group.p(group.o()- 10);
					    group.vE(")");
				    }
				    else if(group.Y("OR NOT  )") == (group.o() - 9)) {
					    group.p(group.o()- 9);
					    group.vE(")");
				    }
				    else if(group.Y("AND  )") == (group.o() - 6)) {
					    group.p(group.o()- 6);
					    group.vE(")");
				    }
			    }
			    if(!skipped) {
				    output.vE(group);
			    }
		    }
		    else if(criteria is FcH) {
			    // "NOT " is written before recursing, so if the inner criterion is skipped the
			    // bare NOT remains for the parent's trimming above to find.
			    output.vE("NOT ");
			    skipped = this.AppendCriteria(query, output, ((FcH)criteria).U(), dateRanges);
		    }
		    else if(criteria is FcF) {
			    FcF comparison = (FcF)criteria;
			    ul left = new ul();
			    ul right = new ul();
			    // Comparisons between ReplicateDateTimeColumn and an Fvy are always left out.
			    if((comparison.j() is Fcx && comparison.U() is Fvy && As.UM(((Fcx)comparison.j()).b(), "ReplicateDateTimeColumn")) || (comparison.U() is Fcx && comparison.j() is Fvy && As.UM(((Fcx)comparison.U()).b(), "ReplicateDateTimeColumn"))) {
				    skipped = true;
			    }
			    // The left side may be an Fcx or an Fvy, and the right side may also be an Fci
			    // whose values ll.Se puts into right.D. Any other shape is skipped.
			    if(comparison.U() is Fcx) {
				    left = this.GetColumnValue((Fcx)comparison.U(),true);
			    }
			    else if(comparison.U() is Fvy) {
				    left = (ul)ll.SS((Fvy)comparison.U(), new ul());
			    }
			    else {
				    skipped = true;
			    }
			    if(comparison.j() is Fcx) {
				    right = this.GetColumnValue((Fcx)comparison.j(),true);
			    }
			    else if(comparison.j() is Fvy) {
				    right = (ul)ll.SS((Fvy)comparison.j(), new ul());
			    }
			    else if(comparison.j() is Fci) {
				    right = (ul)ll.Se((Fci)comparison.j(), new ul());
			    }
			    else {
				    skipped = true;
			    }
			    // An operator that GetSqlOperator does not map gives empty text, which skips the
			    // comparison below.
			    String op = this.GetSqlOperator(comparison.M());
			    // Fcx against Fcx and Fvy against Fvy are left out; these are the same shapes that
			    // HiJ.dF rejects.
			    if(comparison.j() is Fcx && comparison.U()  is Fcx) {
				    skipped = true;
			    }
			    else if(comparison.j() is Fvy && comparison.U() is Fvy) {
				    skipped = true;
			    }
			    if(As.Uz(op)) {
				    skipped = true;
			    }
			    if(!skipped) {
				    if(comparison.U() is Fcx && comparison.j() is Fvy) {
					    FTu column = ll.SQ(((Fcx)comparison.U()).b(), this.table);
					    // For ordinary operators on a date column (K() == 5), the literal is
					    // reformatted and the bound is recorded. On K() == 17 the literal loses
					    // its colons, so 12:30:00 becomes 123000.
					    if(comparison.M() != FiW.IsNull && comparison.M() != FiW.IsntNull) {
						    if(column.K() == 5) {
							    right.b = this.FormatDate(right.b);
							    this.TrackDateRange(dateRanges, left.b, op, true);
						    }
						    else if(column.K() == 17) {
							    right.b = this.RemoveColons(right.b);
						    }
					    }
					    else if(this.handleInitialValues && (comparison.M() == FiW.IsNull || comparison.M() == FiW.IsntNull)) {
						    String nullOp = comparison.M() == FiW.IsNull ? "=" : "<>";
						    String joiner = comparison.M() == FiW.IsNull ? "OR" : "AND";
						    output.vE(left.b + " " + nullOp + " '" + column.cv("other:initialvalue") + "' " + joiner + " ");
					    }
				    }
				    else if(comparison.U() is Fvy && comparison.j() is Fcx) {
					    FTu column = ll.SQ(((Fcx)comparison.j()).b(), this.table);
					    if(column.K() == 5) {
						    left.b = this.FormatDate(left.b);
						    this.TrackDateRange(dateRanges, right.b, op, false);
					    }
					    else if(column.K() == 17) {
						    left.b = this.RemoveColons(left.b);
					    }
				    }
				    else if(comparison.U() is Fcx && comparison.j() is Fci) {
					    PbZ values = new PbZ();
                        using (Pbc<String> items = right.D.T())
                        {
                            while (items.MoveNext())
                            {
                                String value = items.Current;
						        values.vE((values.o() > 0 ? ", " : "") + "\'" + (value == null ? null : value.Replace("'", "''")) + "\'");
                            }
					    }
					    right.b = "( " + values.ToString() + " )";
				    }
				    // Both sides go through FormatValue, so resolved column names stay bare while
				    // literals get quoted.
				    left.b = this.FormatValue(left);
				    right.b = this.FormatValue(right);
				    output.vE(left.b + " " + op + " " + right.b);
			    }
		    }
		    bool result = skipped;
		    return result;
	    }

	    /// <summary>
	    /// None, Integer and Decimal values are single-quoted with embedded quotes doubled, so 5
	    /// becomes '5' and a'b becomes 'a''b'. Null becomes NULL, and any other kind, such as
	    /// TableColumn, is written unchanged.
	    /// </summary>
	    String FormatValue(ul value) {
		    String text;
		    if(value.y == ll.xD.None || value.y == ll.xD.Integer || value.y == ll.xD.Decimal) {
			    text = "'" + (value.b == null ? null : value.b.Replace("'", "''")) + "'";
		    }
		    else if(value.y == ll.xD.Null) {
			    text = "NULL";
		    }
		    else {
                text = value.b;
		    }
		    return text;
	    }

	    /// <summary>
	    /// With useTableName the name is resolved through ll.SQ and Hex.D against the table.
	    /// Otherwise the raw b() is kept, and BuildFilterOption looks it up itself.
	    /// </summary>
	    ul GetColumnValue(Fcx column, bool useTableName) {
		    ul value = new ul();
		    value.y = ll.xD.TableColumn;
		    ul result;
            if (useTableName)
            {
                value.b = Hex.D(ll.SQ(column.b(), this.table));
            }
            else
            {
                value.b = column.b();
            }
            result = value;
		    return result;
	    }

	    /// <summary>
	    /// Creates the entry on first sight of a column. Y marks a lower bound (COL &gt; v, COL
	    /// &gt;= v, v &lt; COL, v &lt;= COL), and T marks an upper bound (COL &lt; v, v &gt; COL
	    /// and their inclusive forms). Other operators create the entry but mark neither flag.
	    /// </summary>
	    void TrackDateRange(Pdb<String,DateRange> dateRanges, String name, String op, bool columnOnLeft) {
		    DateRange range = null;
		    if(dateRanges.ContainsKey(name)) {
			    range = dateRanges.f(name);
		    }
		    else {
			    range = new DateRange();
			    dateRanges.L(name, range);
		    }
		    if(columnOnLeft && (op.Equals(">") || op.Equals(">=")) || (!columnOnLeft && (op.Equals("<") || op.Equals("<=")))) {
			    range.Y = true;
		    }
            else if (!columnOnLeft && (op.Equals(">") || op.Equals(">=")) || (columnOnLeft && (op.Equals("<") || op.Equals("<="))))
            {
			    range.T = true;
		    }
	    }

	    /// <summary>
	    /// Only the top node's own result is added here; binary nodes add their children to filters
	    /// inside BuildFilterOption and return null.
	    /// </summary>
	    String BuildFilterOptions(FxK query, bool addAll) {
		    PbZ options = new PbZ();
		    if(query.Ht() != null) {
			    FilterOption filter = this.BuildFilterOption(false, query.Ht(), addAll);
			    if(filter != null) {
				    this.filters.Add(filter);
			    }
		    }
		    String result = options.ToString();
		    return result;
	    }

        /// <summary>
        /// Returns a FilterOption for a single comparison, or null. A binary node adds each
        /// non-null child result to filters when its logic is AND or addAll is true, so children of
        /// OR are dropped unless addAll is set. FcH flips negate for its child.
        /// </summary>
        FilterOption BuildFilterOption(bool negate, Fql criteria, bool addAll)
        {
            FilterOption filter = null;
            bool skipped = false;
            if (criteria is FqZ)
            {
                FqZ binary = (FqZ)criteria;
                FilterOption leftFilter = this.BuildFilterOption(negate, binary.h(), addAll);
                FilterOption rightFilter = this.BuildFilterOption(negate, binary.U(), addAll);
                if (leftFilter != null && ((binary.D() == FxF.And) || addAll))
                {
                    this.filters.Add(leftFilter);
                }
                if (rightFilter != null && ((binary.D() == FxF.And) || addAll))
                {
                    this.filters.Add(rightFilter);
                }
            }
            else if (criteria is FcH)
            {
                filter = this.BuildFilterOption(!negate, ((FcH)criteria).U(), addAll);
            }
            else if (criteria is FcF)
            {
                FcF comparison = (FcF)criteria;
                ul left = new ul();
                ul right = new ul();
                FTu column = null;
                // Only a column compared with an Fvy, in either order, qualifies. The column name
                // is kept raw and resolved here with ll.SQ.
                if (comparison.U() is Fcx && comparison.j() is Fvy)
                {
                    left = this.GetColumnValue((Fcx)comparison.U(), false);
                    right = (ul)ll.SS((Fvy)comparison.j(), new ul());
                    column = ll.SQ(left.b, this.table);
                }
                else if (comparison.U() is Fvy && comparison.j() is Fcx)
                {
                    left = (ul)ll.SS((Fvy)comparison.U(), new ul());
                    right = this.GetColumnValue((Fcx)comparison.j(), false);
                    column = ll.SQ(right.b, this.table);
                }
                else
                {
                    skipped = true;
                }
                int inputIndex = -1;
                if (column == null)
                {
                    skipped = true;
                }
                else
                {
                    // The input index comes from "other" when that is set, otherwise from
                    // "other:inputindex". A column with neither keeps -1 and is skipped below.
                    if (!As.Uz(column.cv("other")))
                    {
                        inputIndex = As.Ud(column.cv("other"), inputIndex);
                    }
                    else if (!As.Uz(column.cv("other:inputindex")))
                    {
                        inputIndex = As.Ud(column.cv("other:inputindex"), inputIndex);
                    }
                    // A column whose L() matches WORKSPACE is skipped even when it has an index.
                    if (column != null && inputIndex > -1 && !As.UM("VARIANT", column.L()) && As.UM("WORKSPACE", column.L()))
                    {
                        skipped = true;
                    }
                }
                if (inputIndex == -1)
                {
                    skipped = true;
                }
                if (!skipped)
                {
                    String option = this.GetFilterOption(negate, comparison.M(), comparison.U(), comparison.j());
                    // Date columns reformat whichever side holds the literal.
                    if (column.K() == 5)
                    {
                        if (comparison.j() is Fvy)
                        {
                            right.b = this.FormatDate(right.b);
                        }
                        else
                        {
                            left.b = this.FormatDate(left.b);
                        }
                    }
                    // Low and high both take the literal, giving a single-value entry; for
                    // example, COL >= 5 gives option GE with low 5 and high 5.
                    if (comparison.U() is Fvy && comparison.j() is Fcx)
                    {
                        filter = new FilterOption(Hex.D(column), option, left.b, left.b, inputIndex);
                    }
                    else
                    {
                        filter = new FilterOption(Hex.D(column), option, right.b, right.b, inputIndex);
                    }
                    if (comparison.M() == FiW.Like)
                    {
                        filter.g = As.UM(filter.g, "%", "*");
                        filter.b = As.UM(filter.b, "%", "*");
                    }
                }
            }
            FilterOption result = filter;
            return result;
        }

	    /// <summary>
	    /// Maps the operator to a two-letter code; an unmapped operator gives an empty string. When
	    /// the Fvy is on the left, GT, GE, LT and LE become LE, LT, GE and GT. Under negate, the
	    /// ordered codes swap the same way, EQ and NE swap, and CP becomes NP. For example, Fvy
	    /// GreaterThan Fcx under NOT goes GT, then LE, then GT.
	    /// </summary>
	    String GetFilterOption(bool negate, FiW op, Fql left, Fql right) {
		    String option = "";
		    if(op == FiW.GreaterThan) {
			    option = "GT";
		    }
		    else if(op == FiW.GreaterThanOrEqual) {
			    option = "GE";
		    }
		    else if(op == FiW.Equal) {
			    option = "EQ";
		    }
		    else if(op == FiW.Like) {
			    option = "CP";
		    }
		    else if(op == FiW.NotEqual) {
			    option = "NE";
		    }
		    else if(op == FiW.LessThan) {
			    option = "LT";
		    }
            else if (op == FiW.LessThanOrEqual)
            {
			    option = "LE";
		    }
            if (left is Fvy && right is Fcx)
            {
                if (option.Equals("GT"))
                {
				    option = "LE";
			    }
                else if (option.Equals("GE"))
                {
				    option = "LT";
			    }
                else if (option.Equals("LT"))
                {
				    option = "GE";
			    }
                else if (option.Equals("LE"))
                {
				    option = "GT";
			    }
		    }
		    if(negate) {
			    if(option.Equals("GT")) {
				    option = "LE";
			    }
			    else if(option.Equals("GE")) {
				    option = "LT";
			    }
			    else if(option.Equals("LT")) {
				    option = "GE";
			    }
			    else if(option.Equals("LE")) {
				    option = "GT";
			    }
			    else if(option.Equals("EQ")) {
				    option = "NE";
			    }
			    else if(option.Equals("NE")) {
				    option = "EQ";
			    }
			    else if(option.Equals("CP")) {
				    option = "NP";
			    }
		    }
		    String result = option;
		    return result;
	    }

	    /// <summary>
	    /// Operators not listed here, such as NotLike if present, give empty text, which makes
	    /// AppendCriteria skip the comparison.
	    /// </summary>
	    String GetSqlOperator(FiW op) {
		    String text = "";
		    if(op == FiW.GreaterThan) {
			    text = ">";
		    }
		    else if(op == FiW.GreaterThanOrEqual) {
			    text = ">=";
		    }
		    else if(op == FiW.Equal) {
			    text = "=";
		    }
            else if (op == FiW.In)
            {
			    text = "IN";
		    }
            else if (op == FiW.IsNull)
            {
			    text = "IS";
		    }
            else if (op == FiW.IsntNull)
            {
			    text = "IS NOT";
		    }
            else if (op == FiW.Like)
            {
			    text = "LIKE";
		    }
            else if (op == FiW.NotEqual)
            {
			    text = "<>";
		    }
            else if (op == FiW.LessThan)
            {
			    text = "<";
		    }
            else if (op == FiW.LessThanOrEqual)
            {
			    text = "<=";
		    }
		    String result = text;
		    return result;
	    }

        String RemoveColons(String value)
        {
            return value.Replace(":", "");
        }

	    /// <summary>
	    /// Parses the value through NT.i and renders it with pattern A, an eight-digit
	    /// year-month-day form by default.
	    /// </summary>
	    String FormatDate(String value) {
		    String result = this.dateParser.i(value, false, true).tP(this.A);
		    return result;
	    }

        /// <summary>
        /// Public output pattern for FormatDate; the fixed bounds 99991231 and 00000000 in
        /// BuildWhereClause have the same eight-digit shape.
        /// </summary>
        public String A = "yyyyMMdd";
        NT dateParser = new NT();
        TN table = null;
        Fgc<String> selectedColumns = new Fgc<String>();
        Fgc<FilterOption> filters = new Fgc<FilterOption>();
        NG countMode = NG.None;
        /// <summary>
        /// The default RFC_READ_TABLE turns on length summing and the 512-byte check, and makes
        /// count queries throw.
        /// </summary>
        String readTableFunction = "RFC_READ_TABLE";
        String columnList = "";
        String whereClause = "";
        String countAlias = "count";
        /// <summary>
        /// When true, IS NULL and IS NOT NULL comparisons in the WHERE text also test the column's
        /// initial value.
        /// </summary>
        bool handleInitialValues = true;
    }
}
