using System;

namespace elremex
{
	/// <summary>
	/// This class returns the processed data source as a CSV (comma-separated value) or a TSV (tab-separated value) readable
	/// by MS Excel.
	/// </summary>
	internal sealed class AmG : AKi, AKx
	{
		private AyP buffer = new AyP();
		private char separator = ',';
		private string lineBreak = "\r\n";
		private bool excludeRss = false;
		private Abt columns = null;
		private string headerLine = "";
		private Abt outputColumns = null;
		private int rowCount = 0;

		/// <summary>
		/// Writes the data elements of the input item as one row and sends it to the response.
		/// </summary>
		/// <param name="ci"> The incoming parameter is the context information that the web asset is running under. </param>
		/// <param name="ti"> Object that represents the item in the item hierarchy. </param>
		/// <exception cref="CodedException"> Thrown if an error is encountered during the processing.  </exception>
		public void tW(Ari ci, Amm ti)
		{
			if (rowCount != 0)
			{
				buffer.rC(lineBreak);
			}
			WriteRow(ti);
			rowCount++;
			WriteResponse(ci);
		}

		/// <summary>
		/// This method writes the column values of an item into the buffer.
		/// On the first call it also determines the columns and writes the header line.
		/// </summary>
		/// <param name="ti"> Object that represents the item in the item hierarchy. </param>
		private void WriteRow(Amm ti)
		{
			if (outputColumns == null)
			{
				outputColumns = new Abt();
				if (columns == null)
				{
					this.columns = ti.tV(null, false);
				}
				if (columns.k() > 0)
				{
					this.columns.Sort();
				}
				bool firstColumn = true;
				for (int i = 0; i < columns.k(); i++)
				{
					string colHeader = (string)columns.c(i);
					Aux qualifiedName = Auc.CQ(colHeader);
					bool include = qualifiedName != null && (qualifiedName.T == null || !qualifiedName.T.Equals("rss") || !excludeRss);
					if (include)
					{
						if (!firstColumn)
						{
							headerLine += this.separator;
						}
						else
						{
							firstColumn = false;
						}
						outputColumns.Add(colHeader);
						headerLine = headerLine + EscapeValue(qualifiedName.I);
					}
				}
				buffer.rC(headerLine);
				buffer.rC(lineBreak);
			}
			for (int j = 0; j < outputColumns.k(); j++)
			{
				if (j != 0)
				{
					buffer.rC(this.separator);
				}
				string colname = (string)outputColumns.c(j);
				buffer.rC(EscapeValue(JoinValues(ti.tH(colname, true))));
			}
		}


		private string EscapeValue(string value)
		{
			string outstr = "";
			bool sepcharfound = false;
			bool quotefound = false;
			if (value.IndexOf(this.separator) != -1)
			{
				sepcharfound = true;
			}
			if (value.IndexOf('"') != -1)
			{
				quotefound = true;
			}
			if (sepcharfound || quotefound)
			{
				outstr = outstr + "\"";
			}

			for (int i = 0; i < value.Length; i++)
			{
				char ch = value[i];
				if (ch == '"')
				{
					outstr = outstr + "\"\"";
				}
				else if (ch == '\r')
				{
					continue;
				}
				else if (ch == '\n')
				{
					continue;
				}
				else
				{
					outstr = outstr + ch;
				}

			}

			if (sepcharfound || quotefound)
			{
				outstr = outstr + "\"";
			}
			return outstr;
		}

		private static string BuildDisposition(string fileName)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			foreach (char ch in fileName)
			{
				if (char.IsControl(ch))
				{
					continue;
				}
				sb.Append(ch == '"' || ch == '\\' ? '_' : ch);
			}
			return "attachment; filename=\"" + sb.ToString() + "\"";
		}

		public void qI(Ari ci)
		{

		}

		/// <summary>
		/// Writes the buffered data to the response of the context and clears the buffer.
		/// </summary>
		///<param name="ci">  Context information  </param>
		private void WriteResponse(Ari ci)
		{
			try
			{
				byte[] b = ANL.E(buffer.ToString());
				if (ci.x != null)
				{
					ci.x.YX(b);
					ci.x.qq();
				}
				buffer = new AyP();
			}
			catch (System.Exception e)
			{
				throw new CodedException("rsb:console_repsonse", "Unable to write csv/tsv to the response." + "The write failed because of the following error." + ANd.j(e));
			}
		}

		/// <summary>
		/// Method to write a data in an Abt object to a string.
		/// </summary>
		/// <param name="value"> The value that needs to be written </param>
		/// <returns>the processed valuue</returns>
		private string JoinValues(Abt value)
		{
			string ostr = "";
			if (value != null)
			{
				// If the element in not an array just handle it normally
				if (value.k() == 1)
				{
					ostr = (string)value.c(0);
				}
				else
				{
					// If there is more than one element just add them to the string with a space between them
					for (int i = 0; i < value.k(); i++)
					{
						if (i != 0)
						{
							ostr += " ";
						}
						ostr += (string)value.c(i);
					}
				}
			}
			return ostr;
		}


		/// <summary>
		/// Writes the error code and the error message of an error as a row and sends it to the response.
		///  </summary>
		///<param name="ci">  Context information  </param>
		///<param name="error">  The error to process </param>
		public void tm(Ari ci, CodedException error)
		{
			if (rowCount != 0)
			{
				buffer.rC(lineBreak);
			}
			buffer.rC(EscapeValue("rsb:ecode:: " + (error.P())));
			buffer.rC(this.separator);
			buffer.rC(EscapeValue("rsb:emessage:: " + (error.u())));
			WriteResponse(ci);
		}

		/// <summary>
		/// Sets the download file name, the separator and the requested columns for the output.
		/// </summary>
		///<param name="ci">  Context information  </param>
		/// <exception cref="CodedException"> </exception>
		public void qJ(Ari ci)
		{
			string outputMode = ci.btl.O;

			if (Auc.M("ex_non_rss", ci.btl))
			{
				this.excludeRss = true;
			}

			string requestedName = null;
			string title = null;
			if (Auc.M("filename", ci.btl))
			{
				string query = ci.btl.q;
				int start = query.IndexOf("filename") + 9;
				int end = query.IndexOf('\t', start);
				if (end > start)
				{
					requestedName = Ays.o(query, start, end);
				}
				else
				{
					requestedName = Ays.E(query, start);
				}
			}
			else
			{
				Amm feed = ci.f();
				title = feed.i("rss:title");
			}

			if (outputMode.Equals("csv"))
			{
				string fileName = "melmetro.csv";
				if (requestedName != null)
				{
					fileName = requestedName;
				}
				else if (title != null)
				{
					fileName = title + ".csv";
				}
				if (ci.k("") != null)
				{
					ci.k("").tZ("Content-Disposition", BuildDisposition(fileName));
				}
				this.separator = ',';
			}
			else
			{
				string fileName = "melmetro.tsv";
				if (requestedName != null)
				{
					fileName = requestedName;
				}
				else if (title != null)
				{
					fileName = title + ".tsv";
				}
				if (ci.k("") != null)
				{
					ci.k("").tZ("Content-Disposition", BuildDisposition(fileName));
				}
				this.separator = '\t';
			}

			string columnNames = ci.v().i("prov:columnnames");
			if (!ALf.RX(columnNames))
			{
				columns = new Abt();
				string[] cStr = ALf.T(columnNames, true, ',');
				for (int i = 0; i < cStr.Length; i++)
				{
					string s = (string)cStr[i];
					columns.Add(s.ToLower());
				}
			}
		}
	}
}
