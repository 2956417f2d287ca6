/*
 * Turns expression trees into HiveQL or Spark SQL text and decides which query constructs may be
 * sent to the server; it also holds a Thrift struct for a binary column. HiveDialect creates one
 * HiveFormatter bound to itself and a HiveSession, and gives it the shared backtick Quoting
 * options. The formatter renders names, literals, ORDER BY, INSERT and function calls. As it
 * formats column references it records aliases in its NameResolver, and FormatTableReference asks
 * that same resolver for unique names. SparkDialectValidator checks nodes against server version
 * and per-join-kind flags. SqlLiteral and LiteralFormatter escape quotes and backslashes with a
 * backslash, and TBinaryColumn reads and writes a list of byte arrays plus a nulls byte array over
 * a TProtocol.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using DataProviders;

namespace DataProviders
{
	/// <summary>
	/// Top-level HiveQL dialect: the constructor builds a single HiveFormatter, and the registry
	/// and expression-list methods just hand off to that formatter.
	/// </summary>
	internal class HiveDialect : ColumnNamer
	{
		public HiveDialect(HiveSession session) : base(new ColumnDefinitionFormatter())
		{
			this.session = session;
			// The formatter is given this dialect and the same session, so both read one set of
			// session settings; it has to exist before SetFormatter on the next line receives it.
			this.formatter = new HiveFormatter(this, session);
			this.SetFormatter(this.formatter);
			this.SetQuoting(HiveDialect.Quoting);
		}

		/// <summary>
		/// Returns a new dialect over the same session, which in turn creates a new formatter and
		/// therefore an empty NameResolver rather than sharing this one's aliases.
		/// </summary>
		public override ColumnNamer CreateDialect()
		{
			ColumnNamer result = new HiveDialect(this.session);
			return result;
		}

		public virtual string DialectName()
		{
			string result = "HiveQL";
			return result;
		}

		/// <summary>
		/// This is the formatter's resolver, the one FormatColumnReference fills with alias
		/// entries.
		/// </summary>
		public NameResolver GetRegistry()
		{
			NameResolver result = this.formatter.GetRegistry();
			return result;
		}

		public string FormatExpressionList(ExprList<ExprNode> list)
		{
			string result = this.formatter.FormatList(list);
			return result;
		}

		public void AppendExpressionList(ExprList<ExprNode> list, SqlStringBuilder builder)
		{
			this.formatter.AppendList(list, builder);
		}

		private HiveFormatter formatter;

		private HiveSession session;

		/// <summary>
		/// Shared by HiveDialect, HiveFormatter and ColumnDefinitionFormatter; identifiers use the
		/// backtick pattern and parameters the @ pattern, and since the field is static and public
		/// every instance sees the same options.
		/// </summary>
		public static FormatOptions Quoting = new FormatOptions("`{0}`", "@{0}", true, false, false, false, false, true);
	}

	internal sealed class HiveFormatter : IdentifierHelper
	{
		public HiveFormatter(ColumnNamer dialect, HiveSession session) : base(dialect)
		{
			this.SetQuoting(HiveDialect.Quoting);
			this.resolver = new NameResolver();
			this.settings = session;
		}

		/// <summary>
		/// Ignores the passed dialect and forwards to the string overload, which also ignores its
		/// name and always builds a HiveDialect over the stored session.
		/// </summary>
		public override ColumnNamer CreateDialect(SqlDialect dialect)
		{
			ColumnNamer result = this.CreateDialect("HiveQL");
			return result;
		}

		public override ColumnNamer CreateDialect(string name)
		{
			ColumnNamer result = new HiveDialect(this.settings);
			return result;
		}

		public NameResolver GetRegistry()
		{
			NameResolver result = this.resolver;
			return result;
		}

		/// <summary>
		/// Outside a QueryScope statement this returns an empty string, so FormatColumnReference
		/// then emits the bare column name with no table prefix or dot; inside one, the table name
		/// is first mapped through the resolver to its unique name and then escaped.
		/// </summary>
		public override string FormatTableReference(QualifiedName name)
		{
			string result;
			if (!(this.currentStatement is QueryScope))
			{
				result = "";
			}
			else
			{
				SqlStringBuilder sb = new SqlStringBuilder();
				string value = this.resolver.GetUniqueName(name);
				string value2 = IdentifierHelper.EscapeName(value, this.GetQuoting());
				sb.Append(SqlUtil.FormatIdentifier(value2));
				result = sb.ToString();
			}
			return result;
		}

		/// <summary>
		/// Emits the escaped alias part followed by the escaped table part, joined by a dot when
		/// both are present; a null or empty table name is left out, so an alias-only name yields
		/// just the alias.
		/// </summary>
		public override string FormatQualifiedName(QualifiedName name)
		{
			SqlStringBuilder sb = new SqlStringBuilder();
			if (name.GetAliasName() != null)
			{
				if (sb.GetLength() > 0)
				{
					sb.Append(".");
				}
				string value = IdentifierHelper.EscapeName(name.GetAliasName(), this.GetQuoting());
				sb.Append(SqlUtil.FormatIdentifier(value));
			}
			if (name.GetTableName() != null && name.GetTableName() != "")
			{
				if (sb.GetLength() > 0)
				{
					sb.Append(".");
				}
				string value2 = IdentifierHelper.EscapeName(name.GetTableName(), this.GetQuoting());
				sb.Append(SqlUtil.FormatIdentifier(value2));
			}
			string result = sb.ToString();
			return result;
		}

		/// <summary>
		/// Joins the formatted items with ", "; a null list gives an empty string.
		/// </summary>
		public override string FormatExpressionList(ExprList<ExprNode> list)
		{
			SqlStringBuilder sb = new SqlStringBuilder();
			if (list != null)
			{
				ExprEnumerator<ExprNode> enumerator = list.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						ExprNode current = enumerator.Current;
						if (sb.GetLength() > 0)
						{
							sb.Append(", ");
						}
						sb.Append(this.FormatNode(current));
					}
				}
				finally
				{
					// The finally block disposes the enumerator even if FormatNode throws partway
					// through the list.
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
			}
			string result = sb.ToString();
			return result;
		}

		/// <summary>
		/// Builds the optional table prefix, a dot only when that prefix is non-empty, and the
		/// escaped column name. For table t inside a query scope the result is the resolved t, a
		/// dot, then the name; outside a query scope it is only the name.
		/// </summary>
		public override string FormatColumnReference(ColumnRef column)
		{
			SqlStringBuilder sb = new SqlStringBuilder();
			QualifiedName table = column.GetTable();
			if (table != null)
			{
				sb.Append(this.FormatTableReference(table));
			}
			if (sb.GetLength() > 0)
			{
				sb.Append(".");
			}
			string value = IdentifierHelper.EscapeName(column.GetName(), this.GetQuoting());
			sb.Append(SqlUtil.FormatIdentifier(value));
			if (table != null && !column.IsAlias())
			{
				// Only qualified, non-alias columns are registered: the qualified text with
				// backticks stripped maps to the plain column name in the resolver.
				this.resolver.AddAlias(KeywordValidator.Replace(sb.ToString(), "`", ""), column.GetName());
			}
			string result = sb.ToString();
			return result;
		}

		/// <summary>
		/// The current statement must be an ExtendedSource, because its verb starts the text. A
		/// VALUES list wins over select text, which wins over DEFAULT VALUES; when none of them is
		/// set, the statement ends after the column list.
		/// </summary>
		public override string FormatInsert()
		{
			SqlStringBuilder sb = new SqlStringBuilder();
			sb.Append(((ExtendedSource)this.currentStatement).GetVerb()).Append(" INTO TABLE ");
			if (this.columnList.GetLength() > 0)
			{
				sb.Append(this.columnList.ToString());
			}
			if (this.valueList != null && this.valueList.GetLength() > 0)
			{
				sb.Append(" VALUES (").Append(this.valueList.ToString()).Append(")");
			}
			else if (this.selectText != null && this.selectText.GetLength() > 0)
			{
				sb.Append(" ").Append(this.selectText);
			}
			else if (this.defaultValues)
			{
				sb.Append(" DEFAULT VALUES");
			}
			string result = sb.ToString();
			return result;
		}

		/// <summary>
		/// Under the Spark dialect the base ordering is used. Otherwise each item gets an explicit
		/// direction, alias columns are quoted with the default options instead of being formatted
		/// as expressions, and NULLS FIRST/LAST is added only when the item carries a null
		/// ordering. For example, alias x descending with nulls first gives quoted x, DESC, NULLS
		/// FIRST.
		/// </summary>
		public override string FormatOrderBy(ExprList<OrderItem> list)
		{
			string result;
			if (HiveMetadataClient.IsSparkDialect)
			{
				result = base.FormatOrderBy(list);
			}
			else
			{
				SqlStringBuilder sb = new SqlStringBuilder();
				if (list != null)
				{
					ExprEnumerator<OrderItem> enumerator = list.GetEnumerator();
					try
					{
						while (enumerator.MoveNext())
						{
							OrderItem current = enumerator.Current;
							if (sb.GetLength() > 0)
							{
								sb.Append(", ");
							}
							SqlExpr expr = current.GetExpression();
							if (expr is ColumnRef && ((ColumnRef)expr).IsAlias())
							{
								sb.Append(FormatOptions.Default.Quote(((ColumnRef)expr).GetAlias()));
							}
							else
							{
								sb.Append(this.FormatExpression(current.GetExpression()));
							}
							if (SortDirection.Ascending == current.GetDirection())
							{
								sb.Append(" ASC");
							}
							else
							{
								sb.Append(" DESC");
							}
							if (current.HasNullOrdering())
							{
								if (current.IsNullsFirst())
								{
									sb.Append(" NULLS FIRST");
								}
								else
								{
									sb.Append(" NULLS LAST");
								}
							}
						}
					}
					finally
					{
						if (enumerator != null)
						{
							((IDisposable)enumerator).Dispose();
						}
					}
				}
				result = sb.ToString();
			}
			return result;
		}

		/// <summary>
		/// A parameter placeholder is used only when the literal is a parameter and
		/// SqlUtil.UseParameters is on. A null value or a Null literal type becomes NULL.
		/// </summary>
		public override string FormatLiteral(Literal literal)
		{
			string result;
			if (literal.IsParameter() && SqlUtil.UseParameters())
			{
				result = this.FormatParameter(literal);
			}
			else
			{
				LiteralFactory value = literal.GetLiteral();
				if (value.GetValue() == null || value.GetLiteralType() == LiteralType.Null)
				{
					result = "NULL";
				}
				else if (value.GetLiteralType() == LiteralType.DateTime)
				{
					// Only when retryCount is 1 do data-type codes 6, 5 and 17 get a TIMESTAMP,
					// DATE or TIME prefix; every other date-time value is plain quoted text.
					if (this.settings.retryCount == 1 && value.GetDataType() == 6)
					{
						result = "TIMESTAMP '" + value.GetText("") + "'";
					}
					else if (this.settings.retryCount == 1 && value.GetDataType() == 5)
					{
						result = "DATE '" + value.GetText("") + "'";
					}
					else if (this.settings.retryCount == 1 && value.GetDataType() == 17)
					{
						result = "TIME '" + value.GetText("") + "'";
					}
					else
					{
						result = "'" + value.GetText("") + "'";
					}
				}
				else if (value.GetLiteralType() == LiteralType.String)
				{
					// Strings go through QuoteString for backslash escaping. Other values use the
					// invariant culture, so the output does not depend on the machine's locale
					// settings.
					result = SqlLiteral.QuoteString(value.Format("", CultureInfo.InvariantCulture));
				}
				else
				{
					result = value.Format("", CultureInfo.InvariantCulture);
				}
			}
			return result;
		}

		/// <summary>
		/// The flag picks between a value-only argument form and a keyword-FROM form, decided by
		/// retryCount and a string CompareTo on the session host. For example, retryCount 1 with
		/// host "2.2.0" compares below "2.3.0", which clears the flag.
		/// </summary>
		protected internal override string FormatFunctionCall(FuncCall function)
		{
			SqlStringBuilder sb = new SqlStringBuilder();
			bool flag = true;
			if (this.settings.retryCount == 1)
			{
				if (this.settings.host.CompareTo("2.3.0") <= 0)
				{
					flag = false;
				}
			}
			if (this.settings.retryCount == 0)
			{
				if (this.settings.host.CompareTo("2.1.1") <= 0)
				{
					flag = false;
				}
			}
			string result;
			if (!flag)
			{
				// Value-only form: with two arguments only the second is written, with one
				// argument the first, and any other count throws.
				if (function.IsEscaped())
				{
					sb.Append("{");
				}
				sb.Append(function.GetName()).Append("(");
				if (function.GetArguments().GetCount() == 2)
				{
					sb.Append(this.FormatExpression(function.GetArguments().GetItem(1)));
				}
				else
				{
					if (function.GetArguments().GetCount() != 1)
					{
						throw new NotSupportedException2("CoreException", "The TRIM requires one value argument under SparkSQL " + this.settings.host);
					}
					sb.Append(this.FormatExpression(function.GetArguments().GetItem(0)));
				}
				sb.Append(")");
				if (function.IsEscaped())
				{
					sb.Append("}");
				}
				result = sb.ToString();
			}
			else
			{
				// Keyword form: three arguments give the first argument's literal text, the second
				// expression, FROM and the third; one argument is written as is; any other count
				// writes the first literal text, FROM and the second argument, so it expects at
				// least two arguments.
				if (function.IsEscaped())
				{
					sb.Append("{");
				}
				sb.Append(function.GetName()).Append("(");
				if (function.GetArguments().GetCount() == 3)
				{
					sb.Append(function.GetArguments().GetItem(0).GetLiteral().GetText("")).Append(" ");
					sb.Append(this.FormatExpression(function.GetArguments().GetItem(1)));
					sb.Append(" FROM ");
					sb.Append(this.FormatExpression(function.GetArguments().GetItem(2)));
				}
				else if (function.GetArguments().GetCount() == 1)
				{
					sb.Append(this.FormatExpression(function.GetArguments().GetItem(0)));
				}
				else
				{
					sb.Append(function.GetArguments().GetItem(0).GetLiteral().GetText("")).Append(" ");
					sb.Append(" FROM ");
					sb.Append(this.FormatExpression(function.GetArguments().GetItem(1)));
				}
				sb.Append(")");
				if (function.IsEscaped())
				{
					sb.Append("}");
				}
				result = sb.ToString();
			}
			return result;
		}

		/// <summary>
		/// EXPR calls become infix expressions and CAST calls with exactly five arguments get the
		/// FORMAT syntax; everything else is formatted by the base class.
		/// </summary>
		public override string FormatFunction(FuncCall function)
		{
			string result;
			if (KeywordValidator.EqualsIgnoreCase("EXPR", function.GetName()))
			{
				result = this.FormatOperatorExpression(function);
			}
			else if (this.IsCastWithFormat(function))
			{
				result = this.FormatCastWithFormat(function);
			}
			else
			{
				result = base.FormatFunction(function);
			}
			return result;
		}

		/// <summary>
		/// Argument order is value, type name, precision, scale and format expression. Scale is
		/// only written when precision is present, so precision 10 with scale 2 gives a type suffix
		/// of (10,2), while a null precision drops both.
		/// </summary>
		private string FormatCastWithFormat(FuncCall function)
		{
			ExprList<SqlExpr> arguments = function.GetArguments();
			SqlStringBuilder sb = new SqlStringBuilder("CAST(");
			sb.Append(this.FormatExpression(arguments.GetItem(0))).Append(" AS ").Append(arguments.GetItem(1).GetLiteral().GetText(""));
			SqlExpr precision = arguments.GetItem(2);
			SqlExpr scale = arguments.GetItem(3);
			if (!precision.GetLiteral().IsNull())
			{
				sb.Append("(").Append(precision.GetLiteral().GetText(""));
				if (!scale.GetLiteral().IsNull())
				{
					sb.Append(",").Append(scale.GetLiteral().GetText(""));
				}
				sb.Append(")");
			}
			sb.Append(" FORMAT ").Append(this.FormatExpression(arguments.GetItem(4))).Append(")");
			string result = sb.ToString();
			return result;
		}

		private bool IsCastWithFormat(FuncCall function)
		{
			bool result;
			if (KeywordValidator.EqualsIgnoreCase("CAST", function.GetName()))
			{
				result = (function.GetArguments().GetCount() == 5);
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Arguments are operator, left and right. The operator's literal text is inserted verbatim
		/// between the operands with no spaces added, and the whole result is wrapped in
		/// parentheses.
		/// </summary>
		private string FormatOperatorExpression(FuncCall function)
		{
			ExprList<SqlExpr> arguments = function.GetArguments();
			SqlExpr op = arguments.GetItem(0);
			SqlExpr left = arguments.GetItem(1);
			SqlExpr right = arguments.GetItem(2);
			SqlStringBuilder sb = new SqlStringBuilder();
			sb.Append("(");
			sb.Append(this.FormatExpression(left));
			sb.Append(op.GetLiteral().GetText(""));
			sb.Append(this.FormatExpression(right));
			sb.Append(")");
			string result = sb.ToString();
			return result;
		}

		private NameResolver resolver = null;

		/// <summary>
		/// The session whose retryCount and host values choose the literal and function syntax
		/// above.
		/// </summary>
		protected internal HiveSession settings = null;
	}

	/// <summary>
	/// Renders a column definition: the quoted name, then the type only if it has a type name.
	/// Precision and scale go in parentheses, with scale requiring precision, and NOT NULL is added
	/// for non-nullable fields, so DECIMAL with precision 10, scale 2 and not nullable gives
	/// DECIMAL(10, 2) NOT NULL after the name.
	/// </summary>
	internal sealed class ColumnDefinitionFormatter : SqlDialect
	{
		public override string GetColumnName(FieldInfo2 field)
		{
			SqlStringBuilder sb = new SqlStringBuilder();
			sb.Append(HiveDialect.Quoting.Quote(field.Name));
			if (!KeywordValidator.IsNullOrEmpty(field.TypeName))
			{
				sb.Append(" ").Append(field.TypeName);
				if (field.Precision.Length > 0)
				{
					sb.Append("(").Append(field.Precision);
					if (!KeywordValidator.IsNullOrEmpty(field.Scale))
					{
						sb.Append(", ").Append(field.Scale);
					}
					sb.Append(")");
				}
				if (!field.Nullable)
				{
					sb.Append(" NOT NULL");
				}
			}
			string result = sb.ToString();
			return result;
		}
	}

	internal class SparkDialectValidator : DialectValidatorBase
	{
		/// <summary>
		/// Stores the node's primary item first. When the boolean setting parses as true, the whole
		/// query is marked CompatibilityMode.None; otherwise the base validation decides.
		/// </summary>
		protected internal override IInfoHolder ValidateConnection(QueryNode node)
		{
			QualifiedName value = node.GetPrimaryItem();
			this.primaryItem = value;
			IInfoHolder result;
			try
			{
				if (KeywordValidator.ParseBoolean(this.GetSettings().GetValue(""), false))
				{
					result = this.SetCompatibility(CompatibilityMode.None);
				}
				else
				{
					if (node is QueryScope && ((QueryScope)node).GetWhere() != null && !"Databricks".ToLower().StartsWith("spark") && (node.GetOrderColumns() == null || node.GetOrderColumns().GetCount() == 0))
					{
						this.SetCompatibility(CompatibilityMode.Partial);
						this.MarkUnsupported(((QueryScope)node).GetWhere());
					}
					result = base.ValidateConnection(node);
				}
			}
			catch (Exception)
			{
				result = this.SetCompatibility(CompatibilityMode.None);
			}
			return result;
		}

		/// <summary>
		/// Variable references are always accepted; everything else goes to the base rule.
		/// </summary>
		protected internal override bool AllowExpression(ExprNode node)
		{
			bool result;
			if (node is VariableRef)
			{
				result = true;
			}
			else
			{
				result = base.AllowExpression(node);
			}
			return result;
		}

		/// <summary>
		/// An empty server version is treated as "0.13". Below that, UNION and CASE nodes are
		/// marked unsupported and rejected, so "0.12" rejects a CASE node while "0.13" passes it to
		/// the base check.
		/// </summary>
		protected internal override bool AllowExpressionNode(SqlExpr expression)
		{
			if (KeywordValidator.DefaultIfEmpty(this.serverInfo.GetValue("_serverversion"), "0.13").CompareTo("0.13") < 0)
			{
				if (expression is UnionNode)
				{
					this.MarkUnsupported(expression);
					return false;
				}
				if (expression is CaseNode)
				{
					this.MarkUnsupported(expression);
					return false;
				}
			}
			return base.AllowExpressionNode(expression);
		}

		/// <summary>
		/// A null table is accepted; a table that carries a join spec is always rejected.
		/// </summary>
		protected internal override bool AllowTableReference(QualifiedName table)
		{
			bool result;
			if (table == null)
			{
				result = true;
			}
			else if (table.HasJoinSpec())
			{
				result = false;
			}
			else
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Most join kinds are decided by their support flags. A left semi join needs server
		/// version 0.13 or higher (an empty version counts as 0.13) and is marked unsupported
		/// otherwise, and unknown kinds go to the base class.
		/// </summary>
		protected internal override bool AllowOperation(JoinNode join)
		{
			bool result;
			switch (join.GetKind())
			{
				case MergeMode.Inner:
					result = this.supportsInnerJoin;
					break;
				case MergeMode.Left:
					result = this.supportsLeftJoin;
					break;
				case MergeMode.Right:
					result = this.supportsRightJoin;
					break;
				case MergeMode.Full:
					result = this.supportsFullJoin;
					break;
				case MergeMode.Cross:
					result = this.supportsCrossJoin;
					break;
				case MergeMode.Natural:
					result = this.supportsNaturalJoin;
					break;
				case MergeMode.LeftSemi:
					if (KeywordValidator.DefaultIfEmpty(this.serverInfo.GetValue("_serverversion"), "0.13").CompareTo("0.13") >= 0)
					{
						result = true;
					}
					else
					{
						this.MarkUnsupported(join);
						result = false;
					}
					break;
				default:
					result = base.AllowOperation(join);
					break;
			}
			return result;
		}

		/// <summary>
		/// Every function call lowers compatibility to Partial, but whether it is allowed is still
		/// left to the base class.
		/// </summary>
		protected internal override bool AllowFunctionCall(SqlExpr expression)
		{
			if (expression is FuncCall)
			{
				this.SetCompatibility(CompatibilityMode.Partial);
			}
			return base.AllowFunctionCall(expression);
		}

		private QualifiedName primaryItem;
	}

	internal class SqlLiteral
	{
		public static string QuoteWithFormat(string value, CommandSink sink)
		{
			string result = new LiteralFormatter().Format(value, sink);
			return result;
		}

		/// <summary>
		/// Null becomes unquoted NULL. Otherwise the value is wrapped in single quotes with each
		/// backslash and single quote preceded by a backslash, so O'Brien becomes 'O\'Brien' and
		/// a\b becomes 'a\\b'.
		/// </summary>
		public static string QuoteString(string value)
		{
			SqlStringBuilder sb = new SqlStringBuilder();
			string result;
			if (value == null)
			{
				result = "NULL";
			}
			else
			{
				sb.Append("'");
				for (int i = 0; i < value.Length; i++)
				{
					char c = value[i];
					if (c == '\\' || c == '\'')
					{
						sb.Append('\\');
					}
					sb.Append(c);
				}
				sb.Append("'");
				result = sb.ToString();
			}
			return result;
		}
	}

	internal sealed class LiteralFormatter : LiteralFormatterBase
	{
		/// <summary>
		/// Null text gives NULL, and value types that need quoting go through QuoteString; the
		/// builder is sized two characters larger to leave room for the surrounding quotes.
		/// </summary>
		protected internal override string FormatValue(ValueNode node)
		{
			string result = node.GetText();
			string result2;
			if (result == null)
			{
				result2 = "NULL";
			}
			else if (this.RequiresQuoting(node.GetValueType()))
			{
				SqlStringBuilder sb = new SqlStringBuilder(result.Length + 2);
				sb.Append(SqlLiteral.QuoteString(result));
				result2 = sb.ToString();
			}
			else
			{
				result2 = result;
			}
			return result2;
		}
	}
}

#pragma warning disable IDE1006 // Naming Styles

/// <summary>
/// Thrift struct with field 1 holding a list of binary values and field 2 holding the nulls bytes;
/// Read requires both fields.
/// </summary>
[Serializable]
internal class TBinaryColumn : TBase, TAbstractBase
{
	public List<byte[]> Values
	{
		get
		{
			List<byte[]> result = this.values;
			return result;
		}
		set
		{
			this.values = value;
		}
	}

	public byte[] Nulls
	{
		get
		{
			byte[] result = this.nulls;
			return result;
		}
		set
		{
			this.nulls = value;
		}
	}

	public TBinaryColumn()
	{
	}

	/// <summary>
	/// Reads fields until Stop. Unknown IDs and fields whose wire type does not match are skipped,
	/// and a TProtocolException is thrown if either required field was not seen; the finally block
	/// restores the recursion depth even on failure.
	/// </summary>
	public void Read(TProtocol protocol)
	{
		protocol.IncrementRecursionDepth();
		try
		{
			bool isSetValues = false;
			bool isSetNulls = false;
			protocol.ReadStructBegin();
			while (true)
			{
				TField field = protocol.ReadFieldBegin();
				if (field.Type == TType.Stop)
				{
					break;
				}
				int id = field.ID;
				if (id != 1)
				{
					if (id != 2)
					{
						TProtocolUtil.Skip(protocol, field.Type);
					}
					else if (field.Type == TType.String)
					{
						this.Nulls = protocol.ReadBinary();
						isSetNulls = true;
					}
					else
					{
						TProtocolUtil.Skip(protocol, field.Type);
					}
				}
				else if (field.Type == TType.List)
				{
					// A repeated field 1 replaces any list read earlier rather than appending to
					// it.
					this.Values = new List<byte[]>();
					TList list = protocol.ReadListBegin();
					int num = 0;
					while (num < list.Count)
					{
						byte[] item = protocol.ReadBinary();
						this.Values.Add(item);
						num++;
					}
					protocol.ReadListEnd();
					isSetValues = true;
				}
				else
				{
					TProtocolUtil.Skip(protocol, field.Type);
				}
				protocol.ReadFieldEnd();
			}
			protocol.ReadStructEnd();
			if (!isSetValues)
			{
				throw new TProtocolException(1);
			}
			if (!isSetNulls)
			{
				throw new TProtocolException(1);
			}
		}
		finally
		{
			protocol.DecrementRecursionDepth();
		}
	}

	/// <summary>
	/// Writes both fields every time, in ID order, then Stop; Values must be non-null because its
	/// Count is read for the list header.
	/// </summary>
	public void Write(TProtocol protocol)
	{
		protocol.IncrementRecursionDepth();
		try
		{
			TStruct structInfo = new TStruct("TBinaryColumn");
			protocol.WriteStructBegin(structInfo);
			TField field = default(TField);
			field.Name = "values";
			field.Type = TType.List;
			field.ID = 1;
			protocol.WriteFieldBegin(field);
			protocol.WriteListBegin(new TList(TType.String, this.Values.Count));
			using (List<byte[]>.Enumerator enumerator = this.Values.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					byte[] item = enumerator.Current;
					protocol.WriteBinary(item);
				}
			}
			protocol.WriteListEnd();
			protocol.WriteFieldEnd();
			field.Name = "nulls";
			field.Type = TType.String;
			field.ID = 2;
			protocol.WriteFieldBegin(field);
			protocol.WriteBinary(this.Nulls);
			protocol.WriteFieldEnd();
			protocol.WriteFieldStop();
			protocol.WriteStructEnd();
		}
		finally
		{
			protocol.DecrementRecursionDepth();
		}
	}

	public override string ToString()
	{
		StringBuilder stringBuilder = new StringBuilder("TBinaryColumn(");
		stringBuilder.Append(", Values: ");
		stringBuilder.Append(this.Values);
		stringBuilder.Append(", Nulls: ");
		stringBuilder.Append(this.Nulls);
		stringBuilder.Append(")");
		string result = stringBuilder.ToString();
		return result;
	}

	private List<byte[]> values;

	private byte[] nulls;
}
