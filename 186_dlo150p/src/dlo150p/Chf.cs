/*
 * Chf reads an operation's info XML and serves descriptions of it in several formats, and it
 * checks incoming call values against the declarations. S hands the XML to a Cxu parser, which
 * calls back q for each element; q fills the input list o, the output list bxl, the attr list C,
 * the parallel prefix and URI lists bxm and bxn, and scalar fields such as bxo, l, c and V. Once
 * filled, t(ChJ) picks a format from t.bxw.W and renders these lists as text, WSDL, gadget XML, a
 * spreadsheet web query, info XML, a phone form, or info rows. A, L and K read the same lists to
 * validate and copy call values or to export metadata. Whether C is empty decides if inputs and
 * outputs or data attributes are described.
 */
using System;
using System.Xml.Schema;
using System.Resources;

using System.Reflection;

namespace dlo150p
{
// ---------------------------------------------------------------------------
// This class parses the RSBInfo XML
// ---------------------------------------------------------------------------
internal sealed class Chf: ZC
{
	// -----------------------------------------------------------------------
	// Instance Variables
	// -----------------------------------------------------------------------
	internal string bxk = "*";

	/// <summary>
	/// Filled by q with one CfP per input element, in document order; S replaces this list before
	/// each parse.
	/// </summary>
	internal ObjectList o = null;       // List of input/required CfP
	/// <summary>
	/// Filled by q from output elements; the outputs section in t and the spreadsheet column count
	/// both read it.
	/// </summary>
	internal ObjectList bxl = null;      // List of out CfP
	internal ObjectList C = null;       // List of attr CfP
	/// <summary>
	/// bxm and bxn are parallel lists: index i of bxm is the prefix paired with the URI at index i
	/// of bxn, and q adds to both together.
	/// </summary>
	internal ObjectList bxm = null;      // Namespace prefices
	internal ObjectList bxn = null;      // Namespace URIs

	public string bxo  = "";    // Title
	internal string R  = "";    // Link
	/// <summary>
	/// Set from the constructor argument; GetTitle returns it unless it is exactly "RSBOperation".
	/// </summary>
	internal string f = "";    // Original Name (if changed for RSB)
	internal string k  = "";    // Keywords
	internal string e   = "";    // Name of default namespace
	internal string l  = "";    // Description
	internal string d   = "";    // CSS Style
	/// <summary>
	/// Stays null unless a treatas attribute is parsed; L writes rss:treatas only when it is
	/// non-null.
	/// </summary>
	internal string V   = null;  // Treat as .xxx
	internal string i   = null;  // URL
	/// <summary>
	/// Replaced through A(string), which ignores null or empty values.
	/// </summary>
	internal string c   = "";    // HTTP Method
	internal string bxp   = "";    // Properties

	/// <summary>
	/// Compared in t against the statics B, s, j and O; its default 0 equals B, which emits every
	/// group.
	/// </summary>
	internal int bxq = 0;      // Level of info to echo out
	internal bool bxr = false; // Strictly parse the document
	/// <summary>
	/// When true, the default branch of t replaces the description with the three
	/// defaultDescriptions sentences joined by spaces.
	/// </summary>
	public bool bxs = false;   // Should we use the "not so helpful" default descr.?

	/// <summary>
	/// Created in S; q reads parser.N to get the attributes of the element being reported, so q
	/// depends on a parse in progress.
	/// </summary>
	private Cxu parser = null;

	// -----------------------------------------------------------------------
	public Chf(string a)
	{
		// All five lists are created here, so the renderers and accessors find empty lists when S
		// is never called or returns early.
		this.o  = new ObjectList();
		bxl  = new ObjectList();
		this.C  = new ObjectList();
		bxm = new ObjectList();
		bxn = new ObjectList();
		f = a;
	}

	// -----------------------------------------------------------------------
	// GetTitle - Returns the title of the operation
	// -----------------------------------------------------------------------
	private string GetTitle()
	{
		string t;

		// When f is "RSBOperation" and Cff.r(bxo) is false, bxo is the title; otherwise f is. For
		// example, f "getOrders" gives "getOrders" whatever bxo holds.
		if(Cff.r(bxo) || !f.Equals("RSBOperation"))
			t = f;
		else
			t = bxo;

		return t;
	}

	// -----------------------------------------------------------------------
	// FormatExcelRow - Formats a key/value pair as a spreadsheet row
	// -----------------------------------------------------------------------
	private Cue FormatExcelRow(string a, string b)
	{
		Cue ab = new Cue();

		// Each row holds two String cells, the key and the value, and both go through Cff.Y before
		// insertion.
		ab.Mj("\n   <Row ss:AutoFitHeight='0'>");
		ab.Mj("\n    <Cell><Data ss:Type='String'>" + Cff.Y(a) + "</Data></Cell>");
		ab.Mj("\n    <Cell><Data ss:Type='String'>" + Cff.Y(b) + "</Data></Cell>");
		ab.Mj("\n   </Row>");

		Cue retcue = ab;
		return retcue;
	}

	// ----------------------------------------------------------------------
	// GetUsageInfo() - Formats and returns usage information about the
	// operation as plain text.
	// ----------------------------------------------------------------------
	private string GetUsageInfo()
	{
		string x = "";

		bool bf = false, bg = false;
		string bh = "", bi = "";
		string bj;

		x += "\n\n Usage Info \n";
		x += "-------------\n\n";
		bj = x;
		// Each label passes through PadLabel, so the values line up after a 20-character column
		// and " : ".
		bj += " " + PadLabel("Name") + GetTitle() + "\n";
		x = bj;
		bj = x;
		bj += " " + PadLabel("Description") + this.l + "\n";
		x = bj;
		bj = x;
		bj += " " + PadLabel("Methods") + c + "\n";
		x = bj;

		// With no attr entries, the text shows inputs split by required flag and then outputs;
		// otherwise it shows only the attr entries.
		if(this.C.t() == 0)
		{

		for(int i=0; i<this.o.t(); i++)
		{
			CfP w = (CfP) this.o.u(i);
			// w.m is the flag set from the req attribute. Required inputs collect in bh and
			// optional ones in bi, so the required section comes first whatever the declaration
			// order.
			if(!w.m) 
			{
				bi += FormatParameter(w);
				bf = true;
			}
			else
			{
				bg = true;
				bh += FormatParameter(w);
			}
		}


		if(bg)
		{
			x += "\n Required Input Attributes ";
			x += "\n---------------------------\n\n";
			x += bh;
		}

		if(bf)
		{
			x += "\n Optional Input Attributes ";
			x += "\n---------------------------\n\n";
			x += bi;
		}

		for(int i=0; i<bxl.t(); i++)
		{
			// The header is written just before the first output, so an empty bxl adds no section
			// at all.
			if(i==0)
			{
				x += "\n Output Attributes ";
				x += "\n-------------------\n\n";
			}

			CfP w = (CfP) bxl.u(i);
			x += FormatParameter(w);
		}


		}
		else
		{
			for(int i=0; i<this.C.t(); i++)
			{
				if(i==0)
				{
					x += "\n Data Attributes ";
					x += "\n-------------------\n\n";
				}

				CfP w = (CfP) this.C.u(i);
				x += FormatParameter(w);
			}
		}
		
		string retstr = x;

		return retstr;
	}

// ---------------------------------------------------------------------------
//  ToExcel()
// ---------------------------------------------------------------------------
	private string ToExcel(Cat a, string b)
	{
		// c and d are parallel lists of parameter names and values; their order sets the worksheet
		// rows and the Parameter numbering.
		ObjectList c = new ObjectList();
		ObjectList d = new ObjectList();

		// y is the last column of the named result range; with no declared outputs it falls back
		// to 10.
		int y = bxl.t();
		if(y == 0) y = 10;

		// b is "@html" or "@html-x", as chosen by the iqy branch of t.
		string requesturl = Cff.D() + "?" + b;

		string postdata = "";
		bool isFirst = true;

		// First pass: each name from a.K("") that does not start with "@" adds one row and one
		// post pair per value. The pair is named with the value's 1-based index, as in pe1 for the
		// first value, and the pairs are joined by the escaped "&amp;" because the string is
		// embedded in WebPostString.
		ObjectList q = a.K("");
		for(int i=0; i<q.t(); i++)
		{
			string p = (string) q.u(i);
			if(p.StartsWith("@")) continue;

			ObjectList z = a.OV(p, true);
			for(int j=0; j<z.t(); j++)
			{

			c.Add((object)p);
			d.Add((object)((string) z.u(j)));

			if(!isFirst) postdata += "&amp;";
			string pe = Cff.Y(p);
			postdata += (pe + "=[&quot;" + pe + (j+1) + "&quot;,&quot;" + pe + "&quot;]");
			isFirst = false;
			}
		}

		// Second pass adds declared inputs not already taken from the request. An input is skipped
		// when Cff.cc returns null or flags it with b or d, and when it is optional and has no
		// default. Its pair carries no index suffix.
		for(int i=0; i<this.o.t(); i++)
		{
			CfP b3 = (CfP) this.o.u(i);
			Cfa b6 = Cff.cc(b3.U);
			if(b6 == null || b6.b || b6.d) continue;
			
			if(!b3.m && b3.G == null) continue;

			if(c.Contains(b3.U)) continue;

			c.Add((object)(b3.U));
			d.Add((object) ((b3.G==null)?"":b3.G)); 

			if(!isFirst) postdata += "&amp;";
			string ue = Cff.Y(b3.U);
			postdata += (ue + "=[&quot;" + ue + "&quot;,&quot;" + ue + "&quot;]");
			isFirst = false;
		}

		// The value rows sit in rows 2 to c.t()+1 under a header in row 1, and the result range
		// starts three rows below the last of them. With 3 parameters the values fill rows 2–4 and
		// the range is row 7, columns 1 to y.
		int numParams = c.t() + 4;

		Cue x = new Cue();

		x.Mj("\n<?xml version='1.0'?>");
		x.Mj("\n<?mso-application progid='Excel.Sheet'?>");
		x.Mj("\n<Workbook xmlns='urn:schemas-microsoft-com:office:spreadsheet'");
		x.Mj("\n xmlns:o='urn:schemas-microsoft-com:office:office'");
		x.Mj("\n xmlns:x='urn:schemas-microsoft-com:office:excel'");
		x.Mj("\n xmlns:ss='urn:schemas-microsoft-com:office:spreadsheet'");
		x.Mj("");
		x.Mj("\n <DocumentProperties xmlns='urn:schemas-microsoft-com:office:office'>");
		x.Mj("\n  <Author>MelmeTro Excel Generator</Author>");
		x.Mj("\n  <LastAuthor>MelmeTro Excel Generator</LastAuthor>");
		x.Mj("\n  <Created>" + Cff.o() + "</Created>");
		x.Mj("\n  <Company>MelmeTro</Company>");
		x.Mj("\n  <Version>12.00</Version>");
		x.Mj("\n </DocumentProperties>");
		x.Mj("\n <Styles>");
		x.Mj("\n  <Style ss:ID='s82'>");
		x.Mj("\n   <Borders>");
		x.Mj("\n    <Border ss:Position='Bottom' ss:LineStyle='Continuous' ss:Weight='1' />");
		x.Mj("\n   </Borders>");
		x.Mj("\n   <Font ss:FontName='Calibri' x:Family='Swiss' ss:Size='11' ss:Color='#000000' ss:Bold='1'/>");
		x.Mj("\n  </Style>");
		x.Mj("\n  <Style ss:ID='s83'>");
		x.Mj("\n   <Borders>");
		x.Mj("\n    <Border ss:Position='Bottom' ss:LineStyle='Continuous' ss:Weight='1' />");
		x.Mj("\n   </Borders>");
		x.Mj("\n   <Font ss:FontName='Calibri' x:Family='Swiss' ss:Size='11' ss:Color='#000000' ss:Italic='1'/>");
		x.Mj("\n  </Style>");
		x.Mj("\n </Styles>");
		x.Mj("\n");
		x.Mj("\n <Worksheet ss:Name='" + GetTitle() + "'>");
		x.Mj("\n  <Names>");
		x.Mj("\n   <NamedRange ss:Name='MelmeTro_Result_Range' ss:RefersTo='=" + GetTitle() + "!R" + 
				numParams + "C1:R" + numParams + "C" + y + "'/>");
		x.Mj("\n  </Names>");
		x.Mj("\n  <Table ss:ExpandedColumnCount='40' ss:ExpandedRowCount='80' x:FullColumns='1' x:FullRows='1' ss:DefaultRowHeight='15'>");

		for(int i=0; i<c.t(); i++)
		{
			// The styled header row, padded with 25 empty styled cells, is written before the
			// first parameter row, so it is absent when c is empty.
			if(i==0)
			{
				x.Mj("\n   <Row ss:AutoFitHeight='0'>");
				x.Mj("\n    <Cell ss:StyleID='s82'><Data ss:Type='String'>Input Parameters</Data></Cell>");
				x.Mj("\n    <Cell ss:StyleID='s83'><Data ss:Type='String'>(Please enable data connections to retrieve data from the service.)</Data></Cell>");

				for(int j=0; j<25; j++)
					x.Mj("\n    <Cell ss:StyleID='s83'/>");

				x.Mj("\n   </Row>");
			}

			x.Mj(FormatExcelRow((string) c.u(i), (string) d.u(i)));
		}

		x.Mj("\n  </Table>");
		x.Mj("\n  <QueryTable xmlns='urn:schemas-microsoft-com:office:excel'>");
		x.Mj("\n   <RefreshOnFileOpen/>");
		x.Mj("\n   <Name>MelmeTro_Result_Range</Name>");
		x.Mj("\n   <AutoFormatFont/>");
		x.Mj("\n   <AutoFormatPattern/>");
		x.Mj("\n   <QuerySource>");
		x.Mj("\n    <QueryType>Web</QueryType>");
		x.Mj("\n    <EnableRedirections/>");
		x.Mj("\n    <RefreshedInXl9/>");
		x.Mj("\n    <URLString x:HRef='" + requesturl + "'/>");
		x.Mj("\n    <WebPostString>" + postdata + "</WebPostString>");
		x.Mj("\n    <HTMLTables>");
		x.Mj("\n     <Number>1</Number>");
		x.Mj("\n    </HTMLTables>");
		x.Mj("\n    <VersionLastEdit>3</VersionLastEdit>");
		x.Mj("\n    <VersionLastRefresh>3</VersionLastRefresh>");

		for(int i=0; i<c.t(); i++)
		{
			string name = (string) c.u(i);
			x.Mj("\n    <Parameter>");
			x.Mj("\n     <Name>" + Cff.Y(name) + (i+1) + "</Name>");
			x.Mj("\n     <SQLType>Character</SQLType>");
			x.Mj("\n     <ParameterType>Formula</ParameterType>");
			// Parameter i reads column 2 of row i+2, which is the value cell FormatExcelRow wrote
			// for entry i because row 1 holds the header.
			x.Mj("\n     <Formula>" + GetTitle() + "!R" + (i+2) + "C2</Formula>");
			x.Mj("\n     <NonDefaultName/>");
			x.Mj("\n     <RefreshOnChange/>");
			x.Mj("\n    </Parameter>");
		}

		x.Mj("\n   </QuerySource>");
		x.Mj("\n  </QueryTable>");
		x.Mj("\n </Worksheet>");
		x.Mj("\n</Workbook>");

		string retstr = x.ToString();
		return retstr;
	}

// --------------------------------------------------------------------------
	private string GetPhoneInfo()
	{
		Cue b = new Cue();

		// Only a null bxo falls back to GetTitle; an empty bxo is used as the title unchanged.
		string t = bxo;
		if(t==null) t = GetTitle();

		// head
		b.Mj(Cev.o(t));

		// body & title
		b.Mj("<div data-role=\"page\">\n  <div data-role=\"header\">\n");
		b.Mj("    <h1>").Mj(t).Mj("</h1>\n");
		b.Mj("  </div>\n");
		b.Mj("  <p>").Mj(this.l).Mj("</p>\n");

		Cue q = new Cue(), r = new Cue();

		// form
		for(int i=0; i<this.o.t(); i++)
		{
			CfP w = (CfP) this.o.u(i);
			Cfa b6 = Cff.cc(w.U);

			if(b6 == null || b6.b || b6.d) continue;

			// An input becomes a form field when Cff.cc gives a non-null result with b and d both
			// false; the field id is "id" plus the input's index in o. Required fields go to q and
			// the rest to r.
			string s = Cev.S(w.U, "id" + i, w.Q, w.G, w.r, w.o);
			if(w.m)
				q.Mj(s);
			else
				r.Mj(s);
		}

		b.Mj("  <form action=\"").Mj(Cff.D() + "?@phone").Mj("\" method=\"post\">\n");
		// Each section is written only when its buffer is non-empty, and the optional fields sit
		// inside a collapsed collapsible block.
		if(q.S() > 0)
		{
			b.Mj("    <h3>Required Parameters</h3>\n");
			b.Mj(q);
		}

		if(r.S() > 0)
		{
			b.Mj("    <div data-role=\"collapsible\" data-collapsed=\"true\">\n      <h3>Optional Parameters</h3>\n");
			b.Mj(r);
			b.Mj("</div>\n"); // div collapsible
		}

		b.Mj("    <div data-role=\"fieldcontain\">\n      <button type=\"submit\" data-theme=\"a\">Submit</button>\n    </div>\n  </form>\n");
		b.Mj(Cev.g());

		string retstr = b.ToString();

		return retstr;
	}

	// -----------------------------------------------------------------------
	// Parses the Info XML
	// -----------------------------------------------------------------------
	public void S(string u)
	{
		// Input for which Cff.r is true returns before the reset, so the lists from an earlier
		// parse are kept.
		if(Cff.r(u))
			return;

		// Only o, bxl and C are reset; bxm and bxn are not cleared, so namespaces from earlier
		// calls stay and new ones are added after them.
		this.o = new ObjectList();
		bxl = new ObjectList();
		this.C = new ObjectList();

		try
		{
			// Instantiate a new parser
			parser = new Cxu(this, this);
			parser.A(true);
			parser.K(u); // Parse!
		}
		catch(System.Exception)
		{
		}

	}

// ----------------------------------------------------------------------
// Returns Information about the service
// ----------------------------------------------------------------------
	public void t(ChJ t)
	{
		// Each branch checks t.bxw.W for null before comparing, and a null or unrecognised value
		// falls through to the info rows in the final else.
		if(t.bxw.W != null && t.bxw.W.Equals("infocon"))
		{
			string rt = this.GetUsageInfo();
			t.bxw.E = CxS.p(rt);
		}
		else if(t.bxw.W != null && t.bxw.W.Equals("wsdl"))
		{
			string rt = new Cya().m(this, t.Vg());
			t.bxw.E = CxS.p(rt);
		}
		else if(t.bxw.W != null && t.bxw.W.Equals("googlegadgetinfo"))
		{
			string data = GoogleGadgetInfo();
			// The header is set only when t.K("") returns a non-null Cat.
			if(t.K("") != null) t.K("").Ob("Content-Type", "application/xml");
			t.bxw.E = CxS.p(data);
		}
		else if(t.bxw.W != null && t.bxw.W.Equals("iqy"))
		{
			string elementsToHighlight = "@html";
			// When Cff.e reports "ex_non_rss" on t.bxw, the query URL uses "@html-x" in place of
			// "@html".
			if(Cff.e("ex_non_rss", t.bxw)) 
				elementsToHighlight = "@html-x";
			
			string data = ToExcel(t.Vg(), elementsToHighlight);
			if(t.K("") != null) t.K("").Ob("Content-Type", "application/vnd.ms-excel");
			// The download name is GetTitle() followed by ".xml".
			if(t.K("") != null) t.K("").Ob("Content-Disposition", "attachment; filename=" + GetTitle() + ".xml");

			t.bxw.E = CxS.p(data);
		}
		else if(t.bxw.W != null && t.bxw.W.Equals("infoxml"))
		{
			string rt = I();
			t.bxw.E = CxS.p(rt);
		}
		else if(t.bxw.W != null && t.bxw.W.Equals("phoneinfo"))
		{
			string rt = GetPhoneInfo();
			t.bxw.E = CxS.p(rt);
		}
		else
		{
			string title = "";
			string description = "";
			// The title is bxo when it is non-empty and GetTitle() otherwise; the description
			// falls back to a generated sentence that names the title.
			if(bxo == null || bxo.Equals(""))
				title = GetTitle();
			else
				title = bxo;

			if(this.l == null || this.l.Equals(""))
				description = "Usage information for the operation " + GetTitle() + ".";
			else
				description = this.l;

			// See if we want to use the crappy info
			if(bxs)
			{
				description = "";
				for(int i=0; i<defaultDescriptions.Length; i++)
					description += defaultDescriptions[i] + " ";
			}

			// Place the info into the appropriate location
			Cat header = t.VB();
			header.Ob("rss:title", title);
			header.Ob("rss:description", description);
			header.Ob("info:methods", c);
			header.Ob("info:keywords", k);
			header.Ob("info:url", this.i);
			header.Ob("info:treatas", V);
			header.Ob("info:properties", bxp);
			// b is reused for every row. jT("info:*") is called before each new row, and VF
			// receives b after its fields are set.
			Cat b = t.VD();
			b.OM("info", "http://www.melmetro.com/ns?RsbOps/v2/info");

			// Set the first element, if requested by the user
			if(bxq == Chf.B)
			{
				b.Ob("info:type", "summary");
				b.Ob("info:name", title);
				b.Ob("info:title", title);
				b.Ob("info:description", description);
				b.Ob("info:methods", c);
				b.Ob("info:keywords", k);
				b.Ob("info:url", this.i);
				b.Ob("info:treatas", V);
				b.Ob("info:properties", bxp);
				t.VF(b);
			}

			// Holds the attr names already emitted, so an input with the same name is skipped in
			// the inputs loop below.
			ObjectList added = new ObjectList();
			// Document Input
			// This is the sole SQL-esque input!
			if(this.C.t() != 0)
			{
				for(int i=0; i<this.C.t(); i++)
				{
					b.jT("info:*");
					CfP item = (CfP) this.C.u(i);
					// Only items whose name Cff.Is matches against bxk are emitted; bxk is "*" by
					// default.
					if(!Cff.Is(item.U, bxk))
						continue;
					b.Ob("info:type", "data");
					b.Ob("info:name", item.U);

					added.Add((object)item.U);

					// All meta info assigned to an element (all info assignments attributes in RSB)
					b.Ob("info:datatype", item.l);
					b.Ob("info:description", item.r);
					b.Ob("info:required", (string)(item.m ? "true" : "false"));
					b.Ob("info:iskey", "" + item.bsr);
					b.Ob("info:isreadonly", "" + item.W);
					b.Ob("info:normalized", "" + item.O);
					b.Ob("info:isnullable", "" + item.i);
					b.Ob("info:properties", item.c);
					b.Ob("info:columnsize", item.P);
					b.Ob("info:other", item.h);
					b.Ob("info:alias", item.s);
					b.Ob("info:scale", item.E);
					b.Ob("info:references", item.v);
					// info:value is written only for a non-empty value list, and info:default is
					// written as null when the item has no default.
					if(item.o != null && item.o.t() > 0)
						b.Oj("info:value", item.o);
					if(item.G != null)
						b.Ob("info:default", item.G);
					else
						b.Ob("info:default", null);

					// item.R holds the attributes q read with the "other" prefix; each becomes an
					// "other:"-prefixed field.
					ListEnumerator abc = item.R.A();

					while(abc.jW())
					{
						string key = (string)abc.ji();
						string vvv = (string) item.R.D(key);
						b.Ob("other:" + key, vvv);
					}

					t.VF(b);
				}
			}

			// Input
			if(bxq == Chf.B || bxq == Chf.s)
			{
				for(int i=0; i<this.o.t(); i++)
				{
					b.jT("info:*");
					CfP item = (CfP) this.o.u(i);
					if(!Cff.Is(item.U, bxk) || added.Contains(item.U))
						continue;

					b.Ob("info:type", "input");
					b.Ob("info:name", item.U);

					// All meta info assigned to an element (all info assignments attributes in RSB)
					b.Ob("info:datatype", item.l);
					b.Ob("info:description", item.r);
					b.Ob("info:required", (string)(item.m ? "true" : "false"));
					b.Ob("info:group", String.Concat(item.Y));
					b.Ob("info:source", item.b);
					b.Ob("info:style", item.Q);
					b.Ob("info:other", item.h);
					b.Ob("info:alias", item.s);
					if(item.o != null && item.o.t() > 0)
						b.Oj("info:value", item.o);
					if(item.G != null)
						b.Ob("info:default", item.G);
					else
						b.Ob("info:default", null);

					ListEnumerator abc = item.R.A();

					while(abc.jW())
					{
						string key = (string)abc.ji();
						string vvv = (string) item.R.D(key);
						b.Ob("other:" + key, vvv);
					}

					t.VF(b);
				}
			}

			// Namespace and output rows are produced only when no attr entries were parsed.
			if(this.C.t() == 0)
			{
				// Output		
				if(bxq == Chf.B || bxq == Chf.j)
				{
					// Each namespace row pairs bxm[i] with bxn[i] and is emitted at level B or j.
					for(int i=0; i<bxm.t(); i++)
					{
						b.jT("info:*");
						string key = (string)bxm.u(i);
						string vvv = (string)bxn.u(i);

						b.Ob("info:prefix", key);
						b.Ob("info:namespace", vvv);
						b.Ob("info:type", "namespace");

						t.VF(b);
					}
				}

				if(bxq == Chf.B || bxq == Chf.O)
				{
					int p;
					for(int i=0; i<bxl.t(); i++)
					{
						// p is reset for each item because the namespace lookup below reuses it as
						// its loop index.
						p = 0;

						b.jT("info:*");
						CfP item = (CfP) bxl.u(i);
						if(!Cff.Is(item.U, bxk))
							continue;

						string prefix = "";
						string q = item.U;
						// A name is split at its first colon, so "ns1:price" gives prefix "ns1"
						// and local name "price". A name without a colon takes the first declared
						// prefix, or none when no namespace was declared.
						if((p = q.IndexOf(':')) != -1) 
						{
							prefix = q.Substring(0, p);
							q = q.Substring(p+1);
						}
						else
						{
							if(bxm.t() > 0)
								prefix = (string)bxm.u(0);
						}


						b.Ob("info:type", "output");
						b.Ob("info:name", (prefix.Length==0 ? "" : (prefix + ":")) + q);
						b.Ob("info:datatype", item.l);
						b.Ob("info:description", item.r);
						b.Ob("info:columnsize", item.P);
						b.Ob("info:other", item.h);
						b.Ob("info:alias", item.s);

						if(!Cff.r(prefix))
						{
							for(p=0; p<bxm.t(); p++)
							{
								if(prefix.Equals((string)bxm.u(p)))
								{
									b.Ob("info:ns", (string)bxn.u(p));
									break;
								}
							}
							// If the search ran through every prefix without a match, p equals
							// bxm.t(), and a fixed anonymous namespace is written as info:ns.
							if(p == bxm.t())
								b.Ob("info:ns", "http://www.melmetro.com/ns?RsbOps/v2/anonymous/");
						}

						ListEnumerator abc = item.R.A();

						while(abc.jW())
						{
							string key = (string)abc.ji();
							string vvv = (string) item.R.D(key);
							b.Ob("other:" + key, vvv);
						}

						t.VF(b);
					}
				}
			}
		}
	}

// ----------------------------------------------------------------------
// GoogleGadgetInfo()
// ----------------------------------------------------------------------
	private string GoogleGadgetInfo()
	{
		// The module size, author values and icon are constants; the content href is Cff.D()
		// followed by "?@igoogle".
		string height = "600";
		string width = "800";
		string authr = "MelmeTro Gadget Generator";
		string authrEmail = "info@vendor.example";
		string scrolling = "true";
		string icon = "http://www.vendor.example/favicon.ico";
		string titleUrl = "http://www.vendor.example";

		string retstr = "";

		String url = Cff.D();
		url += "?@igoogle";

		retstr += "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>";
		retstr += "\n\t<Module>";
		retstr += "\n\t\t<ModulePrefs title=\"" + bxo + "\"";
		retstr += "\n\t\t\t title_url=\"" + titleUrl + "\"";
		retstr += "\n\t\t\t height=\"" + height + "\"";
		retstr += "\n\t\t\t width=\"" + width + "\"";
		retstr += "\n\t\t\t author=\"" + authr + "\"";
		retstr += "\n\t\t\t author_email=\"" + authrEmail + "\"";
		retstr += "\n\t\t\t scrolling=\"" + scrolling + "\">";
		retstr += "\n\t\t\t<Icon>" + icon + "</Icon>";
		retstr += "\n\t\t</ModulePrefs>";

		// Each input gives one UserPref. Its datatype is "enum" with one EnumValue child per
		// allowed value when values were declared, and "string" otherwise.
		for(int i=0; i<o.t(); i++)
		{
			CfP item = (CfP) o.u(i);

			string datatype1 = "string";
			string required = "false";
			string enumHTML = "";

			if(item.m)
				required = "true";

			if(item.o != null && item.o.t() > 0)
			{
				for(int j=0; j<item.o.t(); j++)
					enumHTML += "\n\t\t\t<EnumValue value=\"" + item.o.u(j) + "\"/>";

				datatype1 = "enum";
			}

			retstr += "\n\t\t<UserPref name=\"" + item.U + "\" display_name=\"" + item.r + "\"";
			retstr += " datatype=\"" + datatype1 + "\"";
			// String concatenation turns a null default into an empty default_value attribute.
			retstr += " default_value=\"" + item.G + "\"";
			// The closing quote of required is added by the branch below, which either opens a
			// body for the enum values or closes the element.
			retstr += " required=\"" + required;

			if(enumHTML.Length > 0)
				retstr += "\">"+ enumHTML + "\n\t\t</UserPref>";
			else
				retstr += "\"/>";
		}

		retstr += "\n\t\t<Content preferred_width=\"" + width + "\" preferred_height=\"" + height
				+ "\" type=\"url\" href=\"" + url + "\"/>";
		retstr += "\n\t</Module>";

		return retstr;
	}

	/// <summary>
	/// These handlers do nothing.
	/// </summary>
	public void bV(string a){}
	public void bR(string a){}

	// -----------------------------------------------------------------------
	// q - This sub-routine is called for each element found by the
	//           parser.
	// -----------------------------------------------------------------------
	public void q(string a, string b, string c, bool d)
	{
		// C.cpf holds the current element's attributes. For each Cxh, r() gives the name, X() the
		// value and c() the prefix, and b is the element's name.
		Cxe C = parser.N;
		if(b.Equals("info"))
		{
			for(int i=0; i<C.cpf.t(); i++)
			{
				Cxh item = (Cxh) (C.cpf.u(i));
				string key = item.r().ToLower();
				string val = item.X();

				// Keys are lowercased and mostly matched by prefix, so "desc" and "description"
				// both set l. The first matching branch wins.
				if(key.StartsWith("desc"))
					this.l = val;
				else if(key.StartsWith("url"))
					this.i = val;
				else if(key.StartsWith("title"))
					bxo = val;
				else if(key.StartsWith("style"))
					this.d = val;
				else if(key.Equals("link"))
					R = val;
				else if(Cuo.S(key, "strict"))
				{
					string ff = val;
					// The flag becomes true only when the value equals "true" in any letter case;
					// every other value gives false.
					bxr = (ff.ToLower().Equals("true") ? true : false);
				}
				else if(Cuo.S(key, "treatas"))
					V = val;
				else if(Cuo.S(key, "keywords"))
					k = val;
				else if(key.StartsWith("prop"))
					bxp = val;
			}
		}
		else if(b.Equals("input"))
		{
			CfP inp = new CfP();

			for(int i=0; i<C.cpf.t(); i++)
			{
				Cxh item = (Cxh) (C.cpf.u(i));
				string key = item.r().ToLower();
				string val = item.X();
				string attrPrefix = item.c().ToLower();

				// An attribute with the "other" prefix goes into inp.R under its lowercased name
				// and skips every other check.
				if(attrPrefix.Equals("other"))
				{
					inp.R.r(key, val);
					continue;
				}
				else if(key.StartsWith("desc"))
					inp.r = val;
				else if(key.StartsWith("nam"))
					inp.U = val;
				else if(key.StartsWith("req"))
				{
					string ff = val;
					inp.m = (ff.ToLower().Equals("true") ? true : false);
				}
				else if(key.StartsWith("def"))
					inp.G = val;
				else if(key.StartsWith("type") && attrPrefix.Equals("xs"))
					inp.l = val;
				else if(key.StartsWith("value"))
				{
					// values delimited by commas
					string valz = val;
					// The list Cff.Iy returns for comma splitting has each entry trimmed and
					// written back at the same index through B.
					inp.o = Cff.Iy(valz, ",");

					for(int j=0; j<inp.o.t(); j++)
					{
						string val1 = (string)inp.o.u(j);
						inp.o.B(val1.Trim(), j);
					}
				}
				else if(key.StartsWith("style"))
					inp.Q = val;
				else if(key.Equals("source") || key.Equals("src"))
				{
					inp.b = val;
					// The source is kept as b6.A when Cff.cc gives a non-null result with b and d
					// both false; any other source becomes null.
					Cfa b6 = Cff.cc(inp.b);
					if(b6!=null && !b6.b && !b6.d)
						inp.b = b6.A;
					else 
						inp.b = null;
				}
				else if(key.Equals("group"))
					inp.Y = val;
				else if(key.StartsWith("key"))
				{
					string gg = val;
					inp.bsr = (gg.ToLower().Equals("true") ? true : false);
				}
				else if(key.StartsWith("prop"))
					inp.c = val;
				else if(key.StartsWith("other"))
					inp.h = val;
				else if(key.StartsWith("alias"))
					inp.s = val;
			}

			// Inputs are stored in document order, which sets the order of rows, form fields and
			// spreadsheet parameters.
			this.o.m(inp); // Add to our collection of Info !
		}
		else if(b.Equals("attr"))
		{
			CfP attr = new CfP();

			for(int i=0; i<C.cpf.t(); i++)
			{
				Cxh item = (Cxh) (C.cpf.u(i));
				string key = item.r().ToLower();
				string attrPrefix = item.c().ToLower();
				string val = item.X();

				if(attrPrefix.Equals("other"))
				{
					attr.R.r(key, val);
					continue;
				}
				else if(key.StartsWith("desc"))
					attr.r = val;
				else if(key.StartsWith("nam"))
					attr.U = val;
				else if(key.StartsWith("style"))
					attr.Q = val;
				else if(key.StartsWith("req"))
				{
					string ff = val;
					attr.m = (ff.ToLower().Equals("true") ? true : false);
				}
				else if(key.StartsWith("type") && attrPrefix.Equals("xs"))
					attr.l = val;
				else if(key.StartsWith("value"))
				{
					// values delimited by commas
					string valz = val;
					attr.o = Cff.Iy(valz, ",");

					for(int j=0; j<attr.o.t(); j++)
					{
						string val1 = (string)attr.o.u(j);
						attr.o.B(val1.Trim(), j);
					}
				}
				else if(key.StartsWith("key"))
				{
					string gg = val;
					attr.bsr = (gg.ToLower().Equals("true") ? true : false);
				}
				else if(key.StartsWith("readonly"))
				{
					string ee = val;
					attr.W = (ee.ToLower().Equals("true") ? true : false);
				}
				else if(key.StartsWith("normalized"))
				{
					string ee = val;
					attr.O = (ee.ToLower().Equals("true") ? true : false);
				}
				else if(key.StartsWith("isnullable"))
				{
					string ee = val;
					attr.i = (ee.ToLower().Equals("true") ? true : false);
				}
				else if(key.StartsWith("prop"))
					attr.c = val;
				else if(Cuo.S(key, "columnsize"))
					attr.P = val;
				else if(Cuo.S(key, "decimaldigits") || Cuo.S(key, "numericscale") || Cuo.S(key, "scale"))
					attr.E = val;
				else if(key.StartsWith("other"))
					attr.h = val;
				else if(key.StartsWith("alias"))
					attr.s = val;
				else if(key.StartsWith("reference"))
					attr.v = val;
			}

			this.C.m(attr);
		}
		else if(b.Equals("ns"))
		{
			Cfo bbjj = new Cfo();

			for(int i=0; i<C.cpf.t(); i++)
			{
				Cxh item = (Cxh) (C.cpf.u(i));
				string key = item.r().ToLower();
				string val = item.X();

				if(key.StartsWith("pref"))
					bbjj.S = val;
				else if(key.StartsWith("name"))
					bbjj.t = val;
			}

			// A pair is added only when a prefix was given, and the prefix and name go to bxm and
			// bxn together, so both lists stay the same length.
			bbjj.I(bbjj.S, bbjj.t);

			if(bbjj.S != null)
			{
				bxm.m(bbjj.S);
				bxn.m(bbjj.t);
			}
		}
		else if(b.Equals("output"))
		{
			CfP inp = new CfP();

			for(int i=0; i<C.cpf.t(); i++)
			{
				Cxh item = (Cxh) (C.cpf.u(i));
				string key = item.r().ToLower();
				string val = item.X();
				string attrPrefix = item.c().ToLower();

				// "other"-prefixed attributes go into inp.R; here the else-if chain, not a
				// continue, keeps them from matching the later branches.
				if(attrPrefix.Equals("other"))
				{
					inp.R.r(key, val);
				}
				else if(key.StartsWith("desc"))
					inp.r = val;
				else if(key.Equals("name"))
					inp.U = val;
				else if(key.StartsWith("type") && attrPrefix.Equals("xs"))
					inp.l = val;
				else if(key.Equals("group"))
					inp.Y = val;
				else if(Cuo.S(key, "columnsize"))
					inp.P = val;
				else if(key.StartsWith("other"))
					inp.h = val;
				else if(key.StartsWith("alias"))
					inp.s = val;
			}

			bxl.m(inp);
		}
	}

	/// <summary>
	/// Empty handlers; these calls have no effect here.
	/// </summary>
	public void bO(string a){}
	public void Va(int a, string b){}
	public void VT(string a, string[] b){}
	public void bG(string a){}
	public void bb(string a){}
	public void bj(string a){}
	public void Vx(string a, string b){}
	public void N(string a1, string a2, string a3, bool b) {}
	public void VH(string a, string b){}

	// -------------------------------------------------------
	// Formats the argument in a human-readable format
	// -------------------------------------------------------
	private string FormatParameter(CfP a)
	{
		string b = "";

		// Example: an item named "city" gives "city" padded to 20 characters, then " : " and the
		// description. Values and default lines use a blank padded label, so they indent under the
		// description.
		b += " " + PadLabel(a.U)
				 + a.r + "\n";

		if(a.o != null && a.o.t() > 0)
		{
			b += " " + PadLabel("") + " Allowed Values : ";

			for(int i=0; i<a.o.t(); i++)
			{
				if(i>0)
					b += ", ";

				b += (string)a.o.u(i);
			}
			b += "\n";
		}

		if(a.G != null)
			b += " " + PadLabel("") + " Default : " + a.G + "\n";
		
		string retstr = b;
		return retstr;
	}

	// -------------------------------------------------------
	private string PadLabel(string a)
	{
		string fStr = "{0,-20}";

		string retStr;

		// "{0,-20}" left-aligns the text in at least 20 characters; longer text is not cut.
		retStr = String.Format(fStr, a) + " : ";

		return retStr;
	}

// -----------------------------------------------------------
// Public Accessor and Mutator Methods
// -----------------------------------------------------------
	public string J()
	{
		// e is set by L to the prefix at index 0 of bxm.
		string y = e;
		return y;
	}

	public string Y()
	{
		string y = this.l;
		return y;
	}

	public ObjectList w()
	{
		ObjectList y = this.o;
		return y;
	}

	public ObjectList Q()
	{
		ObjectList y = bxl;
		return y;
	}

	/// <summary>
	/// A validates the attr entries in C against the request a, builds a new "info_item" Cat from
	/// them, and also runs CheckInputs over o.
	/// </summary>
	public Cat A(Cat a, ChJ b)
	{
		Cat g = b.VB();
		Cat h = b.F("_postdata");
		h.h(true);
		Cat t = new Cat("pathinfo_item");

		// When Cff.II fills t from the header's odata:path, the FormatAsEntry flag is set on
		// b.bxw.
		if(Cff.II(g.OR("odata:path", false), t))
			Cff.w("FormatAsEntry", b.bxw);

		bool qqq = false;
		// The post data is looked up in odata, then atom, then json; qqq is true only when the
		// json form was used, and it is passed to Cff.S with the text.
		string pd = g.OR("odata:postdata", false);
		if(pd == null)
			pd = g.OR("atom:postdata", false);
		if(pd == null)
		{
			pd = g.OR("json:postdata", false);
			qqq = (pd!=null);
		}

		if(pd != null)
		{
			Cff.S(b, h, pd, qqq);
			Cff.w("FormatAsEntry", b.bxw);
		}

		// Check values
		Cat m = new Cat("info_item");
		ObjectList names = new ObjectList();
		for(int i=0; i<this.C.t(); i++)
		{
			CfP inp = (CfP) this.C.u(i);
			// Spaces are removed from the name before Cff.cc, and a null result stops processing
			// with an rsb:info_check error.
			Cfa b3 = Cff.cc(inp.U.Replace(" ", ""));
			if(b3 == null)
				throw new CodedException("rsb:info_check", "Info could not be processed. An invalid attribute name '" + inp.U + "' was used.");;

			// Key attrs add their b3.A name; if exactly one key is found and it ends up with no
			// value, the block after the loop fills it.
			if(inp.bsr)
				names.Add((object)b3.A);

			if(!b3.b && !b3.d)
			{
				// The value is looked up in order: post data by A, post data by t, the path item
				// by A for key attrs, then the request by A and by t.
				string e2 = h.OR(b3.A, false);
				if(e2 == null) e2 = h.OR(b3.t, false);
				if(e2 == null && inp.bsr) e2 = t.m(b3.A);

				int max = a.Od(b3.A, true);
				// More than one request value under b3.A is an error, even when the post data
				// already supplied a value.
				if(max > 1)
				{
					throw new CodedException("rsb:info_check", "The data table " + GetTitle() + " expects a single value for the attribute '" + inp.U + "'. More than one value was provided.");
				}

				if(e2 == null)
					e2 = a.m(b3.A);

				if(e2 == null)
					e2 = a.m(b3.t);

				if(e2 != null)
				{
					// Check if it is one of the accepted values
					if(inp.o != null && inp.o.t() > 0)
					{
						int j = 0;
						string accepted = "";
						for(j=0; j<inp.o.t(); j++)
						{
							if(j>0)
								accepted += ", ";

							accepted += (string)inp.o.u(j);

							if(e2.Equals((string)inp.o.u(j)))
								break; // Found
						}

						// The loop ends with j equal to the count only when no allowed value
						// matched; the message then lists every allowed value joined by ", ".
						if(j == inp.o.t()) // not found!
							throw new CodedException("rsb:info_check", "The data table " + GetTitle() + " expects one of the following as a value for the attribute '"
								+ inp.U + "'. The eligible values are: " + accepted);
					}
				}

				// The entry is stored under b3.A even when no value was found.
				m.Oj(b3.A, e2);
			}
			else if(b3.b)
			{
				ObjectList df = a.OV(b3.t, true);
				if(df != null)
				{
					for(int j=0; j<df.t(); j++)
					{
						string val = (string)df.e(j);

						// Check if it is one of the accepted values
						if(inp.o != null && inp.o.t() > 0)
						{
							int k = 0;
							string accepted = "";
							for(k=0; k<inp.o.t(); k++)
							{
								if(k>0)
									accepted += ", ";

								accepted += (string)inp.o.u(k);

								if(val.Equals((string)inp.o.u(k)))
									break; // Found
							}

							if(k == inp.o.t()) // not found!
								throw new CodedException("rsb:info_check", "The operation " + GetTitle() + " expects one of the following as a value for the attribute '"
									+ inp.U + "'. The eligible values are: " + accepted);
						}
					}
				}
				
				// Multi-valued attrs check each request value under b3.t, then store the whole
				// list.
				m.Oj(b3.t, df);
			}
			else
				throw new CodedException("rsb:info_check", "Info could not be processed. An invalid attribute name '" + inp.U + "' was used.");;
		}

		// With exactly one key attr and no value for it, the value comes from "_defaultVALUE" on
		// the path item.
		if(names.t() == 1 && (m.m((string)names.u(0)) == null))
		{
			m.Oj((string)names.u(0), t.OR("_defaultVALUE", false));
		}

		// The source context is null here, so input sources are looked up only in the "_global"
		// store.
		CheckInputs(m, a, null);
		g.Oj("_opname", GetTitle());

		// Document title
		if(bxo.Length > 0)
			g.Ob("rss:title", bxo);
		else
			g.Ob("rss:title", GetTitle());

		// Document description
		g.Ob("rss:description", this.l);
		// A link is added only when the header has none: R if set, otherwise Cff.D() followed by
		// "?@html".
		if(g.J("rss:link") == 0)
		{
			if(R.Length > 0)
				g.Ob("rss:link", R); // A service specific link
			else
			{
				string x = Cff.D() + "?@html";
				if(x.Length > 0)
					g.Ob("rss:link", x);
			}
		}

		return m;
	}

	// -----------------------------------------------------------------------
	// CheckInputs - Validates the inputs and copies their values into the item
	// -----------------------------------------------------------------------
	private void CheckInputs(Cat item, Cat input, string sourceContext)
	{
		// For each input: a single value is checked and copied, then a source value, then the
		// default. Multi-valued inputs copy their list, and the remaining case copies every
		// matching name.
		for(int i=0; i<this.o.t(); i++)
		{
			CfP inp = (CfP) this.o.u(i);
			Cfa b3 = Cff.cc(inp.U.Replace(" ", ""));
			if(b3 == null)
				throw Cmn.S("rsb:info_check", "The inputs could not be processed. An invalid attribute name '{0}' was used.", new object[] { inp.U });

			if(!b3.b && !b3.d)
			{
				// The count is taken under b3.t; exactly one value is checked and copied, and more
				// than one is an error.
				int count = input.Od(b3.t, true);
				bool found = false;
				if(count == 1)
				{
					found = true;
					string val = input.m(b3.t);

					// Check if it is one of the accepted values
					if(inp.o != null && inp.o.t() > 0)
					{
						int j = 0;
						string accepted = "";
						for(j=0; j<inp.o.t(); j++)
						{
							if(j>0)
								accepted += ", ";

							accepted += (string)inp.o.u(j);

							if(val.Equals((string)inp.o.u(j)))
								break; // Found
						}

						if(j == inp.o.t()) // not found!
							throw Cmn.S("rsb:info_check", "The operation {0} expects one of the following as a value for the attribute {1}'. The eligible values are: {2}.",
								new object[] { GetTitle(), inp.U, accepted });
					}

					item.Oj(b3.t, input.m(b3.t));
				}
				else if(count > 1)
				{
					throw Cmn.S("rsb:info_check", "The operation {0} expects a single value for the attribute {1}. More than one value was provided.",
						new object[] { GetTitle(), inp.U });
				}

				// Take the value from its source
				if(!found && !Cff.r(inp.b))
				{
					string sourceValue = null;
					if(sourceContext != null)
						sourceValue = new Cmo(sourceContext).S(inp.b);

					if(sourceValue == null && inp.b.EndsWith("_global"))
						sourceValue = new CmJ().o(inp.b);

					if(sourceValue != null)
					{
						item.Oj(b3.t, sourceValue);
						found = true;
					}
				}

				if(!found && inp.G != null)
				{
					item.Oj(b3.t, inp.G);
					found = true;
				}

				// A required input throws only when no request value, source value or default was
				// found.
				if(inp.m && !found)
					throw Cmn.S("rsb:info_check", "The attribute {0} is required by {1}.", new object[] { inp.U, GetTitle() });
			}
			else if(b3.b)
			{
				// A required multi-valued input throws when the list is null or empty; the list is
				// stored as found, even when null.
				ObjectList values = input.OV(b3.t, true);
				if(inp.m && (values == null || values.t() == 0))
					throw Cmn.S("rsb:info_check", "The attribute {0} is required by {1}.", new object[] { inp.U, GetTitle() });

				if(values != null)
				{
					for(int j=0; j<values.t(); j++)
					{
						string val = (string)values.e(j);

						// Check if it is one of the accepted values
						if(inp.o != null && inp.o.t() > 0)
						{
							int k = 0;
							string accepted = "";
							for(k=0; k<inp.o.t(); k++)
							{
								if(k>0)
									accepted += ", ";

								accepted += (string)inp.o.u(k);

								if(val.Equals((string)inp.o.u(k)))
									break; // Found
							}

							if(k == inp.o.t()) // not found!
								throw Cmn.S("rsb:info_check", "The operation {0} expects one of the following as a value for the attribute {1}. The eligible values are: {2}.",
									new object[] { GetTitle(), inp.U, accepted });
						}
					}
				}

				item.Oj(b3.t, values);
			}
			else
			{
				// Other inputs match request names with OO on inp.U, and each match is copied with
				// all its values; a required input needs at least one match.
				ObjectList matches = input.OO(inp.U, true);
				if(inp.m && matches.t() == 0)
					throw Cmn.S("rsb:info_check", "At least one attribute matching {0} is required to call the operation {1}.", new object[] { inp.U, GetTitle() });

				for(int j=0; j<matches.t(); j++)
				{
					string name = (string)matches.u(j);
					ObjectList values = input.OV(name, true);
					if(values != null)
					{
						for(int k=0; k<values.t(); k++)
						{
							string val = (string)values.e(k);

							// Check if it is one of the accepted values
							if(inp.o != null && inp.o.t() > 0)
							{
								int n = 0;
								string accepted = "";
								for(n=0; n<inp.o.t(); n++)
								{
									// Here the allowed values in the message are separated by
									// newlines, not commas.
									accepted += (string)inp.o.u(n) + "\n";

									if(val.Equals((string)inp.o.u(n)))
										break; // Found
								}

								if(n == inp.o.t()) // not found!
									throw Cmn.S("rsb:info_check", "The operation {0} expects one of the following as a value for the attribute {1}. The eligible values are: {2}.",
										new object[] { GetTitle(), inp.U, accepted });
							}
						}
					}

					item.Oj(name, values);
				}
			}
		}
	}

	/// <summary>
	/// L validates inputs for an operation call, using b.bxw.O as the source context, and fills the
	/// header just as A does.
	/// </summary>
	public Cat L(Cat a, ChJ b)
	{
		Cat h = b.VD();
		Cat g = b.VB();
		string sourceContext = b.bxw.O;
		Cat m = new Cat("info_item");
		CheckInputs(m, a, sourceContext);
		g.Oj("_opname", GetTitle());

		// Document title
		if(bxo.Length > 0)
			g.Ob("rss:title", bxo);
		else
			g.Ob("rss:title", GetTitle());

		// Document description
		g.Ob("rss:description", this.l);
		if(g.J("rss:link") == 0)
		{
			if(R.Length > 0)
				g.Ob("rss:link", R); // A service specific link
			else
			{
				string x = Cff.D() + "?@html";
				if(x.Length > 0)
					g.Ob("rss:link", x);
			}
		}

		// rss:treatas is set from V only when the header has none and V is not null.
		if(g.J("rss:treatas") == 0 && V!=null)
		{
			g.Ob("rss:treatas", V);
		}


		// Specify Namespaces
		for(int i=bxm.t()-1; i >= 0; i--)
		{
			string key = (string)bxm.u(i);
			string vvv = (string)bxn.u(i);

			h.OM(key, vvv);

			if(i==0)
			{
				h.t(key);
				this.e = key;
			}
		}
		return m;
	}

	/// <summary>
	/// K writes the metadata into a as parallel lists, where entries at the same index describe the
	/// same item.
	/// </summary>
	public void K(Cat a)
	{
		a.Oj("info:operation", f);
		a.Oj("info:operation@title", bxo);
		a.Oj("info:operation@description", this.l);
		a.Oj("info:operation@methods", c);

		if(this.C.t() == 0)
		{

		ObjectList prefices = new ObjectList();
		ObjectList ppp = new ObjectList();
		int i=0;
		while(i < bxm.t())
		{
			string key = (string)bxm.u(i);
			string vvv = (string)bxn.u(i);
			prefices.Add((object)key);
			ppp.Add((object)vvv);
			i++;
		}
		a.Oj("info:prefix", prefices);
		a.Oj("info:prefix@ns", ppp); // ns

		ObjectList allInNames = new ObjectList();
		ObjectList descs = new ObjectList();
		ObjectList defaults = new ObjectList();
		ObjectList sources = new ObjectList();
		ObjectList styles = new ObjectList();
		ObjectList groups = new ObjectList();
		ObjectList types = new ObjectList();
		ObjectList others = new ObjectList();
		ObjectList aliases = new ObjectList();
		ObjectList keys = new ObjectList();
		ObjectList values = new ObjectList();
		ObjectList required = new ObjectList();
		ObjectList defaultsx = new ObjectList();
		for(i=0; i<this.o.t(); i++)
		{
			CfP item = (CfP) this.o.u(i);

			allInNames.Add((object)item.U);
			descs.Add((object)item.r);
			// A missing default becomes an empty default with nulldefault "true", which keeps "no
			// default" apart from an empty default.
			if(item.G == null)
			{
				defaults.Add((object)"");
				defaultsx.Add((object)"true");
			}
			else
			{
				defaults.Add((object) item.G);
				defaultsx.Add((object)"false");
			}
			sources.Add((object)item.b);
			styles.Add((object)item.Q);
			groups.Add((object)item.Y);
			types.Add((object)item.l);
			others.Add((object)item.h);
			aliases.Add((object)item.s);
			keys.Add((object)(item.bsr ? "true" : "false"));
			string vs = "";
			if(item.o != null && item.o.t() > 0)
			{
				for(int j=0; j<item.o.t(); j++)
				{
					if(j>0)
						vs += ",";

					vs += (string)item.o.u(j);
				}
			}
			values.Add((object)vs);
			// String.Concat on the bool gives "True" or "False".
			required.Add((object)String.Concat(item.m));
		}

		a.Oj("info:input@name", allInNames);
		a.Oj("info:input@description", descs);
		a.Oj("info:input@default", defaults);
		a.Oj("info:input@nulldefault", defaultsx);
		a.Oj("info:input@source", sources);
		a.Oj("info:input@style", styles);
		a.Oj("info:input@group", groups); // groups
		a.Oj("info:input@ds:type", types);
		a.Oj("info:input@other", others); // others
		a.Oj("info:input@alias", aliases);
		a.Oj("info:input@key", keys);
		a.Oj("info:input@required", required);

		allInNames = new ObjectList();
		descs = new ObjectList();
		types = new ObjectList();
		others = new ObjectList();
		aliases = new ObjectList();
		for(i=0; i<bxl.t(); i++)
		{
			CfP item = (CfP) bxl.u(i);

			allInNames.Add((object)item.U);
			descs.Add((object)item.r);
			types.Add((object)item.l);
			others.Add((object)item.h);
			aliases.Add((object)item.s);
		}

		a.Oj("info:output", allInNames);
		a.Oj("info:output@description", descs);
		a.Oj("info:output@datatype", types);
		a.Oj("info:output@other", others);
		a.Oj("info:output@alias", aliases);

		}
		else
		{
			ObjectList allInNames = new ObjectList();
			ObjectList descs = new ObjectList();
			ObjectList styles = new ObjectList();
			ObjectList types = new ObjectList();
			ObjectList others = new ObjectList();
			ObjectList aliases = new ObjectList();
			ObjectList keys = new ObjectList();
			ObjectList values = new ObjectList();
			ObjectList writable = new ObjectList();
			for(int i=0; i<this.C.t(); i++)
			{
				CfP item = (CfP) this.C.u(i);

				allInNames.Add((object)item.U);
				descs.Add((object)item.r);
				styles.Add((object)item.Q);
				types.Add((object)item.l);
				others.Add((object)item.h);
				aliases.Add((object)item.s);
				keys.Add((object)(item.bsr ? "true" : "false"));
				// The readonly lists hold item.W as "true" or "false".
				writable.Add((object)(item.W ? "true" : "false"));
				string vs = "";
				if(item.o != null && item.o.t() > 0)
				{
					for(int j=0; j<item.o.t(); j++)
					{
						if(j>0)
							vs += ",";

						vs += (string)item.o.u(j);
					}
				}
				values.Add((object)vs);
			}

			a.Oj("info:attr@name", allInNames);
			a.Oj("info:attr@description", descs);
			a.Oj("info:attr@style", styles);
			a.Oj("info:attr@xs:type", types);
			a.Oj("info:attr@other", others); // others
			a.Oj("info:attr@alias", aliases);
			a.Oj("info:attr@key", keys);
			a.Oj("info:attr@readonly", writable);
		}
	}

	// -------------------------------------------------------------------
	// Returns the info as XML
	// -------------------------------------------------------------------
	public string I()
	{
		// Builds the info XML as a string. Description, default and the attr names and values go
		// through Cff.Y; optional attributes are written only when Cff.r is false for them.
		string x = "";
		x = "<info xmlns:rsb=\"http://www.melmetro.com/ns?RsbOps/v2/\" ";
		x += "xmlns:xs=\"http://www.w3.org/2001/XMLSchema-instance\" ";
		x += "title=\"" + bxo + "\"";
		x += " methods=\"" + c + "\"";
		x += " description=\"" + Y() + "\">\n";

		if(this.C.t() == 0)
		{

		// The ns, input and output elements are written only when there are no attr entries;
		// otherwise the else branch writes one attr element per entry.
		for(int i=0; i<bxm.t(); i++)
		{
			string key = (string)bxm.u(i);
			string vvv = (string)bxn.u(i);
			x += "<ns prefix=\"" + key + "\" name=\"" + vvv + "\"/>\n";
		}

		for(int i=0; i<this.o.t(); i++)
		{
			CfP item = (CfP) this.o.u(i);

			x += "<input name=\"" + item.U + "\" ";

			x += "description=\"" + Cff.Y(item.r) + "\" ";

			if(!Cff.r(item.G))
				x += "default=\"" + Cff.Y(item.G) + "\" ";

			if(!Cff.r(item.b))
				x += "source=\"" + item.b + "\" ";

			if(!Cff.r(item.Q))
				x += "style=\"" + item.Q + "\" ";

			if(!Cff.r(item.Y))
				x += "group=\"" + item.Y + "\" ";

			if(!Cff.r(item.l))
				x += "xs:type=\"" + item.l + "\" ";

			if(!Cff.r(item.h))
				x += "other=\"" + item.h + "\" ";

			if(!Cff.r(item.s))
				x += "alias=\"" + item.s + "\" ";

			if(item.bsr)
				x += "key=\"true\" ";

			if(item.o != null && item.o.t() > 0)
			{
				x += "values=\"";
				for(int j=0; j<item.o.t(); j++)
				{
					if(j>0)
						x += ",";

					x += (string)item.o.u(j);
				}
				x += "\" ";
			}

			// Concatenating the bool writes "True" or "False".
			x += "required=\"" + item.m + "\" ";

			x += "/>\n";
		}

		for(int i=0; i<bxl.t(); i++)
		{
			CfP item = (CfP) bxl.u(i);

			x += "<output name=\"" + item.U + "\" ";

			if(!Cff.r(item.l))
				x += "xs:type=\"" + item.l + "\" ";

			if(!Cff.r(item.h))
				x += "other=\"" + item.h + "\" ";

			if(!Cff.r(item.s))
				x += "alias=\"" + item.s + "\" ";

			x += "description=\"" + item.r + "\"/>\n";
		}

		}
		else
		{
			for(int i=0; i<this.C.t(); i++)
			{
				CfP item = (CfP) this.C.u(i);

				x += "<attr name=\"" + Cff.Y(item.U) + "\" ";

				x += "description=\"" + Cff.Y(item.r) + "\" ";

				if(!Cff.r(item.Q))
					x += "style=\"" + item.Q + "\" ";

				if(!Cff.r(item.l))
					x += "xs:type=\"" + item.l + "\" ";

				if(!Cff.r(item.P))
					x += "columnsize=\"" + item.P + "\" ";

				if(!Cff.r(item.h))
					x += "other=\"" + item.h + "\" ";

				if(!Cff.r(item.s))
					x += "alias=\"" + item.s + "\" ";

				if(item.bsr)
					x += "key=\"true\" ";

				if(item.o != null && item.o.t() > 0)
				{
					x += "values=\"";
					for(int j=0; j<item.o.t(); j++)
					{
						if(j>0)
							x += ",";

						x += Cff.Y((string)item.o.u(j));
					}
					x += "\" ";
				}

				x += "/>\n";
			}
		}

		x += "</info>";

		string retstr = x;
		return retstr;
	}

	// -------------------------------------------------------------------
	// Sets the type of methods supported
	// -------------------------------------------------------------------
	public void A(string m)
	{
		// Null or empty values are ignored, so the previous c is kept.
		if(m != null && !m.Equals(""))
			c = m;
	}

// ---------------------------------------------------------------------------
// Static Declarations
// ---------------------------------------------------------------------------
	public static int B = 0; // Echo input, output and namespace info
	/// <summary>
	/// bxq is compared with these values; s and u both hold 1, so a level of 1 selects the input
	/// rows in t.
	/// </summary>
	public static int s = 1; // Echo input
	public static int u = 1;
	public static int j = 3; // Echo only the namespaces
	/// <summary>
	/// A level of 2 selects the output rows and a level of 3 the namespace rows; B at 0 selects
	/// every group.
	/// </summary>
	public static int O = 2;    // Echo only the outputs

	// Not so helpful documentation
	private static string[] defaultDescriptions = {
												"This service does not define any meta-information (see the keyword rsb:info in RSBScript guide).",
												"Please encourage the administrator of this service to describe the API of this service.",
												"Simple meta-information not only clarifies the usage but also facilitates calling the service using software tools."
											};
}
}
