/*
 * Fills in null j() and L() values of table specs across a statement tree, taking them from the
 * QueryContext. Process splits binary operator nodes into both operands. For a select it qualifies
 * the table spec and every spec along its binding chain. For insert, query-block and delete
 * statements it qualifies their own spec and then descends into their source. QualifyTable handles
 * a nested query by wrapping it in a temporary select and running Process on that select.
 */
using System;

namespace QueryRewriting
{
	internal class AliasAssignStep : RewriteStep
	{
		public AliasAssignStep(RewriteStep a, ValueList<Exception> b)
			: base(a, b)
		{
		}

		public override void Process(DbObject a, QueryContext b, RewriteContext d)
		{
			if (a is SourceItem)
			{
				if (a is BinaryOperatorNode)
				{
					this.Process(((BinaryOperatorNode)a).A(), b, d);
					this.Process(((BinaryOperatorNode)a).G(), b, d);
					return;
				}
				SelectStatement2 select = (SelectStatement2)a;
				RewriteScope scope = new RewriteScope(this, Errors, b, d);
				scope.Y(a);
				if (b == null)
				{
					return;
				}
				MappingSpec table = select.GetIdentifier();
				// A select without a spec, or whose spec fails wj(), is left unchanged.
				if (table == null || !table.wj())
				{
					return;
				}
				table = this.QualifyTable(table, b);
				Binding join = table.q();
				while (join != null)
				{
					MappingSpec target = this.QualifyTable(join.E(), b);
					// QualifyTable returns the same instance when nothing changes, so this
					// reference test rebuilds the chain only for specs it altered.
					if ((object)target != (object)join.E())
					{
						table = ExpressionRewriter.W(table, join, new Binding(join.r(), target, join.Y(), join.P(), join.D()));
					}
					join = target.q();
				}
				select.SetIdentifier(table);
			}
			else if (a is InsertStatement2 || a is QueryBlock || a is DeleteStatement3)
			{
				if (b != null)
				{
					a.SetIdentifier(this.QualifyTable(a.GetIdentifier(), b));
				}
				SourceItem source;
				if (a is InsertStatement2)
				{
					source = ((InsertStatement2)a).GetSource();
				}
				else if (a is QueryBlock)
				{
					source = ((QueryBlock)a).B();
				}
				else
				{
					source = ((DeleteStatement3)a).GetSource();
				}
				if (source != null)
				{
					this.Process(source, b, d);
				}
			}
		}

		private MappingSpec QualifyTable(MappingSpec a, QueryContext b)
		{
			if (a.ww())
			{
				SelectStatement2 d = new SelectStatement2((SqlDialect)null);
				d.SetIdentifier(a.o());
				d.ApplyColumns(new ColumnCollection<NamedReference>());
				this.Process(d, b, RewriteContext.B(d));
				// The outer spec is rebuilt only when processing replaced the nested spec
				// instance.
				if ((object)a.o() != (object)d.GetIdentifier())
				{
					a = MappingSpec.j((string)null, (string)null, a.M()).B(a.v()).P(a.q()).j(d.GetIdentifier()).u(null).F(null).v();
				}
				return a;
			}
			// Only the null part is filled. With a.j() "s" and a.L() null, the spec is rebuilt
			// with "s" and b.nO().
			if (!a.wc() && !(a.j() != null && a.L() != null))
			{
				string h = a.j();
				string l = a.L();
				if (h == null)
				{
					h = b.nd();
				}
				if (l == null)
				{
					l = b.nO();
				}
				a = MappingSpec.j(h, l, a.M()).B(a.v()).P(a.q()).v();
			}
			return a;
		}
	}
}
