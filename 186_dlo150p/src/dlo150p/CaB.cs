/*
 * Writes items as comma- or tab-separated text straight into the response. jd must run first: it
 * picks the separator from the context's format, sets a Content-Disposition attachment name and
 * reads an optional fixed column list. Each Ri call then appends one row. The first row also fixes
 * the columns and emits a header line. Every row is encoded and flushed at once, so the buffer
 * holds at most one pending record. RW writes an error as a two-field row in the same format.
 */
using System;
namespace dlo150p
{
	internal sealed class CaB : CoJ, Coa {
		private char separator = ',';
		private Cue buffer = new Cue();
		private bool excludeNonRss = false;
		private string header = "";
		private ObjectList columns = null;
		private string lineBreak = "\r\n";
		private int itemCount = 0;
		private ObjectList columnNames;
		/// <summary>
		/// On the first call this fixes the columns for all later rows. Names come from jd's column
		/// list, or else from this item's own attribute names, and are sorted. A name is kept only
		/// when Cff.cc resolves it, and when excludeNonRss is set, names whose resolved K is "rss"
		/// are dropped. Later items are written against these columns even if they carry other
		/// attributes.
		/// </summary>
		private void writeItem(Cat item) {
			bool first;
			int index;
			string name;
			Cfa attr;
			string column;
			bool flag=!(columns==null);
			if(!flag){
				columns = new ObjectList();
				flag=!(columnNames==null);
				if(!flag){
					columnNames = item.OO(null, false);
				}
				flag = columnNames.t() > 0;
				if(flag){
					columnNames.Sort();
				}
				first = true;
				for(index = 0 ; index < columnNames.t() ; index++){
					name = (string)columnNames.u(index);
					attr = Cff.cc(name);
					flag = attr != null && (attr.K == null || !attr.K.Equals("rss") || !excludeNonRss);
					if(!flag){
					continue;
					}
					flag=first;
					if(!flag){
						header = header + separator;
						} else {first = false;
					}
					columns.Add(name);
					// Header cells show the resolved attribute's t text, not the raw name, and the
					// first kept name gets no leading separator.
					header = header + quote(attr.t);
				}
				buffer.Mj(header);
				buffer.Mj(lineBreak);
			}
			for(index = 0 ; index < columns.t() ; index++){
				flag=index==0;
				if(!flag){
					buffer.Mj(separator);
				}
				column = (string)columns.u(index);
				// A column with several values becomes one cell joined by spaces, and a missing
				// value becomes an empty cell.
				buffer.Mj(quote(join(item.OV(column, true))));
			}
		}
		/// <summary>
		/// Wraps the value in double quotes only when it contains the current separator or a quote,
		/// and doubles each inner quote. CR and LF are dropped so a record stays on one line.
		/// Example with ',' as separator: a"b,c comes out as "a""b,c" including the outer quotes.
		/// </summary>
		private string quote(string value) {
			string result = "";
			bool hasSeparator = false;
			bool hasQuote = false;
			int pos;
			char ch;
			string ret;
			bool flag = value.IndexOf(separator)==-1;
			if(!flag){
				hasSeparator = true;
			}
			flag = value.IndexOf('"')==-1;
			if(!flag){
				hasQuote = true;
			}
			flag = !hasSeparator && !hasQuote;
			if(!flag){
				result = result + "\"";
			}
			for(pos = 0; pos < value.Length; pos++){
				ch = value[pos];
				flag=!(ch=='"');
				if(!flag){
					result = result + "\"\"";
					} else{
					flag=!(ch=='\r');
					if(!flag){
					continue;
					}
					flag=!(ch=='\n');
					if(!flag){
					continue;
					}
					result = result + ch;
				}
			}
			flag = !hasSeparator && !hasQuote;
			if(!flag){
				result = result + "\"";
			}
			ret = result;
			return ret;
		}
		/// <summary>
		/// The line break goes before every row except the first, so the output ends without a
		/// trailing break.
		/// </summary>
		public void Ri(ChJ context, Cat item) {
			bool isFirst = itemCount == 0;
			if(!isFirst){
				buffer.Mj(lineBreak);
			}
			this.writeItem(item);
			itemCount++;
			flush(context);
		}
		public void jl(ChJ context) {
		}
		/// <summary>
		/// Encodes the buffered text with CxS.t, writes it and calls bN on context.R when that is
		/// present, then starts a new buffer; when R is null the text is discarded. A write failure
		/// is rethrown as a CodedException and the old buffer is kept.
		/// </summary>
		private void flush(ChJ context) {
			try {
				byte[] data = CxS.t(buffer.ToString());
				bool hasOutput = context.R != null;
				if(hasOutput){
					context.R.jE(data);
					context.R.bN();
				}
				buffer = new Cue();
				} catch (System.Exception ex){
				throw new CodedException("rsb:console_repsonse", "Unable to write csv/tsv to the response."+"The write failed because of the following error." + CxP.p(ex));
			}
		}
		/// <summary>
		/// A null or empty list gives "" and a single value is returned as is.
		/// </summary>
		private string join(ObjectList values) {
			string result = "";
			int index;
			string ret;
			bool flag=values != null;
			if(flag){
				flag = values.t() == 1;
				if(flag){
					result = (string)values.u(0);
					} else{
					for(index = 0 ; index < values.t() ; index++){
						flag = index == 0;
						if(!flag){
							result = result + " ";
						}
						result = result + (string)values.u(index);
					}
				}
			}
			ret = result;
			return ret;
		}
		/// <summary>
		/// Errors do not count toward itemCount, and no header is written when no item came before
		/// the error.
		/// </summary>
		public void RW(ChJ context, CodedException error) {
			bool isFirst = itemCount == 0;
			if(!isFirst){
				buffer.Mj(lineBreak);
			}
			buffer.Mj(quote("rsb:ecode:: " + error.B()));
			buffer.Mj(separator);
			buffer.Mj(quote("rsb:emessage:: " + error.m()));
			flush(context);
		}
		public void jd(ChJ context) {
			// This must run before the first Ri, because the separator and column list it sets are
			// baked into the header on the first write.
			string format = context.bxw.W;
			bool flag = false;
			string fileName = null;
			string title = null;
			flag=Cff.e("ex_non_rss", context.bxw);
			if(flag){
				excludeNonRss = true;
			}
			flag=Cff.e("filename", context.bxw);
			if(flag){
				string options = context.bxw.c;
				// Adding 9 skips the eight letters of "filename" plus one following character. The
				// value runs from there to the next tab, or to the end of the options when no tab
				// follows.
				int start = options.IndexOf("filename") + 9;
				int end = options.IndexOf('\t', start);
				flag=end > start;
				if(flag){
					fileName = Cuo.t(options, start, end);
					} else {fileName = Cuo.c(options, start);
				}
				} else{
				// Without a filename option the feed's rss:title names the download; if that is
				// also null, a fixed default name is used.
				Cat info = context.Q();
				title = info.m("rss:title");
			}
			flag=format.Equals("csv");
			if(flag){
				string csvName = "melmetro.csv";
				flag=fileName != null;
				if(flag){
					csvName = fileName;
					} else{flag=title != null;
					if(flag){
						csvName = title + ".csv";
					}
				}
				flag=context.K("") != null;
				if(flag){
					context.K("").Ob("Content-Disposition", "attachment; filename=" + csvName);
				}
				separator = ',';
				} else{
				// Any format other than "csv" is written tab-separated.
				string tsvName = "melmetro.tsv";
				flag=fileName != null;
				if(flag){
					tsvName = fileName;
					} else{flag=title != null;
					if(flag){
						tsvName = title + ".tsv";
					}
				}
				flag=context.K("") != null;
				if(flag){
					context.K("").Ob("Content-Disposition", "attachment; filename=" + tsvName);
				}
				separator = '\t';
			}
			// A comma-separated prov:columnnames value fixes the columns, lower-cased; writeItem
			// still sorts them.
			string columnList = context.VB().m("prov:columnnames");
			flag=Cru.qn(columnList);
			if(!flag){
				columnNames = new ObjectList();
				string[] parts = Cru.Y(columnList, true, ',');
				for(int index = 0 ; index < parts.Length ; index++){
					string part = parts[index];
					columnNames.Add(part.ToLower());
				}
			}
		}
	}
}
