/*
 * Holds per-query helpers for building SQL filters: process-wide value converters and log
 * settings, select-item deduplication, function-call nodes, three-valued filter conditions and
 * grouping of query expressions by kind. Initialize fills the static converters once, and
 * GetConfig returns null until it has run; LoadLogSettings decides whether Log writes anything. A
 * CompositeExpression binds its children, asks its ColumnTypeResolver for a type code, and later
 * evaluates children into an object array that the resolver's function turns into a value.
 * SqlCondition2 values are merged with Combine and Negate, and equal by state only.
 * ExpressionGroups buckets expressions through Load, Collect and Classify, and GetItems returns
 * one bucket.
 */
using System;
using System.Collections.Generic;

namespace DataProvider {
	internal class QueryContext : ColumnList {
		/// <summary>
		/// Only SetItems assigns this, so SetItems must run before Deduplicate, which enumerates
		/// it.
		/// </summary>
		private ItemList<IColumnPredicate> items;
		private ExpressionGroups groups;
		private QueryParameters parameters;
		/// <summary>
		/// A null value means logging is off; LoadLogSettings sets it only when verbosity reaches
		/// minLogVerbosity.
		/// </summary>
		private static string logFile;
		/// <summary>
		/// Threshold compared with &gt;=: a verbosity of 5 or 6 with a log file enables logging,
		/// while 4 leaves logFile null.
		/// </summary>
		private static int minLogVerbosity = 5;
		/// <summary>
		/// Both converters are static and shared by every context; they stay null until Initialize
		/// runs.
		/// </summary>
		private static ValueConverter serverConverter;
		private static ValueConverter columnConverter;

		public static ValueConverter GetConfig(bool server)
		{
			if (server)
				return serverConverter;
			return columnConverter;
		}

		/// <summary>
		/// Instantiates the date and timestamp formatting objects.
		/// </summary>
		public static void Initialize(IDataSource source)
		{
			// Only the first call that leaves serverConverter non-null takes effect; later calls
			// ignore their source.
			if (serverConverter != null)
				return;
			// A Mongo connection supplies both converters itself; the settings below are not read
			// for it.
			if (source is MongoConnection) { // take the converters of the connection
				serverConverter = ((MongoConnection)source).GetServerCulture();
				columnConverter = ((MongoConnection)source).GetColumnCulture();
			} else { // otherwise, build them from the settings
				System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;

				// copy the current culture
				System.Globalization.CultureInfo columnCulture = culture;

				serverConverter = ValueConverter.Prototype.Clone();
				serverConverter.SetGrouping(false);
				columnConverter = ValueConverter.Prototype.Clone();
				columnConverter.SetGrouping(false);

				// set culture
				serverConverter.SetCulture(culture);
				// Each flag defaults to false when the setting cannot be read, through
				// GetBoolSetting.
				serverConverter.SetReplaceInvalidDates(GetBoolSetting(source, "replaceinvaliddateswithnull"));
				serverConverter.SetConvertToGmt(GetBoolSetting(source, "convertdatetimetogmt"));
				columnConverter.SetCulture(columnCulture);
				columnConverter.SetReplaceInvalidDates(GetBoolSetting(source, "replaceinvaliddateswithnull"));
				columnConverter.SetConvertToGmt(GetBoolSetting(source, "convertdatetimetogmt"));
			}
		}

		/// <summary>
		/// Initializes the logging facility.
		/// </summary>
		public static void LoadLogSettings(IDataSource source)
		{
			int verbosity;
			try {
				// A missing or non-numeric setting ends in verbosity 0, since every exception from
				// GetSetting or int.Parse is caught here, including the one int.Parse throws on
				// null.
				String value = source.GetSetting("verbosity");
				verbosity = int.Parse(value);
			}
			catch (Exception) {
				verbosity = 0;
			}
			string file = source.GetSetting("logfile");
			// An empty log file name counts as none, so logging stays off whatever the verbosity.
			file = (String.IsNullOrEmpty(file)) ? null : file;
			logFile = verbosity >= minLogVerbosity ? file : null;
		}

		public static bool IsLoggingEnabled()
		{
			return logFile != null;
		}

		/// <summary>
		/// Logs messages at verbosity level passed as a parameter.
		/// </summary>
		public static void Log(string message, int level)
		{
			// Log is a no-op until LoadLogSettings has enabled a file.
			if (!IsLoggingEnabled())
				return;
			LogFileWriter.ForFile(logFile).Write(level, message);
		}

		public static void LogInformation(string message)
		{
			// Information messages use level 6.
			Log(message, 6);
		}

		/// <summary>
		/// Only DataAccessException is caught and mapped to false; other exceptions from GetSetting
		/// propagate.
		/// </summary>
		private static bool GetBoolSetting(IDataSource source, string name)
		{
			try {
				return NameUtil.ToBoolean(source.GetSetting(name), false);
			} catch (DataAccessException) {
				return false;
			}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public QueryContext(QueryParameters parameters, ExpressionGroups groups)
		{
			// Items are not set here; SetItems supplies them later.
			this.groups = groups;
			this.parameters = parameters;
		}

		/// <summary>
		/// Returns the schema columns.
		/// </summary>
		public ExpressionGroups GetClauses()
		{
			ExpressionGroups result = this.groups;
			return result;
		}

		/// <summary>
		/// Returns the in schema column that are referenced by the select items.
		/// </summary>
		public QueryParameters GetIndexes()
		{
			QueryParameters result = this.parameters;
			return result;
		}

		/// <summary>
		/// Returns the select items of the table passed, each label and qualifier
		/// once only. Pseudo-columns of server functions that have no results cause
		/// an exception.
		/// </summary>
		public ItemList<IColumnPredicate> Deduplicate(string table)
		{
			// One shared marker object serves as every value; only the keys of seen matter.
			object marker = new object();
			TypedHashtable<string, object> seen = new TypedHashtable<string, object>();
			ItemList<IColumnPredicate> result = new ItemList<IColumnPredicate>();
			Cursor<IColumnPredicate> cursor;
			using (cursor = items.GetEnumerator()) {
				while (cursor.MoveNext()) {
					IColumnPredicate item = cursor.Current;
					Assertions.Assert(!(item.GetDefinition() == null));
					// With a table name, items whose definition name differs, ignoring case, are
					// skipped. With a null table, only ConstantColumnTerm items go through the
					// comparison against null; every other item passes on.
					if ((table != null || item is ConstantColumnTerm) && !global::NameUtil.EqualsIgnoreCase(item.GetDefinition().GetName(), table)) {
						continue;
					}
					// Distinct pseudo-columns that are not outer-joined are dropped silently; ones
					// that are correlated, descending, ordered, grouped or outer-joined throw; any
					// others go on to deduplication.
					if (item.IsPseudoColumn()) {
						if (item.IsDistinct() && !((INode)item).IsOuterJoined()) {
							continue;
						}
						if (((INode)item).IsCorrelated() || ((INode)item).IsDescending() || ((INode)item).HasOrderBy() || ((INode)item).IsGrouped() ||
								((INode)item).IsOuterJoined()) {
							throw new Exception(
									"Query cannot be executed since there are no " +
									"results for server function or pseudo-column " +
									"value: " + item.GetFullLabel());
						}
					}
					// Key example: label "Price" on definition "Orders" gives "PRICE->ORDERS" when
					// table is null and "PRICE" when a table is given; an aggregate with qualifier
					// "sum" then becomes "PRICE->ORDERS->SUM", or just "SUM" when the label is
					// null.
					String name, key = item.GetLabel();
					if ((key) != null) {
						name = item.GetDefinition().GetName();
						if ((table == null) && ((name != null))) {
							key = key + "->" + name;
						}
						key = key.ToUpper();
					}
					if (item.IsAggregate()) {
						string qualifier = item.GetQualifier();
						if (qualifier != null) {
							qualifier = qualifier.ToUpper();
							if ((key) != null) {
								key = key + "->" + qualifier;
							} else {
								key = qualifier;
							}
						}
					}

					// The first item with a given key wins, and the result keeps the input order.
					if (!seen.ContainsKey(key)) {
						seen.Replace(key, marker);
						result.Add(item);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Sets the select items.
		/// </summary>
		public void SetItems(ItemList<IColumnPredicate> items)
		{
			this.items = items;
		}
	}

	internal class CompositeExpression : FunctionNode {
		internal CompositeExpression(ColumnExpression2 column, string name, INode parent, IRowStatus function) : base(name, parent)
		{
			// CAST, matched ignoring case, gets a VarcharTypeResolver, which evaluates with its
			// own CastFunction rather than the function passed.
			resolver = ColumnDefinitionBuilder.EqualsIgnoreCase(name, "CAST") ? (ColumnTypeResolver)new VarcharTypeResolver(function) : new ColumnTypeResolver(function);
			Track(column);
		}

		protected ColumnInfo CreateNode()
		{
			// The resolver's type code also drives the size through TypeSizes; for CAST it is -1
			// when the target type is not a constant.
			int type = resolver.GetColumnSize(GetChildren());
			ColumnInfo created = new ColumnInfo(GetFullLabel(), GetQualifier(), type, TypeSizes.ForType(type));
			return created;
		}

		protected override ColumnInfo GetNodeInfo()
		{
			// Before Bind has run, info is null and a ColumnInfo without type data is returned.
			ColumnInfo result = this.info != null ? this.info : new ColumnInfo(GetFullLabel(), GetQualifier());
			return result;
		}

		/// <summary>
		/// A null existing node appends; otherwise the first child that is the same reference is
		/// replaced, and nothing happens when none matches.
		/// </summary>
		public override void InsertAt(ChildNode existing, ChildNode replacement)
		{
			ItemList<ChildNode> nodes = GetChildren();
			if (existing == null) {
				nodes.Add(replacement);
				return;
			}
			for (int index = 0; index < nodes.GetCount(); index++) {
				ChildNode node = nodes.GetAt(index);
				if (node == existing)
				{
					nodes.SetAt(index, replacement);
					break;
				}
			}
		}

		public override ItemList<ChildNode> GetChildren()
		{
			// Created lazily so every caller, including the loops below, gets a list rather than
			// null.
			if (this.children == null)
				this.children = new ItemList<ChildNode>();
			return this.children;
		}

		/// <summary>
		/// A node with no children counts as all constant.
		/// </summary>
		public override bool IsAllConstant()
		{
			INode child;
			Cursor<ChildNode> cursor;
			using (cursor = GetChildren().GetEnumerator()) {
				while (cursor.MoveNext()) {
					child = cursor.Current;
					if (!child.IsResolvable())
						return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Children are bound before CreateNode so the resolver sees bound children; each Bind
		/// replaces info.
		/// </summary>
		public override void Bind(ITreeContext context)
		{
			Cursor<ChildNode> cursor;
			using (cursor = GetChildren().GetEnumerator()) {
				while (cursor.MoveNext()) {
					var child = cursor.Current;
					child.Bind(context);
				}
			}
			this.info = CreateNode();
		}

		public override IListItem BuildParameters(IChildList context)
		{
			ItemList<object> values = new ItemList<object>();
			Cursor<ChildNode> cursor;
			using (cursor = GetChildren().GetEnumerator()) {
				while (cursor.MoveNext()) {
					ChildNode child = cursor.Current;
					object value = child.Evaluate(context).GetRawValue();
					// DateTime values are wrapped in DateFormatter before the resolver's function
					// sees them.
					if (value != null && value is System.DateTime) {
						value = new DateFormatter((System.DateTime)value);
					}
					values.Add(value);
				}
			}
			// -99 stands in as the data type when Bind has not produced info.
			this.result = new NullValue(this.resolver.BindValues(values.ToArray(typeof(System.Object))), this.info == null ? -99 : this.info.GetDataType());
			IListItem item = this.result;
			return item;
		}

		public override IListItem BuildCommand(IChildList context)
		{
			ItemList<object> values = new ItemList<object>();
			Cursor<ChildNode> cursor;
			using (cursor = GetChildren().GetEnumerator()) {
				while (cursor.MoveNext()) {
					var child = cursor.Current;
					// Children that cannot be found add null, so positions in the value array
					// still match the child order.
					var found = child.Lookup(context);
					if (found != null) {
						object value = found.GetRawValue();
						if (value != null && value is System.DateTime) {
							value = new DateFormatter((System.DateTime)value);
						}
						values.Add(value);
					} else {
						values.Add(null);
					}
				}
			}
			this.result = new NullValue(this.resolver.BindValues(values.ToArray(typeof(System.Object))), this.info == null ? -99 : this.info.GetDataType());
			IListItem item = this.result;
			return item;
		}
		private ItemList<ChildNode> children;
		private ColumnTypeResolver resolver;
		private IListItem result;
		private ColumnInfo info;
	}

	/// <summary>
	/// Delegates both evaluation and the type code to the IRowStatus it wraps.
	/// </summary>
	internal class ColumnTypeResolver {
		public ColumnTypeResolver(IRowStatus function)
		{
			this.function = function;
		}

		public object BindValues(object[] values)
		{
			object result = this.function.Evaluate(values);
			return result;
		}

		public virtual int GetColumnSize(ItemList<ChildNode> children)
		{
			int type = this.function.GetTypeCode();
			return type;
		}
		private IRowStatus function;
	}

	internal sealed class VarcharTypeResolver : ColumnTypeResolver {
		/// <summary>
		/// Constructor
		/// </summary>
		public VarcharTypeResolver(IRowStatus function) : base(new CastFunction())
		{
		}

		/// <summary>
		/// Resolves the type code of a type name.
		/// </summary>
		private int ResolveType(string name)
		{
			int type = CastFunction.ResolveTypeCode(name);
			return type;
		}

		/// <summary>
		/// Gets the cast target type code.
		/// </summary>
		public override int GetColumnSize(ItemList<ChildNode> children)
		{
			// Reads the second child as the cast target, so at least two children must exist; a
			// target that is not a resolvable column predicate over a constant source yields -1.
			INode target = children.GetAt(1);
			TableSource source;
			if (!target.IsResolvable() || !(target is IColumnPredicate))
				return -1;
			source = ((IColumnPredicate)target).GetSource();
			if (!source.IsConstant())
				return -1;
			int type = ResolveType(source.GetConstant().GetString("varchar"));
			return type;
		}
	}

	/// <summary>
	/// Represents a search criterion on the where clause, which is either known
	/// to be true or false, or given by its text.
	/// </summary>
	internal class SqlCondition2 {
		private string text;
		/// <summary>
		/// True or false when the outcome is known, null when it is unknown or given only by text.
		/// </summary>
		private bool? state;

		/// <summary>
		/// Constructor 1
		/// </summary>
		public SqlCondition2(string text) : this(text, null)
		{
		}

		/// <summary>
		/// Constructor 2
		/// </summary>
		public SqlCondition2(string text, bool? state)
		{
			this.text = text;
			this.state = state;
		}

		/// <summary>
		/// Determines the filter clause of this object.
		/// </summary>
		public string GetText()
		{
			string result = this.text;
			return result;
		}

		/// <summary>
		/// Determines the combination of this filter clause and the filter clause
		/// of the parameter passed to the method.
		/// </summary>
		public SqlCondition2 Combine(SqlCondition2 other, LogicalKind kind)
		{
			// For AND, True is the identity and False absorbs; for OR the roles swap. Example:
			// True AND c gives c, and False OR c gives c.
			if (kind == LogicalKind.And) {
				if (Equals(True))
					return other;
				if (other.Equals(True))
					return this;
				if (Equals(False) || other.Equals(False))
					return False;
			} else {
				if (Equals(False))
					return other;
				if (other.Equals(False))
					return this;
				if (Equals(True) || other.Equals(True))
					return True;
			}
			// Two text conditions join in parentheses: "a=1" OR "b=2" gives "(a=1 OR b=2)". If
			// either side lacks text, the result is Unknown.
			if ((this.text != null) && (other.text != null)) {
				string keyword = kind == LogicalKind.Or ? "OR" : "AND";
				return new SqlCondition2("(" + this.text + " " + keyword +
						" " + other.text + ")");
			}
			return Unknown;
		}

		/// <summary>
		/// Negates the filter criterion.
		/// </summary>
		public SqlCondition2 Negate()
		{
			// True with text "a" becomes "NOT (a)" with state false; True without text becomes
			// False; a text condition with null state keeps a null state; Unknown stays Unknown.
			string negated = (this.text != null) ? ("NOT (" + this.text + ")") : (null);
			if (Equals(True))
				return (negated == null) ? (False) : (new SqlCondition2(negated, false));
			if (Equals(False))
				return (negated == null) ? (True) : (new SqlCondition2(negated, true));
			return (this.text != null) ? new SqlCondition2(negated) : Unknown;
		}

		/// <summary>
		/// Determines whether this object equals the parameter passed to
		/// the method.
		/// </summary>
		public override bool Equals(object other)
		{
			// Text is ignored, so every text condition with null state equals Unknown;
			// QueryCompiler.ApplyConditions relies on this, checking GetText as well to tell a
			// translated condition from Unknown.
			if (other is SqlCondition2) {
				bool? own = this.state;
				bool? others = ((SqlCondition2)other).state;
				return (own.GetValueOrDefault() == others.GetValueOrDefault())
						&& (own.HasValue == others.HasValue);
			}
			return false;
		}

		public static SqlCondition2 True = new SqlCondition2(null, true);
		public static SqlCondition2 False = new SqlCondition2(null, false);
		public static SqlCondition2 Unknown = new SqlCondition2(null);
	}

	/// <summary>
	/// Groups the expressions of a query by their kind.
	/// </summary>
	internal partial class ExpressionGroups {
		/// <summary>
		/// Both start as the constructor's scope; Load replaces only currentScope, taking it from
		/// the request's command.
		/// </summary>
		private CacheScope scope, currentScope;
		/// <summary>
		/// Starts at Other and drops to the smallest kind collected, by enum order.
		/// </summary>
		private ExpressionKind lowestKind = ExpressionKind.Other;
		private TypedHashtable<ExpressionKind, ItemList<object>> groups = new TypedHashtable<ExpressionKind, ItemList<object>>();
		private ExpressionMode mode = ExpressionMode.Default;

		/// <summary>
		/// Constructor
		/// </summary>
		public ExpressionGroups(CacheScope scope)
		{
			this.currentScope = scope;
			this.scope = scope;
		}

		/// <summary>
		/// Set the parameters.
		/// </summary>
		internal void Load(ItemList<object> expressions, CommandRequest request, ExpressionMode mode)
		{
			// Collect appends, so repeated Load calls accumulate expressions, while the mode is
			// replaced each time and a null request leaves currentScope unchanged.
			Collect(expressions);
			this.mode = mode;
			if (request == null)
				return;
			this.currentScope = request.GetCommand().GetScope();
		}

		/// <summary>
		/// Collects the expressions by kind.
		/// </summary>
		private void Collect(ItemList<object> expressions)
		{
			if (expressions == null)
				return;
			Cursor<object> cursor;
			using (cursor = expressions.GetEnumerator()) {
				object expression;
				ExpressionKind kind;
				ItemList<object> group;
				while (cursor.MoveNext()) {
					expression = cursor.Current;
					kind = Classify(expression);
					group = this.GetItems(kind);
					// A bucket is created on the first expression of its kind.
					if (group == null) {
						group = new ItemList<object>();
						groups.Replace(kind, group);
					}
					group.Add(expression);
					if (lowestKind.CompareTo(kind) > 0)
						this.lowestKind = kind;
				}
			}
		}

		/// <summary>
		/// Calculates the kind of the expression passed to the method.
		/// </summary>
		private ExpressionGroups.ExpressionKind Classify(object expression)
		{
			ExpressionGroups.ExpressionKind kind;
			// The checks run in order, so an object matching several types takes the first kind
			// that matches.
			if ((expression is BinaryExpression) || (expression is LogicalExpression))
				kind = ExpressionGroups.ExpressionKind.Condition;
			else if (expression is ColumnExpression2)
				kind = ExpressionGroups.ExpressionKind.Column;
			else if (expression is JoinClause)
				kind = ExpressionGroups.ExpressionKind.Join;
			else if (expression is FilterNode)
				kind = ExpressionGroups.ExpressionKind.SortItem;
			else
				kind = ExpressionGroups.ExpressionKind.Other;

			return kind;
		}

		/// <summary>
		/// Determines whether there are no expressions.
		/// </summary>
		public bool IsEmpty()
		{
			// Stays true until Collect adds an expression; a null expression list adds none.
			return groups.ItemCount() == 0;
		}

		/// <summary>
		/// Returns the expressions of the kind passed to the method.
		/// </summary>
		public ItemList<object> GetItems(ExpressionGroups.ExpressionKind kind)
		{
			// An absent kind yields null, not an empty list, and callers must handle that.
			ItemList<object> group = groups.ContainsKey(kind) ? groups.Lookup(kind) : null;
			return group;
		}

		/// <summary>
		/// Returns the mode of the expressions.
		/// </summary>
		public ExpressionMode GetMode()
		{
			ExpressionMode result = mode;
			return result;
		}
	}
}
