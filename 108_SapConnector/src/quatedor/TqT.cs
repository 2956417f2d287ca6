/*
 * Streams items out as CSV or tab-separated text in the HTTP response. Gn runs first: it picks the
 * delimiter and download file name, and may load an explicit column list. Each KI call appends one
 * row and flushes it at once. On the first row, WriteRow fixes the column set and writes the
 * header. Later rows reuse those columns, so attributes that first appear in later items are never
 * written. Kh writes an error line in the same format.
 */
using System;
namespace quatedor
{
	 sealed class TqT : TYV, TYL
	{
		public void KI(TrV context, TqC item)
		{
			// Rows are separated rather than terminated, so only rows after the first get a
			// leading CRLF. The header already ends with its own newline.
			if(rowCount != 0)
				buffer.Yb(newLine);
			// rowCount is raised only after the row is written, so the first KI call writes no
			// separator.
			WriteRow(item);
				rowCount++;
				// Each row is flushed on its own, so output reaches the response row by row
				// instead of being held until the end.
				Flush(context);
		}
		public void Gt(TrV context)
		{
		}
		private void WriteRow(TqC item)
		{
			// columns stays null until the first row, so this block runs once per writer, and
			// header is built only here.
			if(columns == null)
			{
				columns = new ObjectList();
				if(columnNames == null)
				{
					// Without a list from Gn, the columns come from the first item's attribute
					// names.
					columnNames = item.Kb(null, false);
				}
				if(columnNames.x() > 0)
					columnNames.Sort();
				bool first = true;
				for(int i = 0; i < columnNames.x(); i++)
				{
					string name = (string)columnNames.T(i);
					TCL info = TCs.sI(name);
					// Names that TCs.sI does not recognise are dropped. In RSS mode, names whose
					// info U is "rss" are dropped as well. Skipped names neither enter columns nor
					// get a delimiter, which keeps the header and the data cells aligned.
					if(info == null || (info.U != null && info.U.Equals("rss") == true && RSSMode == true))
						continue;
					if(first == false)
						header += delimiter;
					else
						first = false;
					columns.Add(name);
					// The header shows each column's info.P, escaped, not the raw attribute name.
					header += Escape(info.P);
				}
				buffer.Yb(header);
				buffer.Yb(newLine);
			}
			for(int i = 0; i < columns.x(); i++)
			{
				if(i != 0)
					buffer.Yb(delimiter);
				string column = (string)columns.T(i);
				// Each cell is looked up by column name, so every row has the same cell count even
				// when an item lacks an attribute; JoinValues turns a null list into an empty
				// cell.
				buffer.Yb(Escape(JoinValues(item.Kd(column, true))));
			}
		}
		private string Escape(string value)
		{
			string result = "";
			bool hasDelimiter = false;
			bool hasQuote = false;
			// The checks run on the raw value before CR and LF are stripped, so a value whose only
			// special character is a newline is not quoted. Example with a comma delimiter: a,"b"
			// becomes "a,""b""".
			if(value.IndexOf(delimiter) != -1)
			{
				hasDelimiter = true;
			}
			if(value.IndexOf('"') != -1)
			{
				hasQuote = true;
			}
			if(hasDelimiter == true || hasQuote == true)
			{
				result += "\"";
			}
			for(int i = 0; i < value.Length; i++)
			{
				char ch = value[i];
				if(ch == '\"')
				{
					result += "\"\"";
					continue;
				}
				else if(ch == '\r')
					continue;
				else if(ch == '\n')
					continue;
				result += ch;
			}
			if(hasDelimiter == true || hasQuote == true)
			{
				result += "\"";
			}
			string escaped = result;
			return escaped;
		}
		private void Flush(TrV context)
		{
			try
			{
				byte[] bytes = TUO.a(buffer.ToString());
				// The buffer is replaced even when there is no output stream, so in that case the
				// text is discarded rather than kept.
				if(context.bxy != null)
				{
					context.bxy.Gz(bytes);
					context.bxy.GF();
				}
				buffer = new TOE();
			}
			catch(System.Exception ex)
			{
				// Any failure in encoding or writing is rethrown as Tdm with code
				// rsb:console_repsonse.
				throw new Tdm("rsb:console_repsonse", "Unable to write csv/tsv to the response." + "The write failed because of the following error." +  TUU.V(ex));
			}
		}
		private string JoinValues(ObjectList values)
		{
			string joined = "";
			if(values != null)
			{
				// A single value is returned as is; several values are joined by spaces, so
				// ["a","b"] gives "a b".
				if(values.x() == 1)
				{
					joined = (string)values.T(0);
				}
				else
				{
					for(int i = 0; i < values.x(); i++)
					{
						if(i != 0)
							joined += " ";
						joined += (string)values.T(i);
					}
				}
			}
			string result = joined;
			return result;
		}
		/// <summary>
		/// Writes the error code and message as two escaped cells on their own line, then flushes.
		/// rowCount is not raised here.
		/// </summary>
		public void Kh(TrV context, Tdm e)
		{
			if(rowCount != 0)
				buffer.Yb(newLine);
			buffer.Yb(Escape("rsb:ecode:: " + e.f()));
			buffer.Yb(delimiter);
			buffer.Yb(Escape("rsb:emessage:: " + e.j()));
				Flush(context);
		}
		public void Gn(TrV context)
		{
			string format = context.K.C;
			if(TCs.V("ex_non_rss", context.K) == true)
				RSSMode = true;
			string fileName = null;
			string title = null;
			if(TCs.V("filename", context.K) == true)
			{
				string query = context.K.d;
				// The +9 skips "filename" plus one character after it. A tab after that position,
				// if present, bounds the name; otherwise the text runs to the end of the query.
				int start = query.IndexOf("filename") + 9;
				int end = query.IndexOf('\t', start);
				if(end > start)
				{
					fileName = TOh.N(query, start, end);
				}
				else
				{
					fileName = TOh.g(query, start);
				}
			}
			else
			{
				TqC infoItem = context.e();
				// The rss:title of context.e() becomes the name only when no filename was given.
				title = infoItem.a("rss:title");
			}
			// Any format other than "csv" falls through to tab-separated output with a .tsv name.
			if(format.Equals("csv") == true)
			{
				string outName = "melmetro.csv";
				if(fileName != null)
				{
					outName = fileName;
				}
				else if(title != null)
				{
					outName = title + ".csv";
				}
				if(context.a("") != null)
					context.a("").Kz("Content-Disposition", "attachment; filename=" + QuoteFileName(outName));
				delimiter = ',';
			}
			else
			{
				string outName = "melmetro.tsv";
				if(fileName != null)
				{
					outName = fileName;
				}
				else if(title != null)
				{
					outName = title + ".tsv";
				}
				if(context.a("") != null)
					context.a("").Kz("Content-Disposition", "attachment; filename=" + QuoteFileName(outName));
				delimiter = '\t';
			}
			string columnList = context.S().a("prov:columnnames");
			if(Tam.QR(columnList) == false)
			{
				columnNames = new ObjectList();
				// An explicit column list is split on commas and lowercased, and it replaces the
				// names WriteRow would take from the first item.
				string[] parts = Tam.r(columnList, true, ',');
				for(int i = 0; i < parts.Length; i++)
				{
					string value = parts[i];
					columnNames.Add(value.ToLower());
				}
			}
		}
		/// <summary>
		/// Wraps the name in double quotes, drops control characters, and backslash-escapes quotes
		/// and backslashes, so a"b becomes "a\"b".
		/// </summary>
		private static string QuoteFileName(string name)
		{
			System.Text.StringBuilder quoted = new System.Text.StringBuilder("\"");
			for(int i = 0; i < name.Length; i++)
			{
				char ch = name[i];
				if(char.IsControl(ch) == true)
					continue;
				if(ch == '"' || ch == '\\')
					quoted.Append('\\');
				quoted.Append(ch);
			}
			quoted.Append('"');
			return quoted.ToString();
		}
		private char delimiter = ',';
		private TOE buffer = new TOE();
		private bool RSSMode = false;
		private string header = "";
		private ObjectList columns = null;
		private string newLine = "\r\n";
		private int rowCount = 0;
		private ObjectList columnNames;
		public TqT(){}
	}
}
