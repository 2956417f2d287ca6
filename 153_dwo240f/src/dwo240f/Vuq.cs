/*
 * Discovers a table schema from XML data. Exec configures an Oq parser from inputs, with this
 * object as its receiver, and then runs it through l. gX receives batches of row items and infers
 * each column's type into D until RowScanDepth rows are seen. Afterwards Exec rejects a failing
 * result code or error message and pushes one schema item per column path.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using MelmeTro;

namespace dwo240f
{
    class Vuq : VMT, MelmeTro.RSBOperation, WO
	{
		/// <summary>
		/// Path delimiter; only the first character of the input is kept.
		/// </summary>
		internal string s = "|";
		/// <summary>
		/// True for the "rowscan" scheme; any other scheme forces every column to string.
		/// </summary>
		internal bool dtx = true;
		/// <summary>
		/// Rows to scan; zero or less means no limit. It also caps the page size: depth 100 with
		/// page 1000 gives pages of 100.
		/// </summary>
		internal int dty = 0;
		internal EJ D = new EJ(EV.y());
		/// <summary>
		/// Columns that had more than one value in some row; they are reported as delimited.
		/// </summary>
		internal DPL<string, int> dtz = new DPL<string, int>();
		internal int g = 0;
		/// <summary>
		/// Column names by key index, taken from the first row only; later rows are read with this
		/// layout.
		/// </summary>
		internal string[] u = null;
	
		public string Info()
		{
			string info = "";
			return info;
		}

		public void Exec(MelmeTro.RSBContext a)
		{
			string scheme = LA.LU(a.GetInput("TypeDetectionScheme"), "rowscan");
			dtx = LA.NL(scheme, "rowscan");
			dty = LA.LQ(a.GetInput("RowScanDepth"), 100);
			int pageSize = LA.LQ(a.GetInput("PageSize"), 1000);
			if (dty < pageSize)
			{
				pageSize = dty;
			}
			s = LA.LU(a.GetInput("pathdelimiter"), "|").Substring(0, 1);
			dts = LA.LU(a.GetInput("decoding"), "NONE").ToUpper();
			if (JqD.t(dts, "HTML") || JqD.t(dts, "XML"))
			{
				dtq = false;
			}
			else
			{
				dtq = true;
			}
			J = new Oq(a);
			J.XV(this);
			J.Xa(pageSize);
			J.S(true);
			J.c(false);
			J.XP(false);
			J.i(true);
			J.XT(s[0]);
			J.o(true);
			JAC resultPaths = new JAC();
			if (!LA.Gh(a.GetInput("resultcodexpath")))
				resultPaths.j(a.GetInput("resultcodexpath"), "resultcodexpath");
			if (!LA.Gh(a.GetInput("resultsuccesscode")))
				resultPaths.j(a.GetInput("resultsuccesscode"), "resultsuccesscode");
			if (!LA.Gh(a.GetInput("errormsgxpath")))
				resultPaths.j(a.GetInput("errormsgxpath"), "errormsgxpath");
			gEA<string> repeatElements = new gEA<string>();
			for (int index = 0; index < a.GetInputItem().GetAttrCount("repeatelement"); index++)
			{
				repeatElements.Add(a.GetInput("repeatelement", index));
			}
			J.y(LA.LS(a.GetInput("indexparentnodes"), true));
			gEA<string> subRepeatElements = new gEA<string>();
			for (int index = 0; index < a.GetInputItem().GetAttrCount("subrepeatelement"); index++)
			{
				subRepeatElements.Add(a.GetInput("subrepeatelement", index));
			}
			J.K(subRepeatElements);
			J.U(resultPaths, repeatElements, LA.LS(a.GetInput("getallrepeatelementtags"), true));
			l(a);
			// An error held in e after parsing is thrown before results are checked.
			if (e != null)
			{
				throw e;
			}
			DPL<string, JAM<string>> results = J.Q();
			// A result code that differs from "resultsuccesscode", ignoring case, throws. With no
			// result code, any error message found throws.
			if (results.ContainsKey("resultcodexpath"))
			{
				if (!results.S("resultcodexpath").Pk(0).ToLower().Equals(a.GetInput("resultsuccesscode").ToLower()))
				{
					throw new MelmeTro.RSBException("XMLGetOps", results.S("").Pk(0));
				}
			}
			else if (results.ContainsKey("errormsgxpath"))
			{
				throw new MelmeTro.RSBException("XMLGetOps", results.S("").Pk(0));
			}
			PushSchemaColumns(a);
		}

		public void gY(MelmeTro.RSBContext a)
		{
		}

		public void gX(gEA<MelmeTro.RSBItem> a)
		{
			JAf<MelmeTro.RSBItem> items = a.H();
			try
			{
				while (items.MoveNext())
				{
					MelmeTro.RSBItem item = items.Current;
					g++;
					// Past the depth, S is called and the rest of the batch is skipped.
					if (dty > 0 && g > dty)
					{
						S();
						return;
					}
					int index;
					if (u == null)
					{
						u = new string[item.GetKeyIndex().Q()];
						JAN keys = LA.hv(item.GetKeyIndex());
						while (keys.Tq())
						{
							string key = (string)keys.TA();
							index = (int)item.GetKeyIndex().S(key);
							u[index] = key;
						}
					}
					index = 0;
					while (index < u.Length)
					{
						// A column with more than one value in a row becomes a string column and
						// is marked delimited.
						if (item.GetAttrCount(index) > 1)
						{
							if (!dtz.ContainsKey(u[index]))
							{
								dtz.e(u[index], index);
							}
							D.Q(u[index], "string");
						}
						D.i(u[index], item.GetAttr(index, 0));
						if (!dtx)
						{
							D.Q(u[index], "string");
						}
						index++;
					}
				}
			}
			finally
			{
				if (items != null)
				{
					items.Dispose();
				}
			}
		}

		/// <summary>
		/// Nothing is pushed if no row arrived. Sorting is on by default. "currency" is reported as
		/// "decimal". Sizes go as ColumnSize for strings, are left out for decimal, boolean, date
		/// and datetime, and otherwise go as NumericPrecision.
		/// </summary>
		private void PushSchemaColumns(MelmeTro.RSBContext a)
		{
			if (u == null)
			{
				return;
			}
			if (LA.LS(a.GetInput("sorttablecolumns"), true))
			{
				bool ordinal = LA.LS(a.GetInput("sorttablecolumnsordinal"), false);
				u = LA.EM(u, ordinal);
			}
			for (int index = 0; index < u.Length; index++)
			{
				a.GetOutputItem().ClearAttrs("*");
				a.SetOutput("ColumnName", ToColumnName(u[index]));
				a.SetOutput("TableName", a.GetInput("TableName"));
				a.SetOutput("IsKey", "false");
				string dataType = D.S(u[index]);
				string sizeAttribute = "NumericPrecision";
				if (dataType.Equals("currency"))
				{
					dataType = "decimal";
				}
				if (dataType.Equals("decimal"))
				{
					sizeAttribute = null;
				}
				a.SetOutput("DataTypeName", dataType);
				if (dataType.Equals("string"))
				{
					sizeAttribute = "ColumnSize";
				}
				else if (dataType.Equals("boolean") || dataType.Equals("date") || dataType.Equals("datetime"))
				{
					sizeAttribute = null;
				}
				if (sizeAttribute != null)
				{
					a.SetOutput(sizeAttribute, string.Concat(D.n(u[index])));
				}
				a.SetOutput("Required", "false");
				a.SetOutput("IsReadOnly", "false");
				a.SetOutput("Description", "This is a generated column, no description is available.");
				a.SetOutput("other:xPath", ToXPath(u[index]));
				if (dtz.ContainsKey(u[index]))
				{
					a.SetOutput("other:valueFormat", "delimited");
				}
				a.SetOutput("@isschema", "true");
				a.PushItem();
			}
		}

		/// <summary>
		/// A leading delimiter is dropped and the rest goes through LA.ot with "_" before LA.Gp.
		/// ToXPath does the same with "/".
		/// </summary>
		private string ToColumnName(string a)
		{
			if (a.StartsWith(s))
			{
				a = JqD.H(a, s.Length);
			}
			a = LA.ot(a, s, "_");
			string name = LA.Gp(a);
			return name;
		}

		private string ToXPath(string a)
		{
			if (a.StartsWith(s))
			{
				a = JqD.H(a, s.Length);
			}
			string path = LA.ot(a, s, "/");
			return path;
		}
    }
}
