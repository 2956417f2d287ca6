/*
 * Builds one output row per list found, with a display table name, the raw title, the base
 * template and the default view URL. The a method clears H and runs OG with this object as the row
 * receiver. It then calls d, which walks the records that ff stored in H. The names that d
 * produces are made unique by keeping a running count per base name.
 */
using System.Web;
using rsb;
using rsbb;
using System.Management;
using beta;
using rsb0;
using rso2;
namespace draleRex
{
	internal class CyC : CnE, Rt, EQ
	{
		public void a(RSM context)
		{
			this.J(context);
			// H is cleared before the run so that records from an earlier call are not emitted
			// again by d.
			H.Clear();
			((RSP)context).OG(new CxV(), I, this);
			// Runs after OG returns, so it sees every record gathered in H during this call.
			d();
		}

		public void d()
		{
			Roo tableCounts = new Roo();
			// Picks which of the two name transforms applies to each sps:title value.
			bool useSimpleNames = LE.J(this.F.Lv("usesimplenames"), false);
			for (int i = 0; i < H.H(); i++)
			{
				RSn list = (RSn)H.g(i);
				string tableName = "";
				if (useSimpleNames)
				{
					tableName = LE.yt(list.k("sps:title"));
				}
				else
				{
					tableName = LE.yF(list.k("sps:title"));
				}
				// A repeated name gets the next count as a suffix: the first "Docs" keeps its
				// name, the second becomes "Docs2" and the third becomes "Docs3".
				if (tableCounts.ContainsKey(tableName))
				{
					string baseName = tableName;
					int count = (int)tableCounts.F(baseName);
					count++;
					tableName = tableName + count;
					// The stored count is removed and stored again, so the next repeat of the same
					// base name continues from the new number.
					tableCounts.H(baseName);
					tableCounts.b(baseName, count);
				}
				else
				{
					tableCounts.b(tableName, 1);
				}
				P.KG("tablename", tableName);
				// Unlike tablename, this keeps the untransformed title, so each row carries both
				// forms of the name.
				P.KG("internaltablename", list.k("sps:title"));
				// Missing values become empty strings, so every row carries all four named values.
				if (list.k("sps:basetemplate") != null)
				{
					P.KG("basetemplate", list.k("sps:basetemplate"));
				}
				else
				{
					P.KG("basetemplate", "");
				}
				if (list.k("sps:defaultviewurl") != null)
				{
					P.KG("defaultviewurl", list.k("sps:defaultviewurl"));
				}
				else
				{
					P.KG("defaultviewurl", "");
				}
				P.ja();
			}
		}

		public string y()
		{
			RxP info = new RxP();
			info.MO("<rsb:info                     desc='Executes a stored procedure.'>");
			info.MO("<input name='*'               desc='Inputs may vary for various operations.' />");
			info.MO("<output name='tablename'           desc='Displayed table name.' />");
			info.MO("<output name='internaltablename'   desc='Internal table name.' />");
			info.MO("<output name='basetemplate'        desc='Base template for the table.' />");
			info.MO("<output name='defaultviewurl'      desc='A URL to the default view for the list or library.' />");
			info.MO("</rsb:info>");
			return info.ToString();
		}

		/// <summary>
		/// Keeps only the record taken from each incoming row, appending it to H in arrival order
		/// for d.
		/// </summary>
		public void ff(RnJ row)
		{
			RSn list = ((RnE)row).N();
			H.Add(list);
		}

		public CyC()
		{
		}
	}
}
