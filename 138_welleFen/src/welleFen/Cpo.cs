using System;
namespace welleFen{
	/// <summary>
	/// This class handles writing of Json formatted data.  It is used
	/// for returning results from MelmeTro calls (requests).
	/// </summary>
	internal class Cpo : CFl, CFB
	{
		private bool suppressRSSMap = false;
		private String itemSeparator = "";
		protected internal CmV response = new CmV();

		/// <summary>
		/// Writes out the row passed into as an Json object
		/// including the columns with the column names and
		/// values found in the row.
		/// </summary>
		/// <param name="row">item row to output.</param>
		public virtual void WriteItem(Cpl rev, CyC row)
		{
			response.Jk(itemSeparator + "{");
			WriteItemAsProperties(row);
			response.Jk("}");
			itemSeparator = ",\n";

			// writes out the data report...
			Send(rev);
		}

		private void WriteItemAsProperties(CyC row)
		{
			Cid cols = row.wA(null,false);
			bool first = true;

			if (cols.b()>0)
				cols.Sort();

			for (int i = 0; i < cols.b(); ++i)
			{
				String n = (String)cols.D(i);
				CUB cd = CUN.At(n);

				if (
					(cd==null) ||
					((cd.w != null) && cd.w.Equals("rss") && suppressRSSMap)
				){
					continue;
				}

				if (!first)
					response.Jk(",");
				first = false;

				response.Jk("\"" + Quote(n) + "\":");

				Cid c = row.wG(n, true);

				if (c.b() == 1)
				{
					response.Jk("\""+Quote((String)c.D(0))+"\"");
				}

				else
				{
					int j;

					response.Jk("[");

					for (j = 0; j < c.b(); ++j)
					{
						if (j > 0)
							response.Jk(",");

						response.Jk("\""+Quote((String)c.D(j))+"\"");
					}

					response.Jk("]");
				}
			}
		}

		/// <summary>
		/// Writes out the end of a package and flushes the
		/// data out of the stream.
		/// </summary>
		public virtual void EndResponder(Cpl rev)
		{
			if (CUN.g("addparen",rev.N))
			{
				response.Jk("]})");
			} else
			{
				response.Jk("]}");
			}
			
			// writes out the data report...
			Send(rev);
		}

		protected internal void Send(Cpl rev)
		{
			byte[] b;
			try
			{
				b = Cji.H(response.ToString());
				if (rev.X != null)
				{
					rev.X.VU(b);
					rev.X.pR();
				}
				response.n(0);

			} catch (Exception e)
			{
				throw new CRt("rsb:json_repsonse","Unable to write JSON to the response." +
					"The write failed because of the following error." + Cjq.e(e));
			}
		}

		/// <summary>
		/// Writes the error code (an exception) out to the responder.  This allows the client
		/// (in non-native mode) to report the error back to the caller.
		/// </summary>
		/// <param name="evt">
		/// an exception that was thrown which indicates the details of the error to be provided.
		/// </param>
		public virtual void WriteError(Cpl rev, CRt evt)
		{
			this.response.Jk(itemSeparator + "{");
			this.response.Jk("\"" + Quote("rsb:ecode") + "\"" + ":" + "\"" + Quote(evt.C()) + "\""+","); 
			this.response.Jk("\"" + Quote("rsb:emessage") + "\"" + ":" + "\"" + Quote(evt.T()) + "\""); 
			this.response.Jk("}");

			// writes out the data report...
			Send(rev);
		}

		protected internal String Quote(String newValue)
		{
			CmV bf = new CmV();

			if ((newValue==null) || (newValue.Length == 0))
				return bf.ToString();

			for (int i = 0; i < newValue.Length; ++i)
			{
				char c = newValue[i];

				if (c == '"')
					bf.Jk("\\\"");
				else if (c == '\n')
					bf.Jk("\\n");
				else if (c == '\r')
					bf.Jk("\\r");
				else if (c == '\t')
					bf.Jk("\\t");
				else if (c == '\b')
					bf.Jk("\\b");
				else if (c == '\f')
					bf.Jk("\\f");
				else if (c == '/')
					bf.Jk("\\/");
				else if (c == '\\')
					bf.Jk("\\\\");
				else
					bf.Jk(c);
			}

			return bf.ToString();
		}

		/// <summary>
		/// Begins the Json output request for the browser.
		/// </summary>
		public virtual void BeginResponse(Cpl rev)
		{
			String outFile = "melmetro.json";
			CyC row;
			String hst;

			if (CUN.g("ex_non_rss",rev.N))
			{
				suppressRSSMap = true;
			}

			row = rev.T();
			hst = row.M("rss:title");
			if (hst != null)
			{
				outFile = hst + ".json";
			}
			if (rev.g("vc") != null)
			{
				rev.g("vc").wO("Content-Disposition","attachment; filename="+outFile);
			}
			
			// writes out the data report...
			if (CUN.g("addparen",rev.N))
			{
				response.Jk("({\"items\":[");
			} else
			{
				response.Jk("{\"items\":[");
			}
		}
	}
}
