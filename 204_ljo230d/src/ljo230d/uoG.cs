/*
 * Holds copies of uaS entries. N(index, position, source) makes a copy through RS with this group
 * and sets its position. It then has the source's owner, if any, swap source for copy through tZ,
 * and keeps the copy. N() is true when more than one entry has MW() false.
 */
using System;

namespace ljo230d
{
	internal class uoG
	{
		private Car<uaS> entries = new Car<uaS>();

		public uoG()
		{
		}

		public void N(int index, int position, uaS source)
		{
			uDS.s(!(source == null));
			uru owner = source.Mq();
			uaS copy = source.RS(index, this);
			copy.WR(position);
			if (owner != null)
			{
				owner.tZ(source, copy);
			}
			entries.Add(copy);
		}

		public bool N()
		{
			int count = 0;
			IIx<uaS> enumerator = entries.x();
			try
			{
				while (enumerator.MoveNext())
				{
					uaS entry = enumerator.Current;
					if (!entry.MW())
					{
						count++;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return count > 1;
		}

		public Car<uaS> m()
		{
			Car<uaS> result = entries;
			return result;
		}
	}
}
