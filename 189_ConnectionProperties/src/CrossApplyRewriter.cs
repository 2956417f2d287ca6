/*
 * Runs SELECT queries that CROSS APPLY the table-valued functions JSONTABLE, XMLTABLE, CSVTABLE or
 * STRING_SPLIT. When the query's kind is CrossApply, TableFunctionHelper.WrapApplySource builds a
 * source query: ArgumentCaptureVisitor strips out function columns and the conditions on them, and
 * each function's first argument is appended as a column named __ca__1, __ca__2 and so on. That
 * source query runs through the base class. One IFilterState per signature then reads its own
 * appended column as the document to expand into rows. Each output column is bound to a source
 * column, a function column or null, and RowSetBuilder combines the bindings, functions and
 * source. Queries without CROSS APPLY go straight to the base class.
 */
using System;

namespace ConnectionProperties {
	internal class CrossApplyRewriter : BaseSchemaQuery {
		private ConnectionHandle connection;

		static public bool IsTableFunctionName(String name) {
			bool rs;
			rs = StringUtil2.gM(name, "XMLTABLE") || StringUtil2.gM(name, "JSONTABLE") || StringUtil2.gM(name, "CSVTABLE");
			return rs;
		}

		public CrossApplyRewriter(ConnectionHandle handle, ITokenReader reader) : base(handle, new ApplyRowSource(handle, new ApplyArguments(handle, reader))) {
			connection = handle;
		}

		/// <summary>
		/// Handles an APPLY query in four steps: build the source query, bind the output columns,
		/// plan and run the source, then build the rows. sourceColumnCount is a one-element array
		/// that WrapApplySource fills in, giving the column count before the argument columns were
		/// appended. source.qE() runs in the finally block, so it runs both on success and on
		/// failure, after builder.qc() has been read.
		/// </summary>
		public override RewriteResult RewriteQuery(CommandHandle command) {
			ResultMetadata query = command.ss().o();
			RewriteResult rs;

			if (HasApply(query)) {
				int[] sourceColumnCount = new int[1];
				CommandRequest innerRequest = TableFunctionHelper.WrapApplySource(command.ss(), sourceColumnCount);
				ApplyBinding[] bindings = this.BuildBindings(query, innerRequest);
				// The rewritten request runs on its own command, which leaves the caller's command
				// unchanged.
				CommandHandle innerCommand = JZ(innerRequest);
				RewriteResult innerResult = base.RewriteQuery(innerCommand);
				QueryResult source = new QueryPlanner((BaseConnection)connection, null).u(innerResult.k(), null).V();
				try {
					IFilterState[] functions = this.CreateTableFunctions(query, sourceColumnCount[0], source);
					IContextReader[] readers = this.CreateColumnReaders(bindings, functions, source);
					RowSetBuilder builder = new RowSetBuilder(source, (BaseConnection)connection, readers, functions);
					rs = new RewriteResult(ResultFactory2.j(builder.qc()), null);
				}
				finally {
					if (source != null) {
						source.qE();
					}
				}
			}
			else {
				rs = base.RewriteQuery(command);
			}
			return rs;
		}

		/// <summary>
		/// Follows the same steps as RewriteQuery, but the RowSetBuilder is returned with the open
		/// source still inside it. For that reason source.qE() is called only when building fails,
		/// and any error from that call is ignored so the original exception is the one rethrown.
		/// </summary>
		public override QueryResult OpenCursor(CommandHandle command, ParameterCollection parameters, int options) {
			ResultMetadata query = command.ss().o();
			QueryResult rs;

			if (HasApply(query)) {
				int[] sourceColumnCount = new int[1];
				CommandRequest innerRequest = TableFunctionHelper.WrapApplySource(command.ss(), sourceColumnCount);
				ApplyBinding[] bindings = this.BuildBindings(query, innerRequest);
				// The source query runs on its own command; the caller's command keeps its query.
				QueryResult source = base.OpenCursor(JZ(innerRequest), parameters, options);
				try {
					IFilterState[] functions = this.CreateTableFunctions(query, sourceColumnCount[0], source);
					IContextReader[] readers = this.CreateColumnReaders(bindings, functions, source);
					rs = new RowSetBuilder(source, (DataConnection)connection, readers, functions);
				}
				catch (Exception ex) {
					if (source != null) {
						try {
							source.qE();
						}
						catch (Exception) {
						}
					}
					throw ex;
				}
			}
			else {
				rs = base.OpenCursor(command, parameters, options);
			}
			return rs;
		}

		/// <summary>
		/// Maps each outer select column, by position, to a kind of binding. A computed column that
		/// a table signature claims becomes a function binding with index -1. Otherwise the column
		/// binds to the first inner column whose name matches under StringUtil2.gM, and failing
		/// that it is left unbound. The index refers to the inner request's columns, and
		/// CreateColumnReaders later uses it to index the columns of the source result.
		/// </summary>
		private ApplyBinding[] BuildBindings(ResultMetadata query, CommandRequest innerRequest) {
			TableSignature signatures = query.l().WI().V();
			ColumnCollection<ColumnEntry> columns = query.l().WL();
			ColumnCollection<ColumnEntry> innerColumns = innerRequest.o().l().WL();
			ApplyBinding[] rs = new ApplyBinding[columns.i()];
			int i, k;

			for (i = 0; i < columns.i(); i++) {
				ColumnEntry column = columns.r(i);
				if (column is ComputedColumnInfo) {
					TableSignature signature = this.FindSignature(column, signatures);
					if (signature != null) {
						rs[i] = new ApplyBinding(column, -1, signature);
						continue;
					}
				}
				for (k = 0; k < innerColumns.i(); k++) {
					ColumnEntry innerColumn = innerColumns.r(k);
					if (StringUtil2.gM(column.e(), innerColumn.e())) {
						rs[i] = new ApplyBinding(column, k, null);
						break;
					}
				}
				if (rs[i] == null) {
					rs[i] = new ApplyBinding(column, -1, null);
				}
			}
			return rs;
		}

		/// <summary>
		/// Walks the signature chain through p() and returns the first signature that accepts the
		/// column with N(column, false). The search runs only when the column's qualifier is null
		/// or Qm() is true; otherwise the result is null.
		/// </summary>
		private TableSignature FindSignature(ColumnEntry column, TableSignature first) {
			FilterBuilder qualifier = column.WP();
			TableSignature current, rs;

			rs = null;
			if (qualifier == null || qualifier.Qm()) {
				for (current = first; current != null; current = current.p()) {
					if (current.N(column, false)) {
						rs = current;
						break;
					}
				}
			}
			return rs;
		}

		/// <summary>
		/// Any error stored in query.chu is thrown here, before the query kind is checked, so
		/// HasApply raises it instead of reporting false. The result is the head of the signature
		/// chain, or null when the kind is not CrossApply.
		/// </summary>
		private TableSignature GetApplySignature(ResultMetadata query) {
			TableSignature rs;

			if (query.chu != null) {
				throw query.chu;
			}
			if (query.B() == ColumnKind.CrossApply) {
				rs = query.l().WI().V();
			}
			else {
				rs = null;
			}
			return rs;
		}

		private bool HasApply(ResultMetadata query) {
			bool rs;

			rs = !(this.GetApplySignature(query) == null);
			return rs;
		}

		/// <summary>
		/// Creates one function per signature, following the chain in order. ordinal starts at the
		/// count of original columns and goes up by one for each signature, matching the order in
		/// which BuildSourceQuery appended the __ca__ columns. For example, with 3 original columns
		/// and two APPLYs, the functions read ordinals 3 and 4. Each signature needs at least one
		/// WITH column, STRING_SPLIT takes exactly one, and any other function name throws.
		/// </summary>
		private IFilterState[] CreateTableFunctions(ResultMetadata query, int firstOrdinal, QueryResult source) {
			NativeCommand command = query.l();
			TableSignature signature = command.WI().V();
			ElementList<IFilterState> functions = new ElementList<IFilterState>();
			int ordinal;
			String name;
			IFilterState[] rs;

			for (ordinal = firstOrdinal; signature != null; signature = signature.p(), ordinal++) {
				name = TableFunctionHelper.GetFunctionName(signature);
				if (signature.V().i() == 0) {
					throw SqlErrors.N("SqlException", "Table-valued function requires '{0}' at least 1 column definition in the WITH clause.", new object[] { name });
				}
				if (StringUtil2.gM("JSONTABLE", name)) {
					functions.Add(new JsonTableFunction(source, ordinal, signature));
				}
				else if (StringUtil2.gM("XMLTABLE", name)) {
					functions.Add(new XmlTableFunction(source, ordinal, signature));
				}
				else if (StringUtil2.gM("CSVTABLE", name)) {
					functions.Add(new CsvTableFunction(source, ordinal, signature));
				}
				else if (StringUtil2.gM("STRING_SPLIT", name)) {
					if (signature.V().i() > 1) {
						throw SqlErrors.N("SqlException", "STRING_SPLIT table-valued function only supports a single column definition.", new object[0]);
					}
					functions.Add(new StringSplitTableFunction(source, ordinal, signature));
				}
				else {
					throw SqlErrors.N("SqlException", "CROSS APPLY clause is followed by unsupported table-valued function '{0}'.", new object[] { name });
				}
			}
			rs = functions.G();
			return rs;
		}

		/// <summary>
		/// The checks run in order: unbound, then function, then source. A function binding is
		/// paired with the function created from the same signature object. This pairing holds
		/// because BuildBindings and CreateTableFunctions both walk the same signature chain from
		/// query.l().
		/// </summary>
		private IContextReader[] CreateColumnReaders(ApplyBinding[] bindings, IFilterState[] functions, QueryResult source) {
			ColumnInfo[] sourceColumns = source.qc();
			IContextReader[] rs = new IContextReader[bindings.Length];
			int i;

			for (i = 0; i < rs.Length; i++) {
				ColumnEntry column = bindings[i].GetColumn();
				if (bindings[i].IsUnbound()) {
					rs[i] = new NullColumnBinding(column);
					continue;
				}
				if (bindings[i].HasSignature()) {
					TableSignature signature = bindings[i].GetSignature();
					ColumnDefinition definition = signature.a(column.V());
					IFilterState function = this.FindFunction(functions, signature);
					rs[i] = new ComputedColumnBinding(i, function, definition, column.e());
					continue;
				}
				rs[i] = new SourceColumnBinding(sourceColumns[bindings[i].GetIndex()], i);
			}
			return rs;
		}

		/// <summary>
		/// Matches on signature identity through MatchFilter. Returns null when no function
		/// matches.
		/// </summary>
		private IFilterState FindFunction(IFilterState[] functions, TableSignature signature) {
			IFilterState rs = null;
			int i;

			for (i = 0; i < functions.Length; i++) {
				if (functions[i].MatchFilter(signature)) {
					rs = functions[i];
					break;
				}
			}
			return rs;
		}

		/// <summary>
		/// Holds one outer column's binding. An index of -1 means there is no inner column, and a
		/// null signature means it is not a function column. When both are true, IsUnbound reports
		/// the binding as unbound.
		/// </summary>
		sealed class ApplyBinding {
			readonly ColumnEntry column;
			readonly int index;
			readonly TableSignature signature;
			public ApplyBinding(ColumnEntry column, int index, TableSignature signature) {
				this.column = column;
				this.index = index;
				this.signature = signature;
			}
			public int GetIndex() {
				return index;
			}
			public ColumnEntry GetColumn() {
				return column;
			}
			public TableSignature GetSignature() {
				return signature;
			}
			public bool HasSignature() {
				bool rs;

				rs = !(signature == null);
				return rs;
			}
			public bool IsUnbound() {
				bool rs;

				rs = signature == null && index < 0;
				return rs;
			}
		}
	}

	sealed class TableFunctionHelper {
		public TableFunctionHelper() {
		}

		/// <summary>
		/// Reads the function's positional arguments. Argument 0 is the document column, argument 1
		/// is the root path (used as the delimiter for CSVTABLE), and argument 2 is the flags.
		/// </summary>
		static public IParameterValue GetFirstArgument(TableSignature signature) {
			IParameterValue rs;

			rs = GetArgument(signature, 0);
			return rs;
		}

		/// <summary>
		/// Returns null when the second argument is absent. When it is present, it must be a
		/// constant expression (WW()), otherwise this throws.
		/// </summary>
		static public String GetRootPath(TableSignature signature) {
			IParameterValue argument = GetArgument(signature, 1);
			ProviderDefaults value;
			String rs;

			if (argument != null) {
				if (!argument.WW()) {
					throw SqlErrors.N("SqlException", "Argument '{0}' to table-valued function '{1}' must be a constant expression.", new object[] { "RootPath", GetFunctionName(signature) });
				}
				value = argument.Wv();
				rs = value.V("");
			}
			else {
				rs = null;
			}
			return rs;
		}

		/// <summary>
		/// Defaults to 0 when the third argument is absent. A non-constant argument throws.
		/// </summary>
		static public int GetFlags(TableSignature signature) {
			IParameterValue argument = GetArgument(signature, 2);
			ProviderDefaults value;
			int rs;

			if (argument != null) {
				if (!argument.WW()) {
					throw SqlErrors.N("SqlException", "Argument '{0}' to table-valued function '{1}' must be a constant expression.", new object[] { "Flags", GetFunctionName(signature) });
				}
				value = argument.Wv();
				rs = value.Q(0);
			}
			else {
				rs = 0;
			}
			return rs;
		}

		/// <summary>
		/// Returns null when the call has index or fewer arguments, rather than throwing.
		/// </summary>
		static public IParameterValue GetArgument(TableSignature signature, int index) {
			FunctionCall2 call;
			IParameterValue rs;

			call = signature.a();
			if (call.e().i() > index) {
				rs = call.e().r(index);
			}
			else {
				rs = null;
			}
			return rs;
		}

		static public String GetFunctionName(TableSignature signature) {
			FunctionCall2 call;
			String rs;

			call = signature.a();
			rs = call.G();
			return rs;
		}

		/// <summary>
		/// The visitor runs first, so function columns are removed before the count is taken.
		/// columnCount[0] therefore counts only the columns that remain. BuildSourceQuery then
		/// appends the argument columns after those. The new request copies e(), a() and N() from
		/// the original request.
		/// </summary>
		static public CommandRequest WrapApplySource(CommandRequest request, int[] columnCount) {
			ResultMetadata query;
			ExpressionRewriter visitor;
			CommandRequest rs;

			query = (ResultMetadata)request.o().Ws();
			visitor = new ArgumentCaptureVisitor();
			visitor.qI(query);
			columnCount[0] = query.l().WL().i();
			query = BuildSourceQuery(request.o(), query);
			rs = new CommandRequest(query, request.e(), null, request.a());
			rs.t(request.N());
			return rs;
		}

		/// <summary>
		/// Signatures are read from outer, but the columns are added to the command of copy. The
		/// nth signature gets the alias "__ca__" + n, starting at 1. A signature with no first
		/// argument throws.
		/// </summary>
		static ResultMetadata BuildSourceQuery(ResultMetadata outer, ResultMetadata copy) {
			NativeCommand command;
			TableSignature signature;
			ColumnCollection<ColumnEntry> columns;
			int count;
			IParameterValue argument;
			ColumnEntry column;
			ResultMetadata rs;

			command = copy.l();
			signature = outer.l().WI().V();
			columns = command.WL();
			for (count = 0; signature != null; signature = signature.p()) {
				count++;
				argument = GetFirstArgument(signature);
				if (argument == null) {
					throw SqlErrors.N("SqlException", "Table-valued function '{0}' requires a column reference as the first argument.", new object[0]);
				}
				column = CloneAsColumn(argument, "__ca__" + count);
				columns.Add(column);
			}
			command.fn(columns);
			rs = new ResultMetadata(command);
			return rs;
		}

		/// <summary>
		/// Re-creates the argument expression as a select column under the given alias. The type
		/// checks run in this order and the first match wins. Bare BinaryArithmetic and ColumnSpec
		/// values are wrapped in ArithmeticColumn and AliasedColumn, FunctionCall becomes a
		/// LiteralColumn, and any other type throws.
		/// </summary>
		static ColumnEntry CloneAsColumn(IParameterValue expression, String alias) {
			ColumnEntry rs;

			if (expression is ComputedColumnInfo) {
				ComputedColumnInfo computed = (ComputedColumnInfo)expression;
				rs = new ComputedColumnInfo(computed.WP(), computed.V(), alias);
			}
			else if (expression is AliasedColumn) {
				AliasedColumn aliased = (AliasedColumn)expression;
				rs = new AliasedColumn(alias, (ColumnSpec)aliased.WA());
			}
			else if (expression is AggregateFunctionCall) {
				AggregateFunctionCall aggregate = (AggregateFunctionCall)expression;
				rs = new AggregateFunctionCall(aggregate.V(), alias, aggregate.e(), true, aggregate.X(), aggregate.G());
			}
			else if (expression is FunctionCall2) {
				FunctionCall2 call = (FunctionCall2)expression;
				rs = new FunctionCall2(call.V(), alias, call.e(), call.X());
			}
			else if (expression is ArithmeticColumn) {
				ArithmeticColumn arithmetic = (ArithmeticColumn)expression;
				rs = new ArithmeticColumn(alias, (BinaryArithmetic)arithmetic.WA());
			}
			else if (expression is BinaryArithmetic) {
				BinaryArithmetic binary = (BinaryArithmetic)expression;
				rs = new ArithmeticColumn(alias, binary);
			}
			else if (expression is ColumnSpec) {
				ColumnSpec spec = (ColumnSpec)expression;
				rs = new AliasedColumn(alias, spec);
			}
			else if (expression is FunctionCall) {
				FunctionCall literal = (FunctionCall)expression;
				rs = new LiteralColumn(alias, literal);
			}
			else {
				throw Resources2.X("simplifyCrossApplyQuery", "Invalid expression type", new object[0]);
			}
			return rs;
		}

		/// <summary>
		/// Removes references to table-function columns from the source query. RewriteColumn
		/// returns null for them, and any condition whose rewritten operand comes back null is
		/// removed as well.
		/// </summary>
		sealed class ArgumentCaptureVisitor : ExpressionRewriter {
			TableSignature signature;

			/// <summary>
			/// When QF() holds, the select's signature is captured for later IsFunctionColumn
			/// checks. The select is then rebuilt from its own parts, with w and y given null.
			/// </summary>
			protected override FilterBuilder RewriteSelect(FilterBuilder select) {
				FilterBuilder rs;

				if (select.QF()) {
					this.signature = select.V();
					rs = FilterBuilder.V(select.N(), select.Q(), select.m()).G(select.D()).Q(select.F()).j(select.r()).C(select.e()).D(select.o()).w(null).y(null).G();
				}
				else {
					rs = select;
				}
				return rs;
			}

			/// <summary>
			/// When rewriting yields a new operand, a new node is built; when the operand is
			/// unchanged, the node goes on to the base rewriter.
			/// </summary>
			protected override Condition RewriteNode(Condition node) {
				IParameterValue left, lower, upper;

				if (node is BinaryExpression) {
					return this.RewriteBinary((BinaryExpression)node);
				}
				if (node is ApplyNode) {
					ApplyNode apply = (ApplyNode)node;
					left = qs(((BinaryExpression2)apply).G());
					if (left == null) {
						return null;
					}
					if (left != ((BinaryExpression2)apply).G()) {
						return new ApplyNode(left, apply.G(), apply.D(), apply.p());
					}
				}
				else if (node is BinaryExpression2) {
					BinaryExpression2 binary = (BinaryExpression2)node;
					left = qs(binary.G());
					// Without a lower bound this is a single-operand test, so only the left side
					// is checked.
					if (binary.u() == null) {
						if (left == null) {
							return null;
						}
						if (left != binary.G()) {
							return new BinaryExpression2(left, binary.p(), binary.Q(), null, binary.S());
						}
					}
					else {
						lower = qs(binary.u());
						upper = qs(binary.S());
						// A range test on an applied column is dropped whole. Both bounds are
						// checked here.
						if (left == null || lower == null || (upper == null && binary.S() != null)) {
							return null;
						}
						if (left != binary.G() || lower != binary.u() || upper != binary.S()) {
							return new BinaryExpression2(left, binary.p(), binary.Q(), lower, upper);
						}
					}
				}
				return base.RewriteNode(node);
			}

			/// <summary>
			/// Under AND, a dropped side leaves the other side standing, so "t.a = 1 AND f.x = 2"
			/// becomes "t.a = 1". Under any other operator, losing either side drops the whole
			/// node, so an OR that touches a function column is removed completely.
			/// </summary>
			private Condition RewriteBinary(BinaryExpression node) {
				IParameterValue left, right;
				Condition rs;

				left = qs(node.j());
				right = qs(node.H());
				if (!(left != null && right != null || node.k() == BinaryOperator2.And)) {
					rs = null;
				}
				else if (left == null) {
					rs = right as Condition;
				}
				else if (right == null) {
					rs = left as Condition;
				}
				else if (left != node.j() || right != node.H()) {
					rs = new BinaryExpression(left, node.k(), right);
				}
				else {
					rs = node;
				}
				return rs;
			}

			protected override ColumnEntry RewriteColumn(ColumnEntry column) {
				ColumnEntry rs;

				if (this.IsFunctionColumn(column)) {
					rs = null;
				}
				else {
					rs = column;
				}
				return rs;
			}

			/// <summary>
			/// Only ComputedColumnInfo columns can be function columns. They are tested with
			/// N(column, true) against the current signature.
			/// </summary>
			private bool IsFunctionColumn(ColumnEntry column) {
				TableSignature current;

				if (column is ComputedColumnInfo) {
					current = this.GetCurrentSignature();
					if (current != null) {
						return current.N(column, true);
					}
				}
				return false;
			}

			/// <summary>
			/// Uses the signature from AmbientContext when there is one, and otherwise falls back
			/// to the one captured in RewriteSelect.
			/// </summary>
			private TableSignature GetCurrentSignature() {
				TableSignature rs;

				rs = AmbientContext.WI().V();
				if (rs == null) {
					rs = this.signature;
				}
				return rs;
			}
		}
	}

	/// <summary>
	/// Turns one document per source row into rows. Load parses the value at ordinal, and
	/// IsFilterActive is called once per row to step through the elements under rootPath. position
	/// counts the elements from 1. counters holds a {current, count} pair for each child name that
	/// appears more than once in a WITH column, so each repeated child produces its own row.
	/// multipleRows and emitEmptyRow come from ParsePath.
	/// </summary>
	abstract class TableFunctionBase : IFilterState {
		private QueryResult source;
		private int position, ordinal;
		private TableSignature signature;
		private String rootPath;
		private bool initialized, exhausted, multipleRows, emitEmptyRow;
		private object[] counters;
		protected internal abstract String NormalizeRoot(String path);
		protected internal abstract bool[] ParsePath(String document, String path);
		protected internal abstract void OnReset(bool reset);
		protected internal abstract String ReadValue(String path);
		protected internal abstract bool PathExists(String path, int index);
		protected internal abstract int CountColumns();
		protected internal abstract String GetColumnName(int index);
		private ConnectionProperties2<String, int[]> duplicateCounts = new ConnectionProperties2<String, int[]>();
		private ColumnCollection<ColumnDefinition> columnDefinitions;

		protected internal TableFunctionBase(QueryResult source, int ordinal, TableSignature signature) {
			this.source = source;
			this.ordinal = ordinal;
			rootPath = this.NormalizeRoot(TableFunctionHelper.GetRootPath(signature));
			this.signature = signature;
			initialized = false;
			columnDefinitions = signature.V();
		}

		/// <summary>
		/// Works like an odometer over counters. A false result means the row stays on the same
		/// element with the next combination of repeated children. Example: with counters [{1,2}],
		/// the first call sets the pair to {2,2} and returns false. The next call finds 3 &gt; 2,
		/// resets the pair to 1 and carries to index 1, which is past the end. counters is then
		/// cleared, and the element advances only when multipleRows is set; otherwise the function
		/// is marked exhausted.
		/// </summary>
		private bool Advance(int index) {
			bool rs;
			int[] counter;
			int limit, current;

			if (this.counters == null) {
				position++;
				rs = true;
			}
			else if (index >= this.counters.Length) {
				this.counters = null;
				if (!multipleRows) {
					exhausted = true;
					rs = false;
				}
				else {
					position++;
					rs = true;
				}
			}
			else {
				counter = (int[])this.counters[index];
				limit = counter[1];
				current = counter[0];
				current++;
				if (current <= limit) {
					counter[0] = current;
					rs = false;
				}
				else {
					counter[0] = 1;
					rs = this.Advance(index + 1);
				}
			}
			return rs;
		}

		/// <summary>
		/// A negative ordinal means there is no document, so loading fails. When StringUtil2.Ak
		/// accepts the document, no parse happens and a single empty row is allowed.
		/// </summary>
		private bool Load() {
			String document;
			bool[] flags;
			bool rs;

			if (ordinal < 0) {
				rs = false;
			}
			else {
				this.position = 0;
				initialized = true;
				document = (String)source.MO(ordinal);
				if (StringUtil2.Ak(document)) {
					emitEmptyRow = true;
					rs = true;
				}
				else {
					flags = this.ParsePath(document, rootPath);
					multipleRows = flags[0];
					emitEmptyRow = flags[1];
					rs = true;
				}
			}
			return rs;
		}

		/// <summary>
		/// Counts, for the current element, how many children share each lowercased name. Only
		/// names that match a WITH column definition are counted. Each pair starts at {1, 0} and is
		/// incremented, so a child seen twice ends at {1, 2}. The pairs are then copied into
		/// counters in the order the map enumerates them.
		/// </summary>
		private void CountDuplicates() {
			int count, i, l;
			bool found;
			String name;
			ColumnDefinition definition;
			int[] counter;
			ColumnEnumerator<ColumnDefinition> n;

			duplicateCounts.Clear();
			count = this.GetChildCount();
			for (i = 0; i < count; i++) {
				name = this.GetChildName(i).ToLower();
				if (name != null) {
					name = name.ToLower();
				}
				found = false;
				n = columnDefinitions.N();
				try {
					while (n.MoveNext()) {
						definition = n.Current;
						if (StringUtil2.gM(definition.J, name)) {
							found = true;
							break;
						}
					}
				}
				finally {
					if (n != null) {
						((IDisposable)n).Dispose();
					}
				}
				if (!found) {
					continue;
				}
				if (!duplicateCounts.ContainsKey(name)) {
					counter = new int[2] { 1, 0 };
				}
				else {
					counter = duplicateCounts.t(name);
				}
				counter[1]++;
				duplicateCounts.w(name, counter);
			}
			this.counters = new object[duplicateCounts.j()];
			l = 0;
			System.Collections.IEnumerator keys = duplicateCounts.H().GetEnumerator();
			try {
				while (keys.MoveNext()) {
					name = (String)keys.Current;
					counter = duplicateCounts.t(name);
					this.counters[l] = counter;
					l++;
				}
			}
			finally {
				IDisposable disposable = keys as IDisposable;
				if (disposable != null) {
					disposable.Dispose();
				}
			}
		}

		/// <summary>
		/// For example, path "item", index 2 and indexed true give "item[2]".
		/// </summary>
		protected internal String FormatPath(String path, int index, bool indexed) {
			String rs;

			if (!indexed) {
				rs = path;
			}
			else {
				rs = path + "[" + index + "]";
			}
			return rs;
		}

		/// <summary>
		/// When Advance returns false, the row is valid only if the function has not been
		/// exhausted. When the new position has no element, one empty row may be emitted once, if
		/// emitEmptyRow is set; otherwise the rows end. Any exception also ends the rows.
		/// </summary>
		private bool NextRow() {
			bool rs;

			if (!this.Advance(0)) {
				rs = !exhausted;
			}
			else {
				try {
					if (!this.IsPositionValid()) {
						if (!emitEmptyRow) {
							rs = false;
						}
						else {
							emitEmptyRow = false;
							rs = true;
						}
					}
					else {
						this.CountDuplicates();
						rs = true;
					}
				}
				catch (Exception) {
					rs = false;
				}
			}
			return rs;
		}

		private int GetChildCount() {
			int rs;

			rs = this.CountColumns();
			return rs;
		}

		private String GetChildName(int index) {
			String rs;

			rs = this.GetColumnName(index);
			return rs;
		}

		private String ReadChild(String path) {
			String rs;

			rs = this.ReadValue(path);
			return rs;
		}

		private bool IsPositionValid() {
			bool rs;

			rs = this.PathExists(rootPath, position);
			return rs;
		}

		/// <summary>
		/// A name whose count is above 1 is read as the lowercased name indexed by its current
		/// counter, such as "item[1]". Any other name is read as given. Failures return null.
		/// IsPositionValid is called last and its result is unused, so the call matters only for
		/// what PathExists does to the parser's state.
		/// </summary>
		protected internal virtual String ResolveColumnName(String name) {
			String rs;
			String path;
			int[] counter;

			try {
				path = name;
				if (name != null) {
					name = name.ToLower();
				}
				if (duplicateCounts.ContainsKey(name)) {
					counter = duplicateCounts.t(name);
					if (counter[1] > 1) {
						path = this.FormatPath(name, counter[0], true);
					}
				}
				rs = this.ReadChild(path);
			}
			catch (Exception) {
				rs = null;
			}
			finally {
				this.IsPositionValid();
			}
			return rs;
		}

		/// <summary>
		/// A reset forces Load to run again on the next IsFilterActive and clears the duplicate
		/// state. Either way, the position returns to 0 and exhaustion is cleared.
		/// </summary>
		public void SetFilterFlag(bool reset) {
			if (reset) {
				initialized = false;
				duplicateCounts.Clear();
				this.counters = null;
			}
			exhausted = false;
			this.position = 0;
			this.OnReset(reset);
		}

		public bool IsFilterActive() {
			bool rs;

			if (exhausted) {
				rs = false;
			}
			else if (!initialized && !this.Load()) {
				rs = false;
			}
			else {
				rs = this.NextRow();
			}
			return rs;
		}

		/// <summary>
		/// Always false.
		/// </summary>
		public bool IsFilterMatched() {
			bool rs = false;
			return rs;
		}

		public String GetFilterValue(String name) {
			String rs;

			rs = this.ResolveColumnName(name);
			return rs;
		}

		public ColumnDefinition GetFilterNode(ColumnEntry column) {
			ColumnDefinition rs;

			rs = signature.r(column);
			return rs;
		}

		public bool MatchFilter(TableSignature other) {
			bool rs;

			rs = signature == other;
			return rs;
		}
	}

	/// <summary>
	/// JSON implementation. When no root is given, the root defaults to "$".
	/// </summary>
	sealed class JsonTableFunction : TableFunctionBase {
		private JsonReader reader;
		private bool isArray;

		public JsonTableFunction(QueryResult source, int ordinal, TableSignature signature) : base(source, ordinal, signature) {
		}

		private String StripQuotes(String value) {
			String rs;

			if (value == null || value.Length == 0) {
				rs = value;
			}
			else {
				rs = StringSlicer.G(value, 1, value.Length - 1);
			}
			return rs;
		}

		protected internal override String NormalizeRoot(String path) {
			String rs;

			rs = StringUtil2.Ak(path) ? "$" : path;
			return rs;
		}

		protected internal override void OnReset(bool reset) {
			if (reset) {
				reader = null;
			}
		}

		/// <summary>
		/// position starts at 1, so index - 1 gives zero-based array paths: position 1 becomes
		/// "$[0]". The index is added only when the root is an array.
		/// </summary>
		protected internal override bool PathExists(String path, int index) {
			bool rs;

			rs = reader != null && reader.u(base.FormatPath(path, index - 1, isArray));
			return rs;
		}

		protected internal override String ResolveColumnName(String name) {
			String rs;

			rs = reader == null ? null : base.ResolveColumnName(name);
			return rs;
		}

		/// <summary>
		/// A missing path gives null. The exception is "##value" on an element with no children,
		/// which is read anyway. Values with type code 2 lose their first and last characters
		/// through StripQuotes, codes 3 and 4 are returned unchanged, and any other code gives
		/// null.
		/// </summary>
		protected internal override String ReadValue(String path) {
			String rs, value;

			if (!reader.u(path) && (reader.U() > 0 || !StringUtil2.gM("##value", path))) {
				rs = null;
			}
			else {
				value = null;
				switch (reader.T()) {
					case 2:
						value = this.StripQuotes(reader.E());
						break;
					case 3:
					case 4:
						value = reader.E();
						break;
				}
				rs = value;
			}
			return rs;
		}

		protected internal override int CountColumns() {
			int rs;

			rs = reader.U();
			return rs;
		}

		protected internal override String GetColumnName(int index) {
			String rs;

			rs = reader.Q(index);
			return rs;
		}

		/// <summary>
		/// The result is {multipleRows, emitEmptyRow}. Rows repeat when the root has type code 1,
		/// and an empty row is allowed when U() is 0.
		/// </summary>
		protected internal override bool[] ParsePath(String document, String path) {
			bool[] rs;

			reader = new JsonReader();
			reader.D(true);
			reader.i(document);
			reader.h();
			reader.C(path);
			isArray = reader.T() == 1;
			rs = new bool[2] { isArray, reader.U() == 0 };
			return rs;
		}
	}

	sealed class XmlTableFunction : TableFunctionBase {
		private int flags;
		private XmlCursor cursor;

		public XmlTableFunction(QueryResult source, int ordinal, TableSignature signature) : base(source, ordinal, signature) {
			flags = TableFunctionHelper.GetFlags(signature);
		}

		/// <summary>
		/// Flags 0 and 1 read attributes, and flags 0 and 2 read elements. Any other value reads
		/// neither, so every column resolves to null.
		/// </summary>
		private bool ReadsAttributes() {
			return flags == 1 || flags == 0;
		}

		private bool ReadsElements() {
			return flags == 2 || flags == 0;
		}

		private String FindAttribute(String name) {
			int i;
			String rs = null;

			for (i = 0; i < cursor.Q(); i++) {
				if (StringUtil2.gV(name, cursor.Q(i))) {
					rs = cursor.G(i);
					break;
				}
			}
			return rs;
		}

		protected internal override String NormalizeRoot(String path) {
			String rs;

			rs = StringUtil2.Ak(path) ? "/*/*" : path;
			return rs;
		}

		protected internal override void OnReset(bool reset) {
			if (reset) {
				cursor = null;
			}
		}

		protected internal override bool PathExists(String path, int index) {
			bool rs;

			rs = cursor != null && cursor.u(base.FormatPath(path, index, true));
			return rs;
		}

		protected internal override String ReadValue(String path) {
			String rs;

			rs = cursor.u(path) ? cursor.F() : null;
			return rs;
		}

		protected internal override int CountColumns() {
			int rs;

			rs = cursor.y();
			return rs;
		}

		protected internal override String GetColumnName(int index) {
			String rs;

			rs = cursor.H(index);
			return rs;
		}

		/// <summary>
		/// A root ending in "]" picks one element, so only one row is produced. XML never emits an
		/// empty row.
		/// </summary>
		protected internal override bool[] ParsePath(String document, String path) {
			bool[] rs;

			cursor = new XmlCursor();
			cursor.V(true);
			cursor.e(document);
			cursor.N();
			rs = new bool[2] { !path.Trim().EndsWith("]"), false };
			return rs;
		}

		/// <summary>
		/// The attribute is tried first. Child elements are consulted only when StringUtil2.Ak
		/// accepts the attribute result and elements are enabled.
		/// </summary>
		protected internal override String ResolveColumnName(String name) {
			String rs, value;

			if (cursor == null) {
				rs = null;
			}
			else {
				value = null;
				if (this.ReadsAttributes()) {
					value = this.FindAttribute(name);
				}
				if (StringUtil2.Ak(value) && this.ReadsElements()) {
					value = base.ResolveColumnName(name);
				}
				rs = value;
			}
			return rs;
		}
	}

	/// <summary>
	/// Parses the whole CSV text into a CsvRowBuffer on the first IsFilterActive. Rows are then
	/// stepped with MoveNext and MovePrevious, unlike the path-based functions.
	/// </summary>
	sealed class CsvTableFunction : IFilterState {
		private QueryResult source;
		private TableSignature signature;
		private bool loaded;
		private int ordinal;
		private CsvTableFunction.CsvRowBuffer rows;

		public CsvTableFunction(QueryResult source, int ordinal, TableSignature signature) {
			this.source = source;
			this.ordinal = ordinal;
			this.signature = signature;
		}

		/// <summary>
		/// A reset makes the next IsFilterActive parse the text again. The buffer's position is
		/// rewound whether or not a reset is requested.
		/// </summary>
		public void SetFilterFlag(bool reset) {
			if (reset) {
				loaded = false;
			}
			if (rows != null) {
				rows.ResetPosition();
			}
		}

		public bool IsFilterMatched() {
			bool rs;

			if (rows != null) {
				rs = rows.MovePrevious();
			}
			else {
				rs = false;
			}
			return rs;
		}

		public bool IsFilterActive() {
			bool rs;

			if (!loaded) {
				this.Load();
			}
			if (rows != null) {
				rs = rows.MoveNext();
			}
			else {
				rs = false;
			}
			return rs;
		}

		public String GetFilterValue(String name) {
			String rs;

			if (rows == null) {
				rs = null;
			}
			else {
				rs = rows.GetValueByName(name);
			}
			return rs;
		}

		public ColumnDefinition GetFilterNode(ColumnEntry column) {
			ColumnDefinition rs;

			rs = signature.r(column);
			return rs;
		}

		public bool MatchFilter(TableSignature other) {
			bool rs;

			rs = signature == other;
			return rs;
		}

		/// <summary>
		/// The second function argument serves as the delimiter. The default is a comma when
		/// StringUtil2.Ak accepts the argument.
		/// </summary>
		private String GetDelimiter() {
			String delimiter = TableFunctionHelper.GetRootPath(signature);
			String rs;

			if (StringUtil2.Ak(delimiter)) {
				rs = ",";
			}
			else {
				rs = delimiter;
			}
			return rs;
		}

		/// <summary>
		/// loaded is set before parsing, so a failed parse is not retried. When StringUtil2.Ak
		/// accepts the text, the buffer stays empty and there are no rows.
		/// </summary>
		private void Load() {
			loaded = true;
			String text = (String)source.MO(this.ordinal);
			rows = new CsvTableFunction.CsvRowBuffer();
			if (!StringUtil2.Ak(text)) {
				DelimitedParser parser = new DelimitedParser(rows, this.GetDelimiter(), true);
				parser.r(text);
				parser.YO();
			}
		}

		/// <summary>
		/// Cells written before the first Flush are header names, each stored under its
		/// StringUtil2.Mo name. Later cells build data rows, one row per Flush.
		/// </summary>
		sealed class CsvRowBuffer : IOutputSink {
			private bool headerDone;
			private ParameterSet columnIndexes;
			private StringList2<StringList2<String>> rows;
			private StringList2<String> currentRow;
			private int position;

			public CsvRowBuffer() {
				headerDone = false;
				columnIndexes = new ParameterSet();
				rows = new StringList2<StringList2<String>>();
				position = -1;
			}

			public int GetRowCount() {
				return this.rows.G();
			}

			public bool MoveNext() {
				position++;
				return position < this.GetRowCount();
			}

			public bool MovePrevious() {
				position--;
				return position >= 0;
			}

			public void ResetPosition() {
				position = -1;
			}

			/// <summary>
			/// position starts at -1 and is checked against the row count. Column indexes past the
			/// end of a short row give null rather than throwing.
			/// </summary>
			public String GetValueByName(String name) {
				StringList2<String> row;
				int index;
				String rs = null;

				if (position >= 0 && position < this.GetRowCount()) {
					row = this.rows.C(position);
					name = StringUtil2.Mo(name);
					if (columnIndexes.ContainsKey(name)) {
						index = (int)columnIndexes.V(name);
						if (index >= 0 && index < row.G()) {
							rs = row.C(index);
						}
					}
				}
				return rs;
			}

			public void WriteLine(String value) {
				if (!headerDone) {
					columnIndexes.V(StringUtil2.Mo(value), columnIndexes.V());
				}
				else {
					if (currentRow == null) {
						currentRow = new StringList2<String>();
					}
					currentRow.Add(value);
				}
			}

			/// <summary>
			/// The first Flush ends the header. An empty row is discarded.
			/// </summary>
			public void Flush() {
				headerDone = true;
				if (currentRow != null && currentRow.G() > 0) {
					this.rows.Add(currentRow);
				}
				currentRow = null;
			}
		}
	}

	/// <summary>
	/// Reads the bound source column's value for the requested row. Its output record takes the
	/// bound column and the output position.
	/// </summary>
	sealed class SourceColumnBinding : IContextReader {
		private ColumnInfo column;
		private int position;

		public SourceColumnBinding(ColumnInfo column, int position) {
			this.column = column;
			this.position = position;
		}

		public bool IsContextEmpty() {
			return true;
		}

		public object GetContextValue(QueryResult source, int row) {
			object rs;

			rs = source.Jn(column.e(), row);
			return rs;
		}

		public String GetContextName(QueryResult source) {
			String rs;

			rs = null;
			return rs;
		}

		public ColumnInfo GetContextRecord() {
			ColumnInfo rs;

			rs = new ColumnInfo(position, column);
			return rs;
		}
	}

	/// <summary>
	/// Used for select columns that match neither a source column nor a function. The value is
	/// always null, and the record describes the column under its own names.
	/// </summary>
	sealed class NullColumnBinding : IContextReader {
		private ColumnEntry column;

		public NullColumnBinding(ColumnEntry column) {
			this.column = column;
		}

		public bool IsContextEmpty() {
			return true;
		}

		public object GetContextValue(QueryResult source, int row) {
			object rs;

			rs = null;
			return rs;
		}

		public String GetContextName(QueryResult source) {
			String rs;

			rs = null;
			return rs;
		}

		public ColumnInfo GetContextRecord() {
			ColumnInfo rs;

			rs = new global::ColumnDefinition(-1, "", "", "", "", column.V(), column.e(), 16, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null);
			return rs;
		}
	}

	/// <summary>
	/// GetContextValue always returns null. The value comes from GetContextName, which asks the
	/// function for the WITH column's name (definition.J).
	/// </summary>
	sealed class ComputedColumnBinding : IContextReader {
		private IFilterState function;
		private ColumnDefinition definition;
		private String columnName;
		private int position;

		public ComputedColumnBinding(int position, IFilterState function, ColumnDefinition definition, String columnName) {
			this.position = position;
			this.function = function;
			this.definition = definition;
			this.columnName = columnName;
		}

		public bool IsContextEmpty() {
			return false;
		}

		public object GetContextValue(QueryResult source, int row) {
			object rs;

			rs = null;
			return rs;
		}

		public String GetContextName(QueryResult source) {
			String rs;

			rs = function.GetFilterValue(definition.J);
			return rs;
		}

		/// <summary>
		/// The column type comes from the WITH definition's k(), and TypeHelper.j supplies the
		/// three size fields used in the record.
		/// </summary>
		public ColumnInfo GetContextRecord() {
			ColumnInfo rs;
			int type = ExtensionColumnFactory.Kq(definition.k());
			int[] size = TypeHelper.j(type, definition.G, null);

			rs = new global::ColumnDefinition(position, "", "", "", "", definition.J, definition.J, ExtensionColumnFactory.Kq(definition.k()), 0, size[0], size[1], size[2], false, false, false, true, true, false, false, null, null, null);
			return rs;
		}
	}

	/// <summary>
	/// Forwards each member to the wrapped result. When no inner result is set, the defaults are
	/// false, null, 0 or -1, and Close and ApplyOptions do nothing.
	/// </summary>
	abstract class ForwardingRowSource : QueryResult {
		protected QueryResult inner;

		protected ForwardingRowSource(QueryResult inner) {
			this.inner = inner;
		}

		protected ForwardingRowSource() {
		}

		public QueryResult GetInner() {
			return inner;
		}

		public virtual int GetKeyOrdinal() {
			return -1;
		}

		public virtual bool IsOpen() {
			bool rs;

			if (inner != null) {
				rs = inner.qT();
			}
			else {
				rs = false;
			}
			return rs;
		}

		public virtual bool HasPendingRows() {
			bool rs;

			if (inner != null) {
				rs = inner.qn();
			}
			else {
				rs = false;
			}
			return rs;
		}

		public virtual bool IsNullAt(int index) {
			bool rs;

			if (inner != null) {
				rs = inner.qZ(index);
			}
			else {
				rs = false;
			}
			return rs;
		}

		public virtual void Close() {
			if (inner != null) {
				inner.qE();
			}
		}

		public virtual ColumnInfo[] GetColumns() {
			ColumnInfo[] rs;

			if (inner != null) {
				rs = inner.qc();
			}
			else {
				rs = null;
			}
			return rs;
		}

		public virtual object GetValue(int index) {
			object rs;

			if (inner != null) {
				rs = inner.MO(index);
			}
			else {
				rs = null;
			}
			return rs;
		}

		public virtual object GetValueAt(int index, int row) {
			object rs;

			if (inner != null) {
				rs = inner.Jn(index, row);
			}
			else {
				rs = null;
			}
			return rs;
		}

		public virtual int GetFieldCount() {
			int rs;

			if (inner != null) {
				rs = inner.qh();
			}
			else {
				rs = 0;
			}
			return rs;
		}

		public virtual int GetPosition() {
			int rs;

			if (inner != null) {
				rs = inner.qR();
			}
			else {
				rs = -1;
			}
			return rs;
		}

		public virtual void ApplyOptions(IPathWriter writer) {
			if (inner != null) {
				inner.MY(writer);
			}
		}
	}
}
