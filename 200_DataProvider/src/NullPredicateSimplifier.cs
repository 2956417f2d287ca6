/*
 * Rewrites RIGHT joins in each SELECT as LEFT joins with the two sides swapped. VisitNode descends
 * into both sides of compound queries, walks each plain select's subtree, and then checks every
 * FROM entry with HasRightJoin. An entry with a right join anywhere in its chain is first
 * flattened by FlattenJoins into a left-nested chain and then passed to ConvertRightJoins. The
 * table list is written back only when some entry was rewritten.
 */
using System;

namespace DataProvider {
	internal sealed class NullPredicateSimplifier : RewriteStage {
		public NullPredicateSimplifier(RewriteStage parent, RecordList2<System.Exception> errors) : base(parent, errors) {
		}

		public override void VisitNode(ColumnSchemaRow node, ILookupProvider lookup) {
			if (!(node is SelectStatement)) {
				return;
			}

			if (node is CompoundSource) {
				VisitNode(((CompoundSource)node).GetLeft(), lookup);
				VisitNode(((CompoundSource)node).GetRight(), lookup);

				return;
			}

			// A select that is not compound is cast here, so it must be a DerivedTable.
			DerivedTable select = (DerivedTable)node;

			// The subtree is walked before this statement's own joins are rewritten.
			SubtreeWalker walker = new SubtreeWalker(this, Errors, lookup);
			select.Accept(walker);

			ItemList2<QualifiedName> tables = select.GetTables();
			bool changed = false;

			for (int index = 0; index < tables.GetCount(); index++) {
				QualifiedName table = tables.GetAt(index);

				if (!HasRightJoin(table)) {
					continue;
				}

				changed = true;

				QualifiedName flattened = FlattenJoins(table);
				QualifiedName converted = ConvertRightJoins(flattened);
				tables.SetAt(index, converted);
			}

			if (changed) {
				select.SetTables(tables);
			}
		}

		/// <summary>
		/// Turns a chain in which each joined table carries the next join into a left-nested form.
		/// The base is the parent, a nested query with the alias, or a plain name with catalog,
		/// schema, name and alias. Each joined table is then copied without its join and appended
		/// with that join's kind, options and condition. Example: A JOIN B ON c1, where B carries
		/// JOIN C ON c2, becomes (A JOIN B ON c1) JOIN C ON c2. A table without a join is returned
		/// as is.
		/// </summary>
		private static QualifiedName FlattenJoins(QualifiedName table) {
			if (table == null || table.GetCondition() == null) {
				return table;
			}

			QualifiedName result;

			if (table.HasParent()) {
				result = table.GetParent();
			} else if (table.HasSource()) {
				result = QualifiedName.BeginNestedQuery(table.GetSource()).WithAlias(table.GetAlias()).BuildNested();
			} else {
				result = QualifiedName.BeginWithParts(table.GetCatalog(), table.GetSchema(), table.GetName()).WithAlias(table.GetAlias()).Build();
			}

			Projection join = table.GetCondition();
			QualifiedName joined;
			QualifiedName plain;

			do {
				joined = join.GetTable();
				plain = QualifiedName.BeginWithParts(joined.GetCatalog(), joined.GetSchema(), joined.GetName()).WithAlias(joined.GetAlias()).WithJoin(null).WithParent(joined.GetParent()).WithSource(joined.GetSource()).WithOptions(joined.GetOptions()).WithOrdering(joined.GetOrdering()).WithHint(joined.GetHint()).Build();

				if (result.HasCondition()) {
					// Once the result holds a join, it is wrapped as a nested join, so the next
					// append applies to the whole chain built so far.
					result = QualifiedName.BeginNestedJoin(result).BuildJoin();
				}

				result = ExpressionTreeUtil.AppendOperator(result, plain, join.GetKind(), join.HasSecondOption(), join.HasFirstOption(), join.GetCondition());
				join = joined.GetCondition();
			} while (join != null);

			return result;
		}

		/// <summary>
		/// Searches the parent chain first, then the table's own join, then the joined table
		/// recursively. Null, or a table with neither parent nor join, gives false.
		/// </summary>
		private static bool HasRightJoin(QualifiedName table) {
			bool found = false;

			if (table != null && (table.HasCondition() || table.HasParent())) {
				if (table.HasParent()) {
					found = HasRightJoin(table.GetParent());
				}

				if (!found && table.HasCondition()) {
					Projection join = table.GetCondition();

					if (ColumnKind.Right == join.GetKind()) {
						found = true;
					} else {
						found = HasRightJoin(join.GetTable());
					}
				}
			}

			return found;
		}

		/// <summary>
		/// The parent chain is converted first, and the table is rebuilt around it only when the
		/// parent changed.
		/// </summary>
		private static QualifiedName ConvertRightJoins(QualifiedName table) {
			if (table == null || (!table.HasCondition() && !table.HasParent())) {
				return table;
			}

			if (table.HasParent()) {
				QualifiedName parent = table.GetParent();
				QualifiedName convertedParent = ConvertRightJoins(parent);

				if (parent != convertedParent) {
					table = QualifiedName.BeginWithParts(table.GetCatalog(), table.GetSchema(), table.GetName()).WithAlias(table.GetAlias()).WithJoin(table.GetCondition()).WithParent(convertedParent).WithSource(table.GetSource()).WithOptions(table.GetOptions()).WithOrdering(table.GetOrdering()).WithHint(table.GetHint()).Build();
				}
			}

			if (table.GetCondition() != null) {
				Projection join = table.GetCondition();

				// Example: A RIGHT JOIN B ON c becomes B LEFT JOIN A ON c. The joined table B
				// becomes the outer table. The current side becomes the joined side in whichever
				// form it has: a nested parent join, a subquery, an options-based source, or a
				// plain name without its join.
				if (ColumnKind.Right == join.GetKind()) {
					QualifiedName other = join.GetTable();

					if (other.HasParent()) {
						other = ConvertRightJoins(other);
					}

					QualifiedName outer = other;

					if (table.HasParent()) {
						QualifiedName parent = table.GetParent();
						other = QualifiedName.BeginNestedJoin(parent).BuildJoin();
					} else if (table.HasSource()) {
						other = QualifiedName.Begin(table.GetName()).WithSource(table.GetSource()).WithAlias(table.GetAlias()).Build();
					} else if (table.HasOptions()) {
						AliasedItems options = table.GetOptions();
						other = QualifiedName.Begin(options.GetName()).WithOptions(options).Build();
					} else {
						other = QualifiedName.BeginWithParts(table.GetCatalog(), table.GetSchema(), table.GetName()).WithAlias(table.GetAlias()).WithJoin(null).WithParent(table.GetParent()).WithSource(table.GetSource()).WithOptions(table.GetOptions()).WithOrdering(table.GetOrdering()).WithHint(table.GetHint()).Build();
					}

					join = new Projection(ColumnKind.Left, other, join.GetCondition(), join.HasFirstOption(), join.HasSecondOption());
					// The rebuilt table takes the properties of the old joined side except its
					// join, which is replaced by the new LEFT join.
					table = QualifiedName.BeginWithParts(outer.GetCatalog(), outer.GetSchema(), outer.GetName()).WithAlias(outer.GetAlias()).WithJoin(join).WithParent(outer.GetParent()).WithSource(outer.GetSource()).WithOptions(outer.GetOptions()).WithOrdering(outer.GetOrdering()).WithHint(outer.GetHint()).Build();
				}
			}

			QualifiedName result = table;
			return result;
		}
	}
}
