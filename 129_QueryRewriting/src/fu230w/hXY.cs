/*
 * Walks a query tree, recursing into both parts of hnX nodes; every other hnf node gets an haq
 * visitor pass, then its hJU columns without RY() are renamed c1, c2 and so on.
 */
using System.Runtime.CompilerServices;

namespace fu230w
{
	internal sealed class hXY : hXh
	{
		public hXY(hXh parent, System.Collections.Generic.IList<System.Exception> errors) : base(parent, errors)
		{
		}

		public override void Yi(hfX node, oX context)
		{
			if (!!(node is hnf))
			{
				if (node is hnX)
				{
					Yi(((hnX)(object)node).u(), context);
					Yi(((hnX)(object)node).L(), context);
				}
				else
				{
					haq visitor = new haq(this, t, context);
					node.tv(visitor);
					hnn query = (hnn)(object)node;
					hiY<hiD> columns = new hiY<hiD>();
					// The count numbers the names and gates the column-list replacement.
					int generatedCount = 0;
					foreach (hiD column in query.qK().T())
					{
						if (column.RY())
						{
							columns.Add(column);
						}
						else if (column is hJU)
						{
							generatedCount++;
							// Keeps I(), G() and P(); the second such column becomes c2.
							columns.Add(new hJU(column.I(), "c" + generatedCount.ToString(), ((hJU)(object)column).G(), ((hJU)(object)column).P()));
						}
						else
						{
							columns.Add(column);
						}
					}
					if (0 < generatedCount)
					{
						query.th(columns);
					}
				}
			}
		}
	}
}
