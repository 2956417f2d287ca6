/*
 * An abstract tree node that holds a value, a context and a list of children, and writes itself to
 * an Idx. w calls d to write entries built from the context at this node's depth, then walks the
 * subtree children-first so UM runs for each node, then finishes the output. Visitors also reach
 * children before the node itself.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace frp230P
{
	internal abstract class IpB<TValue> : IHS<TValue>
	{
		private xdq<IHM<TValue>> children;

		private xSK context;

		private TValue value;

		protected abstract void UM(int p0, Idx p1);

		protected IpB(TValue value, xSK context, IHM<TValue> parent)
			: base(parent)
		{
			children = new xdq<IHM<TValue>>();
			this.context = context;
			this.value = value;
		}

		private xpW CreateEntry()
		{
			xpW result = WZ(k());
			return result;
		}

		internal TValue o()
		{
			TValue result = value;
			return result;
		}

		public xdq<IHM<TValue>> T()
		{
			xdq<IHM<TValue>> result = children;
			return result;
		}

		public xSK k()
		{
			xSK result = context;
			return result;
		}

		protected int S()
		{
			int num = 0;
			// Depth is the number of qH() steps before null: a node whose qH() is null gives 0,
			// and a grandchild gives 2.
			for (IHM<TValue> iHM = qH(); iHM != null; iHM = iHM.qH())
			{
				num++;
			}
			return num;
		}

		protected void G()
		{
			try
			{
				// Any exception thrown by WE is swallowed, so G never throws.
				WE(children);
			}
			catch (Exception)
			{
			}
		}

		protected virtual void WE(xdq<IHM<TValue>> items)
		{
			items.Clear();
		}

		protected override void gW<K>(Iqx<K, TValue> visitor)
		{
			foreach (IHM<TValue> item in T())
			{
				item.gg(visitor);
			}
			// The visitor sees each child before this node, so visiting is post-order.
			visitor.UH(this, o());
		}

		public void w(Idx output)
		{
			d(output);
			// Levels count down from this node: the start is 0, a child gets 1 and a grandchild
			// gets 2. Children that are not IpB are skipped.
			ProcessLevel(0, output);
			output.nx(pmN: true);
		}

		public void d(Idx output)
		{
			xdq<xpW> item = UU(output, k());
			output.KR(S(), item);
		}

		private void ProcessLevel(int level, Idx output)
		{
			foreach (IHM<TValue> item in T())
			{
				if (item is IpB<TValue>)
				{
					((IpB<TValue>)item).ProcessLevel(level + 1, output);
				}
			}
			UM(level, output);
		}

		protected virtual xdq<xpW> UU(Idx output, xSK entryContext)
		{
			xdq<xpW> entries = new xdq<xpW>();
			xpW entry = CreateEntry();
			// A null entry from WZ leaves the list empty instead of holding null.
			if (entry != null)
			{
				entries.Add(entry);
			}
			return entries;
		}

		protected virtual xpW WZ(xSK entryContext)
		{
			xpW result = entryContext.ys();
			return result;
		}
	}
}
