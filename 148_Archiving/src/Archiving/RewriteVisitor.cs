/*
 * Walks a query tree and collects the object names that the PatternMatcher accepts into the
 * caller's list, using the matcher's gm form of each name. It descends into subqueries, common
 * table expressions, derived tables and conditions that wrap queries. Subqueries and CTEs reached
 * through an ObjectName are walked by a fresh visitor with its own list, and that list is appended
 * afterwards. Condition subqueries reuse this visitor. Column references then rewrite matching
 * collected names, and any failure in a nested walk is rethrown as an internal error report.
 */
using System;
using System.Data.Odbc;
using System.Data.Common;
using System.Transactions;

namespace Archiving {
	internal sealed class RewriteVisitor : QueryVisitor {
		private readonly BufferList<ObjectName> names;
		private readonly PatternMatcher matcher;

		public RewriteVisitor(BufferList<ObjectName> names, PatternMatcher matcher) {
			this.names = names;
			this.matcher = matcher;
		}

		public void Visit(ObjectName name) {
			QueryBlock subquery;
			BufferList<ObjectName> subqueryNames;
			RewriteVisitor subqueryVisitor;
			System.Exception error;
			ObjectName cteQuery;
			BufferList<ObjectName> cteNames;
			RewriteVisitor cteVisitor;
			Cursor cursor;
			ObjectName joined;
			DerivedTableNode derived;
			ObjectName inner;
			PivotDefinition pivot;

			// Only one branch runs: subquery when nn() holds, otherwise CTE when nd() holds,
			// otherwise table or function plus joined names.
			bool skip = !name.nn();
			if (!skip) {
				skip = !matcher.gd(name, MatchKind.Subquery);
				if (!skip) {
					this.names.Add(matcher.gm(name, MatchKind.Subquery));
				}

				// skip is reassigned here, so one name can be both added and descended into.
				skip = !matcher.gW(name, MatchKind.Subquery);
				if (!skip) {
					subquery = name.t();
					// A separate list keeps the nested names apart until the nested walk has
					// finished without throwing.
					subqueryNames = new BufferList<ObjectName>();
					subqueryVisitor = new RewriteVisitor(subqueryNames, matcher);
				
					try {
						subquery.Accept(subqueryVisitor);
					} catch (System.Exception ex) {
						error = ex;
						// Any failure becomes an internal error that carries the original
						// exception's message.
						throw ExceptionFactory.ToHttpTestException(error, new ErrorReport(ErrorCode.Internal, StringUtil.GetExceptionMessage(error)));
					}

					this.names.A(subqueryNames);
				}
			} else {
				skip = !name.nd();
				if (!skip) {
					skip = !matcher.gd(name, MatchKind.CommonTableExpression);
					if (!skip) {
						this.names.Add(matcher.gm(name, MatchKind.CommonTableExpression));
					}

					skip = !matcher.gW(name, MatchKind.CommonTableExpression);
					if (!skip) {
						cteQuery = name.K();
						cteNames = new BufferList<ObjectName>();
						cteVisitor = new RewriteVisitor(cteNames, matcher);

						try {
							cteQuery.Accept(cteVisitor);
						} catch (System.Exception ex) {
							error = ex;
							throw ExceptionFactory.ToHttpTestException(error, new ErrorReport(ErrorCode.Internal, StringUtil.GetExceptionMessage(error)));
						}

						this.names.A(cteNames);
					}
				} else {
					// ni() decides whether the Table or the Function kind is tried, so at most one
					// of the two adds.
					skip = name.ni() || !matcher.gd(name, MatchKind.Table);
					if (!skip) {
						this.names.Add(matcher.gm(name, MatchKind.Table));
					}

					skip = !name.ni() || !matcher.gd(name, MatchKind.Function);
					if (!skip) {
						this.names.Add(matcher.gm(name, MatchKind.Function));
					}

					// Each joined name is checked as a Table, whatever ni() returned, and the
					// chain ends when I() yields null.
					for (cursor = name.j(); cursor != null; cursor = cursor.I()) {
						joined = cursor.r();
						skip = !matcher.gd(joined, MatchKind.Table);
						if (!skip) {
							this.names.Add(matcher.gm(joined, MatchKind.Table));
						}
					}
				}
			}
    
			// This runs after whichever branch ran and reuses this visitor, so derived-table names
			// go straight into this list.
			skip = !name.nX();
			if (!skip) {
				derived = name.U();
				inner = derived.I();
				Visit(inner);
			}
 
			// The Pivot match is tested on a name built from X(), not on the name itself.
			pivot = name.b();
			skip = pivot == null;
			if (!skip) {
				joined = ObjectName.H(name.X());
				skip = !matcher.gd(joined, MatchKind.Pivot);
				if (!skip) {
					this.names.Add(matcher.gm(joined, MatchKind.Pivot));
				}
			}
		}

		public void Visit(SqlStatement2 statement) {}

		public void Visit(Clause clause) {}

		public void Visit(Condition condition) {
			QueryBlock query;
			System.Exception error;

			// IWrapping is checked first. IAliased is only tried when IWrapping fails.
			bool skip = !(condition is IWrapping);
			if (!skip) {
				query = ((IWrapping)condition).e();
				skip = !matcher.gW(ObjectName.q(query).A(), MatchKind.Subquery);
				if (!skip) {
					try {
						query.Accept(this);
					} catch (System.Exception ex) {
						error = ex;
						throw ExceptionFactory.ToHttpTestException(error, new ErrorReport(ErrorCode.Internal, StringUtil.GetExceptionMessage(error)));
					}
				}
			} else {
				skip = !(condition is IAliased);
				if (!skip) {
					query = ((IAliased)condition).Qi();
					skip = !matcher.gW(ObjectName.q(query).A(), MatchKind.Subquery);
					if (!skip) {
						try {
							query.Accept(this);
						} catch (System.Exception ex) {
							error = ex;
							throw ExceptionFactory.ToHttpTestException(error, new ErrorReport(ErrorCode.Internal, StringUtil.GetExceptionMessage(error)));
						}
					}
				}
			}
		}

		/// <summary>
		/// Replaces each collected name whose H() contains the column name with a rebuilt name that
		/// uses the column's Qd() and keeps the old X().
		/// </summary>
		public void Visit(ColumnReference column) {
			string columnName = column.QW();
			int count = this.names.L();

			// The loop runs backwards so RemoveAt never shifts an unvisited entry. Replacements go
			// to the end and are not revisited. Example: with [a,b,c], b at index 1 matches,
			// giving [a,c,b'], and index 0 comes next.
			for (int index = count - 1; index >= 0; index--) {
				ObjectName name = this.names.w(index);
				bool skip = !StringUtil.ContainsItem(name.H(), columnName);
				if (!skip) {
					this.names.RemoveAt(index);
					this.names.Add(ObjectName.U(name.H()).CS(column.Qd()).Cg(name.X()).QT());
				}
			}

		}
	}
}
