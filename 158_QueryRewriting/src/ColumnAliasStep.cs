/*
 * Gives undelimited routine references, ignorable routine references and binary predicates in each
 * select list the aliases c1, c2 and so on, in list order. It recurses into both operands of
 * binary operator nodes.
 */
using System;

namespace QueryRewriting
{
	internal sealed class ColumnAliasStep : RewriteStep
	{
		public ColumnAliasStep(RewriteStep a, ValueList<Exception> b)
			: base(a, b)
		{
		}

		public override void Process(DbObject a, QueryContext b, RewriteContext d)
		{
			if (!(a is SourceItem))
			{
				return;
			}
			if (a is BinaryOperatorNode)
			{
				this.Process(((BinaryOperatorNode)a).A(), b, d);
				this.Process(((BinaryOperatorNode)a).G(), b, d);
				return;
			}
			RewriteScope h = (new RewriteScope(this, Errors, b, d));
			h.Y(a);
			SelectStatement2 k = (SelectStatement2)a;
			ColumnCollection<NamedReference> l = new ColumnCollection<NamedReference>();
			// m counts only renamed columns. For [f(a), col, g(b)], f gets c1 and g gets c2, not
			// c3.
			int m = 0;
			using (ListEnumerator<NamedReference> t = k.GetDefinitionColumns().N())
			{
				while (t.MoveNext())
				{
					NamedReference n = t.Current;
					// Columns that are delimited keep their form; only undelimited ones of the
					// three kinds below are renamed.
					if (n.IsDelimited())
					{
						l.Add(n);
					}
					else if (n is IgnorableRoutineReference)
					{
						m++;
						l.Add(new IgnorableRoutineReference(n.GetName(), ColumnAliasName(m), ((IgnorableRoutineReference)n).GetArguments(), true, ((IgnorableRoutineReference)n).GetName(), ((IgnorableRoutineReference)n).GetIgnoreOption()));
					}
					else if (n is RoutineReference)
					{
						m++;
						l.Add(new RoutineReference(n.GetName(), ColumnAliasName(m), ((RoutineReference)n).GetArguments(), ((RoutineReference)n).GetName()));
					}
					else if (n is BinaryPredicate)
					{
						m++;
						BinaryPredicate o = (BinaryPredicate)n;
						l.Add(new BinaryPredicate(n.GetName(), ColumnAliasName(m), o.GetLeft(), o.GetAlias(), o.GetQualifiedName()));
					}
					else
					{
						l.Add(n);
					}
				}
			}
			// The column list is replaced only when at least one column was renamed. Otherwise the
			// select keeps its original collection.
			if (m > 0)
			{
				k.ApplyColumns(l);
			}
		}

		private static string ColumnAliasName(int a)
		{
			string b = "c" + a;
			return b;
		}
	}
}
