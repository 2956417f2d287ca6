/*
 * Turns a filter expression tree into condition text, in a SQL-style form through SqlFilterBuilder
 * or a Lucene-style form through LuceneFilterBuilder, and provides base request classes plus an
 * OAuth parameter helper. Each builder walks logical nodes recursively and formats each comparison
 * from the column metadata that ConnectionParser.n fills in. Nodes it cannot render go into an
 * unsupported list and are left out of the text; an OR with such a node is dropped as a whole. The
 * abstract request classes each run Initialize, then a request step, then write one result row per
 * collected item. OAuthParameters copies connection settings into an OAuth parameter tree,
 * generally preferring values already in the tree.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
namespace DataProviderSettings {
/// <summary>
/// Builds SQL-style condition text for the wrapped filter, with comparison operators flipped inside
/// IAliasNode subtrees.
/// </summary>
internal class SqlFilterBuilder {
	protected internal readonly ColumnSet Context;
	private readonly EntityLink filter;
	/// <summary>
	/// Each node that FormatExpression or FormatComparison cannot render is added here with
	/// ErrorCode.NotSupported.
	/// </summary>
	private RowList<UnsupportedExpression> unsupported = new RowList<UnsupportedExpression>();
	public SqlFilterBuilder(ColumnSet context, EntityLink filter) {
		Context = context;
		this.filter = filter;
	}
	
	/// <summary>
	/// Returns the text for one node, or null when nothing could be written. Logical nodes recurse
	/// into both children with the same negate flag. Comparisons are delegated to FormatComparison.
	/// </summary>
	protected internal virtual string FormatExpression(EntityLink expression, bool negate) {
		StringBuffer buffer = new StringBuffer();
		if ((expression is LogicalExpression)) {
			LogicalExpression logical = (LogicalExpression)expression;
			// The opening parenthesis is written before the operator is checked, so every early
			// return below discards this partly filled buffer.
			buffer.PC("(");
			string left = FormatExpression(logical.T(), negate);
			string right = FormatExpression(logical.y(), negate);
			switch(logical.i()) {
				case LogicalOperator.And:
					// Under AND an unrendered side is simply dropped, which only loosens the
					// condition. For example, left "a = 1" and right null give "(a = 1)".
					if(left == null && right == null) {
						return null;
					}
					if(left == null) {
						buffer.PC(right);
					} else if(right == null) {
						buffer.PC(left);
					} else {
						buffer.PC(left).PC(" AND ").PC(right);
					}
					break;
				case LogicalOperator.Or:
					// Dropping one side of an OR would exclude rows that the missing side could
					// match, so the whole OR yields null instead.
					if(left == null || right == null) {
						return null;
					}
					buffer.PC(left).PC(" OR ").PC(right);
					break;
				default:
					return null;
			}
			buffer.PC(")");
		} else if((expression is IAliasNode)) {
			// The child is always formatted with negate set to true, whatever the incoming flag,
			// so "=" inside it becomes "<>". AND and OR are not changed by negation.
			string inner = FormatExpression(((IAliasNode)expression).G(), true);
			if(inner != null) {
				buffer.PC(inner);
			}
		} else if((expression is BinaryExpression)) {
			StringBuffer comparison = FormatComparison((BinaryExpression)expression, negate);
			if(comparison != null) {
				buffer.PC(comparison);
			} else {
				// A comparison that yields no text is recorded as unsupported and contributes
				// nothing to the parent.
				unsupported.Add(new UnsupportedExpression(expression, ErrorCode.NotSupported));
			}
		} else {
			unsupported.Add(new UnsupportedExpression(expression, ErrorCode.NotSupported));
		}
		// A buffer whose L() is zero becomes null, which is what the AND and OR checks above test
		// for.
		return buffer.L() == 0 ? null : buffer.ToString();
	}
	
	protected internal virtual StringBuffer FormatComparison(BinaryExpression expression, bool negate) {
		StringBuffer buffer = new StringBuffer();
		ComparisonOperator op = expression.i();
		// Operators that GetOperatorText does not list give null, leave the buffer empty and so
		// make this method return null.
		string operatorText = GetOperatorText(op, negate);
		if(operatorText != null) {
			CommandOptions column = new CommandOptions();
			CommandOptions value = new CommandOptions();
			// ConnectionParser.n fills column and value from the expression. When it returns false
			// nothing is written and the result is null.
			if (ConnectionParser.n(expression, column, value, Context, op, "")) {
				string internalName = column.GetColumns().sg("other:internalname");
				string values = FormatValues(value, column.GetColumns());
				// Example: internal name Status, Equal, a single value Open, column type 16,
				// negate false gives "Status = 'Open'". With negate true it gives "Status <>
				// 'Open'".
				buffer.PC(internalName).PC(" ").PC(operatorText);
				// IS NULL and IS NOT NULL take no operand, so the formatted value is not written
				// for them.
				if (op != ComparisonOperator.IsNull && op != ComparisonOperator.IsNotNull) {
				    buffer.PC(" ").PC(values);
				}
				
			}
		}
		return buffer.L() == 0 ? null : buffer;
	}
	
	/// <summary>
	/// Formats a single value, or a parenthesised comma-separated list when GetIgnoredTypes() is
	/// not null. Types passing IsStringType are single-quoted with embedded quotes doubled. Types
	/// passing IsQuotedType are first passed through EncodeText.
	/// </summary>
	protected internal virtual string FormatValues(CommandOptions value, ColumnInfo column) {
		StringBuffer buffer = new StringBuffer();
		RowList<string> list = value.GetIgnoredTypes();
		bool quoted = IsStringType(column);
		bool encoded = IsQuotedType(column);
		if (list == null) {
			string text = encoded ? EncodeText(value.GetLocation()) : value.GetLocation();
			// Example for type 16 with the text it's: the result is 'it''s'.
			buffer.PC(quoted ? "'" : "").PC(quoted ? EscapeLiteral(text) : text).PC(quoted ? "'" : "");
		} else {
			buffer.PC("(");
			// Example: the list a, b for type 16 gives ('a','b'). No separator is written before
			// the first item.
			for (int index = 0; index < list.sB(); index++) {
				string item = encoded ? EncodeText(list.Nx(index)) : list.Nx(index);
				if (index != 0) {
					buffer.PC(",");
				}
				buffer.PC(quoted ? "'" : "").PC(quoted ? EscapeLiteral(item) : item).PC(quoted ? "'" : "");
			}
			buffer.PC(")");
		}
		return buffer.ToString();
	}
	
	/// <summary>
	/// Doubles each single quote so the value cannot close the surrounding literal. Null stays
	/// null.
	/// </summary>
	private static string EscapeLiteral(string text) {
		return text == null ? null : text.Replace("'", "''");
	}
	
	/// <summary>
	/// A ProviderException raised while formatting is swallowed and null is returned, the same
	/// value as a filter with no renderable part.
	/// </summary>
	public override string ToString() {
		try {
			return FormatExpression(filter, false);
		} catch (ProviderException x) {}
		return null;
	}
	
	/// <summary>
	/// Maps each listed operator to its SQL text, or to the complementary text when negate is true.
	/// For example, Less gives "&lt;", or "&gt;=" when negated, and In gives "IN", or "NOT IN" when
	/// negated. Any other operator gives null.
	/// </summary>
	protected internal static string GetOperatorText(ComparisonOperator op, bool negate) {
		bool isEqual = op == ComparisonOperator.Equal;
		if (isEqual) {
			return negate ? "<>" : "=";
		}
		bool isNotEqual = op == ComparisonOperator.NotEqual;
		if (isNotEqual) {
			return negate ? "=" : "<>";
		}
		bool isLessOrEqual = op == ComparisonOperator.LessOrEqual;
		if (isLessOrEqual) {
			return negate ? ">" : "<=";
		}
		bool isLess = op == ComparisonOperator.Less;
		if (isLess) {
			return negate ? ">=" : "<";
		}
		bool isGreaterOrEqual = op == ComparisonOperator.GreaterOrEqual;
		if (isGreaterOrEqual) {
			return negate ? "<" : ">=";
		}
		bool isGreater = op == ComparisonOperator.Greater;
		if (isGreater) {
			return negate ? "<=" : ">";
		}
		bool isNull = op == ComparisonOperator.IsNull;
		if (isNull) {
			return negate ? "IS NOT NULL" : "IS NULL";
		}
		bool isNotNull = op == ComparisonOperator.IsNotNull;
		if (isNotNull) {
			return negate ? "IS NULL" : "IS NOT NULL";
		}
		bool isIn = op == ComparisonOperator.In;
		if (isIn) {
			return negate ? "NOT IN" : "IN";
		}
		bool isNotIn = op == ComparisonOperator.NotIn;
		if (isNotIn) {
			return negate ? "IN" : "NOT IN";
		}
		return null;
	}
	
	protected internal static bool IsStringType(ColumnInfo column) {
		// Type codes 16, 6 and 5 are quoted. Codes 5 and 6 also satisfy IsQuotedType, so they are
		// both encoded and quoted.
		return column.b() == 16 || column.b() == 6 || column.b() == 5;
	}
	protected internal static string EncodeText(string text) {
		// The text is passed through DateConverter.d, and its VK("") form is returned in place of
		// the raw text.
		DateConverter date = DateConverter.d(text, false, true);
		return date.VK("");
	}
	protected internal static bool IsQuotedType(ColumnInfo column) {
		return column.b() == 5 || column.b() == 6;
	}
}

/// <summary>
/// Builds Lucene-style query text for the wrapped filter with the same AND/OR rules as
/// SqlFilterBuilder, but without negation.
/// </summary>
internal class LuceneFilterBuilder {
	protected internal readonly ColumnSet Context;
	private readonly EntityLink filter;
	private RowList<UnsupportedExpression> unsupported = new RowList<UnsupportedExpression>();
	public LuceneFilterBuilder(ColumnSet context, EntityLink filter) {
		Context = context;
		this.filter = filter;
	}
	/// <summary>
	/// Unlike the SQL builder, IAliasNode nodes fall into the last branch here and are recorded as
	/// unsupported.
	/// </summary>
	protected internal string FormatExpression(EntityLink expression) {
		StringBuffer buffer = new StringBuffer();
		if ((expression is LogicalExpression)) {
			LogicalExpression logical = (LogicalExpression)expression;
			buffer.PC("(");
			string left = FormatExpression(logical.T());
			string right = FormatExpression(logical.y());
			switch(logical.i()) {
				case LogicalOperator.And:
					if(left == null && right == null) {
						return null;
					}
					if(left == null) {
						buffer.PC(right);
					} else if(right == null) {
						buffer.PC(left);
					} else {
						buffer.PC(left).PC(" AND ").PC(right);
					}
					break;
				case LogicalOperator.Or:
					if(left == null || right == null) {
						return null;
					}
					buffer.PC(left).PC(" OR ").PC(right);
					break;
				default:
					return null;
			}
			buffer.PC(")");
		} else if((expression is BinaryExpression)) {
			StringBuffer comparison = FormatComparison((BinaryExpression)expression);
			if(comparison != null) {
				buffer.PC(comparison);
			} else {
				unsupported.Add(new UnsupportedExpression(expression, ErrorCode.NotSupported));
			}
		} else {
			unsupported.Add(new UnsupportedExpression(expression, ErrorCode.NotSupported));
		}
		return buffer.L() == 0 ? null : buffer.ToString();
	}
	
	/// <summary>
	/// Returns "name:value" text, or null when the column is not marked filterable or the operator
	/// is not accepted for its type.
	/// </summary>
	protected internal StringBuffer FormatComparison(BinaryExpression expression) {
		StringBuffer buffer = new StringBuffer();
		ComparisonOperator op = expression.i();
		CommandOptions column = new CommandOptions();
		CommandOptions value = new CommandOptions();
		if (ConnectionParser.n(expression, column, value, Context, op, "")) {
			int dataType = column.GetColumns().b();
			// The flag is read from the column's "other:filterableinlucine" entry, with true
			// passed as the second argument.
			bool filterable = KeywordHelper.nT(column.GetColumns().sg("other:filterableinlucine"), true);
			if(filterable && IsSupportedOperator(op, dataType, column.GetColumns().QM())) {
				string internalName = column.GetColumns().sg("other:internalname");
				string values = FormatValues(value, dataType, op);
				// Type 16 values are wrapped in double quotes, for example Status:"Open".
				if (dataType == 16) {
				    buffer.PC(internalName).PC(":").PC("\"").PC(values).PC("\"");
				} else {
				    buffer.PC(internalName).PC(":").PC(values);
				}
			} else {
                return null;
            }
		}
		return buffer.L() == 0 ? null : buffer;
	}
	
	/// <summary>
	/// Type 16 or a flagged column accepts only Equal and In. Type 6 also accepts the four range
	/// operators, and any other type accepts only Equal. For example, type 6 unflagged with Greater
	/// gives true, while type 3 unflagged with In gives false.
	/// </summary>
	protected internal bool IsSupportedOperator(ComparisonOperator op, int dataType, bool flagged) {
		bool plainType = dataType != 16 && !flagged;
		if (!plainType) {
			return op == ComparisonOperator.Equal || op == ComparisonOperator.In;
		}
		bool isDate = dataType == 6;
		if (isDate) {
			switch (op) {
				case ComparisonOperator.Equal:
				case ComparisonOperator.In:
				case ComparisonOperator.GreaterOrEqual:
				case ComparisonOperator.Greater:
				case ComparisonOperator.LessOrEqual:
				case ComparisonOperator.Less:
					return true;
				default:
					return false;
			}
		} else {
			return op == ComparisonOperator.Equal;
		}
	}
	
	/// <summary>
	/// A list becomes quoted items joined by OR. A single type 6 value becomes a range or formatted
	/// date, and any other single value is written as it is.
	/// </summary>
	protected internal string FormatValues(CommandOptions value, int dataType, ComparisonOperator op) {
		StringBuffer buffer = new StringBuffer();
		if (value.GetIgnoredTypes() != null) {
			bool isDate = dataType == 6;
			for (int index = 0; index < value.GetIgnoredTypes().sB(); index++) {
				string item = value.GetIgnoredTypes().Nx(index);
				if (index != 0) {
					buffer.PC(" OR ");
				}
				// Example: the list a, b for a non-date type gives "a" OR "b".
				buffer.PC("\"").PC(isDate ? FormatDate(item, false, false) : item).PC("\"");
			}
		} else {
			bool isDate = dataType == 6;
			if(isDate) {
				string text = value.GetLocation();
					// Example: Greater on a date gives "[<date> TO *]". Less gives "[* TO
					// <date>]".
					if (op == ComparisonOperator.Greater) {
						buffer.PC("[").PC(ToRangeValue(text, dataType, true, true)).PC(" TO ").PC("*]");
					} else if (op == ComparisonOperator.GreaterOrEqual) {
						buffer.PC("[").PC(ToRangeValue(text, dataType, true, false)).PC(" TO ").PC("*]");
					} else if (op == ComparisonOperator.LessOrEqual) {
						buffer.PC("[*").PC(" TO ").PC(ToRangeValue(text, dataType, false, false)).PC("]");
					} else if (op == ComparisonOperator.Less) {
						buffer.PC("[*").PC(" TO ").PC(ToRangeValue(text, dataType, false, true)).PC("]");
					} else if (op == ComparisonOperator.Equal) {
					// Operators other than the five handled here write nothing for a single date
					// value.
					buffer.PC(FormatDate(text, false, false));
					}	
			} else {
				buffer.PC(value.GetLocation());
			}
		}
		return buffer.ToString();
	}
	
	public override string ToString() {
		try {
			return FormatExpression(filter);
		} catch (ProviderException x) {}
		return null;
	}
	
	/// <summary>
	/// Only type 6 values are reformatted. Others are returned unchanged.
	/// </summary>
	private static string ToRangeValue(string text, int dataType, bool forward, bool adjust) {
		bool isDate = dataType == 6;
		if (isDate) {
			return FormatDate(text, forward, adjust);
		}
		return text;
	}
	/// <summary>
	/// Parses the text with DateConverter.d, copies it with VC(), and builds the output from the
	/// copy. The adjust step calls n(1) or n(-1) on the parsed object.
	/// </summary>
	private static string FormatDate(string text, bool forward, bool adjust) {
		DateConverter parsed = DateConverter.d(text, false, true);
		DateConverter date = parsed.VC();
		if (adjust) {
			parsed.n(forward ? 1 : -1);
		}
		StringBuffer buffer = new StringBuffer();
		// The components are concatenated without separators, each after the first padded by Pad.
		buffer.PC(date.u()).PC(Pad(date.p())).PC(Pad(date.b())).PC(Pad(date.dd())).PC(Pad(date.dg())).PC(Pad(date.dh()));
		return buffer.ToString();
	}
	
	/// <summary>
	/// Left-pads single-digit numbers with a zero. For example, 7 becomes "07" and 12 stays "12".
	/// </summary>
	private static string Pad(int number) {
		string text = "" + number;
		return text.Length == 1 ? "0" + text : text;
	}
}

/// <summary>
/// Pairs a node that could not be rendered with the reason it was rejected.
/// </summary>
internal class UnsupportedExpression {
	public object Expression;
	public ErrorCode Reason;
	public UnsupportedExpression(object expression, ErrorCode reason) {
		Expression = expression;
		Reason = reason;
	}
}

/// <summary>
/// Base for column listing. LoadColumns builds FieldMetadata from stored definitions, an optional
/// request adds more, and FillDescriptors writes one row per field.
/// </summary>
internal abstract class ColumnsRequest : ProviderOperation, IPathProvider, IHandler, IPagingAware {
	protected internal bool IncludeCustomFields;
	protected internal RowList<FieldMetadata> Columns = new RowList<FieldMetadata>();
	public abstract void PrepareRequest();
	public abstract void AddItem(IValueTree item);
	public String GetDescription() {
		String description = null;
		return description;
	}
	/// <summary>
	/// Initialize must run first because it sets the method, path and IncludeCustomFields that
	/// SendRequest uses.
	/// </summary>
	public virtual void Execute(IEntryTree entries) {
		Initialize(entries);
		SendRequest();
	}
	public virtual void Initialize(IEntryTree entries) {
		base.Pz(entries);
		// Read from the IncludeCustomFields setting, with true passed as the second argument.
		IncludeCustomFields = KeywordHelper.nT(G.GetStringSetting("IncludeCustomFields"), true);
		this.W = "get";
		cvb = "/";
	}
	/// <summary>
	/// PrepareRequest and LoadColumns always run. The request itself runs only when
	/// IncludeCustomFields is set. FillDescriptors then writes every collected field.
	/// </summary>
	public virtual void SendRequest() {
		PrepareRequest();
		LoadColumns();
		if (IncludeCustomFields) {
			w.MT(cva);
			w.J(cvb);
			w.d(this.W);
			h(cve, H, this, w);
		}
		FillDescriptors();
	}
	/// <summary>
	/// Looks up a definition in CreateColumnSet() under the lower-cased L. If Qk is false for it,
	/// the definition is parsed into items and each kept item becomes a FieldMetadata.
	/// </summary>
	public virtual void LoadColumns() {
		ConfigSection definitions = CreateColumnSet();
		String definition = (String) definitions.v(this.L.ToLower());
		if(!KeywordHelper.Qk(definition)) {
			// Any exception while parsing is swallowed, so Columns keeps the fields added before
			// the failure.
			try {
				Dn reader = new Dn(G, null);
				IList<IValueTree> items = reader.S(reader.n(definition));
				foreach (IValueTree item in items) {
					String type = item.tH("info:type");
					// Items are kept only when info:type is present and matches "data" or "input"
					// under StringHelper2.L.
					if(type == null || !StringHelper2.L(type, "data") && !StringHelper2.L(type, "input")) {
						continue;
					}
					FieldMetadata field = new FieldMetadata(item.tH("info:name"), this.L, G.GetSchema(), G.GetCatalog());
					MapColumn(item, field);
					Columns.Add(field);
				}
			} catch (Exception x) {}
		}
	}
	/// <summary>
	/// Copies info:* and other:* attributes onto the field. Note the pairings isreadonly to
	/// Mandatory and required to Searchable, which FillDescriptors writes back as IsReadOnly and
	/// IsRequired.
	/// </summary>
	public virtual FieldMetadata MapColumn(IValueTree item, FieldMetadata field) {
		field.Pinned = KeywordHelper.nT(item.tH("info:iskey"), false);
		field.ValueType = KeywordHelper.nL(item.tH("info:datatype"), "string");
		field.Alias = KeywordHelper.nL(item.tH("info:description"), "");
		field.Indexed = KeywordHelper.nT(item.tH("info:filterable"), false);
		field.Format = KeywordHelper.nL(item.tH("other:internalname"), "");
		field.Group = KeywordHelper.nL(item.tH("other:filtername"), "");
		field.Unit = KeywordHelper.nL(item.tH("other:aggregate"), "");
		field.Order = KeywordHelper.nm(item.tH("info:columnsize"), -1);
		field.Mandatory = KeywordHelper.nT(item.tH("info:isreadonly"), false);
		field.Searchable = KeywordHelper.nT(item.tH("info:required"), false);
		field.Hint = KeywordHelper.nL(item.tH("info:references"), "");
		field.Source = KeywordHelper.nL(item.tH("info:values"), "");
		field.Editable = KeywordHelper.nF(item.tH("info:type"), "input");
		// Every other:* key is also stored as an option, and FillDescriptors writes each option
		// back under its own key.
		String[] keys = item.tl("other:*");
		for (int index = 0; index < keys.Length; index++) {
			String key = keys[index];
			field.AddOption(key, item.tH(key));
		}
		return field;
	}
	/// <summary>
	/// The base returns an empty section, so LoadColumns adds nothing unless a subclass overrides
	/// this.
	/// </summary>
	public virtual ConfigSection CreateColumnSet() {
		ConfigSection definitions = new ConfigSection();
		return definitions;
	}
	/// <summary>
	/// Fills blank category, title and description from L, the schema and the catalog. It then
	/// writes the field's values under fixed keys and calls j.Pg() once per field.
	/// </summary>
	public virtual void FillDescriptors() {
		foreach(FieldMetadata field in Columns) {
			if (KeywordHelper.Qk(field.GetCategory())) {
				field.SetCategory(L);
			}
			if (KeywordHelper.Qk(field.GetTitle())) {
				field.SetTitle(G.GetSchema());
			}
			if (KeywordHelper.Qk(field.GetDescription())) {
				field.SetDescription(G.GetCatalog());
			}
			j.UQ("TableName", field.GetCategory());
			j.UQ("BaseSchemaName", field.GetTitle());
			j.UQ("BaseCatalogName", field.GetDescription());
			j.UQ("IsKey", "" + field.IsPinned());
			j.UQ("IsReadOnly", "" + field.IsMandatory());
			j.UQ("IsRequired", "" + field.IsSearchable());
			j.UQ("IsHidden", "" + field.IsDefault());
			j.UQ("ColumnName", field.GetKey());
			j.UQ("DataTypeName", field.GetValueType());
			j.UQ("IsPseudoColumn", "" + field.IsEditable());
			j.UQ("other:internalname", field.GetFormat());
			j.UQ("other:filterable", "" + field.IsIndexed());
			j.UQ("other:filtername", field.GetGroup());
			j.UQ("other:aggregate", field.GetUnit());
			j.UQ("Description", field.GetAlias());
			j.UQ("Values", field.GetSource());
			j.UQ("References", field.GetHint());
			// ColumnSize is written only for orders above -1.
			if (field.GetOrder() > -1) {
				j.UQ("ColumnSize", "" + field.GetOrder());
			}
			IMetaObject keys = field.GetOptions().y();
			while (keys.wV()) {
				String key = (String) keys.wj();
				j.UQ(key, (String) field.GetOptions().v(key));
			}
			j.Pg();
		}
	}
}

/// <summary>
/// Base for table listing. Subclasses collect Tables through PrepareQuery and AddItem, and
/// AddTables writes one row per table.
/// </summary>
internal abstract class TablesRequest : ProviderOperation, IPathProvider, IHandler {
	protected internal RowList<ColumnMapping> Tables = new RowList<ColumnMapping>();
	public abstract void PrepareQuery();
	public abstract void AddItem(IValueTree item);
	/// <summary>
	/// Nothing runs when ConnectionParser.Lo(entries) returns false. Otherwise the order is
	/// Initialize, SendRequest, AddTables.
	/// </summary>
	public virtual void Execute(IEntryTree entries) {
		bool supported = ConnectionParser.Lo(entries);
		if(!supported) {
			return;
		}
		Initialize(entries);
		SendRequest();
		this.AddTables();
	}
	public virtual void Initialize(IEntryTree entries) {
		base.Pz(entries);
		this.W = "get";
		cvb = "/";
	}
	public virtual void SendRequest() {
		this.PrepareQuery();
		w.MT(cva);
		w.J(cvb);
		w.d(this.W);
		h(cve, H, this, w);
	}
	/// <summary>
	/// Blank display names and categories are filled from the schema and catalog. Each table is
	/// written with TableType TABLE plus its options.
	/// </summary>
	public virtual void AddTables() {
		foreach (ColumnMapping table in Tables) {
			if (KeywordHelper.Qk(table.GetDisplayName())) {
				table.SetDisplayName(G.GetSchema());
			}
			if (KeywordHelper.Qk(table.GetCategory())) {
				table.SetCategory(G.GetCatalog());
			}
			j.UQ("BaseCatalogName", table.GetCategory());
			j.UQ("BaseSchemaName", table.GetDisplayName());
			j.UQ("TableName", table.GetSourceName());
			j.UQ("Description", table.GetTargetName());
			j.UQ("TableType", "TABLE");
			IMetaObject keys = table.GetOptions().y();
			while (keys.wV()) {
				String key = (String) keys.wj();
				j.UQ(key, (String) table.GetOptions().v(key));
			}
			j.Pg();
		}
	}
	public String GetDescription() {
		String description = null;
		return description;
	}
}

/// <summary>
/// Same flow as TablesRequest, gated by ConnectionParser.Lv, writing rows with TableType VIEW.
/// </summary>
internal abstract class ViewsRequest : ProviderOperation, IPathProvider, IHandler, IPagingAware {
	protected internal IList<ColumnMapping> Views = new RowList<ColumnMapping>();
	public abstract void PrepareRequest();
	public abstract void AddItem(IValueTree item);
	public virtual void Execute(IEntryTree entries) {
		bool supported = ConnectionParser.Lv(entries);
		if(!supported) {
			return;
		}
		Initialize(entries);
		SendRequest();
		this.AddViews();
	}
	public virtual void Initialize(IEntryTree entries) {
		base.Pz(entries);
		this.W = "get";
		cvb = "/";
	}
	public virtual void SendRequest() {
		PrepareRequest();
		w.MT(cva);
		w.J(cvb);
		w.d(this.W);
		h(cve, H, this, w);
	}
	public String GetDescription() {
		String description = null;
		return description;
	}
	public virtual void AddViews() {
		foreach (ColumnMapping view in Views) {
			if (KeywordHelper.Qk(view.GetDisplayName())) {
				view.SetDisplayName(G.GetSchema());
			}
			if (KeywordHelper.Qk(view.GetCategory())) {
				view.SetCategory(G.GetCatalog());
			}
			j.UQ("BaseCatalogName", view.GetCategory());
			j.UQ("BaseSchemaName", view.GetDisplayName());
			j.UQ("TableName", view.GetSourceName());
			j.UQ("Description", view.GetTargetName());
			j.UQ("TableType", "VIEW");
			IMetaObject keys = view.GetOptions().y();
			while (keys.wV()) {
				String key = (String) keys.wj();
				j.UQ(key, (String) view.GetOptions().v(key));
			}
			j.Pg();
		}
	}
}

/// <summary>
/// Base for a single call. It calls A instead of h and adds no rows of its own.
/// </summary>
internal abstract class SimpleRequest : ProviderOperation, IPathProvider {
	public abstract void PrepareQuery();
	public virtual void Execute(IEntryTree entries) {
		this.Initialize(entries);
		this.SendRequest();
	}
	public virtual void Initialize(IEntryTree entries) {
		Pz(entries);
		cvb = "/";
		this.W = "get";
	}
	public virtual void SendRequest() {
		PrepareQuery();
		w.MT(cva);
		w.J(cvb);
		w.d(this.W);
		this.A(cve, H, w);
	}
	public String GetDescription() {
		// Returns an empty string, whereas the other request classes return null.
		String description = "";
		return description;
	}
}

/// <summary>
/// Base for updates, sent with the method "patch". RunUpdate either loads a record through a
/// session or calls PrepareUpdate, then sends the request and reports the results.
/// </summary>
internal abstract class UpdateRequest : ProviderOperation, IPathProvider, IHandler, IInsertOperation {
	protected internal IndexedStringList<IValueTree> Rows = new IndexedStringList<IValueTree>();
	protected internal ColumnInfo[] KeyColumns = null;
	protected internal DbSession Client = null;
	protected internal string Identifier = null;
	protected internal bool AllowEmpty = false;
	public abstract void PrepareUpdate();
	public virtual void Execute(IEntryTree entries) {
		Initialize(entries);
		RunUpdate();
	}
	public virtual void Initialize(IEntryTree entries) {
		Pz(entries);
		this.W = "patch";
		cvb = "/";
	}
	/// <summary>
	/// When V.Z().b() is not null, its G() value becomes Identifier, G.YI() supplies Client, and
	/// ApplyUpdate receives the fetched record. Otherwise PrepareUpdate runs.
	/// </summary>
	public virtual void RunUpdate() {
		if (V.Z().b() != null) {
			Identifier = V.Z().b().G();
			Client = G.YI();
			InsertRecord record;
			try {
				// The record is null when Qk holds for Identifier.
				record = KeywordHelper.Qk(Identifier) ? null : Client.G(new ClientInfo(Identifier));
			} catch (Exception x) {
				// Any lookup failure is rethrown as DataAccessException built from
				// KeywordHelper.WA.
				throw new DataAccessException(KeywordHelper.WA(x));
			}
			ApplyUpdate(record);
		} else {
			PrepareUpdate();
		}
		// When Qk holds for cva, nothing is sent and nothing is written.
		if (KeywordHelper.Qk(cva)) {
			return;
		}
		if (cve != null) {
			w.MT(cva);
			w.J(cvb);
			w.d(this.W);
			h(cve, base.H, this, w);
		}
		// With a session, ConnectionParser.J gets KeyColumns, Client and Rows. Without one, the
		// count of cvf is used, or 1 when AllowEmpty is set.
		if (Client != null) {
			ConnectionParser.J(this.KeyColumns, Client, Rows);
		} else if (cvf.sB() > 0) {
			EntryProcessor.d(j, cvf.sB());
			EntryProcessor.O(j, cvf);
		} else if (AllowEmpty) {
			EntryProcessor.d(j, 1);
		}
	}
	/// <summary>
	/// Subclasses that use the session path must override this method, and ApplyRow too, or the
	/// call throws ProviderException.
	/// </summary>
	public virtual void ApplyUpdate(InsertRecord record) {
		throw new ProviderException("Generic Update", "You must override this method.");
	}
	public virtual void ApplyRow(IValueTree item) {
		throw new ProviderException("Generic Update", "You must override this method.");
	}
	/// <summary>
	/// Items go to ApplyRow only when RunUpdate obtained a Client. Otherwise they go to SkipRow.
	/// </summary>
	public virtual void AddItem(IValueTree item) {
		if (Client != null) {
			ApplyRow(item);
		} else {
			SkipRow(item);
		}
	}
	public virtual void SkipRow(IValueTree item) {
		j.Pg();
	}
	public String GetDescription() {
		String description = null;
		return description;
	}
}

/// <summary>
/// Fills an OAuth parameter tree from connection settings for version 1.0 or 2.0 flows. Both flows
/// share AddCommonOAuthParams and AddJwtParams.
/// </summary>
internal class OAuthParameters {
	public static string DefaultRedirectUri = "http://localhost:33333";
	/// <summary>
	/// Writes version 1.0. Each token setting falls back to its _persist_ counterpart when Qk holds
	/// for the first.
	/// </summary>
	public static void AddLegacyOAuth(IDataSource source, IValueTree parameters, string embeddedId, string embeddedSecret, string defaultCallbackUrl) {
		parameters.ga("version", "1.0");
		string tokenSecret = source.GetStringSetting("oauthaccesstokensecret");
		if (KeywordHelper.Qk(tokenSecret)) {
			tokenSecret = source.GetStringSetting("_persist_oauthaccesstokensecret");
		}
		parameters.ga("token_secret", tokenSecret);
		string token = source.GetStringSetting("oauthaccesstoken");
		if (KeywordHelper.Qk(token)) {
			token = source.GetStringSetting("_persist_oauthaccesstoken");
		}
		parameters.ga("token", token);
		AddCommonOAuthParams(source, parameters, embeddedId, embeddedSecret, defaultCallbackUrl);
	}
	/// <summary>
	/// Tokens already present in the parameters take precedence over the source settings. Version
	/// 2.0 is then written and the common parameters follow.
	/// </summary>
	public static void AddOAuth2Params(IDataSource source, IValueTree parameters, string embeddedId, string embeddedSecret, string defaultCallbackUrl) {
		if (!KeywordHelper.Qk(parameters.tH("OAuthAccessToken"))) {
			parameters.ga("token", parameters.tH("OAuthAccessToken"));
		} else if (!KeywordHelper.Qk(source.GetStringSetting("OAuthAccessToken"))) {
			parameters.ga("token", source.GetStringSetting("OAuthAccessToken"));
		}
		if (!KeywordHelper.Qk(parameters.tH("OAuthRefreshToken"))) {
			parameters.ga("refresh_token", parameters.tH("OAuthRefreshToken"));
		} else if (!KeywordHelper.Qk(source.GetStringSetting("OAuthRefreshToken"))) {
			parameters.ga("refresh_token", source.GetStringSetting("OAuthRefreshToken"));
		}
		parameters.ga("version", "2.0");
		AddCommonOAuthParams(source, parameters, embeddedId, embeddedSecret, defaultCallbackUrl);
	}
	public static void AddCommonOAuthParams(IDataSource source, IValueTree parameters, string embeddedId, string embeddedSecret, string defaultCallbackUrl) {
		byte[] key = new byte[] {0, 0, 0, 0, 0, 0, 0};
		string clientId = "";
		string clientSecret = "";
		if (!KeywordHelper.Qk(embeddedId)) {
			try {
				// When Qk is false for embeddedId, the embedded id and secret are transformed
				// through xx.J. Any failure is rethrown as ProviderException.
				clientId = KeywordHelper.WX(xx.J(KeywordHelper.WX(key), embeddedId));
				clientSecret = KeywordHelper.WX(xx.J(KeywordHelper.WX(key), embeddedSecret));
			} catch (Exception e) {
				throw new ProviderException("", KeywordHelper.WA(e));
			}
		}
		// Scope is copied from the settings only when the parameters do not already carry one.
		if (KeywordHelper.Qk(parameters.tH("scope")) && !KeywordHelper.Qk(source.GetStringSetting("scope"))) {
			parameters.ga("scope", source.GetStringSetting("scope"));
		}
		if (!KeywordHelper.Qk(source.GetStringSetting("OAuthLaunchBrowserCmd"))) {
			parameters.ga("launch_browser_cmd", source.GetStringSetting("OAuthLaunchBrowserCmd"));
		}
		// The precedence is the CallbackUrl parameter, then the CallbackUrl setting, then
		// defaultCallbackUrl.
		if (!KeywordHelper.Qk(parameters.tH("CallbackUrl"))) {
			parameters.ga("callback_url", parameters.tH("CallbackUrl"));
		} else if (!KeywordHelper.Qk(source.GetStringSetting("CallbackUrl"))) {
			parameters.ga("callback_url", source.GetStringSetting("CallbackUrl"));
		} else {
			parameters.ga("callback_url", defaultCallbackUrl);
		}
		if (!KeywordHelper.Qk(source.GetStringSetting("oauthclientid"))) {
			parameters.ga("client_id", source.GetStringSetting("oauthclientid"));
		}
		if (!KeywordHelper.Qk(source.GetStringSetting("oauthclientsecret"))) {
			parameters.ga("client_secret", source.GetStringSetting("oauthclientsecret"));
		}
		// Only when Qk holds for both client settings are the embedded values used, with a marker
		// parameter set to "true".
		if (KeywordHelper.Qk(source.GetStringSetting("oauthclientid")) && KeywordHelper.Qk(source.GetStringSetting("oauthclientsecret"))) {
			parameters.ga("client_id", clientId);
			parameters.ga("client_secret", clientSecret);
			parameters.ga("IsEvdeFenOAuth", "true");
			if (KeywordHelper.nT(parameters.tH("UseEvdeFenCallback"), false)) {
				// The state takes the callback_url written just above, before that value is
				// replaced by the fixed address, so this order must stay.
				parameters.ga("state", parameters.tH("callback_url"));
				parameters.ga("callback_url", "https://oauth.provider.example/oauth/");
			}
		}
		if (!KeywordHelper.Qk(source.GetStringSetting("authscheme"))) {
			parameters.ga("authscheme", source.GetStringSetting("authscheme"));
		}
		AddJwtParams(source, parameters);
	}
	/// <summary>
	/// Copies each JWT setting for which Qk is false into its parameter.
	/// </summary>
	public static void AddJwtParams(IDataSource source, IValueTree parameters) {
		if (!KeywordHelper.Qk(source.GetStringSetting("oauthusejwt"))) {
			parameters.ga("oauth_use_jwt", source.GetStringSetting("oauthusejwt"));
		}
		if (!KeywordHelper.Qk(source.GetStringSetting("OAuthJWTIssuer"))) {
			parameters.ga("jwt_issuer", source.GetStringSetting("OAuthJWTIssuer"));
		}
		if (!KeywordHelper.Qk(source.GetStringSetting("OAuthJWTSubject"))) {
			parameters.ga("jwt_subject", source.GetStringSetting("OAuthJWTSubject"));
		}
		if (!KeywordHelper.Qk(source.GetStringSetting("OAuthJWTValidityTime"))) {
			parameters.ga("jwt_validity_time", source.GetStringSetting("OAuthJWTValidityTime"));
		}
		if (!KeywordHelper.Qk(source.GetStringSetting("OAuthJWTCertType"))) {
			parameters.ga("jwt_cert_store_type", source.GetStringSetting("OAuthJWTCertType"));
		}
		if (!KeywordHelper.Qk(source.GetStringSetting("OAuthJWTCert"))) {
			parameters.ga("jwt_cert_store", source.GetStringSetting("OAuthJWTCert"));
			// A certificate forces oauth_use_jwt to "true", overriding any oauthusejwt value
			// written above.
			parameters.ga("oauth_use_jwt", "true");
		}
		if (!KeywordHelper.Qk(source.GetStringSetting("OAuthJWTCertPassword"))) {
			parameters.ga("jwt_cert_store_password", source.GetStringSetting("OAuthJWTCertPassword"));
		}
		if (!KeywordHelper.Qk(source.GetStringSetting("OAuthJWTCertSubject"))) {
			parameters.ga("jwt_cert_subject", source.GetStringSetting("OAuthJWTCertSubject"));
		}
	}
}
}
