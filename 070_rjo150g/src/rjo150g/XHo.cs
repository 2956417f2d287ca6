/*
 * Streams items to the response as CSV or TSV, one row per call. iQ must run first: it picks the
 * separator, the download file name and optionally the column list. On the first row, WriteRow
 * fixes the columns and emits a header line; each row, or error row, is then flushed to the
 * response and the buffer is cleared.
 */
using System;

namespace rjo150g {
	internal sealed class XHo : 
		XGy, 
		XGX 
	{
		char separator = ',';
		Xra output = new Xra();
		bool excludeNonRss = false;
		string headerLine = "";
		Xms columns = null;
		string lineBreak = "\r\n";
		int rowCount = 0;
		/// <summary>
		/// Column names from "prov:columnnames", lower-cased; when that is absent, the first item's
		/// own attribute list is used.
		/// </summary>
		Xms attributes;
		private void WriteRow(XHC d) {
			// Columns are fixed once, from the first item, so later items with extra attributes
			// gain no new columns.
			if (columns == null) {
				columns = new Xms();

				if (attributes == null) {
					attributes = d.Dc(null, false);	
				}
				if (attributes.f() > 0) {
					attributes.Sort();	
				}

				bool bFirst = true;
				int i = 0;
				while(i < attributes.f()) {
					string item = (string) attributes.O(i);
					XyX r = XXZ.Mf(item);
					if (r != null) {
						// An attribute becomes a column only when Mf returns null, or returns a
						// result whose i is "rss" while excludeNonRss is set; every other
						// attribute is skipped.
						if ((r.i == null) || (! r.i.Equals("rss")) || (! excludeNonRss)) {
							i++;
							continue;
						}
					}
					if (bFirst == false) {
						headerLine += separator;
					}
					else {
						bFirst = false;
					}
					columns.Add(item);
					headerLine += Quote(r.E);
					i++;
				}
				output.pW(headerLine);
				output.pW(lineBreak);
			}

			int col = 0;
			while (col < columns.f()) {
				if (col != 0) {
					output.pW(separator);
				}
				string sAttr = (string) columns.O(col);
				// Hidden attributes are included, and a missing attribute becomes an empty field
				// through JoinValues.
				output.pW(Quote(JoinValues(d.DF(sAttr, true))));
				col++;
			}
		}
		private String Quote(string sInput) {
			string sOut ="";
			
			bool bContainsSep = false;
			bool bContainsQuote = false;
			// A field is quoted when it holds the separator or a double quote, and embedded quotes
			// are doubled: with ',' as separator, a"b,c becomes "a""b,c". CR and LF are dropped,
			// so a value never splits a row.
			if (sInput.IndexOf(separator) != -1) {
				bContainsSep = true;
			}

			if (sInput.IndexOf('"') != -1) {
				bContainsQuote = true;
			}

			if ((bContainsSep == true || bContainsQuote == true)) {
				sOut +="\"";
			}
			for(int i = 0; i < sInput.Length; i++) {
				char c = sInput[i];
                if( c == '"') {
                    sOut +="\"\"";
                }
				else if( c == '\r' || c == '\n') {
				}
                else {
                    sOut += c;
                }
			}
			if ((bContainsSep == true || bContainsQuote == true)) {
				sOut +="\"";
			}
			return sOut;
        }
        public void Dx(Xay r, XHC d) 
        {
			// Line breaks go between rows, not after the last one, so the output has no trailing
			// newline.
			if (rowCount != 0) {
				output.pW(lineBreak);
			}
			WriteRow(d);
			rowCount++;

			// Each row is sent as soon as it is written, so the buffer holds at most one row.
			Flush(r);
		}
		public void ii(Xay r) 
		{
		}
		private void Flush(Xay r) 
		{
			try {
				byte [] buffer = XDi.rg(output.ToString());
				// Without an output stream the bytes are discarded, but the buffer is still
				// cleared.
				if (r.c != null) {
					r.c.iu(buffer);
					r.c.xz();
				}
				output = new Xra();
			}
			catch(Exception ex) {
				throw(new XHa("rsb:console_repsonse", "Unable to write csv/tsv to the response." + 
					"The write failed because of the following error." + XDj.l(ex)));
			}
		}
		private string JoinValues(Xms r) {
			string s = "";
            if (r != null)
            {
				// One value is used unchanged; several are joined by single spaces, so ["a","b"]
				// gives "a b", and a null list gives "".
				if (r.f() == 1) {
					s = (string) r.O(0);
				}
				else {
					int i = 0;
					while (i < r.f()) {
						if (i != 0) {
							s += " ";
						}
						s += (string) r.O(i);
						i++;
					}
				} 
			}
			return s;
		}
		public void Di(Xay r, XHa e) 
		{
			if (rowCount != 0) {
				output.pW(lineBreak);
			}
			// The error row has two quoted fields, the code and the message, and follows the same
			// separator and line-break rules as data rows.
			output.pW(Quote("rsb:ecode:: " + e.n()));
			output.pW(separator);
			output.pW(Quote("rsb:emessage:: " + e.a()));
		
			Flush(r);
		}
		public void iQ(Xay r) 
		{
			string rss_type = r.bke.c;

            if (XXZ.T("ex_non_rss", r.bke) == true) {
				excludeNonRss = true;
			}

			string sRSSName = null;
			string rssName = null;
			if (XXZ.T("filename", r.bke)) {
				string heads = r.bke.W;
				// The name starts nine characters after the start of "filename", i.e. past the
				// word and one following character, and ends at the next tab if one follows.
				int iNameStart = heads.IndexOf("filename") + 9;
				int iNameEnd = heads.IndexOf('\t', iNameStart);
				if (iNameEnd > iNameStart) {
					sRSSName = Xry.P(heads, iNameStart, iNameEnd);
				}
				else {
					sRSSName = Xry.a(heads, iNameStart);
				}

			} else {
				// With no explicit file name, the data item's "rss:title" supplies the base name,
				// and the matching extension is appended below.
				XHC dataitem = r.g();
                rssName = dataitem.j("rss:title");
            }

			// Any type other than "csv" is written as tab-separated.
			if (rss_type.Equals("csv")) {
				string sFileName = "melmetro.csv";
				if (sRSSName != null) {
					sFileName = sRSSName;
				}
				else if (rssName != null) {
					sFileName = rssName + ".csv";
				}

                if (r.X("") != null) {
                    r.X("").We("Content-Disposition", "attachment; filename=" + sFileName);
				}
                separator = ',';
			}
			else /*tsv*/
			{
				string sFileName = "melmetro.tsv";
				if (sRSSName != null) {
					sFileName = sRSSName;
				}
				else if (rssName != null) {
					sFileName = rssName + ".tsv";
				}

                if (r.X("") != null) {
                    r.X("").We("Content-Disposition", "attachment; filename=" + sFileName);
				}
                separator = '\t';
			}
            string prov_list = r.n().j("prov:columnnames");
			if (Xor.Xk(prov_list) == false) {
				attributes = new Xms();
				// Each listed name is lower-cased before it is stored as a column.
				string[] attrs = Xor.b(prov_list, true, ',');
				foreach (string attr in attrs) {
					attributes.Add(attr.ToLower());
				}
			}


		}
	}
}
