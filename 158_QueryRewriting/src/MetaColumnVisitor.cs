/*
 * For each select that passes IsCandidate, checks whether the equality tests in the select's
 * AND-joined condition cover every column whose descriptor IsSigned(). If they all do, a.C is
 * called with LiteralOne. Base visiting then continues into the node.
 */
using QueryRewriting;
using System.Collections.Generic;

namespace QueryRewriting
{
	internal class MetaColumnVisitor : BaseRewriter
	{
		private readonly QueryContext context;

		public MetaColumnVisitor(QueryContext a)
			: base()
		{
			this.context = a;
		}

		protected override bool VisitNode(DbObject a)
		{
			bool b;
			bool d = !(a is SelectStatement2) || !MetaColumnVisitor.IsCandidate((SelectStatement2)a);
			if (!d)
			{
				this.ApplyKeyFilter((SelectStatement2)a);
			}
			b = base.VisitNode(a);
			return b;
		}

		private void ApplyKeyFilter(SelectStatement2 a)
		{
			TableRef relation = a.GetRelation();
			if (relation == null)
			{
				return;
			}
			MappingSpec table = a.GetIdentifier();
			ColumnDescriptor[] columns;
			try
			{
				columns = this.context.Kl(table.j(), table.L(), table.M());
			}
			catch
			{
				// A failed metadata lookup leaves the select unchanged.
				return;
			}
			if (columns == null || columns.Length == 0)
			{
				return;
			}
			HashSet<string> names = new HashSet<string>();
			for (int n = 0; n < columns.Length; n++)
			{
				if (columns[n].IsSigned())
				{
					names.Add(MetaColumnVisitor.NormalizeName(columns[n].GetNativeTypeName()));
				}
			}
			if (names.Count == 0)
			{
				return;
			}
			// Each matched name is removed from the set, so an empty set means every such column
			// was matched.
			this.RemoveMatchedColumns(relation, names);
			if (names.Count == 0)
			{
				a.C(MetaColumnVisitor.LiteralOne);
			}
		}

		private static bool IsCandidate(SelectStatement2 a)
		{
			MappingSpec b = a.GetIdentifier();

			// Also ensures the table spec is non-null, which ApplyKeyFilter relies on.
			bool d = !(a is DerivedTableNode) && !a.IsDeferred() && a.GetDependencies() != 0 && a.GetDependencies() != 1 && !a.IsReadOnly() && a.wV().j() == 0 && b != null && b.wL();
			return d;
		}

		/// <summary>
		/// Descriptor names and expression names both go through StringUtil.Gn so they compare in
		/// the same form.
		/// </summary>
		private static string NormalizeName(string a)
		{
			string b = StringUtil.Gn(a);
			return b;
		}

		private void RemoveMatchedColumns(SchemaNode a, HashSet<string> b)
		{
			LogicalExpression d;
			ComparisonExpression k;
			SchemaNode l, m;

			bool n = !(a is LogicalExpression);
			if (!n)
			{
				d = (LogicalExpression)a;
				// Descent stops at any non-And node, so columns compared only under OR stay in the
				// set.
				n = !(d.F() == LogicalOperator.And);
				if (!n)
				{
					this.RemoveMatchedColumns(d.o(), b);
					this.RemoveMatchedColumns(d.s(), b);
				}
			}
			else
			{
				n = !(a is ComparisonExpression);
				if (!n)
				{
					k = (ComparisonExpression)a;
					n = !(k.W() == ComparisonOp.Equal);
					if (!n)
					{
						l = k.D();
						m = k.L();
						// A name counts only for column = value where the right side is
						// deterministic and not a column reference. ID = 5 removes ID, but ID =
						// t.x does not.
						n = !(l is NamedExpression) || m is ColumnReference || !SqlHelpers.IsDeterministic(m);
						if (!n)
						{
							b.Remove(MetaColumnVisitor.NormalizeName(((NamedExpression)l).GetName()));
						}
					}
				}
			}
		}

		private static readonly RowMatch LiteralOne = new RowMatch(new LiteralValue(LiteralKind.Number, "1"));
	}
}
