/*
 * Checks that every table qualifier on a column reference names a table in scope, and throws when
 * one does not. As a visitor, VisitMid walks a table and its chain of joins, collecting each
 * side's tables with TableCollector and checking each join condition through RelationshipChecker.
 * VisitFileMark and VisitFormat route columns, function arguments, relation pairs and subqueries
 * down to ValidateQualifier. Subqueries get a new QualifierChecker over a copy of the current
 * table list plus the subquery's own tables, so outer tables stay visible inside them.
 */
using System;
using System.Collections.Generic;
        
namespace DataProviders {
internal sealed class QualifierChecker: IVisitorSink {
	
	/// <summary>
	/// These are the tables visible to columns checked by this instance. VisitFileMark copies the
	/// list instead of adding to it.
	/// </summary>
	private readonly ExprList<TableReference> tables;
	
	public QualifierChecker(ExprList<TableReference>  tables): base() {
		this.tables = tables;
	}
	
	public void  VisitMid(TableReference  table) {
		// This list grows as the join chain is walked, so each join condition may refer to any
		// table to its left as well as to the table being joined.
		ExprList<TableReference>  outerTables = new ExprList<TableReference>();
		TableCollector  collector = new TableCollector(outerTables, new TableScope());
		RelationshipChecker.CheckRelations(table);
		try {
			table.Accept(collector);
		} catch (Exception error) {
			// Collection errors are rewrapped as NotSupportedException2 tagged "SqlQueryChecker",
			// keeping only the original message.
			throw new NotSupportedException2("SqlQueryChecker", KeywordValidator.GetMessage(error));
		}
		// Trace for A JOIN B ON c1 JOIN C ON c2: c1 is checked with A's tables as outer and B's as
		// inner. B's tables are then appended, so c2 sees A and B as outer and C as inner.
		while (table.HasArguments()) {
			JoinNode  join = table.GetArguments();
			ExprList<TableReference>  joinTables = new ExprList<TableReference>();
			TableCollector  joinCollector = new TableCollector(joinTables, new TableScope());
			try {
				join.GetTable().Accept(joinCollector);
			} catch (Exception error) {
				throw new NotSupportedException2("SqlQueryChecker", KeywordValidator.GetMessage(error));
			}
			if (join.GetCondition() !=  null) {
				RelationshipChecker  checker = new RelationshipChecker(outerTables, joinTables);
				try {
					join.GetCondition().Accept(checker);
				} catch (Exception error) {
					throw new NotSupportedException2("SqlQueryChecker", KeywordValidator.GetMessage(error));
				}
			}
			// Advances to the joined table so its own joins are followed next. Its relations are
			// checked before its tables join the outer list.
			table = join.GetTable();
			RelationshipChecker.CheckRelations(table);
			outerTables.AddRange(joinTables);
		}
	}
	
	public void  VisitWriter(CommandParameters  statement) { }
	
	public void  VisitFileMark(ExprNode  expression) {
		if (expression is NamedReference) 
		{
			// Cloned so this subquery's tables do not leak into sibling subqueries or back into
			// the enclosing scope.
			ExprList<TableReference>  scopeTables = (ExprList<TableReference>)this.tables.Clone();
			TableCollector  collector = new TableCollector(scopeTables, new ColumnTracker());
			// The target is cast to ScopeLink outside the try, so a different target type throws
			// InvalidCastException unwrapped.
			QueryNode  query = ((ScopeLink)expression.GetTarget()).GetScope();
			try {
				// The collector must run first, because the nested checker reads scopeTables as
				// the collector filled it.
				query.Accept((IVisitorSink) collector);
				query.Accept((IVisitorSink) new QualifierChecker(scopeTables));
			} catch (Exception error) {
				throw new NotSupportedException2("SqlQueryChecker", KeywordValidator.GetMessage(error));
			}
		} else {
			if (expression is FuncCall) 
			{
				// Each argument goes through CheckExpression, so column and binary arguments are
				// checked and other argument kinds are skipped.
				ExprList<SqlExpr>  arguments = ((FuncCall)expression).GetArguments();
				ExprEnumerator<SqlExpr> enumerator = arguments.GetItemEnumerator();
				SqlExpr argument;
				try {
					while (enumerator.MoveNext()) {
						argument = enumerator.Current;
						this.CheckExpression(argument);
					}
				} finally {
					if (enumerator !=  null) {
						((IDisposable)enumerator).Dispose();
					}
				}
			} else {
				if (expression is TableAlias) 
				{
					RelationPair  pair = (RelationPair)expression.GetTarget();
					if (pair.GetLeft() !=  null) {
						this.CheckExpression(pair.GetLeft());
					}
					if (pair.GetRight() !=  null) {
						this.CheckExpression(pair.GetRight());
					}
				} else {
					// Plain columns are checked against this instance's tables only, with no outer
					// list.
					ValidateQualifier(expression, this.tables, null);
				}
			}
		}
	}
	
	public void  VisitFormat(ValueExpr  value) {
		// Only operands that are ExprNode are checked. Any other value is ignored.
		if (value is BinaryExpr) 
		{
			BinaryExpr  binary = (BinaryExpr)value;
			if (binary.GetLeft() is ExprNode) 
			{
				this.VisitFileMark((ExprNode)binary.GetLeft());
			}
			if (binary.GetRight() is ExprNode) 
			{
				this.VisitFileMark((ExprNode)binary.GetRight());
			}
		}
	}
	
	public void  VisitStream(OtherClause  clause) { }
	
	/// <summary>
	/// A column without a qualifier always passes. The lookup uses the qualifier's GetSchemaName,
	/// first in tables and then, if nothing is found, in outerTables; either list may be null. A
	/// renamed match must be referred to by exactly its alias, with nothing before it.
	/// </summary>
	public static void ValidateQualifier(ExprNode  column, ExprList<TableReference>  tables, ExprList<TableReference> outerTables) {
		if (column.GetTable() == null) {
			return;
		}
		string alias = column.GetTable().GetSchemaName();
		TableReference match = null;
		if (tables !=  null) {
			match = FindTable(alias, tables);
		}
		if (match == null && outerTables !=  null) {
			match = FindTable(alias, outerTables);
		}
		TableReference qualifier = column.GetTable();
		string name = qualifier.GetSchemaName();
		if (match == null) {
			throw MessageFormatter.CreateException("SqlQueryChecker", "No table found with the alias '{0}'.", new object[] {name});
		}
		// Example: a renamed table found only through its GetTableName in FindTable's last scan
		// has a GetSchemaName that differs from the qualifier, so the second message is thrown.
		if (match.IsRenamed()) {
			if (KeywordValidator.AreEqual(match.GetSchemaName(), name)) {
				// Even a matching alias fails when the qualifier also carries raw text or an alias
				// name of its own.
				if (!(KeywordValidator.IsNullOrEmpty(qualifier.GetRawText()) && KeywordValidator.IsNullOrEmpty(qualifier.GetAliasName()))) {
					throw MessageFormatter.CreateException("SqlQueryChecker", "The {0} qualifier is invalid because it has extra identifiers before the table alias identifier.", new object[] {column.GetQualifiedName()});
				}
			} else {
				throw MessageFormatter.CreateException("SqlQueryChecker", "The {0} qualifier is invalid because an alias is specified for the {1} table.", new object[] {column.GetQualifiedName(), match.Render()});
			}
		}
	}
	
	/// <summary>
	/// Precedence is: the last non-renamed table whose table name matches (ignoring case), then the
	/// last renamed table whose schema name matches, then the first table matching on either name,
	/// else null. The first two loops never break, which is why later entries win there.
	/// </summary>
	private static TableReference FindTable(string alias, ExprList<TableReference> tables) {
		TableReference  byName = null;
		ExprEnumerator<TableReference> enumerator = tables.GetItemEnumerator();
		TableReference table;
		try {
			while (enumerator.MoveNext()) {
				table = enumerator.Current;
				if (!table.IsRenamed() && KeywordValidator.EqualsIgnoreCase(alias, table.GetTableName())) {
					byName = table;
				}
			}
		} finally {
			if (enumerator !=  null) {
				((IDisposable)enumerator).Dispose();
			}
		}
		TableReference  byAlias = null;
		enumerator = tables.GetItemEnumerator();
		try {
			while (enumerator.MoveNext()) {
				table = enumerator.Current;
				if (table.IsRenamed() && KeywordValidator.EqualsIgnoreCase(alias, table.GetSchemaName())) {
					byAlias = table;
				}
			}
		} finally {
			if (enumerator !=  null) {
				((IDisposable)enumerator).Dispose();
			}
		}
		TableReference  result;
		if (byName !=  null) {
			result = byName;
		} else {
			if (byAlias !=  null) {
				result = byAlias;
			} else {
				result = null;
				enumerator = tables.GetItemEnumerator();
				try {
					while (enumerator.MoveNext()) {
						table = enumerator.Current;
						if (KeywordValidator.EqualsIgnoreCase(alias, table.GetTableName())) {
							result = table;
							break;
						}
						if (KeywordValidator.EqualsIgnoreCase(alias, table.GetSchemaName())) {
							result = table;
							break;
						}
					}
				} finally {
					if (enumerator !=  null) {
						((IDisposable)enumerator).Dispose();
					}
				}
			}
		}
		return result;
	}
	
	/// <summary>
	/// ExprNode is tested first. Anything that is neither type is not checked.
	/// </summary>
	private void  CheckExpression(SqlExpr expression) {
		if (expression is ExprNode) 
		{
			this.VisitFileMark((ExprNode)expression);
		} else {
			if (expression is BinaryExpr) 
			{
				this.VisitFormat((ValueExpr)expression);
			}
		}
	}
}

}
