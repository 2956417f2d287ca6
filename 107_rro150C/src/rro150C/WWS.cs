/*
 * Writes items to the response as comma- or tab-separated text. mu runs first: it picks the
 * separator, sets the Content-Disposition filename and optionally fixes the column list. Each OA
 * call then writes one row and flushes it, and the first row also emits the header. OP writes a
 * two-field error row in place of data.
 */
using System;
using System.Web;


namespace rro150C
	{
		/// <summary> datasource writer for text files, e.g. comma separated value (csv) and tab separated value (tsv) </summary>
	/// <remarks>
	/// </remarks>
	/// <seealso cref="ZK">
	/// </seealso>
	sealed class WWS:ZK, ZH
	{
		/// <summary>
		/// Lowercased names from prov:columnnames when set; otherwise filled from the first item's
		/// HN.
		/// </summary>
		private WgM columns = null;
		
		private void  WriteRow(WWu item)
		{
			// A null headerColumns means no header has been written yet, so the first item decides
			// the columns for every later row.
			if(headerColumns == null)
			{
				headerColumns = new WgM();
				
				if(columns == null)
				{
					columns = item.HN(null, false);
				}
				if(columns.Y() > 0)
				{
					// Sorting applies to columns given by prov:columnnames as well.
					columns.Sort();
				}
				
				bool first = true;
				for(int i = 0; i < columns.Y(); i++)
				{
					string cName = (string) columns.l(i);
					
					VH cQ = Vr.ui(cName);
					
					// Names for which Vr.ui returns null are left out of both the header and the
					// data rows.
					if(cQ == null || (cQ.n != null && cQ.n.Equals("rss") && includeNonRss))
						continue;
					
					if(!first)
					{
						header = header + separator;
					}
					else
					{
						first = false;
					}
					
					headerColumns.Add(cName);
					// The header shows cQ.i for each column, not the attribute name.
					header += Quote(cQ.i);
				}
				
				buffer.LD(header);
				buffer.LD(lineBreak);
			}
			
			for(int k = 0; k < headerColumns.Y(); k++)
			{
				if(k != 0)
					buffer.LD(separator);
				
				string cName = (string) headerColumns.l(k);
				
				// Multi-valued attributes are joined with spaces before quoting.
				buffer.LD(Quote(this.Join(item.Ht(cName, true))));
			}
		}

	    private string Quote(string e)
	    {
	        // The field is wrapped in quotes only when it contains the separator or a double
	        // quote. Quotes are doubled and CR and LF are dropped, so a"b becomes "a""b" and x\ny
	        // becomes xy.
	        string n = "";
			
			/* is quoting necessary? */
			var hasSeparator = (e.IndexOf(separator) != -1);
			var hasQuote = (e.IndexOf('"') != -1);

			/* open quote, if needed. set state. */
			if (hasSeparator || hasQuote)
			{
				n = n + "\"";
			}

			/* process element */
			for (int k = 0, l = e.Length; k < l; ++k)
			{
				/* get next char */
				char c = e[k];

				/* check for end quotes that need to be escaped */
				if (c == '"')
				{
					n = n + "\"\"";
					continue;
				}

				/* check for cr/lf that need to be escaped */
				if (c == '\r' || c == '\n')
				{
					continue;
				}

				/* add char to result */
				n = n + c;
			}

			/* close quote, if not already quoted */
			if (hasSeparator || hasQuote)
			{
				n = n + "\"";
			}

			return n;
		}
		
		public void  OA(WBK context, WWu ctx)
		{
			// The line break goes before every row after the first, so the output has no trailing
			// break.
			if(rowCount != 0)
			   buffer.LD(lineBreak);

			WriteRow(ctx);
			
			rowCount++;
			
			// Each row is sent as soon as it is written.
			this.Flush(context);
		}
		
		public void  mH(WBK context)
		{
		}
		
		private void  Flush(WBK context)
		{
			try
			{
				// The buffer is encoded with WSr.lX and written to context.bls when that is
				// non-null. The buffer is then replaced, so nothing is sent twice.
				byte[] b = WSr.lX(buffer.ToString());
				
				if(context.bls != null)
				{
					context.bls.mt(b);
					context.bls.jV();
				}
				
				buffer = new WtM();
			}
			catch(Exception e)
			{
				throw new CodedException("rsb:console_repsonse", "Unable to write csv/tsv to the response.The write failed because of the following error." + WSH.r(e));
			}
		}
		
		/// <summary>
		/// Null gives "", a single value is returned unchanged and multiple values are joined with
		/// one space.
		/// </summary>
		private string Join(WgM e)
		{
			string l = "";
			if (e != null) {
				if (e.Y() == 1) {
					l = (string) e.l(0);
				}
				else {
					for (int i = 0; i < e.Y(); ++i) {
						if (i != 0)
							l += " ";
						l += (string) e.l(i);
					}
				}
			}
			return l;
		}
		
		/// <summary>
		/// The error row does not increment rowCount, so it does not count as a data row.
		/// </summary>
		public void  OP(WBK context, CodedException e)
		{
			if(rowCount != 0)
			   buffer.LD(lineBreak);
			
			buffer.LD(Quote("rsb:ecode:: " + e.o()));
			buffer.LD(separator);
			buffer.LD(Quote("rsb:emessage:: " + e.s()));
			this.Flush(context);
		}
		
		public void  mu(WBK context)
		{
			
			string format = context.bll.H;
			
			if(Vr.d("ex_non_rss", context.bll))
			{
				includeNonRss = true;
			}
			
			string filename = null;
			string title = null;

			if (Vr.d("filename", context.bll))
			{
				string settings = context.bll.u;
				// The 9 skips the 8 letters of "filename" plus one following character. The value
				// ends at the next tab, or at the end of the settings string when no tab follows.
				int i = settings.IndexOf("filename") + 9;
				int q = settings.IndexOf('\t', i);

				if (q > i) {
					filename = WgZ.o(settings, i, q);
				} else {
					filename = WgZ.a(settings, i);
				}
			} else {
		        // Without a filename setting, the rss:title of the context item is used to build
		        // the name.
		        WWu ctx = context.x();
				title = ctx.h("rss:title");
			}
			
			// Only the format "csv" selects commas; any other value gives tab-separated output.
			// The filename is chosen in order: the filename setting, then title plus the
			// extension, then the default.
			if("csv".Equals(format))
			{
				String fn = "melmetro.csv";

				if (filename != null) {
				  fn = filename;
				} else if (title != null) {
				  fn = title + ".csv";
				}
				
				if (context.h("") != null)
					context.h("").HR("Content-Disposition", "attachment; filename=" + fn);
				
				separator = ',';
			}
			else
			{
				String fn = "melmetro.tsv";

				if (filename != null) {
				  fn = filename;
				} else if (title != null) {
				  fn = title + ".tsv";
				}
				
				if (context.h("") != null)
					context.h("").HR("Content-Disposition", "attachment; filename=" + fn);
				
				separator = '\t';
			}

			string names = context.l().h("prov:columnnames");
			
			if (!(WIS.dl(names)))
	        {
	            columns = new WgM();
	            // The names are split on commas and lowercased so that they match attribute names.
	            string[] cols = WIS.M(names, true, ',');
	            foreach (string s in cols)
	            {
	                columns.Add(s.ToLower());
	            }
	        }
		}
		
		private char separator = ',';
		private WtM buffer = new WtM();
		private bool includeNonRss = false;
		private string header = "";
		private WgM headerColumns = null;
		/// <summary>
		/// Rows end with CR LF.
		/// </summary>
		private string lineBreak = "\r\n";
		private int rowCount = 0;
		
	}
}
