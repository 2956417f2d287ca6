/*
 * Rewrites right joins in join statements as left joins by swapping the two sides. VisitNode
 * recurses through aliased sources and runs a ChildVisitor over each join statement. Then, for
 * each table entry that contains a right join, it flattens the join chain with FlattenJoins,
 * rebuilds it with ConvertRightJoins, and stores the result back at the same index. HasRightJoin
 * gates this work, so entries without a right join stay the same objects.
 */
using System.Collections.Generic;
namespace QueryEngine
{
	internal sealed class TreeNormalizer : NormalizerBase
	{
		public TreeNormalizer(NormalizerBase builder, IList<System.Exception> errors) : base(builder, errors) { }
		public override void VisitNode(DbObject node, IConnectionSource source)
		{
			// Only ColumnSet nodes are handled, and any other node is skipped.
			if (!(node is ColumnSet)) return;
			var aliased = node as IAliasedSource;
			if (aliased != null)
			{
				VisitNode(aliased.I(), source);
				VisitNode(aliased.U(), source);
			}
			else
			{
				var statement = (JoinStatement)node;
				var visitor = new ChildVisitor(this, est, source);
				// The ChildVisitor pass over the statement runs before its table list is read and
				// changed.
				statement.Kf(visitor);
				var tables = statement.H();
				var changed = false;
				for (var i = 0; i < tables.fv(); i++)
				{
					var table = tables.A(i);
					if (HasRightJoin(table))
					{
						changed = true;
						var flattened = FlattenJoins(table);
						var converted = ConvertRightJoins(flattened);
						tables.V(i, converted);
					}
				}
				// The table list is handed back to the statement only when at least one entry was
				// replaced.
				if (changed)
				{
					statement.cy(tables);
				}
			}
		}
		private static TableInfo FlattenJoins(TableInfo table)
		{
			TableInfo result;
			// A table with no join chain is returned unchanged.
			if (table != null && table.R() != null)
			{
				TableInfo current;
				if (table.IV()) current = table.H();
				else if (table.IN()) current = new TableInfo(table.L(), table.C());
				else current = new TableInfo(table.I(), table.V(), table.A(), table.C());

				var join = table.R();
				do
				{
					var joined = join.U();
					// Each joined entry is copied with null in the join slot so that it stands
					// alone. The loop then follows the chain through joined.R() itself.
					var standalone = new TableInfo(joined.I(), joined.V(), joined.A(), joined.C(), null, joined.H(), joined.L(), joined.B(), joined.Iw(), joined.II());
					if (current.ID()) current = new TableInfo((string)null, current);
					// This is a left fold: the output of each step becomes the first argument of
					// the next, so every step takes this join's settings.
					current = ExpressionRewriter.C(current, standalone, join.O(), join.B(), join.F(), join.S());
					join = joined.R();
				} while (join != null);
				result = current;
			}
			else result = table;
			return result;
		}
		private static bool HasRightJoin(TableInfo table)
		{
			var found = false;
			if (table != null && (table.ID() || table.IV()))
			{
				if (table.IV()) found = HasRightJoin(table.H());
				if (!found && table.ID())
				{
					var join = table.R();
					// Only the first join at each level is tested directly. The search then
					// continues into the joined side, so a right join further along the chain, or
					// inside a nested IV() table, is also found.
					if (JoinKind.Right == join.O())
					{
						found = true;
					}
					else
					{
						found = HasRightJoin(join.U());
					}
				}
			}
			return found;
		}
		private static TableInfo ConvertRightJoins(TableInfo table)
		{
			if (table != null && (table.ID() || table.IV()))
			{
				if (table.IV())
				{
					var inner = table.H();
					var converted = ConvertRightJoins(inner);
					// The table is rebuilt only when the nested conversion returned a different
					// object, so unchanged subtrees stay shared.
					if (!object.ReferenceEquals(inner, converted)) table = new TableInfo(table.I(), table.V(), table.A(), table.C(), table.R(), converted, table.L(), table.B(), table.Iw(), table.II());
				}
				if (table.R() != null)
				{
					var join = table.R();
					// For example, A RIGHT JOIN B becomes B LEFT JOIN A. The joined side becomes
					// the new left, and this table, stripped of its join, becomes the right,
					// keeping join.S(), F() and B().
					if (JoinKind.Right == join.O())
					{
						var joined = join.U();
						if (joined.IV()) joined = ConvertRightJoins(joined);
						var newLeft = joined;
						TableInfo newRight;
						if (table.IV())
						{
							var nested = table.H();
							newRight = new TableInfo((string)null, nested);
						}
						else if (table.IN())
						{
							newRight = new TableInfo(table.L(), table.A(), table.C());
						}
						else if (table.IA())
						{
							newRight = new TableInfo(table.B());
						}
						else
						{
							newRight = new TableInfo(table.I(), table.V(), table.A(), table.C(), null, table.H(), table.L(), table.B(), table.Iw(), table.II());
						}
						join = new ProjectionItem(JoinKind.Left, newRight, join.S(), join.F(), join.B());
						// The new left join replaces whatever join newLeft carried in its join
						// slot.
						table = new TableInfo(newLeft.I(), newLeft.V(), newLeft.A(), newLeft.C(), join, newLeft.H(), newLeft.L(), newLeft.B(), newLeft.Iw(), newLeft.II());
					}
				}
			}
			return table;
		}
	}
}
