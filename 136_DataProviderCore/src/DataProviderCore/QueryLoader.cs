/*
 * Reads workbook metadata and data from a remote service through the URL paths /Model/Tables,
 * /Model/Sheets and /Model/Ranges, in atom or JSON format, and hands tablename, columnname# and
 * columnType# values to the ConverterContext. Every request goes through FetchRawData, which
 * attaches an SPOIDCRL cookie taken from the cookies value and turns empty or "item does not
 * exist" replies into QueryException. ParseXml or ParseJson stores each parsed reply in the rows
 * field, and GetHeaderNames and DetectColumnType read that field afterwards, so a parse must run
 * before the methods that use its rows. Range text is turned into zero-based row and column fields
 * by ParseRange and ParseCell, and turned back into A1 form by RangeAddress.
 */
using System;
using System.Data;
using System.Data.SqlTypes;
using System.Runtime.InteropServices;
using System.Data.OleDb;
using System.Web.UI;
using System.Web;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Data.Common;
using System.Security.Principal;

namespace DataProviderCore 
 
{ 	internal class QueryLoader
	{
		/// <summary>
		/// Element-path mappings given to TableRowReader; each JSON branch clears and refills it
		/// just before calling ParseJson.
		/// </summary>
		private NameMap mappings = new NameMap();
		/// <summary>
		/// Repeat paths for JSON parsing; GetTableNames and GetSheetNames clear it first, while
		/// PushQueryResult and GetColumnNames only add '/json/rows[i]'.
		/// </summary>
		private ItemList<string> repeatPaths = new ItemList<string>();
		/// <summary>
		/// Rows from the most recent ParseXml or ParseJson, null until the first parse;
		/// DetectColumnType and GetHeaderNames read whatever the last parse left here.
		/// </summary>
		private ItemList<XmlNodeBuilder> rows = null;
		/// <summary>
		/// Zero-based bounds set by ParseRange and ordered so that first &lt;= last; -1 means not
		/// parsed yet, or that the cell text had no letters or no digits.
		/// </summary>
		private int firstRow = -1;
		private int firstColumn = -1;
		private int lastColumn = -1;
		private int lastRow = -1;
		/// <summary>
		/// Set in PushQueryResult from the showEmptyRows value and passed to every ParseJson call.
		/// </summary>
		private bool showEmptyRows = true;

		/// <summary>
		/// Fetches the body at URL b. A failure while sending is rethrown as QueryException
		/// carrying only the original message. An empty body, or a body containing both SharePoint
		/// error phrases, also becomes a QueryException.
		/// </summary>
		protected internal static string FetchRawData(ConverterContext a, string b)
		{
			HttpRequest c = new HttpRequest(a.dw(), DbTypeConverter.mp(a));
			c.yK(b);
			HeaderSource d = null;
			ResponseBuffer e = new ResponseBuffer();
			string p = "";
			try 
			{
				string g = a.KK("cookies");
				bool i = StringUtil.xf(g);
				if (!i) 
				{
					// Everything after "SPOIDCRL=" (9 characters) is passed on under the SPOIDCRL
					// name, so "x=1; SPOIDCRL=abc" gives "abc"; any text that follows it stays
					// attached.
					int j = g.IndexOf("SPOIDCRL=");
					i = j <= -1;
					if (!i) 
					{
						c.g("SPOIDCRL", g.Substring(j + 9));
					}
				}
				d = new HeaderSource(c);
				d.r(e);
				d.r();
				p = e.X();
			}
			catch (System.Exception o) 
			{
				throw new QueryException(o.Message);
			}
			finally
			{
				d.g();
			}
			bool k = !StringUtil.xf(p);
			if (!k) 
			{
				throw new QueryException("Unable to get data from " + b);
			}
			// k is false only when both phrases appear, so a body containing just one of them is
			// returned as data.
			k = !p.Contains("Sorry, something went wrong") || !p.Contains("Item does not exist. It may have been deleted by another user.");
			if (!k) 
			{
				throw new QueryException("The file '" + a.KK("file") + "' specified in connection string does not exist.");
			}
			string s = p;
			return s;
		}

		/// <summary>
		/// Picks a loader by which names are set: sheet b and range p together go to LoadRange, b
		/// alone goes to LoadTable, and a null b goes to LoadAllTables even when p is set.
		/// </summary>
		protected internal void LoadSource(ConverterContext a, string b, string p)
		{
			bool g = (b == null || p == null);
			if (!(g)) 
			{
				this.LoadRange(a, b, p);
			}
			else 
			{
				g = (b == null);
				if (!(g)) 
				{
					this.LoadTable(a, b);
				}
				else 
				{
					this.LoadAllTables(a);
				}
			}
		}
		/// <summary>
		/// Reports one range as the table 'sheet!range', with one column name and type per column,
		/// fetched through /Model/Ranges in atom format.
		/// </summary>
		private void LoadRange(ConverterContext a, string b, string p0)
		{
			a.bZ("tablename", b + "!" + p0);
			string g = TableNameHelper.EncodeTableName(b, true);
			string j;
			int o0;
			string ad;
			string i = a.KK("url");
			bool h = StringUtil.oh(a.KK("header"), true);
			int n = StringUtil.oc(a.KK("RowScanDepth"), 50);
			// The literal range A1:Z100 is treated as having no header unless definetables lists
			// 'sheet!A1:Z100'.
			bool ab = !p0.Equals("A1:Z100") || StringUtil.oN(a.KK("definetables"), "").Contains(b + "!" + p0);
			if (!ab) 
			{
				h = false;
			}
			this.ParseRange(StringUtil.dG(p0, ":", "|"));
			ab = !h;
			if (!ab) 
			{
				ab = !StringUtil.ov(a.KK("typeDetectionScheme"), "none");
				if (!ab) 
				{
					// With type detection off, only the header row is needed, so the request
					// shrinks to the first row.
					p0 = RangeAddress(firstRow, firstColumn, firstRow, lastColumn);
				}
				// Limits the request to n rows after the first; for example, A1:C500 with n = 50
				// becomes RangeAddress(0, 0, 50, 2) = A1:C51.
				ab = System.Math.Abs(this.lastRow - firstRow) <= n;
				if (!ab) 
				{
					p0 = RangeAddress(firstRow, firstColumn, firstRow + n, lastColumn);
				}
				g = TableNameHelper.EncodeTableName(g + "!" + StringUtil.xx(StringUtil.dG(p0, ":", "|")), false);
				string ac = i + "/Model/Ranges({0})?$format=atom";
				string[] ae = new string[] { g };
				j = StringUtil.xm(ac, ae);
				try 
				{
					this.ParseXml(a, "/entry/content/x:range/x:row", QueryLoader.FetchRawData(a, j));
					ab = (rows != null && rows.lF() > 0);
					if (ab) 
					{
						o0 = this.ColumnCount();
						// Column names come from the first fetched row, and blank cells are given
						// COLUMNn names.
						ItemList<string> e = GetHeaderNames(rows.Jd(0), o0);
						for(int w = 0; w < o0; w++) 
						{
							a.bZ("columnname#", e.Jd(w));
							a.bZ("columnType#", this.DetectColumnType(a, rows, w, e.Jd(w), "atom"));
						}
					}
				}
				catch (System.Exception u0) 
				{
					throw new MetadataException("query", ErrorFormatter.e(u0));
				}
			}
			else 
			{
				// Without a header, columns are named by their letters, and this happens only when
				// both ends of the range had column letters.
				ab = (firstColumn != -1 && lastColumn != -1);
				if (ab) 
				{
					ab = System.Math.Abs(this.lastRow - firstRow) <= n;
					if (!ab) 
					{
						p0 = RangeAddress(firstRow, firstColumn, firstRow + n, lastColumn);
					}
					g = TableNameHelper.EncodeTableName(g + "!" + StringUtil.xx(StringUtil.dG(p0, ":", "|")), false);
					string ad0 = i + "/Model/Ranges({0})?$format=atom";
					string[] ae0 = new string[] { g };
					j = StringUtil.xm(ad0, ae0);
					this.ParseXml(a, "/entry/content/x:range/x:row", QueryLoader.FetchRawData(a, j));
					for(int w = firstColumn; w <= lastColumn; w++) 
					{
						ad = QueryLoader.ColumnLetters(w);
						ab = StringUtil.xf(ad);
						if (!(ab)) 
						{
							a.bZ("columnname#", ad);
							a.bZ("columnType#", this.DetectColumnType(a, rows, w, ad, "atom"));
						}
					}
				}
			}
			a.dF();
		}
		/// <summary>
		/// Counts columns inclusively, so columns 1..3 (B to D) give 3; an inverted span gives 0.
		/// </summary>
		private int ColumnCount()
		{
			int c = (this.lastColumn >= this.firstColumn) ? this.lastColumn - this.firstColumn + 1 : 0;
			return c;
		}
		/// <summary>
		/// Reads p header cells from row a, using the key c_fv for column 0 and c_{g}_fv after that
		/// (c_1_fv, c_2_fv, ...), then replaces each blank name through NextColumnName.
		/// </summary>
		private static ItemList<string> GetHeaderNames(XmlNodeBuilder a, int p)
		{
			ItemList<string> c = new ItemList<string>();
			string d = "c_fv";
			for(int g = 0; g < p; g++) 
			{
				bool j = g > 0;
				if (j) 
				{
					d = "c_" + g + "_fv";
				}
				string o = a.cM(d);
				c.k(g, o);
			}
			bool i = (c.lF() > 0);
			if (i) 
			{
				for(int g = 0; g < c.lF(); g++) 
				{
					i = !(StringUtil.xf(c.Jd(g)));
					if (!(i)) 
					{
						c.i(g, QueryLoader.NextColumnName(c));
					}
				}
			}
			return c;
		}
		/// <summary>
		/// Returns the first of COLUMN1, COLUMN2, ... that matches no entry in a, so the entries
		/// COLUMN1 and X give COLUMN2. Null entries are ignored, and the loop ends because a finite
		/// list cannot match every number.
		/// </summary>
		private static string NextColumnName(ItemList<string> a)
		{
			for (int c = 1; true; c++) 
			{
				string b = "COLUMN" + c;
				bool d = false;
				using (ValueEnumerator<string> e = a.y()) 
				{
					string g;
					while(e.MoveNext())
					{
						g = e.Current;
						bool i = (g != null && StringUtil.ov(b, g));
						if (i) 
						{
							d = true;
							break;
						}
					}
				}
				bool o = d;
				if (!(o)) 
				{
					return b;
				}
			}
		}
		/// <summary>
		/// Infers a type for column p, named p0, from the rows in b. It returns "string" when there
		/// are no rows, when typeDetectionScheme matches "none", or when TypeDetector reports
		/// "unknown".
		/// </summary>
		private string DetectColumnType(ConverterContext a, ItemList<XmlNodeBuilder> b, int p, string p0, string p1)
		{
			bool e = ((b != null && b.lF() >= 1));
			if (!(e)) 
			{
				string q = "string";
				return q;
			}
			e = !(StringUtil.ov(a.KK("typeDetectionScheme"), "none"));
			if (!(e)) 
			{
				string r0 = "string";
				return r0;
			}
			int c = StringUtil.oc(a.KK("RowScanDepth"), 50);
			// Row 0 is never scanned because the loop starts at 1, so f = min(row count, depth)
			// scans at most depth - 1 rows; 200 rows with a depth of 50 scan rows 1 to 49.
			int f = (b.lF() > c) ? c : b.lF();
			e = (p1.Equals("atom"));
			string d;
			string g;
			if (e)
			{
				// Atom keys leave out the index for column 0 (c_v and c_fv) but keep it for later
				// columns (c_3_v); other formats use _{p}_v and _{p}_fv.
				e = (p == 0);
				if (e)
				{
					d = "c_v";
					g = "c_fv";
				}
				else
				{
					d = "c_" + p + "_v";
					g = "c_" + p + "_fv";
				}
			}
			else
			{
				d = "_" + p + "_v";
				g = "_" + p + "_fv";
			}
			bool i = StringUtil.oh(a.KK("IgnoreCalcError"), true);
            DateOptions j = new DateOptions();
			int o = a.KY("PreferredDateFormats");
			e = o > 0;
			if (e)
			{
				string[] n = new string[o];
				for(int m = 0; m < o; m++)
				{
					n[m] = a.bu("PreferredDateFormats", m);
                }
                j.avj = n;
			}
			TypeDetector k = new TypeDetector(j);
			for (int m = 1; m < f; m++) 
			{
				// The fv key is tried first, and the v key is used only when that gives null.
				string l0 = b.Jd(m).cM(g);
				e = (l0 == null);
				if (e)
				{
					l0 = b.Jd(m).cM(d);
				}
				// When IgnoreCalcError is on, a #REF! value is fed in as null so it does not sway
				// the detected type.
				e = (!(i) || l0 == null || !(StringUtil.ov(l0, "#REF!")));
				if (!e)
				{
					l0 = null;
				}
				k.j(p0, l0);
			}
			e = !(((string)k.j(p0)).Equals("unknown"));
			if (!(e)) 
			{
				string l1 = "string";
				return l1;
			}
			string l = k.j(p0);
			return l;
		}
		/// <summary>
		/// Reports one named table. GetColumnNames must run first because it refills rows, which
		/// DetectColumnType then scans.
		/// </summary>
		private void LoadTable(ConverterContext a, string b)
		{
			RequiredSettings.RequireSetting("url", a);
			RequiredSettings.RequireSetting("format", a);
			string c = a.KK("url");
			string d = a.KK("format");
			ItemList<string> e = this.GetColumnNames(a, c, b, d);
			a.bZ("tablename", b);
			for(int p = 0; p < e.lF(); p++) 
			{
				// Blank names are skipped but p still advances, which keeps the index in line with
				// the row keys.
				bool g = StringUtil.xf(e.Jd(p));
				if (!(g)) 
				{
					a.bZ("columnname#", e.Jd(p));
					a.bZ("columnType#", this.DetectColumnType(a, rows, p, e.Jd(p), d));
				}
			}
			a.dF();
		}
		/// <summary>
		/// Reports each table returned by GetTableNames in turn. Each GetColumnNames call replaces
		/// rows, so every table's types come from its own data. When there are no tables, nothing
		/// is reported.
		/// </summary>
		private void LoadAllTables(ConverterContext a)
		{
			RequiredSettings.RequireSetting("url", a);
			RequiredSettings.RequireSetting("format", a);
			string b = a.KK("url");
			string l = a.KK("format");
			ItemList<string> c = this.GetTableNames(a, b, l);
			bool g = (c != null) && (c.lF() > 0);
			if (!(g)) 
			{
				return;
			}
			for(int p = 0; p < c.lF(); p++) 
			{
				string d = c.Jd(p);
				ItemList<string> e = this.GetColumnNames(a, b, d, l);
				a.bZ("tablename", d);
				for(int n = 0; n < e.lF(); n++) 
				{
					bool i = StringUtil.xf(e.Jd(n));
					if (!(i)) 
					{
						a.bZ("columnname#", e.Jd(n));
						a.bZ("columnType#", this.DetectColumnType(a, rows, n, e.Jd(n), l));
					}
				}
				a.dF();
			}
		}
		/// <summary>
		/// Fetches the query result at URL b in format p, parses it into rows and passes each
		/// qualifying row to a node obtained from the context. Any failure, including a
		/// QueryException from FetchRawData, is rethrown as MetadataException tagged
		/// pushQueryResult.
		/// </summary>
		protected internal void PushQueryResult(ConverterContext a, string b, string p)
		{
			try 
			{
				string g = QueryLoader.FetchRawData(a, b);
				this.showEmptyRows = StringUtil.oh(a.KK("showEmptyRows"), true);
				bool i = (p.Equals("atom"));
				if (i)
				{
					this.ParseXml(a, "/entry/content/x:range/x:row", g);
				}
				else
				{
					this.mappings.Clear();
					this.repeatPaths.Add("/json/rows[i]");
					this.mappings.k("elementmappath#1", "/json/name");
					this.mappings.k("elementmapname#1", "name");
					this.ParseJson(a, g, this.showEmptyRows);
				}
				bool o = rows != null && (rows.lF() > 0);
				if (o)
				{
					for (int m = 0; m < rows.lF(); m++)
                    {
						// Each row is cast to Column, and rows whose chained value is 0 are
						// skipped.
						int u = ((Column)(object)this.rows.Jd(m)).k().U().D();
						o = u != 0;
						if (o)
						{
							XmlNodeBuilder v = a.dn();
							v.cb(this.rows.Jd(m)); 	
							a.dF();
						}
					}
				}
			}          
			catch (System.Exception o)
			{
				throw new MetadataException("pushQueryResult", ErrorFormatter.e(o));
			}
		}
		/// <summary>
		/// Fetches /Model/Tables('name') in format p0 and reads column names from the first row.
		/// The count comes from the key *_fv (atom) or _*_v (other formats), with 0 passed as the
		/// fallback argument. For example, an atom count of 3 reads the keys c_fv, c_1_fv and
		/// c_2_fv.
		/// </summary>
		private ItemList<string> GetColumnNames(ConverterContext a, string b, string p, string p0)
		{
            string c = TableNameHelper.EncodeTableName(p, true); 
            string d = StringUtil.xm(b + "/Model/Tables({0})?$format={1}", new string[] { c, p0 });  
			ItemList<string> e = new ItemList<string>(); 
			try 
			{ 
				string g = QueryLoader.FetchRawData(a, d); 
				bool i = (p0.Equals("atom"));
				if (i) 
				{  
					this.ParseXml(a, "/entry/content/x:range/x:row", g);
				}
				else
				{
					this.mappings.Clear();
					this.repeatPaths.Add("/json/rows[i]");
					this.mappings.k("elementmappath#1", "/json/name");
					this.mappings.k("elementmapname#1", "name");
					this.ParseJson(a, g, this.showEmptyRows);
				}
				bool e0 = rows != null && (rows.lF() > 0);
				if (e0)
				{
					string n = "_*_v";
					bool j = p0.Equals("atom");
					if (j)
					{
						n = "*_fv";
					}
					int o = StringUtil.oc(rows.Jd(0).cM(n), 0); 
					for(int m = 0; m < o; m++)
					{
						string n0 = "_" + m + "_v";
						j = p0.Equals("atom");
						if (j)
						{ 
							if (m == 0)
							{
								n0 = "c_fv";
							}
							else
							{
								n0 = "c_" + m + "_fv";
							}
						}
						e.Add(rows.Jd(0).cM(n0));
					}
				}
			}
			catch (System.Exception p1)
			{
				throw new MetadataException("GetColumnName", ErrorFormatter.e(p1));
			}
			return e;
		}
		/// <summary>
		/// Lists tables from /Model/Tables. Atom entries under /feed/entry give their title, and
		/// JSON items under /items give their name; when there are no rows, the list comes back
		/// empty.
		/// </summary>
		protected internal ItemList<string> GetTableNames(ConverterContext a, string b, string p)
		{
			ItemList<string> c;
			try 
			{
				b = b + "/Model/Tables?$format=" + p;
				string d = QueryLoader.FetchRawData(a, b);
				c = new ItemList<string>();
				bool g = p.Equals("atom");
				if (g)
				{
					this.ParseXml(a, "/feed/entry", d);
				}
				else
				{
					this.mappings.Clear();
					this.repeatPaths.Clear();
					this.repeatPaths.Add("/items");
					this.ParseJson(a, d, this.showEmptyRows);
				}
				bool i = rows != null && rows.lF() > 0;
				if (i)
				{
					using (ValueEnumerator<XmlNodeBuilder> e = rows.y())
					{
						XmlNodeBuilder j;
						string o;
						while (e.MoveNext())
						{
							j = e.Current;
							o = "name";
							i = p.Equals("atom");
							if (i)
							{
								o = "title";
							} 
							c.Add(j.cM(o)); 
						}
					}
				}
			}
			catch (System.Exception o)
			{
				throw new MetadataException("GetTableName", ErrorFormatter.e(o));
			}
			return c;
		}
		/// <summary>
		/// Works like GetTableNames but against /Model/Sheets, and tags its errors getSheetName.
		/// </summary>
		protected internal ItemList<string> GetSheetNames(ConverterContext a, string b, string p)
		{
			ItemList<string> c;
			try 
			{
				b = b + "/Model/Sheets?$format=" + p;
				string d = QueryLoader.FetchRawData(a, b);
				c = new ItemList<string>();
				bool g = p.Equals("atom");
				if (g)
				{
					this.ParseXml(a, "/feed/entry", d);
				}
				else
				{
					this.mappings.Clear();
					this.repeatPaths.Clear();
					this.repeatPaths.Add("/items");
					this.ParseJson(a, d, this.showEmptyRows);
				}
				bool i = rows != null && rows.lF() > 0;
				if (i)
				{
					using (ValueEnumerator<XmlNodeBuilder> e = rows.y())
					{
						XmlNodeBuilder j;
						string o;
						while (e.MoveNext())
						{
							j = e.Current;
							o = "name";
							i = p.Equals("atom");
							if (i)
							{
								o = "title";
							} 
							c.Add(j.cM(o)); 
						}
					}
				}
			}
			catch (System.Exception o)
			{
				throw new MetadataException("getSheetName", ErrorFormatter.e(o));
			}
			return c;
		}
		/// <summary>
		/// An empty body sets rows to null. Otherwise TableRowReader is given mappings, repeatPaths
		/// and flag c, is fed the body, and its rows replace the rows field.
		/// </summary>
		private void ParseJson(ConverterContext a, string b, bool c)
		{
			bool d = !StringUtil.xf(b);
			if (!d)
			{
				rows = null;
				return;
			}
			TableRowReader j = new TableRowReader(a);
			j.U(false);
			j.f(this.mappings, this.repeatPaths, true);
			j.e(true);
			j.DY(c);
			j.D(b);
			this.rows = j.B();
		}
		/// <summary>
		/// Reads rows at path b from body p; unlike ParseJson, an empty body leaves rows as it was.
		/// </summary>
		private void ParseXml(ConverterContext a, string b, string p)
		{
			bool d = !StringUtil.xf(p);
			if (!d)
			{
				return;
			}
			XmlRowReader g = new XmlRowReader(a);
			g.V(null, b, true);
			g.D(p);
			rows = g.j();
		}
		/// <summary>
		/// Splits 'start|end' at the first '|' and stores ordered zero-based bounds, so 'C10|A1'
		/// gives rows 0..9 and columns 0..2. Text without a '|' is a single cell, so first and last
		/// are equal. An empty side throws MetadataException.
		/// </summary>
		private void ParseRange(string b)
		{
			int d = -1;
			d = b.IndexOf('|');
			string e;
			string g;
			long i;
			int j, o, p, p0;
			bool p1 = d != -1;
			if (p1) 
			{ 
				e = b.Substring(0, d);
				g = b.Substring(d + 1);
				p1 = !StringUtil.xf(e) && !StringUtil.xf(g);
				if (!p1) 
				{
					throw new MetadataException("Query", "Invalid cell name: " + b + ".");
				}
				i = this.ParseCell(e);
				j = (int)i;
				// The high 32 bits carry the row and the low 32 bits the column, as packed by
				// ParseCell.
				o = (int)((i >> 32) & 0xFFFFFFFF);
				i = this.ParseCell(g); 
				p = (int)i;
				p0 = (int)((i >> 32) & 0xFFFFFFFF);
				this.firstRow = (o < p0) ? o : p0;
				this.lastRow = (o > p0) ? o : p0;
				this.firstColumn = (j < p) ? j : p;
				this.lastColumn = (j > p) ? j : p;
				return;
			}
			e = b;
			i = this.ParseCell(e);
			this.firstColumn = this.lastColumn = (int)i;
			this.firstRow = this.lastRow = (int)((i >> 32) & 0xFFFFFFFF);
		}
		/// <summary>
		/// Turns a zero-based column index into letters in bijective base 26: after b++, each pass
		/// takes one digit from 1 to 26, lowest place first. 0 gives A, 25 gives Z (a remainder of
		/// 0 maps to 26), and 26 gives the digits 1 and 1, which is AA.
		/// </summary>
		private static string ColumnLetters(int b)
		{
			PathCursor c = new PathCursor();
			c.A(0);
			b++;
			while (b > 0)
			{
				int d = b % 26;
				d = ((d == 0) ? 26 : d);
				b = (b - d) / 26;

				c.lw(0, Convert.ToChar(65 + d - 1).ToString());
			}
			string g = c.ToString();
			return g;
		}
		/// <summary>
		/// Builds an A1-style name from zero-based row p and column p0, so (2, 1) gives B3.
		/// </summary>
		private static string CellName(int p, int p0)
		{
			string c = QueryLoader.ColumnLetters(p0);
			c += (p + 1);
			return c;
		}
		public static string RangeAddress(int p, int p0, int p1, int p2)
		{
			string c = QueryLoader.CellName(p, p0) + ":" + QueryLoader.CellName(p1, p2);
			return c;
		}
		/// <summary>
		/// Reads leading letters in either case as the column and the digits after them as the row,
		/// making both zero-based. For example, 'b3' gives column 1 and row 2, packed as (2
		/// &lt;&lt; 32) | 1. Missing letters or digits leave -1, and any other character stops the
		/// scan.
		/// </summary>
		private long ParseCell(string b)
		{
			int c = 0;
			int d = 0;
			int e = 0;
			for (; e < b.Length; e++)
			{
				int g = (int)b[e];
				bool i = g >= 97 && g <= 122;
				if (i)
				{
					c = c * 26 + g - 97 + 1;
				}
				else
				{
					bool upper = g >= 65 && g <= 90;
					if (!upper)
					{
						break;
					}
					c = c * 26 + g - 65 + 1;
				}
			}
			c--;
			for (; e < b.Length; e++)
			{
				int g = (int)b[e];
				bool i = g >= 48 && g <= 57;
				if (i)
				{
					d = d * 10 + (int)b[e] - 48;
				}
				else
				{
					break;
				}
			}
			d--;
			// Masking with 0xFFFFFFFF keeps a -1 column from filling the high word with sign bits.
			long j = ((long)(d & 0xFFFFFFFF) << 32) | (long)(c & 0xFFFFFFFF);
			return j;
		}
	}
}
