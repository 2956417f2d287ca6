/*
 * Runs a SELECT as one page of a GET request. NX rejects other statement kinds with error 500,
 * then sets the url, request type, repeat paths and element maps on dsc. It runs MFX through
 * dsb.kT with itself receiving rows in qi; qi emits rows and settles the next offset, which NX
 * passes to dtj.vc at the end.
 */
using System;

namespace eo230H
{
	internal class MFF : MFh, Ai, UUM
	{
		private bool hasSubElements = false;
		internal UoM dtj;
		private string nextOffset = null;
		private int pageItemCount = -1;
		private string markedColumn = null;

		public void NX(qir context)
		{
			m(context);
			dtj = (UoM)(context.UP("pageprovider"));

			if (dse.A() != UXb.Select)
			{
				throw MFC.d("500", "The SQL statement '{0}' is not supported.", dse.W());
			}
			dsd.H(dse.J(), dse.A());
			markedColumn = FindMarkedColumn();

			Mqi<string> subElements = dsd.Q();
			hasSubElements = (subElements.J() > 0);
			int pageSize = Kv.sA(dsc.Dv("pagesize"), -1);
			string url = dsc.Dv("hosturl") + dsd.J() + "?" + dsd.Y();
			string next = dsb.UT("rows@next");
			// When Kv.Qy accepts the rows@next value, paging starts at offset 0.
			string offset = (Kv.Qy(next) ? "0" : next);
			if (!dsd.G())
			{
				url += (pageSize == -1 ? "" : "&limit=" + pageSize) + "&offset=" + offset;
			}
			dsc.gg("repeatElementXpath", dsd.K());
			dsc.gg("url", url);
			dsc.gg("requesttype", "GET");

			if (hasSubElements)
			{
				string repeatElement = dsd.K();
				for (int index = 0; index < subElements.J(); index++)
				{
					dsc.kX("subrepeatelement", repeatElement + "/" + subElements.p(index), index);
				}

				Mqi<string[]> elementMaps = dsd.d();
				for (int index = 0; index < elementMaps.J(); index++)
				{
					string[] elementMap = elementMaps.p(index);
					// Each element map holds a name, a field and a dotted path, with root meaning
					// no path. Example: path a.b and field X give repeatElement/a/b/X.
					string path = (elementMap[2].Equals("root") ? "" : elementMap[2]).Replace(".", "/");
					dsc.gg("elementmapname#", elementMap[0]);
					dsc.gg("elementmappath#", repeatElement + "/" + path + "/" + elementMap[1]);
				}
			}

			// execute the request
			dsb.kT(new MFX(), dsc, this);

			// notify a page is done
			dtj.vc(nextOffset);
		}


		private string FindMarkedColumn()
		{
			foreach (UZj column in dsf.d())
			{
				if (column.Gk())
				{
					return column.H().ToLower();
				}
			}

			return null;
		}


		public void qi(MdC row)
		{
			// Only the first row sets pageItemCount, from the __count__ value that MFX maps from
			// /json/count.
			if (pageItemCount == -1)
			{
				pageItemCount = Kv.sA(row.Dv("__count__"), 0);
			}

			// replace any nodes with repeat node values
			for (int index = 0; index < dsd.f().aj(); index++)
			{
				MFp.oM node = dsd.f().gU(index);
				if (Kv.Qy(row.Dv(node.d.H())) || !Kv.sy(node.d.H(), base.d.Li(MFh.E)))
				{
					dsb.Mj(node.d.H(), node.dtf);
				}
			}

			// Rows are emitted only when no column is marked or Kv.Qy returns false for the marked
			// column's value.
			if (markedColumn == null || !Kv.Qy(row.Dv(markedColumn)))
			{
				dsb.Bg();
			}

			// either end the query or get the next page
			if (nextOffset == null)
			{
				// Only the first row decides: with __hasmore__ the next offset is pageItemCount
				// plus Kv.QM of __offset__, otherwise it is an empty string.
				if (Kv.sU(row.Dv("__hasmore__"), false))
				{
					nextOffset = Kv.QT(pageItemCount + Kv.QM(row.Dv("__offset__")));
				}
				else
				{
					nextOffset = "";
				}
			}
		}


		public string qT()
		{
			MMs info = new MMs();
			info.DX("<rsb:info>");
			info.DX("</rsb:info>");
			return info.ToString();
		}


	}
}
