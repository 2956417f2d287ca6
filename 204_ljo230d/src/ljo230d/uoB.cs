/*
 * Builds a linked chain of uDl nodes, one per column at level 0 of a urW plan, in plan order, and
 * records on the plan which columns count as keys. vM runs Build, which calls g to create and link
 * the nodes through the factory, then Configure to hand numeric settings to the head, and finally
 * EC on the plan. OG returns the head only after that; before it, OG returns null.
 */
using System.Collections.Generic;

namespace ljo230d
{
	internal class uoB : uot<uDl, uQQ>
	{
		/// <summary>
		/// Fixed limit handed to every head node by Configure.
		/// </summary>
		private static int defaultLimit = 10;

		private urW plan;
		private uDl result;
		private uED factory;

		public override uDl OG()
		{
			uDl value = result;
			return value;
		}

		internal uoB(uQQ context, uED factory, urW plan) : base(context)
		{
			this.factory = factory;
			this.plan = plan;
		}

		private uDl Build(uoF<uQQ> node)
		{
			result = g(node);
			result.EC(plan, 0, null);
			return result;
		}

		private void Configure(uDl head, uoF<uQQ> node)
		{
			// first is 1 when KE.K accepts the plan's Aj() value; otherwise it is the query's g()
			// read through Sq.
			int first = KE.K(plan.hj().Aj()) ? 1 : Sq(node);
			int second = this.Sl(node);
			int limit = defaultLimit;
			int last = plan.hj().Of().i();
			head.pt(first, second, limit, last);
		}

		protected virtual uDl g(uoF<uQQ> node)
		{
			IList<Col> columns = plan.Xp(0);
			Col current = columns[0];
			Ctz join = current.o();
			uDl head = CreateNode(node.x(), node.d(), current, (CEE)9);
			// keys collects columns until a join of kind 0 or 2 is seen, and kinds 1 and 2 clear
			// it. Example: A joined to B by kind 1 and B to C by kind 3 adds A, clears it, adds B,
			// then adds C after the loop, giving {B, C}.
			HashSet<Col> keys = new HashSet<Col>();
			bool sawFirstKind = false;
			bool sawSecondKind = false;
			uDl tail = head;
			for (int index = 1; index < columns.Count; index++)
			{
				if (!(sawFirstKind || sawSecondKind))
				{
					keys.Add(current);
				}
				// Each column's own join o() holds the kind of its link to the next column, so
				// every column except the last needs one.
				CEE kind = join.P();
				if (kind == (CEE)1)
				{
					keys.Clear();
				}
				else if (kind == (CEE)2)
				{
					sawSecondKind = true;
					keys.Clear();
				}
				else if (kind == (CEE)0)
				{
					sawFirstKind = true;
				}
				Col next = columns[index];
				uDl nextNode = CreateNode(node.x(), node.d(), next, kind);
				tail.XI(nextNode);
				tail = nextNode;
				join = next.o();
				current = next;
			}
			if (!(sawFirstKind || sawSecondKind))
			{
				keys.Add(current);
			}
			plan.hj().hv(keys);
			Configure(head, node);
			return head;
		}

		protected virtual int Sq(uoF<uQQ> node)
		{
			CoI query = (CoI)(object)node.x();
			int value = ((CoN)query).g();
			return value;
		}

		protected virtual int Sl(uoF<uQQ> node)
		{
			CoI query = (CoI)(object)node.x();
			int value = query.V();
			return value;
		}

		private uDl CreateNode(CQS query, uQQ context, Col column, CEE kind)
		{
			uDl node = factory.pR(query, context, column, kind);
			return node;
		}

		protected override uDl vM(uoF<uQQ> node, uQQ context)
		{
			uDl value = Build(node);
			return value;
		}

		/// <summary>
		/// Nodes that are not uoF produce no chain.
		/// </summary>
		protected override uDl vX(uEJ<uQQ> node, uQQ context)
		{
			uDl value = null;
			return value;
		}

		protected override void Sv(uQQ context)
		{
		}
	}
}
