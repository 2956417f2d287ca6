/*
 * Rewrites right outer joins in the FROM list of each plain query, recursing through both sides of
 * set operations. Scopes are bound through ScopeBinding first, sharing this visitor's error batch.
 * For each FROM entry whose join chain holds a right join, nested references included,
 * FlattenJoins rebuilds the chain as left-deep joins. ConvertRightJoins then swaps the sides of
 * the right join and makes it a left join. Entries without right joins stay untouched, and
 * SetTables runs only when some entry was rewritten.
 */
using System;

namespace BigQueryConnector
{
	/// <summary>
	/// Rewrites right outer joins in the FROM list of a query as left outer joins
	/// with the two sides swapped, after flattening chained joins.
	/// </summary>
	internal sealed class SubqueryFlattener : ExpressionVisitor
	{
		public SubqueryFlattener(ExpressionVisitor b, ConditionBatch<Exception> c) : base(b, c)
		{
		}
		public override void Visit(CommandSource b, SchemaReader c)
		{
			if (b is QueryNode)
			{
				if (b is SetOpNode)
				{
					Visit(((SetOpNode)b).GetLeft(), c);
					Visit(((SetOpNode)b).GetRight(), c);
				}
				else
				{
					// Any query node that is not a set operation is cast to QueryList here.
					QueryList d = (QueryList) b;
					ScopeBinding e = new ScopeBinding(this, errors, c);
					d.Accept(e);
					ExpressionList<DatasetReference> g = d.GetTables();
					bool h = false;
					int i = 0;
					DatasetReference j;
					DatasetReference k;
					DatasetReference m;

					while (i < g.Count())
					{
						j = g.Get(i);
						if (!HasRightJoin(j))
						{
							i = i + 1;
							continue;
						}
						h = true;
						k = FlattenJoins(j);
						m = ConvertRightJoins(k);
						g.Set(i, m);
						i = i + 1;
					}

					if (h)
					{
						d.SetTables(g);
					}
				}
			}
		}
		private static DatasetReference FlattenJoins(DatasetReference b)
		{
			// A reference without a join is returned as is, and so is null.
			if (b == null || b.GetJoin() == null)
			{
				return b;
			}
			DatasetReference c;
			// Chooses the start of the chain: a nested reference contributes its inner reference,
			// while a subquery or table is copied with its alias but without its join.
			if (b.IsNested())
			{
				c = b.GetNested();
			}
			else if (b.IsSubquery())
			{
				c = DatasetReference.ForSubquery(b.GetSubquery()).WithAlias(b.GetAlias()).Build();
			}
			else
			{
				c = DatasetReference.ForTable(b.GetCatalog(), b.GetSchema(), b.GetName()).WithAlias(b.GetAlias()).Build();
			}

			JoinDescriptor d = b.GetJoin();
			DatasetReference e;
			DatasetReference g;

			do
			{
				e = d.GetTable();
				// Each joined table is copied without its own join so the chain is rebuilt one
				// link at a time; the next link is then read from e.GetJoin().
				g = DatasetReference.ForTable(e.GetCatalog(), e.GetSchema(), e.GetName()).WithAlias(e.GetAlias()).WithJoin(null).WithNested(e.GetNested()).WithSubquery(e.GetSubquery()).WithTarget(e.GetTarget()).WithHints(e.GetHints()).WithOptions(e.GetOptions()).Build();
				if (c.HasJoin())
				{
					// Once the accumulated left side carries a join it is wrapped into a new
					// reference, so A JOIN B JOIN C becomes (A JOIN B) JOIN C.
					c = DatasetReference.Wrap(c).Build();
				}
				c = ExprRebuilder.Join(c, g, d.GetKind(), d.GetHint(), d.GetUsing(), d.GetCondition());
				d = e.GetJoin();
			} while (d != null);

			return c;
		}
		private static bool HasRightJoin(DatasetReference b)
		{
			bool c = false;
			// Looks at nested references first, then the join kind, then the joined table's own
			// chain; the first right join found ends the search.
			if (b != null && (b.HasJoin() || b.IsNested()))
			{
				if (b.IsNested())
				{
					c = HasRightJoin(b.GetNested());
				}
				if (!c && b.HasJoin())
				{
					JoinDescriptor d = b.GetJoin();
					if (JoinKind.Right == d.GetKind())
					{
						c = true;
					}
					else
					{
						c = HasRightJoin(d.GetTable());
					}
				}
			}
			return c;
		}
		private static DatasetReference ConvertRightJoins(DatasetReference b)
		{
			if (b != null && (b.HasJoin() || b.IsNested()))
			{
				if (b.IsNested())
				{
					DatasetReference c = b.GetNested();
					DatasetReference d = ConvertRightJoins(c);
					// The outer reference is rebuilt only when converting its nested reference
					// returned a new instance.
					if (c != d)
					{
						b = DatasetReference.ForTable(b.GetCatalog(), b.GetSchema(), b.GetName()).WithAlias(b.GetAlias()).WithJoin(b.GetJoin()).WithNested(d).WithSubquery(b.GetSubquery()).WithTarget(b.GetTarget()).WithHints(b.GetHints()).WithOptions(b.GetOptions()).Build();
					}
				}
				if (b.GetJoin() != null)
				{
					JoinDescriptor e = b.GetJoin();
					if (JoinKind.Right == e.GetKind())
					{
						// Example: A RIGHT JOIN B ON c becomes B LEFT JOIN A ON c. Here h is B, g
						// becomes A rebuilt without its join, and the result is B carrying a left
						// join to A with the same condition, USING list and hint.
						DatasetReference g = e.GetTable();
						if (g.IsNested())
						{
							g = ConvertRightJoins(g);
						}
						DatasetReference h = g;
						DatasetReference i;
						if (b.IsNested())
						{
							i = b.GetNested();
							g = DatasetReference.Wrap(i).Build();
						}
						else if (b.IsSubquery())
						{
							// A subquery side keeps its name, subquery and alias; a target side
							// keeps only the target and its name.
							g = DatasetReference.ForName(b.GetName()).WithSubquery(b.GetSubquery()).WithAlias(b.GetAlias()).Build();
						}
						else if (b.HasTarget())
						{
							JoinTarget j = b.GetTarget();
							g = DatasetReference.ForName(j.GetName()).WithTarget(j).Build();
						}
						else
						{
							g = DatasetReference.ForTable(b.GetCatalog(), b.GetSchema(), b.GetName()).WithAlias(b.GetAlias()).WithJoin(null).WithNested(b.GetNested()).WithSubquery(b.GetSubquery()).WithTarget(b.GetTarget()).WithHints(b.GetHints()).WithOptions(b.GetOptions()).Build();
						}
						e = new JoinDescriptor(JoinKind.Left, g, e.GetCondition(), e.GetUsing(), e.GetHint());
						b = DatasetReference.ForTable(h.GetCatalog(), h.GetSchema(), h.GetName()).WithAlias(h.GetAlias()).WithJoin(e).WithNested(h.GetNested()).WithSubquery(h.GetSubquery()).WithTarget(h.GetTarget()).WithHints(h.GetHints()).WithOptions(h.GetOptions()).Build();
					}
				}
				DatasetReference k = b;
				return k;
			}

			// References with neither a join nor nesting, and null, are returned unchanged.
			return b;
		}
	}
}
