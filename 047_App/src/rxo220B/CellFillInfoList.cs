using rxo220B;

namespace rxo220B
{
	internal sealed class CellFillInfoList
	{
		private RoC fills;

		public CellFillInfoList()
		{
			fills = new RoC();
		}

		/// <param name="fill"></param>
		public void Add(fkf fill)
		{
			fills.Add(fill);
		}

		/// <summary>
		/// Gets the index of an equal fill, adding the fill if none exists.
		/// </summary>
		/// <param name="fill"></param>
		public int GetOrAdd(fkf fill)
		{
			// This is a linear search with the fill's own C comparison. The first equal fill wins,
			// and the returned index is its position in the list.
			for (int i = 0; i < fills.Y(); i++)
			{
				if (((fkf)fills.h(i)).C(fill))
					return i;
			}

			fills.Add(fill);
			return fills.Y() - 1;
		}

		/// <param name="index"></param>
		public object GetFill(int index)
		{
			return fills.h(index);
		}

		public void Clear()
		{
			fills.Clear();
		}

		public int Count()
		{
			return fills.Y();
		}

		/// <summary>
		/// Writes the fills as xml.
		/// </summary>
		public string ToXml()
		{
			RRb sb = new RRb();

			for (int i = 0; i < fills.Y(); i++)
			{
				fkf f = (fkf)fills.h(i);
				sb.dU("<fill>");
                // Each fill becomes one fill element holding a patternFill element, followed by
                // the raw text in P.
                sb.dU(fbE.u(" <patternFill patternType=\"{0}\">", new string[] { f.V }));
				sb.dU(fbE.k("fgColor", f.j));
				sb.dU(fbE.k("bgColor", f.K));
                sb.dU("</patternFill>");
				sb.dU(f.P);
				sb.dU("</fill>");
			}
			string ret = sb.ToString();
			return ret;
		}




	}//end class CellFillInfoList

}//end namespace
