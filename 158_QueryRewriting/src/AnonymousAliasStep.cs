/*
 * Renames the table spec of a select, and each spec along its binding chain, with a prefixed
 * alias. Binary operator nodes are first split into both operands. A spec that AssignAlias returns
 * as the same instance is not rewritten.
 */
using System;

namespace QueryRewriting
{
	internal sealed class AnonymousAliasStep : RewriteStep
	{
		private static readonly string AnonymousAliasPrefix = "ANONYMOUSALIAS__";

		public AnonymousAliasStep(RewriteStep a, ValueList<Exception> b)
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
			if (k.GetIdentifier() == null)
			{
				return;
			}
			MappingSpec l = this.AssignAlias(k.GetIdentifier());
			Binding m = l.q();
			while (m != null)
			{
				MappingSpec n = m.E();
				MappingSpec o = this.AssignAlias(n);
				// Only replaced specs cause the chain to be rebuilt. The walk continues from the
				// new spec's q().
				if ((object)n != (object)o)
				{
					Binding q = (new Binding(m.r(), o, m.Y(), m.P(), m.D()));
					l = ExpressionRewriter.W(l, m, q);
				}
				m = o.q();
			}
			k.SetIdentifier(l);
		}

		private MappingSpec AssignAlias(MappingSpec a)
		{
			// Both checks run in turn. A spec whose a.v() is "t1" comes back carrying
			// "ANONYMOUSALIAS__t1". When QueryParser.W(a.v()) is true, the spec is returned
			// unchanged.
			if (a.wc() && !QueryParser.W(a.v()))
			{
				a = MappingSpec.j((string)null, (string)null, a.M()).B(AnonymousAliasStep.AnonymousAliasPrefix + a.v()).P(a.q()).j(null).u(a.k()).F(null).o(null).L(null).v();
			}
			if (a.ww() && !QueryParser.W(a.v()))
			{
				a = MappingSpec.j((string)null, (string)null, a.M()).B(AnonymousAliasStep.AnonymousAliasPrefix + a.v()).P(a.q()).j(a.o()).u(null).F(null).o(null).L(null).v();
			}
			return a;
		}
	}
}
