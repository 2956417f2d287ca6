/*
 * Translates an Entity Framework command-tree predicate into an EvdeFen.Sql expression tree, with
 * each Visit overload building a SqlCriteria, SqlCondition, SqlValueExpression or SqlFormulaColumn
 * from the results of visiting its children. Comparisons, AND/OR/NOT, null tests, parameters,
 * constants, columns, EDM functions, CASE, CAST and IsEmpty are translated, while the other
 * overridden node kinds go to CommandTreeSqlGenerator.ThrowUnsupportedExpression. Column
 * references are resolved through a table-alias dictionary supplied by SetTables, which must
 * therefore be called before visiting. IndexOf comparisons are rewritten as LIKE, and for
 * parameters the wanted pattern is recorded in a shared parameter-to-format table. Nested
 * projections are rendered by SqlQueryVisitor and parsed back into a subquery.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Common.CommandTrees.Internal;
using System.Data.Entity.Core.Common.Internal.Materialization;
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity.Core.Mapping;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Core.Objects.ELinq;
using System.Data.Entity.Core.Query.PlanCompiler;
using System.Data.Entity.Core.SchemaObjectModel;
using System.Data.Entity.Core.Update.Internal;
using System.Data.Entity.Resources;
using System.Data.Entity.Spatial;
using System.Data.Entity.Utilities;
using System.Globalization;
using System.Runtime.Versioning;

using EvdeFen.Sql;

namespace SqlCommandTranslation
{
	// The DbExpressionVisitor to generate the SqlExpression
	internal class PredicateVisitor : DbExpressionVisitor<SqlExpression>
	{
		/// <summary>
		/// Maps a parameter name to a format string such as "{0}%", filled in by the IndexOf
		/// rewrite and handed on to any SqlQueryVisitor created for a nested projection.
		/// </summary>
		private TypedHashtable<string, string> mParameterToConstantMappings;

		private Boolean mUpdate;

		/// <summary>
		/// Used to look up store type names for CAST and passed to nested SqlQueryVisitor
		/// instances.
		/// </summary>
		private DbProviderManifest mProviderManifest;

		/// <summary>
		/// Table name passed to SqlQueryVisitor.Translate when a projection is turned into a
		/// subquery; null when either shorter constructor is used.
		/// </summary>
		private string mTableName;

		/// <summary>
		/// Alias-to-table lookup used by every column translation; it stays null until SetTables is
		/// called.
		/// </summary>
		protected Dictionary<string, SqlTable> tables;

		/// <summary>
		/// Chains to the three-argument constructor, which in turn chains to the full one with a
		/// null table name.
		/// </summary>
		public PredicateVisitor(DbProviderManifest sqlmanifest, ref TypedHashtable<string, string> parameterToConstantMappings)
			: this(sqlmanifest, false, ref parameterToConstantMappings)
		{
		}

		public PredicateVisitor(DbProviderManifest sqlmanifest, Boolean update, ref TypedHashtable<string, string> parameterToConstantMappings)
			: this(sqlmanifest, false, ref parameterToConstantMappings, null)
		{
		}

		public PredicateVisitor(DbProviderManifest sqlmanifest, Boolean update, ref TypedHashtable<string, string> parameterToConstantMappings, string tableName)
		{
			this.mUpdate = update;
			this.mParameterToConstantMappings = parameterToConstantMappings;
			this.mProviderManifest = sqlmanifest;
			this.mTableName = tableName;
		}

		/// <summary>
		/// Must be called before visiting any tree that contains property expressions, because
		/// those visits pass this dictionary to CreatePropertyColumn.
		/// </summary>
		public void SetTables(Dictionary<string, EvdeFen.Sql.SqlTable> tableAliasLookup)
		{
			this.tables = tableAliasLookup;
		}

		/// <summary>
		/// Succeeds only for constants whose primitive kind is Byte, SByte, Int16 or Int32; Int64,
		/// decimal, string and non-primitive constants return false.
		/// </summary>
		static internal bool TryGetIntegerConstant(System.Data.Entity.Core.Common.CommandTrees.DbConstantExpression expression, out Int32 value)
		{
			Boolean ret = false;

			// On failure the out value is left at -1, which callers must not treat as a real
			// constant.
			value = -1;

			PrimitiveTypeKind valueType;
			if (MetadataAnnotations.TryGetPrimitiveTypeKind(expression.ResultType, out valueType))
			{
				switch (valueType)
				{
					case PrimitiveTypeKind.Byte:
					case PrimitiveTypeKind.SByte:
					case PrimitiveTypeKind.Int16:
					case PrimitiveTypeKind.Int32:
						ret = true;
						// The invariant culture is used so the conversion does not depend on the
						// thread's culture settings.
						value = Convert.ToInt32(expression.Value, CultureInfo.InvariantCulture);
						break;
				}
			}

			return ret;
		}

		/// <summary>
		/// Turns a comparison into a SqlCriteria, first trying to recognise a string-containment
		/// test written as IndexOf. Arguments[0] is the searched-for text and Arguments[1] the
		/// property. For example, IndexOf('ab', Name) = 1 becomes Name LIKE 'ab%', and
		/// IndexOf('ab', Name) &gt; 0 becomes Name LIKE '%ab%'. Any shape that does not match falls
		/// through to a plain comparison.
		/// </summary>
		public override EvdeFen.Sql.SqlExpression Visit(System.Data.Entity.Core.Common.CommandTrees.DbComparisonExpression dbExpression)
		{
			bool flag = false;
			EvdeFen.Sql.SqlExpression left = null;
			EvdeFen.Sql.ComparisonType op = EvdeFen.Sql.ComparisonType.EqualTo;
			EvdeFen.Sql.SqlExpression right = null;

			// The rewrite only applies when a function call is on the left and a constant on the
			// right; the mirrored form is translated as an ordinary comparison.
			if ((dbExpression.Left is System.Data.Entity.Core.Common.CommandTrees.DbFunctionExpression) && (dbExpression.Right is System.Data.Entity.Core.Common.CommandTrees.DbConstantExpression))
			{
				System.Data.Entity.Core.Common.CommandTrees.DbConstantExpression constantExpression = (System.Data.Entity.Core.Common.CommandTrees.DbConstantExpression)dbExpression.Right;
				System.Data.Entity.Core.Common.CommandTrees.DbFunctionExpression functionExpression = (System.Data.Entity.Core.Common.CommandTrees.DbFunctionExpression)dbExpression.Left;

				// The function name is lower-cased so that any capitalisation of IndexOf matches.
				if (functionExpression.Function.Name.ToLowerInvariant().Equals("indexof"))
				{
					Int32 val = 0;

					if (PredicateVisitor.TryGetIntegerConstant((System.Data.Entity.Core.Common.CommandTrees.DbConstantExpression)dbExpression.Right, out val))
					{
						// Equality with 1 means the text starts at the first position, so only a
						// trailing wildcard is added.
						if ((dbExpression.ExpressionKind == DbExpressionKind.Equals) && val == 1)
						{
							if ((functionExpression.Arguments[0] is System.Data.Entity.Core.Common.CommandTrees.DbConstantExpression)
								&& (functionExpression.Arguments[1] is System.Data.Entity.Core.Common.CommandTrees.DbPropertyExpression))
							{
								// The constant's value is concatenated with "%" into a string
								// literal, so a non-string constant is converted through its
								// ToString form.
								right = new EvdeFen.Sql.SqlValueExpression(new EvdeFen.Sql.SqlValue(EvdeFen.Sql.SqlValueType.String, ((System.Data.Entity.Core.Common.CommandTrees.DbConstantExpression)functionExpression.Arguments[0]).Value + "%"));
								left = functionExpression.Arguments[1].Accept(this);
								op = EvdeFen.Sql.ComparisonType.Like;
								flag = true;
							}
							else if ((functionExpression.Arguments[0] is System.Data.Entity.Core.Common.CommandTrees.DbParameterReferenceExpression)
								&& (functionExpression.Arguments[1] is System.Data.Entity.Core.Common.CommandTrees.DbPropertyExpression))
							{
								System.Data.Entity.Core.Common.CommandTrees.DbParameterReferenceExpression exp = (System.Data.Entity.Core.Common.CommandTrees.DbParameterReferenceExpression)functionExpression.Arguments[0];

								// For a parameter the SQL keeps the plain @name placeholder; the
								// wildcard pattern goes into the mapping table instead, so the
								// caller can format the parameter's value as "value%" before
								// execution.
								right = new EvdeFen.Sql.SqlValueExpression("@" + exp.ParameterName);
								left = functionExpression.Arguments[1].Accept(this);
								op = EvdeFen.Sql.ComparisonType.Like;
								flag = true;

								mParameterToConstantMappings.Add(exp.ParameterName, "{0}%");
							}
						}
						else if ((dbExpression.ExpressionKind == DbExpressionKind.GreaterThan) && val == 0)
						{
							// Greater than 0 means the text occurs anywhere, so the pattern is
							// wrapped in wildcards on both sides.
							if (functionExpression.Arguments.Count > 0 && (functionExpression.Arguments[0] is System.Data.Entity.Core.Common.CommandTrees.DbConstantExpression) && (functionExpression.Arguments[1] is System.Data.Entity.Core.Common.CommandTrees.DbPropertyExpression))
							{
								right = new EvdeFen.Sql.SqlValueExpression(new EvdeFen.Sql.SqlValue(EvdeFen.Sql.SqlValueType.String, "%" + ((System.Data.Entity.Core.Common.CommandTrees.DbConstantExpression)functionExpression.Arguments[0]).Value + "%"));
								left = functionExpression.Arguments[1].Accept(this);
								op = EvdeFen.Sql.ComparisonType.Like;
								flag = true;
							}
							else if ((functionExpression.Arguments[0] is System.Data.Entity.Core.Common.CommandTrees.DbParameterReferenceExpression)
								&& (functionExpression.Arguments[1] is System.Data.Entity.Core.Common.CommandTrees.DbPropertyExpression))
							{
								System.Data.Entity.Core.Common.CommandTrees.DbParameterReferenceExpression exp = (System.Data.Entity.Core.Common.CommandTrees.DbParameterReferenceExpression)functionExpression.Arguments[0];

								right = new EvdeFen.Sql.SqlValueExpression("@" + exp.ParameterName);
								left = functionExpression.Arguments[1].Accept(this);
								op = EvdeFen.Sql.ComparisonType.Like;
								flag = true;

								// Records "%{0}%" so the parameter's value is later wrapped in
								// wildcards on both sides.
								mParameterToConstantMappings.Add(exp.ParameterName, "%{0}%");
							}
						}
					}
				}
			}

			// Reached for every comparison that was not rewritten, including IndexOf compared with
			// other numbers or other operators.
			if (!flag)
			{
				left = dbExpression.Left.Accept(this);
				right = dbExpression.Right.Accept(this);
				// Throws NotSupportedException for any comparison kind outside the six relational
				// operators.
				op = GetComparisonType(dbExpression.ExpressionKind);
			}

			EvdeFen.Sql.SqlExpression sqlExpression = new EvdeFen.Sql.SqlCriteria(left, op, right);

			return sqlExpression;
		}

		/// <summary>
		/// Resolves the property to a column through the alias lookup set by SetTables.
		/// </summary>
		public override EvdeFen.Sql.SqlExpression Visit(System.Data.Entity.Core.Common.CommandTrees.DbPropertyExpression dbExpression)
		{
			EvdeFen.Sql.SqlExpression sqlExpression = CommandTreeSqlGenerator.CreatePropertyColumn(dbExpression, null, this.tables);

			return sqlExpression;
		}

		/// <summary>
		/// A bare constant becomes a value through CreateConstantValue, whereas a constant inside
		/// an EDM function call goes through CreateDefaultConstantColumn instead.
		/// </summary>
		public override EvdeFen.Sql.SqlExpression Visit(System.Data.Entity.Core.Common.CommandTrees.DbConstantExpression dbExpression)
		{
			EvdeFen.Sql.SqlExpression sqlExpression = CommandTreeSqlGenerator.CreateConstantValue(dbExpression);

			return sqlExpression;
		}

		/// <summary>
		/// The parameter is emitted by name with an "@" prefix; its value is not looked at here.
		/// </summary>
		public override EvdeFen.Sql.SqlExpression Visit(System.Data.Entity.Core.Common.CommandTrees.DbParameterReferenceExpression dbExpression)
		{
			EvdeFen.Sql.SqlExpression sqlExpression = new EvdeFen.Sql.SqlValueExpression("@" + dbExpression.ParameterName);

			return sqlExpression;
		}

		public override EvdeFen.Sql.SqlExpression Visit(System.Data.Entity.Core.Common.CommandTrees.DbLikeExpression dbExpression)
		{
			EvdeFen.Sql.SqlExpression sqlExpression = new EvdeFen.Sql.SqlCriteria(dbExpression.Argument.Accept(this), EvdeFen.Sql.ComparisonType.Like, dbExpression.Pattern.Accept(this));

			return sqlExpression;
		}

		/// <summary>
		/// The left operand is visited before the right, because C# evaluates arguments from left
		/// to right.
		/// </summary>
		public override EvdeFen.Sql.SqlExpression Visit(System.Data.Entity.Core.Common.CommandTrees.DbAndExpression dbExpression)
		{
			EvdeFen.Sql.SqlExpression sqlExpression = new EvdeFen.Sql.SqlCondition(dbExpression.Left.Accept(this), EvdeFen.Sql.SqlLogicalOperator.AndCondition, dbExpression.Right.Accept(this));

			return sqlExpression;
		}

		public override EvdeFen.Sql.SqlExpression Visit(System.Data.Entity.Core.Common.CommandTrees.DbOrExpression dbExpression)
		{
			EvdeFen.Sql.SqlExpression sqlExpression = new EvdeFen.Sql.SqlCondition(dbExpression.Left.Accept(this), EvdeFen.Sql.SqlLogicalOperator.OrCondition, dbExpression.Right.Accept(this));

			return sqlExpression;
		}

		/// <summary>
		/// Maps the six relational command-tree kinds to their SQL comparison types; every other
		/// kind raises NotSupportedException naming the operator.
		/// </summary>
		private EvdeFen.Sql.ComparisonType GetComparisonType(System.Data.Entity.Core.Common.CommandTrees.DbExpressionKind values)
		{
			EvdeFen.Sql.ComparisonType ret;

			switch (values)
			{
				case System.Data.Entity.Core.Common.CommandTrees.DbExpressionKind.Equals:
					ret = EvdeFen.Sql.ComparisonType.EqualTo;
					break;
				case System.Data.Entity.Core.Common.CommandTrees.DbExpressionKind.GreaterThan:
					ret = EvdeFen.Sql.ComparisonType.GreaterThan;
					break;
				case System.Data.Entity.Core.Common.CommandTrees.DbExpressionKind.GreaterThanOrEquals:
					ret = EvdeFen.Sql.ComparisonType.GreaterThanOrEqualTo;
					break;
				case System.Data.Entity.Core.Common.CommandTrees.DbExpressionKind.LessThan:
					ret = EvdeFen.Sql.ComparisonType.LessThan;
					break;
				case System.Data.Entity.Core.Common.CommandTrees.DbExpressionKind.LessThanOrEquals:
					ret = EvdeFen.Sql.ComparisonType.LessThanOrEqualTo;
					break;
				case System.Data.Entity.Core.Common.CommandTrees.DbExpressionKind.NotEquals:
					ret = EvdeFen.Sql.ComparisonType.NotEqualTo;
					break;
				default:
					throw (new System.NotSupportedException(MessageFormatter.Format("Operator {0} is not supported.", values)));
			}

			return ret;
		}

		/// <summary>
		/// Renders as "argument IS NULL" by comparing with the library's null value instance.
		/// </summary>
		public override EvdeFen.Sql.SqlExpression Visit(System.Data.Entity.Core.Common.CommandTrees.DbIsNullExpression dbExpression)
		{
			EvdeFen.Sql.SqlExpression sqlExpression = new EvdeFen.Sql.SqlCriteria(dbExpression.Argument.Accept(this), ComparisonType.Is, new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValue.GetNullValueInstance()));

			return sqlExpression;
		}

		/// <summary>
		/// Wraps the translated argument in a NOT condition; the argument can be any supported
		/// predicate, including an IsEmpty test.
		/// </summary>
		public override EvdeFen.Sql.SqlExpression Visit(DbNotExpression dbExpression)
		{
			EvdeFen.Sql.SqlExpression ret = new EvdeFen.Sql.SqlConditionNot(dbExpression.Argument.Accept(this));

			return ret;
		}

		/// <summary>
		/// Only functions in the EDM namespace (compared case-insensitively) are translated, and
		/// then only when every argument is a column or a constant. Any other argument makes the
		/// whole call unsupported; if the throw helper returns, the result is null.
		/// </summary>
		public override EvdeFen.Sql.SqlExpression Visit(DbFunctionExpression dbExpression)
		{
			EvdeFen.Sql.SqlExpression ret = null;

			if (dbExpression.Function.NamespaceName.Equals("EDM", StringComparison.InvariantCultureIgnoreCase))
			{
				string funcName = dbExpression.Function.Name;
				EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> args = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression>();

				foreach (System.Data.Entity.Core.Common.CommandTrees.DbExpression arg in dbExpression.Arguments)
				{
					if (arg is System.Data.Entity.Core.Common.CommandTrees.DbPropertyExpression)
					{
						System.Data.Entity.Core.Common.CommandTrees.DbPropertyExpression propExp = (System.Data.Entity.Core.Common.CommandTrees.DbPropertyExpression)arg;
						args.Add(CommandTreeSqlGenerator.CreatePropertyColumn(propExp, null, this.tables));
					}
					else if (arg is System.Data.Entity.Core.Common.CommandTrees.DbConstantExpression)
					{
						System.Data.Entity.Core.Common.CommandTrees.DbConstantExpression constExp = (System.Data.Entity.Core.Common.CommandTrees.DbConstantExpression)arg;
						args.Add(CommandTreeSqlGenerator.CreateDefaultConstantColumn(constExp));
					}
					else
					{
						CommandTreeSqlGenerator.ThrowUnsupportedExpression(dbExpression);
						return null;
					}
				}

				// The function's name is used unchanged as the formula name, with arguments kept
				// in their original order.
				ret = new EvdeFen.Sql.SqlFormulaColumn(funcName, args);
			}
			else
			{
				// Store-specific and user-defined functions are not translated.
				CommandTreeSqlGenerator.ThrowUnsupportedExpression(dbExpression);
				ret = null;
			}

			return ret;
		}

		/// <summary>
		/// Renders a nested projection to SQL text with a new SqlQueryVisitor that shares this
		/// visitor's mapping table and table name, parses the text back, and wraps the resulting
		/// SELECT as a subquery expression.
		/// </summary>
		public override EvdeFen.Sql.SqlExpression Visit(DbProjectExpression dbExpression)
		{
			System.Data.Entity.Core.Common.CommandTrees.DbProjectExpression projectExp = dbExpression;

			SqlQueryVisitor visitor = new SqlQueryVisitor(mProviderManifest, ref mParameterToConstantMappings);

			string[] sql = visitor.Translate(projectExp, this.mTableName);

			// Only the first SQL string returned by Translate is parsed, so any further strings in
			// the array are ignored.
			SqlParser sqlParser = SqlParser.Parse(sql[0]);

			EvdeFen.Sql.SqlExpression expr = new EvdeFen.Sql.SqlSubQueryExpression(sqlParser.GetSelect());

			return expr;
		}

		/// <summary>
		/// Bare table scans are not translated as predicates.
		/// </summary>
		public override EvdeFen.Sql.SqlExpression Visit(DbScanExpression dbExpression)
		{
			CommandTreeSqlGenerator.ThrowUnsupportedExpression(dbExpression);
			EvdeFen.Sql.SqlExpression sqlExpression = null;

			return sqlExpression;
		}

		public override EvdeFen.Sql.SqlExpression Visit(DbNewInstanceExpression dbExpression)
		{
			CommandTreeSqlGenerator.ThrowUnsupportedExpression(dbExpression);
			EvdeFen.Sql.SqlExpression sqlExpression = null;

			return sqlExpression;
		}

		public override EvdeFen.Sql.SqlExpression Visit(DbFilterExpression dbExpression)
		{
			CommandTreeSqlGenerator.ThrowUnsupportedExpression(dbExpression);
			EvdeFen.Sql.SqlExpression sqlExpression = null;

			return sqlExpression;
		}

		public override EvdeFen.Sql.SqlExpression Visit(DbSortExpression dbExpression)
		{
			CommandTreeSqlGenerator.ThrowUnsupportedExpression(dbExpression);
			EvdeFen.Sql.SqlExpression sqlExpression = null;

			return sqlExpression;
		}

		/// <summary>
		/// Catch-all for node kinds that have no more specific overload.
		/// </summary>
		public override EvdeFen.Sql.SqlExpression Visit(DbExpression dbExpression)
		{
			CommandTreeSqlGenerator.ThrowUnsupportedExpression(dbExpression);
			EvdeFen.Sql.SqlExpression sqlExpression = null;

			return sqlExpression;
		}

		public override EvdeFen.Sql.SqlExpression Visit(System.Data.Entity.Core.Common.CommandTrees.DbApplyExpression dbExpression)
		{
			CommandTreeSqlGenerator.ThrowUnsupportedExpression(dbExpression);
			EvdeFen.Sql.SqlExpression sqlExpression = null;

			return sqlExpression;
		}

		public override EvdeFen.Sql.SqlExpression Visit(DbArithmeticExpression dbExpression)
		{
			CommandTreeSqlGenerator.ThrowUnsupportedExpression(dbExpression);
			EvdeFen.Sql.SqlExpression sqlExpression = null;

			return sqlExpression;
		}

		/// <summary>
		/// Builds a CASE formula whose argument list starts with a null slot for the missing input
		/// expression, followed by each WHEN and THEN pair and finally the ELSE branch. For two
		/// WHEN clauses the list is [null, when1, then1, when2, then2, else], six items in all.
		/// </summary>
		public override EvdeFen.Sql.SqlExpression Visit(DbCaseExpression dbExpression)
		{
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> arguments = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression>();

			for (int i = 0; i < dbExpression.When.Count; i++)
			{
				// The null placeholder is added only once and only when at least one WHEN exists;
				// with none, the list holds just the ELSE result.
				if (i == 0)
				{
					arguments.Add(null);
				}

				arguments.Add(dbExpression.When[i].Accept(this));
				arguments.Add(dbExpression.Then[i].Accept(this));
			}

			arguments.Add(dbExpression.Else.Accept(this));

			EvdeFen.Sql.SqlExpression sqlExpr = new EvdeFen.Sql.SqlFormulaColumn("CASE", arguments);

			return sqlExpr;
		}

		/// <summary>
		/// Builds a CAST formula whose first argument is the translated operand and whose second is
		/// the provider's store type name for the target type, passed as a string value.
		/// </summary>
		public override EvdeFen.Sql.SqlExpression Visit(DbCastExpression dbExpression)
		{
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> arguments = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression>();

			arguments.Add(dbExpression.Argument.Accept(this));
			// GetStoreType maps the conceptual result type to the provider's storage type, and its
			// EDM type name becomes the target type text.
			arguments.Add(new EvdeFen.Sql.SqlValueExpression(new EvdeFen.Sql.SqlValue(EvdeFen.Sql.SqlValueType.String, mProviderManifest.GetStoreType(dbExpression.ResultType).EdmType.Name)));

			EvdeFen.Sql.SqlExpression sqlExpr = new EvdeFen.Sql.SqlFormulaColumn("CAST", arguments);

			return sqlExpr;
		}

		public override EvdeFen.Sql.SqlExpression Visit(DbCrossJoinExpression dbExpression)
		{
			CommandTreeSqlGenerator.ThrowUnsupportedExpression(dbExpression);
			EvdeFen.Sql.SqlExpression sqlExpression = null;

			return sqlExpression;
		}

		public override EvdeFen.Sql.SqlExpression Visit(DbDerefExpression dbExpression)
		{
			CommandTreeSqlGenerator.ThrowUnsupportedExpression(dbExpression);
			EvdeFen.Sql.SqlExpression sqlExpression = null;

			return sqlExpression;
		}

		public override EvdeFen.Sql.SqlExpression Visit(DbDistinctExpression dbExpression)
		{
			CommandTreeSqlGenerator.ThrowUnsupportedExpression(dbExpression);
			EvdeFen.Sql.SqlExpression sqlExpression = null;

			return sqlExpression;
		}

		public override EvdeFen.Sql.SqlExpression Visit(DbElementExpression dbExpression)
		{
			CommandTreeSqlGenerator.ThrowUnsupportedExpression(dbExpression);
			EvdeFen.Sql.SqlExpression sqlExpression = null;

			return sqlExpression;
		}

		public override EvdeFen.Sql.SqlExpression Visit(DbEntityRefExpression dbExpression)
		{
			CommandTreeSqlGenerator.ThrowUnsupportedExpression(dbExpression);
			EvdeFen.Sql.SqlExpression sqlExpression = null;

			return sqlExpression;
		}

		public override EvdeFen.Sql.SqlExpression Visit(DbExceptExpression dbExpression)
		{
			CommandTreeSqlGenerator.ThrowUnsupportedExpression(dbExpression);
			EvdeFen.Sql.SqlExpression sqlExpression = null;

			return sqlExpression;
		}

		public override EvdeFen.Sql.SqlExpression Visit(DbGroupByExpression dbExpression)
		{
			CommandTreeSqlGenerator.ThrowUnsupportedExpression(dbExpression);
			EvdeFen.Sql.SqlExpression sqlExpression = null;

			return sqlExpression;
		}

		public override EvdeFen.Sql.SqlExpression Visit(DbIntersectExpression dbExpression)
		{
			CommandTreeSqlGenerator.ThrowUnsupportedExpression(dbExpression);
			EvdeFen.Sql.SqlExpression sqlExpression = null;

			return sqlExpression;
		}

		/// <summary>
		/// Translates an emptiness test as a NOT EXISTS formula over the translated argument, which
		/// is typically a projection turned into a subquery.
		/// </summary>
		public override EvdeFen.Sql.SqlExpression Visit(DbIsEmptyExpression dbExpression)
		{
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> arguments = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression>();

			arguments.Add(dbExpression.Argument.Accept(this));

			EvdeFen.Sql.SqlExpression sqlExpr = new EvdeFen.Sql.SqlFormulaColumn("NOT EXISTS", arguments);

			return sqlExpr;
		}

		public override EvdeFen.Sql.SqlExpression Visit(DbIsOfExpression dbExpression)
		{
			CommandTreeSqlGenerator.ThrowUnsupportedExpression(dbExpression);
			EvdeFen.Sql.SqlExpression sqlExpression = null;

			return sqlExpression;
		}

		public override EvdeFen.Sql.SqlExpression Visit(DbJoinExpression dbExpression)
		{
			CommandTreeSqlGenerator.ThrowUnsupportedExpression(dbExpression);
			EvdeFen.Sql.SqlExpression sqlExpression = null;

			return sqlExpression;
		}

		public override EvdeFen.Sql.SqlExpression Visit(DbLimitExpression dbExpression)
		{
			CommandTreeSqlGenerator.ThrowUnsupportedExpression(dbExpression);
			EvdeFen.Sql.SqlExpression sqlExpression = null;

			return sqlExpression;
		}

		/// <summary>
		/// Only a null literal of Boolean type is translated, and it becomes the value false. A
		/// null of any other type is unsupported.
		/// </summary>
		public override EvdeFen.Sql.SqlExpression Visit(System.Data.Entity.Core.Common.CommandTrees.DbNullExpression dbExpression)
		{
			EvdeFen.Sql.SqlExpression sqlExpr = null;

			// The Boolean check compares the result type with the EDM primitive Boolean type by
			// reference.
			if ((dbExpression.ExpressionKind == DbExpressionKind.Null)
				&& (dbExpression.ResultType.EdmType == PrimitiveType.GetEdmPrimitiveType(PrimitiveTypeKind.Boolean).GetEdmPrimitiveType()))
			{
				sqlExpr = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.Boolean, "false");
			}
			else
			{
				CommandTreeSqlGenerator.ThrowUnsupportedExpression(dbExpression);
				sqlExpr = null;
			}

			return sqlExpr;
		}

		public override EvdeFen.Sql.SqlExpression Visit(DbOfTypeExpression dbExpression)
		{
			CommandTreeSqlGenerator.ThrowUnsupportedExpression(dbExpression);
			EvdeFen.Sql.SqlExpression sqlExpression = null;

			return sqlExpression;
		}

		public override EvdeFen.Sql.SqlExpression Visit(DbQuantifierExpression dbExpression)
		{
			CommandTreeSqlGenerator.ThrowUnsupportedExpression(dbExpression);
			EvdeFen.Sql.SqlExpression sqlExpression = null;

			return sqlExpression;
		}

		public override EvdeFen.Sql.SqlExpression Visit(DbRefExpression dbExpression)
		{
			CommandTreeSqlGenerator.ThrowUnsupportedExpression(dbExpression);
			EvdeFen.Sql.SqlExpression sqlExpression = null;

			return sqlExpression;
		}

		public override EvdeFen.Sql.SqlExpression Visit(DbRefKeyExpression dbExpression)
		{
			CommandTreeSqlGenerator.ThrowUnsupportedExpression(dbExpression);
			EvdeFen.Sql.SqlExpression sqlExpression = null;

			return sqlExpression;
		}

		public override EvdeFen.Sql.SqlExpression Visit(DbRelationshipNavigationExpression dbExpression)
		{
			CommandTreeSqlGenerator.ThrowUnsupportedExpression(dbExpression);
			EvdeFen.Sql.SqlExpression sqlExpression = null;

			return sqlExpression;
		}

		public override EvdeFen.Sql.SqlExpression Visit(DbSkipExpression dbExpression)
		{
			CommandTreeSqlGenerator.ThrowUnsupportedExpression(dbExpression);
			EvdeFen.Sql.SqlExpression sqlExpression = null;

			return sqlExpression;
		}

		public override EvdeFen.Sql.SqlExpression Visit(DbTreatExpression dbExpression)
		{
			CommandTreeSqlGenerator.ThrowUnsupportedExpression(dbExpression);
			EvdeFen.Sql.SqlExpression sqlExpression = null;

			return sqlExpression;
		}

		public override EvdeFen.Sql.SqlExpression Visit(DbUnionAllExpression dbExpression)
		{
			CommandTreeSqlGenerator.ThrowUnsupportedExpression(dbExpression);
			EvdeFen.Sql.SqlExpression sqlExpression = null;

			return sqlExpression;
		}

		/// <summary>
		/// Variable references, such as bindings introduced by filters or projections, are not
		/// translated by this visitor.
		/// </summary>
		public override EvdeFen.Sql.SqlExpression Visit(DbVariableReferenceExpression dbExpression)
		{
			CommandTreeSqlGenerator.ThrowUnsupportedExpression(dbExpression);
			EvdeFen.Sql.SqlExpression sqlExpression = null;

			return sqlExpression;
		}
	}
}
