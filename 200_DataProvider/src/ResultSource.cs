/*
 * Turns a parsed statement into a request URL plus filter state. Callers set the context, request
 * and CommandKind, then Dispatch routes by kind: Select walks columns, filter, select, join and
 * sort, and Table only loads fields. Update processes the filter and then loads fields, while
 * Delete processes the filter only. Each path ends in GenerateUrl, which a subclass must override.
 * Accepted filters are stored in Fields under lower-cased field names. Every rejected node is
 * appended to Errors, where SafeVisitor reads them back.
 */
using System;
using System.Data;

namespace DataProvider {
	internal class ResultSource {
		protected internal ColumnInfoCollection DataContext;
		protected internal ColumnSchemaRow Request;
		protected internal CommandKind State;
		protected internal ColumnKey Binder;
		protected internal string    SourceName = null;
		protected internal string    Url;
		protected internal string    ResourcePath;
		protected internal int       PageSize;
		protected internal ConnectionProperties<string, FilterCondition> Fields = new ConnectionProperties<string, FilterCondition>();
		protected internal bool      IsComplete = false;
		private            bool      includeAllColumns = false;
		protected internal RecordList2<UnsupportedFilterNode> Errors = new RecordList2<UnsupportedFilterNode>();
		/// <summary>
		/// Cleared before each filter pass. A false result from Add marks a second condition on an
		/// already-filtered column, which RegisterFilter then refuses.
		/// </summary>
		private readonly System.Collections.Generic.HashSet<string> filteredNames = new System.Collections.Generic.HashSet<string>();

		public ResultSource() {
		}

		public virtual void Dispatch() {
			if(State == CommandKind.Select) {
				ProcessRequest(Request);
			}
			else if(State == CommandKind.Table) {
				PrepareUrl();
			}
			else if(State == CommandKind.Update) {
				PrepareWithFields();
			}
			else if(State == CommandKind.Delete) {
				PrepareMetadata();
			}
		}

		public virtual void PrepareMetadata() {
			if(Request.Gy() != null) {
				filteredNames.Clear();
				ProcessFilter((Expression)(Request.Gy()), new RecordList2<FilterCondition>(), false);
			}
			
			Url = GenerateUrl();
		}
		
		public virtual void PrepareWithFields() {
			if(Request.Gy() != null) {
				filteredNames.Clear();
				ProcessFilter((Expression)(Request.Gy()), new RecordList2<FilterCondition>(), false);
			} 
			
			this.LoadFields();
			Url = GenerateUrl();
		}

		public virtual void PrepareUrl() {
			this.LoadFields();
			Url = GenerateUrl();
		}

		public virtual void LoadFields() {
			LoadRows(Fields);
		}
		
		/// <summary>
		/// Only columns whose parameter metadata yields a Title become conditions, or every column
		/// when includeAllColumns is set. Columns without GL are skipped as constants, and
		/// conditions are keyed by lower-cased name.
		/// </summary>
		public virtual void LoadRows(ConnectionProperties<string, FilterCondition> target) {
			// SELECT * FROM C;
			foreach(SqlNode column in Request.Ga()) {
				ExecutionState ws = new ExecutionState();

				// get this COLUMN
				if(column.GL() == null)	{	//this is a constant
					continue;
				}
				ConnectionHelper.ApplyParameterMetadata(column.GL(), ws);
				if((ws.Title != null) || includeAllColumns) {
					FilterCondition ffc = new FilterCondition();
					ConnectionSettings5 fv = DataContext.GetRowByName(column.q());
					ffc.SetName(fv.GetPassword());
					ffc.SetField(fv);
					ffc.SetDisplayValue(ws.Title);
					FormatDate(ffc);
					target.I(ffc.GetName().ToLower(), ffc);
				}
			}
		}

		/// <summary>
		/// Values on fields whose GetPort returns 5 or 6 are reparsed and rewritten in the
		/// yyyy-MM-dd'T'HH:mm:ssZ pattern; all other values are stored back unchanged.
		/// </summary>
		public virtual void FormatDate(FilterCondition condition) {
			string cur = condition.GetDisplayValue();
			int t = condition.GetField().GetPort();
			if(!StringUtil.vO(cur) && (t == 5 || t == 6)) {
				cur = DateTimeParser.j(cur, false, true).eJ("yyyy-MM-dd'T'HH:mm:ssZ");
			}
			
			condition.SetDisplayValue(cur);
		}
		
		public virtual void ProcessRequest(ColumnSchemaRow dko) {
			// SELECT COLUMN FROM C WHERE <expr>	
			// Columns
			this.ProcessRows(dko.Ga());
			if(dko.Gy() != null) { 
				filteredNames.Clear();
				ProcessFilter((Expression)(dko.Gy()), new RecordList2<FilterCondition>(), false);
			} 
			if(((SelectStatement)dko).E() != null){
				VisitSelect(((SelectStatement)dko).E());
			}
			if(((SelectStatement)dko).W() != null){
				VisitJoin(((SelectStatement)dko).W());
			}
			if(((SelectStatement)dko).tu() != null){
				foreach(AliasedExpression order in ((SelectStatement)dko).tu()) {
					VisitSort(order);
				}
			}
			Url = GenerateUrl();

		}
		
		public virtual string GenerateUrl() {
			throw new DetailedException("Generic Core", "You must override this method.");
		}
			
		public virtual void ProcessRows(ItemList2<SqlNode> rows) {
			foreach(SqlNode row in rows) {
				IncludeRow(row);
			}
		}

		public virtual bool IncludeRow(SqlNode row) {
			bool included = true;

			return included;
		}

		/// <summary>
		/// Only AND trees are walked. Both sides get the same negation flag, and the result is true
		/// only when both succeed: a=1 AND b=2 is supported only if both leaves register. Any other
		/// operator, an OR for instance, is recorded as an error and yields false. A wrapper
		/// predicate sets negated to true, which RegisterFilter then refuses. This base method
		/// never reads the conditions list, so SafeVisitor's null is accepted.
		/// </summary>
		public virtual bool ProcessFilter(Expression expression, RecordList2<FilterCondition> conditions, bool negated) {
			bool result = false;
			if(expression is BinaryPredicate) {

				BinaryPredicate binary = (BinaryPredicate)(expression);
				CompareOperator op = binary.GetOperator();
				RecordList2<FilterCondition> leftConditions = new RecordList2<FilterCondition>();
				bool leftResult = false;
				bool rightResult = false;
				
				if(op == CompareOperator.And) {
					leftResult = ProcessFilter(binary.GetLeft(), leftConditions, negated);
					rightResult = ProcessFilter(binary.GetRight(), conditions, negated);
				}
				else {
					RecordError(binary);
				}
				
				result = rightResult && leftResult;
			}
			else if(expression is PredicateWrapper2) {
				result = ProcessFilter(((PredicateWrapper2)(expression)).d(), conditions, true);
			}
			else {

				// Anything else is cast to ComparePredicate. A function call on the left is
				// accepted only for CONTAINS, matched after ToUpper. Match comparisons go to
				// ProcessCondition, which returns false unless overridden.
				ComparePredicate comExpr = (ComparePredicate)expression;
				if(comExpr.r() is FunctionCall) {
					String functionName = comExpr.B().ToUpper();
					if(functionName.Equals("CONTAINS")) {
						result = ProcessContains(comExpr);
					}
					else {
						result = RejectFilter(comExpr);
					}
				}
				else {
					ComparisonKind kind = comExpr.d();
					ExecutionState column = new ExecutionState();
					ExecutionState value = new ExecutionState();
					if(kind == ComparisonKind.Match) {
						result = this.ProcessCondition(comExpr, column, value, DataContext,
							kind, "other:internalname", comExpr.A());
					}
					else if(ConnectionHelper.ApplyConditionMetadata(comExpr, column, value, DataContext,
kind, "other:internalname")) {
						result = ApplyFilter(kind, column, value, negated, expression);
					} else {
						Errors.Add(new UnsupportedFilterNode(expression, ArgumentKind.Unsupported));
						result = false;
					}
				}
			}

			return result;
		}

		public virtual void RecordError(BinaryPredicate predicate) {
			// rejects or
			Errors.Add(new UnsupportedFilterNode(predicate, ArgumentKind.Unsupported));
		}

		public virtual bool ProcessCondition(ComparePredicate predicate, ExecutionState column, ExecutionState value,
ColumnInfoCollection columns, ComparisonKind kind, string nameKey, string argument) {
			return false;
		}

		public virtual bool RegisterFilter(ComparisonKind kind, ExecutionState column, ExecutionState value, bool negated) {
			bool registered = true;
			// A filter is refused when negated, when the field's other:filterable option fails
			// StringUtil.tX, or when ContainsOperator rejects the kind for
			// other:supportedoperators. It is also refused when the column was already filtered in
			// this pass. The set check runs last, so a column is marked filtered only after
			// passing the others.
			if(negated || !StringUtil.tX(column.Binding.ResolveName("other:filterable"), false) ||
					!ConnectionHelper.ContainsOperator(column.Binding.ResolveName("other:supportedoperators"), kind) ||
					!filteredNames.Add(column.Binding.GetPassword().ToLower())) {
				registered = false;
			}
			else {
				Fields.I(column.Binding.GetPassword().ToLower(), new FilterCondition(column.Title, value.Title,
kind, column.Binding));
			}
			return registered;
		}

		public virtual bool ApplyFilter(ComparisonKind kind, ExecutionState column, ExecutionState value, bool negated, Expression expression) {
			bool retval = RegisterFilter(kind, column, value, negated);
			if(!retval) {
				Errors.Add(new UnsupportedFilterNode(expression, ArgumentKind.Unsupported));
			}
			return retval;
		}

		public virtual bool RejectFilter(ComparePredicate predicate) {
			// People can override this method
			Errors.Add(new UnsupportedFilterNode(predicate, ArgumentKind.Unsupported));
			return false;
		}

		public virtual bool ProcessContains(ComparePredicate predicate) {
			ExecutionState name = new ExecutionState();
			ExecutionState value = new ExecutionState();
			ItemList2<Expression> operands = ((FunctionCall)predicate.r()).GP();		
			// checking out name evalution
			ConnectionHelper.ApplyColumnMetadata((ColumnExpression)operands.GetAt(0), name, DataContext,
"other:filtername");
			// checking out value evalution
			ConnectionHelper.ApplyParameterMetadata((ValueExpression)operands.GetAt(1), value);	
			
			// The right-hand literal goes through StringUtil.tX with true as the fallback
			// argument. When that returns false, the Like filter is applied as negated and so is
			// refused.
			bool option = StringUtil.tX((string)((ValueExpression)predicate.C()).GetRawValueObject(), true);
			bool result = ApplyFilter(ComparisonKind.Like, name, value, !option, predicate);
			return result;
		}

		public virtual bool VisitSort(AliasedExpression order) {
			bool retval = true;
			
			return retval;

		}

		public virtual bool VisitSelect(Expression expression) {
			return true;
		}

		public virtual bool VisitJoin(Expression expression) {
			bool retval = true;

			return retval;
		}
		#region Property
			public void SetRequest(ColumnSchemaRow request) {
				Request = request;
			}
			
			public void SetContext(ColumnInfoCollection context) {
				DataContext = context;
			}
			
			public virtual void SetBinder(ColumnKey binder) {
				this.Binder = binder;
			}

			public void SetSourceName(string sName) {
				SourceName = sName;
			}

			public void SetState(CommandKind state) {
				State = state;
			}

			public virtual void SetResourcePath(string path) {
				ResourcePath = path;
			}

			public virtual void SetPageSize(int size) {
				PageSize = size;
			}
		
		#endregion
		
		#region Accessor
		public ConnectionProperties<string, FilterCondition> GetFields() {
			return Fields;
		}

		public RecordList2<UnsupportedFilterNode> GetErrors() {
			return Errors;
		}

		/// <summary>
		/// Pairs are joined by "&amp;" with no trailing separator, and each display value passes
		/// through StringUtil.vH. Two conditions a and b give "?a=&lt;v1&gt;&amp;b=&lt;v2&gt;"; an
		/// empty list gets no "?".
		/// </summary>
		public virtual string BuildQueryString(RecordList2<FilterCondition> conditions) {
			SqlBuilder query = new SqlBuilder();

			int count = conditions.Length();
			if(count > 0) {
				query.NM("?");
			}
			for(int index = 0; index < count; index++) {
				string pair = conditions.GetAt(index).GetName() + "=" + StringUtil.vH(conditions.GetAt(index).GetDisplayValue());

				query.NM((index == count - 1) ? pair : pair + "&");
			}

			string result = query.ToString();
			return result;
		}
		
		#endregion
	}
}
