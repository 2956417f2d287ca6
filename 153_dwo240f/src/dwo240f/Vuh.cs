/*
 * Infers a column schema for one table of an XML source by sampling rows. Exec validates
 * TypeDetectionScheme, DataModel and XMLFormat, then configures either an OX parser (XMLTABLE) or
 * a VBV stream parser (XML) that calls back into gY. It then parses the "uri" input via Lf and
 * finally calls WriteSchema. gY builds the column names in a and their key indices in Y from the
 * first row, rebuilds them when a later row has more keys, and passes each column's first value to
 * the EJ tracker A. WriteSchema turns a and A's results into one schema output item per column,
 * plus an optional resource URI column.
 */
using System;
using System.Xml.Schema;
using MelmeTro;
using dwo240f.dwo240f;
using ds9d0a2;
using ds9d0ef;
using ds9d10c;
using dwod6d1;
using dwofe62;
using dwofe7c;
using dwofe79;
using dwofe9f;
using dwo730b;
using dwo73b0;
using ds9d9b9;
using ds9dca4;
using ds9df5d;
using dwo73e7;
namespace dwo240f
{
	internal class Vuh : VuN, RSBOperation, WA
	{
		/// <summary>
		/// Column name used for the optional resource column that WriteSchema adds at the end.
		/// </summary>
		public static string U = "_ResourceURI";
		public Vuh()
		{
			// A is created once per instance with an EV whose F flag is set, and it gathers type
			// and size information for each column across all rows.
			EV useMemDBAsStorage = EV.y();
			useMemDBAsStorage.F = true;
			A = new EJ(useMemDBAsStorage);
		}
		internal EJ A;
		internal char D = '.';
		/// <summary>
		/// True when TypeDetectionScheme matches rowscan; when false, every column is forced to
		/// string on each row.
		/// </summary>
		internal bool K = true;
		/// <summary>
		/// Row limit taken from RowScanDepth; zero or less disables it.
		/// </summary>
		internal int u = 0;
		/// <summary>
		/// Excluded paths, made relative to the repeat element and converted by OW.H; keys equal to
		/// or below one of these are left out of a.
		/// </summary>
		internal gEA<string> s = new gEA<string>();
		internal int dup = 0;
		internal string B = "XML";
		internal string duq = "";
		internal string v = "";
		/// <summary>
		/// Column names, with their indices in the output item's key index at the same positions in
		/// Y. Both stay null until gY runs, and WriteSchema writes nothing while a is null.
		/// </summary>
		internal string[] a = null;
		internal int[] Y = null;
		/// <summary>
		/// Columns seen with more than one value on a row, each mapped to its position in a the
		/// first time that happens.
		/// </summary>
		internal DPL<string, int> dur = new DPL<string, int>();
		internal int j = 0;

		public string Info()
		{
			string res = "";
			return res;
		}

		public void Exec(RSBContext C)
		{
			string typeDetectionScheme = LA.LU(C.GetInput("TypeDetectionScheme"), "rowscan");
			K = LA.NL(typeDetectionScheme, "rowscan");
			string dataModel = LA.LU(C.GetInput("DataModel"), "DOCUMENT").ToUpper();
			if (dataModel.Equals("DOCUMENT"))
			{
				dup = 0;
			}
			else if (dataModel.Equals("FLATTENEDDOCUMENTS"))
			{
				dup = 1;
			}
			else if (dataModel.Equals("RELATIONAL"))
			{
				dup = 2;
			}
			else
			{
				throw new RSBException("XMLStreamTablesParser", "Invalid DataModel specified: " + dataModel);
			}
			B = LA.LU(C.GetInput("XMLFormat"), "XML").ToUpper();
			if (!B.Equals("XML") && !B.Equals("XMLTABLE"))
			{
				throw new RSBException("XMLStreamTableColumnsParser", "Invalid XMLFormat specified: " + B);
			}
			JAC knownCodes = new JAC();
			if (!LA.Gh(C.GetInput("resultcodexpath")))
			{
				knownCodes.j(C.GetInput("resultcodexpath"), "resultcodexpath");
			}
			if (!LA.Gh(C.GetInput("resultsuccesscode")))
			{
				knownCodes.j(C.GetInput("resultsuccesscode"), "resultsuccesscode");
			}
			if (!LA.Gh(C.GetInput("errormsgxpath")))
			{
				knownCodes.j(C.GetInput("errormsgxpath"), "errormsgxpath");
			}
			u = LA.LQ(C.GetInput("RowScanDepth"), 100);
			// Only the first character of the pathdelimiter input is kept as D.
			D = LA.LU(C.GetInput("pathdelimiter"), ".")[0];
			duq = C.GetInput("parenttablename");
			v = LA.LU(C.GetInput("keycolumnname"), "_id");
			if (B.Equals("XMLTABLE"))
			{
				base.i = new OX(C);
				base.i.Q(this);
				base.i.b(false);
				base.i.y(knownCodes);
				base.i.H(C.GetInput("rowspath"));
				base.i.t(C.GetInput("columnnamepath"));
				base.i.v(C.GetInput("columnvaluepath"));
				base.i.K(LA.LU(C.GetInput("qualifycolumns"), "none"));
				base.i.i(LA.LQ(C.GetInput("dropprefixcount"), 0));
				base.i.z(LA.LQ(C.GetInput("flattenrowlimit"), 0));
				base.i.Q();
			}
			else
			{
				VBV streamParser = new VBV(C);
				dud = streamParser;
				dud.H(this);
				dud.v(false);
				dud.i(D);
				dud.su(LA.LS(C.GetInput("pushattributes"), false));
				dud.y(LA.LU(C.GetInput("qualifycolumns"), "none"));
				dud.Q(LA.LQ(C.GetInput("dropprefixcount"), 0));
				dud.b(LA.LQ(C.GetInput("flattenrowlimit"), 0));
				dud.ss(LA.LU(C.GetInput("AcceptContentType"), ""));
				streamParser.IA(dataModel);
				streamParser.ID(LA.LS(C.GetInput("pushkeycolumn"), true));
				streamParser.IJ(v);
				streamParser.IV(LA.LU(C.GetInput("prefixcolumns"), "NONE"));
				streamParser.IW(LA.LU(C.GetInput("columnprefixdelimiter"), ":"));
				streamParser.IO(LA.LU(C.GetInput("parenttablepath"), ""));
				streamParser.DT(LA.LQ(C.GetInput("FlattenArrays"), 0));
				streamParser.Df(LA.LS(C.GetInput("FlattenObjects"), true));
				streamParser.DI(LA.LS(C.GetInput("xpathoutputprefix"), false));
				gEA<string> repeatElements = new gEA<string>();
				for (int i = 0; i < C.GetInputItem().GetAttrCount("repeatelement"); i++)
				{
					repeatElements.Add(OC.S(C.GetInput("repeatelement", i)));
				}
				// When there are no repeatelement inputs, the document root "/" is the single
				// repeat element.
				if (repeatElements.Lq() == 0)
				{
					repeatElements.Add("/");
				}
				DPL<string, string> columnNameSubstitutes = new DPL<string, string>();
				// Each excluded path is made relative to the first repeat element it starts with.
				// If it equals that element it becomes null and is skipped. Under the root "/"
				// only the leading character is dropped; otherwise the repeat path plus one
				// separator is dropped, so "/a/b/c/d" under "/a/b" becomes "c/d". A path under no
				// repeat element is kept whole.
				for (int i = 0; i < C.GetInputItem().GetAttrCount("excludecolumnpaths"); i++)
				{
					string path = OC.S(C.GetInput("excludecolumnpaths", i));
					string xpath = path;
					foreach (string repeat in repeatElements)
					{
						if (path.StartsWith(repeat))
						{
							if (path.Length == repeat.Length)
							{
								xpath = null;
							}
							else if (repeat.Length == 1)
							{
								xpath = path.Substring(1);
							}
							else
							{
								xpath = path.Substring(repeat.Length + 1);
							}
							break;
						}
					}
					if (!LA.Gh(xpath))
					{
						// The full path maps to an empty substitute for the parser, while the
						// relative form, converted with D by OW.H, goes into s for filtering in
						// gY.
						columnNameSubstitutes.e(path, "");
						s.Add(OW.H(xpath, D));
					}
				}
				streamParser.Iq(columnNameSubstitutes);
				dud.Du(repeatElements);
			}
			Lf(C, C.GetInput("uri", 0));
			// An error stored during parsing is rethrown before any schema is written.
			if (this.O != null)
			{
				throw this.O;
			}
			WriteSchema(C);
		}

		public void gY(RSBContext C)
		{
			j++;
			// Rows beyond u stop the parser through a() and are not sampled; a u of zero or less
			// scans every row.
			if (u > 0 && j > u)
			{
				base.a();
				return;
			}
			RSBItem out_Renamed = C.GetOutputItem();
			// The column list is rebuilt when it is missing or when the key index has grown past
			// it, so columns first seen in later rows are picked up.
			if (a == null || a.Length < ((JAC)out_Renamed.GetKeyIndex()).Q())
			{
				if (s != null && s.Lq() > 0)
				{
					gEA<string> c = new gEA<string>();
					JAN keys = LA.hv((JAC)out_Renamed.GetKeyIndex());
					while (keys.Tq())
					{
						string temp = (string)keys.TA();
						foreach (string path in s)
						{
							// Matching uses "." as the separator whatever D is, so an exclusion
							// "x" drops "x" and "x.y" but not "xy".
							if (temp.Equals(path) || temp.StartsWith(path + "."))
							{
								temp = null;
								break;
							}
						}
						if (temp != null)
						{
							c.Add(temp);
						}
					}
					a = new string[c.Lq()];
					Y = new int[c.Lq()];
					for (int i = 0; i < c.Lq(); i++)
					{
						a[i] = c.EN(i);
						Y[i] = (int)((JAC)out_Renamed.GetKeyIndex()).S(c.EN(i));
					}
				}
				else
				{
					// Without exclusions, a is laid out by key index, so Y[i] equals i.
					a = new string[((JAC)out_Renamed.GetKeyIndex()).Q()];
					Y = new int[((JAC)out_Renamed.GetKeyIndex()).Q()];
					JAN keys = LA.hv((JAC)out_Renamed.GetKeyIndex());
					while (keys.Tq())
					{
						string temp = (string)keys.TA();
						int i = (int)((JAC)out_Renamed.GetKeyIndex()).S(temp);
						a[i] = temp;
						Y[i] = i;
					}
				}
			}
			for (int i = 0; i < a.Length; i++)
			{
				// A column that holds several values on one row is recorded in dur and its type is
				// forced to string; only its first value is passed to A.
				if (out_Renamed.GetAttrCount(Y[i]) > 1)
				{
					if (!dur.ContainsKey(a[i]))
					{
						dur.e(a[i], i);
					}
					A.Q(a[i], "string");
				}
				string value = out_Renamed.GetAttr(Y[i], 0);
				A.i(a[i], value);
				if (!K)
				{
					A.Q(a[i], "string");
				}
			}
		}

		private void WriteSchema(RSBContext C)
		{
			if (a == null)
			{
				return;
			}
			DPL<string, string> metadata = null;
			if (dud != null)
			{
				metadata = dud.gL();
			}
			// Columns are sorted unless sorttablecolumns is false; sorttablecolumnsordinal selects
			// the ordinal form in LA.EM.
			if (LA.LS(C.GetInput("sorttablecolumns"), true))
			{
				bool ordinalSort = LA.LS(C.GetInput("sorttablecolumnsordinal"), false);
				a = LA.EM(a, ordinalSort);
			}
			// The output item still holds the last sampled row, so its keys and values are cleared
			// before any schema items are pushed.
			C.GetOutputItem().GetKeyIndex().Clear();
			C.GetOutputItem().GetValues().Clear();
			gEA<string> columnsAdded = new gEA<string>();
			for (int i = 0; i < a.Length; i++)
			{
				C.GetOutputItem().UseVectorItem(true);
				C.GetOutputItem().ClearAttrs("*");
				bool isRelational = false;
				string xpath;
				if (dud != null)
				{
					// xpath is the parser's source path for the column; if gE contains it, the
					// column gets the valueFormat aggregate.
					xpath = dud.gq().S(a[i]);
					if (dud.gE().ContainsKey(xpath))
					{
						C.SetOutput("other:valueFormat", "aggregate");
					}
					if (((VBV)dud).IT().Contains(a[i]))
					{
						C.SetOutput("IsKey", "true");
						isRelational = true;
					}
					else
					{
						C.SetOutput("IsKey", "false");
					}
					// A column in If references the parent table: parenttablename when it is set,
					// otherwise the column name with the key column suffix removed. For example,
					// "orders_id" with v "_id" gives "[orders].[_id]".
					if (((VBV)dud).If().Contains(a[i]))
					{
						if (!LA.Gh(duq))
						{
							C.SetOutput("References", QualifyName(duq, v));
						}
						else
						{
							C.SetOutput("References", QualifyName(a[i].Substring(0, a[i].Length - v.Length), v));
						}
						isRelational = true;
					}
				}
				else
				{
					xpath = a[i];
				}
				string columnName = LA.j(columnsAdded, a[i], true);
				C.SetOutput("@isschema", "true");
				C.SetOutput("ColumnName", columnName);
				C.SetOutput("TableName", C.GetInput("TableName"));
				C.SetOutput("Required", "false");
				C.SetOutput("IsReadOnly", "false");
				C.SetOutput("Description", "This is a generated column, no description is available.");
				if (metadata != null && metadata.ContainsKey(xpath))
				{
					C.SetOutput("other:xPath", metadata.S(xpath));
				}
				else
				{
					C.SetOutput("other:xPath", xpath);
				}
				// Key and reference columns are always reported as string, and a currency type is
				// reported as decimal.
				string type = isRelational ? "string" : A.S(a[i]);
				string precisionAttr = "NumericPrecision";
				if (type.Equals("currency"))
				{
					type = "decimal";
				}
				if (type.Equals("decimal"))
				{
					precisionAttr = null;
				}
				C.SetOutput("DataTypeName", type);
				// string columns report their size as ColumnSize; decimal, boolean, date and
				// datetime report no size; any other type reports NumericPrecision. Each reported
				// size comes from A.n.
				if (type.Equals("string"))
				{
					precisionAttr = "ColumnSize";
				}
				else if (type.Equals("boolean") || type.Equals("date") || type.Equals("datetime"))
				{
					precisionAttr = null;
				}
				if (precisionAttr != null)
				{
					C.SetOutput(precisionAttr, "" + A.n(a[i]));
				}
				C.PushItem();
			}
			// When includeresourcecolumns is true, an extra read-only _ResourceURI column is
			// added, with no type or size.
			if (LA.LS(C.GetInput("includeresourcecolumns"), false))
			{
				C.GetOutputItem().UseVectorItem(true);
				C.GetOutputItem().ClearAttrs("*");
				C.SetOutput("@isschema", "true");
				C.SetOutput("ColumnName", U);
				C.SetOutput("TableName", C.GetInput("TableName"));
				C.SetOutput("Required", "false");
				C.SetOutput("IsReadOnly", "true");
				C.SetOutput("Description", "The URI of the XML Resource.");
				C.PushItem();
			}
		}

		private string QualifyName(string table, string column)
		{
			string rv = "[" + table + "].[" + column + "]";
			return rv;
		}
	}
}
