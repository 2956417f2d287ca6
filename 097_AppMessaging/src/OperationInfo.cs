/*
 * Describes one service operation and renders that description in several forms. Load drives
 * ServiceRunner over a script, and ReadMetaLine turns each "info", "input", "attr", "ns" and
 * "output" section into fields or into entries of the Inputs, Attributes, Outputs, Prefixes and
 * Namespaces collections. HandleRequest then picks an output by the request's format key: plain
 * usage text, a WSDL-style document, gadget XML, a spreadsheet workbook that queries the service,
 * info XML, a phone form page, or by default a feed of one record per parameter.
 * BuildOperationResult and BuildResultSchema check incoming values against the same parameter
 * lists and copy them into an "info_item" element; both go through ApplyInputs for the inputs.
 */
using System;


namespace App.Messaging {
    internal sealed class OperationInfo : oK {
	/// <summary>
	/// Name filter handed to nal.Hv in HandleRequest; with "*" every parameter name is offered to
	/// the filter.
	/// </summary>
	internal string AllNamesMask = "*";

	/// <summary>
	/// Created empty in the constructor, so none of these is null before Load. Load replaces only
	/// Inputs, Outputs and Attributes, so Prefixes and Namespaces keep entries from earlier loads.
	/// </summary>
	internal CellCollection Inputs = null;
	internal CellCollection Outputs = null;
	internal CellCollection Attributes = null;
	/// <summary>
	/// Prefixes and Namespaces are parallel lists: index i of one pairs with index i of the other.
	/// ReadMetaLine keeps them aligned by adding to both in the same step.
	/// </summary>
	internal CellCollection Prefixes = null;
	internal CellCollection Namespaces = null;

	public string Title = "";
	internal string Link = "";
	internal string OperationName = "";
	internal string Keywords = "";
	internal string Label = "";
	internal string Description = "";
	internal string Style = "";
	internal string TreatAs = null;
	internal string Url = null;
	internal string Methods = "";
	internal string Properties = "";
	/// <summary>
	/// Compared against the Mode constants in the default branch of HandleRequest; 0 (ModeNone)
	/// emits every section.
	/// </summary>
	internal int OutputMode = 0;

	/// <summary>
	/// Set only from an "info" key matching "strict", and true only when the value lowercases to
	/// exactly "true".
	/// </summary>
	internal bool StrictMode = false;

	/// <summary>
	/// When true, the default feed replaces the description with DefaultHelpLines.
	/// </summary>
	public bool UseDefaultHelp = false;
	
	/// <summary>
	/// Created by Load. ReadMetaLine reads its ccf field, so ReadMetaLine fails with a null
	/// reference if Load has not run first.
	/// </summary>
	private ServiceRunner runner = null;

	public static int ModeNone = 0;
	public static int ModeInputs = 1;
	public static int ModeSummary = 1;
	public static int ModeNamespaces = 3;
	public static int ModeOutputs = 2;
	   
	private static string [] DefaultHelpLines = new string [] {"This service does not define any meta-information (see the keyword mirorel:info in MIRORELScript guide).", "Please encourage the administrator of this service to describe the API of this service.", "Simple meta-information not only clarifies the usage but also facilitates calling the service using software tools."};

	/// <summary>
	/// The argument becomes OperationName. All five collections are allocated here so that every
	/// renderer can count them safely without null checks.
	/// </summary>
	public OperationInfo (string c) : base () {
	    Inputs = new CellCollection ();
	    Outputs = new CellCollection ();
	    this.Attributes = new CellCollection ();
	    Prefixes = new CellCollection ();
	    Namespaces = new CellCollection ();

	    this.OperationName = c;
	}

	/// <summary>
	/// OperationName is returned when nal.k reports true for Title or when OperationName differs
	/// from the literal below. Title is used only when both tests fail. The result also names the
	/// worksheet and the download file.
	/// </summary>
	private string GetDisplayName () {
	    string k;

	    if (nal.k (Title) || !this.OperationName.Equals ("MIRORELOperation"))		
		k = this.OperationName;
	    else 
		k = Title;
	    return k;
	}

	/// <summary>
	/// Builds one two-cell spreadsheet row holding a label and a value, each passed through nal.V
	/// before it is embedded in the cell data.
	/// </summary>
	private XmlBuilder BuildRow (string t, string o) {
	    XmlBuilder v = new XmlBuilder ();
	    v.wN ("\n   <Row ss:AutoFitHeight='0'>");

	    v.wN ("\n    <Cell><Data ss:Type='String'>" + nal.V (t) + "</Data></Cell>");
	    v.wN ("\n    <Cell><Data ss:Type='String'>" + nal.V (o) + "</Data></Cell>");
	    v.wN ("\n   </Row>");

	    return v;
	}


	/// <summary>
	/// Plain-text usage summary. When Attributes has entries, only a "Data Attributes" block is
	/// shown. Otherwise inputs are split into required and optional blocks, followed by outputs.
	/// </summary>
	private string BuildUsageText () {
	    string l1 = "";
	    bool q = false;
	    bool y = false;

	    string kl = "";
	    string ha = "";


	    l1 += "\n\n Usage Info \n";
	    l1 += "-------------\n\n";
	    l1 += " " + PadLabel ("Name") + GetDisplayName() + "\n";
	    l1 += " " + PadLabel ("Description") + Description + "\n";
	    l1 += " " + PadLabel ("Methods") + Methods + "\n";


	    // Inputs are split in a single pass into two buffers so that the required block can be
	    // printed before the optional one whatever the declaration order.
	    if (this.Attributes.j() == 0) {
		int nb;

		for (nb = 0; nb < Inputs.j (); nb++) {
		    ParameterInfo ag = (ParameterInfo) Inputs.x (nb);

		    if (!ag.bgh) {                 // ag.bgh tells if it is mandatory
			ha += FormatParameter (ag);
			q = true;
		    }
		    else {
			y = true;
			kl += FormatParameter (ag);
		    }
		}

		if (y) {
		    l1 += "\n Required Input Attributes ";
		    l1 += "\n---------------------------\n\n";
		    l1 += kl;
		}

		if (q) {
		    l1 += "\n Optional Input Attributes ";
		    l1 += "\n---------------------------\n\n";
		    l1 += ha;
		}

		for (nb = 0; nb < Outputs.j (); nb++) {
		    // The heading is written only when the first output is reached, so an empty Outputs
		    // list prints no section at all.
		    if (nb == 0) {
			l1 += "\n Output Attributes ";
			l1 += "\n-------------------\n\n";
		    }

		    ParameterInfo ag = (ParameterInfo) Outputs.x (nb);
		    l1 += FormatParameter (ag);
		}

	    }
	    else {
		int nb;

		for (nb = 0; nb < this.Attributes.j (); nb++) {
		    // Same rule as for outputs: no attributes means no heading.
		    if (nb == 0) {
			l1 += "\n Data Attributes ";
			l1 += "\n-------------------\n\n";
		    }
		    ParameterInfo ag = (ParameterInfo) this.Attributes.x (nb);
		    l1 += FormatParameter (ag);
		}
	    }

	    string k = l1;
	    return k;  
	}


	/// <summary>
	/// Builds a spreadsheet XML workbook with one parameter row per value and a web query that
	/// posts those cells back to the service. The sj (names) and ti (values) lists stay parallel.
	/// Values from the request come first; declared inputs are added after them.
	/// </summary>
	private string BuildExcelWorkbook (ResultElement c, string cu) {

	    CellCollection sj = new CellCollection ();
	    CellCollection ti = new CellCollection ();

	    // Width of the result named range: the output count, or 10 columns when no outputs are
	    // declared.
	    int j = Outputs.j (); {
		if (j == 0) {
		    j = 10; 
		} 
	    }

	    // Query URL: the base from nal.S plus "?" and the format key chosen by HandleRequest
	    // ("@html" or "@html-x").
	    string he = nal.S () + "?" + cu;
	    string t = "";
	    bool m = true;


	    // Every request value whose name does not start with "@" becomes a row. A name with
	    // several values gives several rows, and each post entry is numbered by its position
	    // within that name.
	    CellCollection z = c.H ("*");
	    for (int i = 0; i < z.j (); i++) {
		string j1 = (string) z.x (i);

		if (j1.StartsWith ("@")) {
		    continue;		   
		}

		CellCollection vb = c.vs (j1, true);
		for (int a = 0; a < vb.j (); a++) {
		    sj.Add (j1);
		    ti.Add ((string) vb.x (a));

		    // The post string is built with XML entities (&amp; and &quot;) because it is placed
		    // inside the WebPostString element. For name "q" with two values it grows to
		    // q=[&quot;q1&quot;,&quot;q&quot;]&amp;q=[&quot;q2&quot;,&quot;q&quot;].
		    if (!m) {
			t += "&amp;";
		    }
		    
		    t += nal.V (j1) + "=[&quot;" + nal.V (j1) + (a+1) + "&quot;,&quot;" + nal.V (j1) + "&quot;]";
		    m = false;
		}
	    }

	    for (int i = 0; i < Inputs.j (); i++) {		
		ParameterInfo ag = (ParameterInfo) Inputs.x (i); 

		// An input is skipped when nal.XJ finds no field for its name, or when that field has K or
		// F set.
		SchemaField sa =  nal.XJ (ag.E);
		if (sa == null || sa.K || sa.F)
		    continue;

		// Optional inputs that have no default are left out of the sheet.
		if (!ag.bgh && (ag.X == null)) {
		    continue;
		}

		// Names already taken from the request are not repeated, so request values win over
		// defaults.
		if (sj.Contains (ag.E)) {
		    continue;
		}

		sj.Add (ag.E);
		ti.Add (ag.X == null ? "" : ag.X);

		if (!m) {
		    t += "&amp;";
		}


		t += nal.V (ag.E) + "=[&quot;" + nal.V (ag.E) + "&quot;,&quot;" + nal.V (ag.E) + "&quot;]";
		m = false;
	    }


	    // Row of the result range. The sheet has one header row and sj rows below it, so with 3
	    // parameters the result starts at row 7 and spans R7C1:R7C{j}.
	    int bu  = sj.j () + 4;

	    XmlBuilder v = new XmlBuilder ();

	    v.wN ("\n<?xml version='1.0'?>");
	    v.wN ("\n<?mso-application progid='Excel.Sheet'?>");
	    v.wN ("\n<Workbook xmlns='urn:schemas-microsoft-com:office:spreadsheet'"); 
	    v.wN ("\n xmlns:o='urn:schemas-microsoft-com:office:office'");
	    v.wN ("\n xmlns:x='urn:schemas-microsoft-com:office:excel'");
	    v.wN ("\n xmlns:ss='urn:schemas-microsoft-com:office:spreadsheet'");
	    v.wN ("");

	    v.wN ("\n <DocumentProperties xmlns='urn:schemas-microsoft-com:office:office'>");
	    v.wN ("\n  <Author>MelmeTro Excel Generator</Author>");
	    v.wN ("\n  <LastAuthor>MelmeTro Excel Generator</LastAuthor>");
	    v.wN ("\n  <Created>" + nal.k () + "</Created>");
	    v.wN ("\n  <Company>MelmeTro</Company>");
	    v.wN ("\n  <Version>12.00</Version>");
	    v.wN ("\n </DocumentProperties>");

	    v.wN ("\n <Styles>");
	    v.wN ("\n  <Style ss:ID='s82'>");
	    v.wN ("\n   <Borders>"); 
	    v.wN ("\n    <Border ss:Position='Bottom' ss:LineStyle='Continuous' ss:Weight='1' />");
	    v.wN ("\n   </Borders>"); 
	    v.wN ("\n   <Font ss:FontName='Calibri' x:Family='Swiss' ss:Size='11' ss:Color='#000000' ss:Bold='1'/>");
	    v.wN ("\n  </Style>");
	    v.wN ("\n  <Style ss:ID='s83'>");
	    v.wN ("\n   <Borders>");
	    v.wN ("\n    <Border ss:Position='Bottom' ss:LineStyle='Continuous' ss:Weight='1' />");
	    v.wN ("\n   </Borders>");
	    v.wN ("\n   <Font ss:FontName='Calibri' x:Family='Swiss' ss:Size='11' ss:Color='#000000' ss:Italic='1'/>");
	    v.wN ("\n  </Style>");
	    v.wN ("\n </Styles>");  
	    v.wN ("\n");
	    v.wN ("\n <Worksheet ss:Name='" + this.GetDisplayName () + "'>");

	    v.wN ("\n  <Names>");
	    v.wN ("\n   <NamedRange ss:Name='MelmeTro_Result_Range' ss:RefersTo='=" + this.GetDisplayName () + "!R" + bu + "C1:R" + bu + "C" + j + "'/>");
	    v.wN ("\n  </Names>");

	    v.wN ("\n  <Table ss:ExpandedColumnCount='40' ss:ExpandedRowCount='80' x:FullColumns='1' x:FullRows='1' ss:DefaultRowHeight='15'>");


	    for (int i = 0; i < sj.j (); i++) {
		// The header row is written only before the first parameter, so no parameters means no
		// header and an empty table.
		if ((i == 0)) {
		    v.wN ("\n   <Row ss:AutoFitHeight='0'>");	    
		    v.wN ("\n    <Cell ss:StyleID='s82'><Data ss:Type='String'>Input Parameters</Data></Cell>");
		    v.wN ("\n    <Cell ss:StyleID='s83'><Data ss:Type='String'>(Please enable data connections to retrieve data from the service.)</Data></Cell>");

		    for (int col = 0; col < 25; col++) {
			v.wN ("\n    <Cell ss:StyleID='s83'/>");
		    }

		    v.wN ("\n   </Row>");
		}

		v.wN (BuildRow ((string) sj.x (i), (string) ti.x (i)));
	    }

	    v.wN ("\n  </Table>");

	    v.wN ("\n  <QueryTable xmlns='urn:schemas-microsoft-com:office:excel'>");
	    v.wN ("\n   <RefreshOnFileOpen/>");
	    v.wN ("\n   <Name>MelmeTro_Result_Range</Name>"); 
	    v.wN ("\n   <AutoFormatFont/>");
	    v.wN ("\n   <AutoFormatPattern/>");

	    v.wN ("\n   <QuerySource>");
	    v.wN ("\n    <QueryType>Web</QueryType>");
	    v.wN ("\n    <EnableRedirections/>");
	    v.wN ("\n    <RefreshedInXl9/>");
	    v.wN ("\n    <URLString x:HRef='" + he + "'/>");
	    v.wN ("\n    <WebPostString>" + t + "</WebPostString>");
	    v.wN ("\n    <HTMLTables>");
	    v.wN ("\n     <Number>1</Number>");
	    v.wN ("\n    </HTMLTables>");

	    v.wN ("\n    <VersionLastEdit>3</VersionLastEdit>");
	    v.wN ("\n    <VersionLastRefresh>3</VersionLastRefresh>");

	    // Each query parameter is bound to column 2 of row i+2: row 1 is the header, so the first
	    // parameter's value sits in R2C2.
	    for (int i = 0; i < sj.j (); i++) {
		string o = (string) sj.x (i);

		v.wN ("\n    <Parameter>");
		v.wN ("\n     <Name>" + nal.V (o) + (i + 1) + "</Name>");
		v.wN ("\n     <SQLType>Character</SQLType>");
		v.wN ("\n     <ParameterType>Formula</ParameterType>");
		v.wN ("\n     <Formula>" + this.GetDisplayName () + "!R" + (i+2) + "C2</Formula>");
		v.wN ("\n     <NonDefaultName/>");
		v.wN ("\n     <RefreshOnChange/>");
		v.wN ("\n    </Parameter>");
	    }

	    v.wN ("\n   </QuerySource>");
	    v.wN ("\n  </QueryTable>");
	    v.wN ("\n </Worksheet>");
	    v.wN ("\n</Workbook>");

	    string rd = v.ToString ();
	    return rd;
	}

	private string BuildPhonePage () {

	    XmlBuilder vp = new XmlBuilder ();

	    string om = Title;
	    // Only a null Title falls back to the display name; an empty Title is kept as is.
	    if (om == null) {
		om = this.GetDisplayName ();
	    }

	    vp.wN (nlU.n (om));
	    vp.wN ("<div data-role=\"page\">\n  <div data-role=\"header\">\n");

	    
	    vp.wN("    <h1>").wN(nal.V (om)).wN("</h1>\n");
	    vp.wN("  </div>\n");
	    vp.wN("  <p>").wN(nal.V (Description)).wN("</p>\n");
	    
	  
	    XmlBuilder sz = new XmlBuilder ();
	    XmlBuilder po = new XmlBuilder ();

	    for (int i = 0; i < Inputs.j (); i++) {
		ParameterInfo ag = (ParameterInfo) Inputs.x (i);

		// Uses the same XJ filter as the workbook: inputs with no field, or whose field has K or F
		// set, get no form field.
		SchemaField sa =  nal.XJ (ag.E);
		if (sa == null || sa.K || sa.F)
		    continue;

		// Each field id is "id" plus the input's index in Inputs, so ids stay unique even when
		// inputs are skipped.
		string mcj = nlU.w (ag.E, "id" + i, ag.D, ag.X, ag.i, ag.C);
		if (ag.bgh) {
		    sz.wN (mcj);
		}
		else {
		    po.wN (mcj);
		}
	    }

	    vp.wN ("  <form action=\"").wN (nal.S () + "?@phone").wN ("\" method=\"post\">\n");
	    
	    if (sz.D () > 0) {
		vp.wN ("    <h3>Required Parameters</h3>\n");
		vp.wN (sz);
 	    }

	    if (po.D () > 0) {
		vp.wN("    <div data-role=\"collapsible\" data-collapsed=\"true\">\n      <h3>Optional Parameters</h3>\n");
		vp.wN (po);
		vp.wN ("</div>\n");
	    }

	    vp.wN ("    <div data-role=\"fieldcontain\">\n      <button type=\"submit\" data-theme=\"a\">Submit</button>\n    </div>\n  </form>\n");
	    vp.wN (nlU.H ());

	    string vx = vp.ToString ();
	    return vx;
	}
	
	/// <summary>
	/// Nothing happens for a script that nal.k rejects. Otherwise the three parameter lists are
	/// reset and the script is run. Any exception is discarded, which leaves whatever entries were
	/// read before it occurred.
	/// </summary>
	public void Load (string p) {
	    if (nal.k (p)) {
		return;
	    }

	    Inputs = new CellCollection ();
	    Outputs = new CellCollection ();
	    this.Attributes = new CellCollection ();

	    try {
		// The runner receives this object twice, and ReadMetaLine later reads parsed values back
		// through runner.ccf.
		runner = new ServiceRunner(this, this);
		runner.Q(true);

		runner.j (p);
	    } catch (System.Exception) {		
	    }        
	}

	/// <summary>
	/// Dispatches on the format key r.g.o. Each named format stores a rendered string into r.g.bgm,
	/// and where response headers exist it also sets the content type. Any other key, including
	/// null, builds the default feed described below.
	/// </summary>
	public void HandleRequest (RequestContext r) {

	    if (r.g.o != null && r.g.o.Equals ("infocon")) {
		string z = this.BuildUsageText ();
		r.g.bgm = nPa.u (z);
	    }

	    else if (r.g.o != null && r.g.o.Equals ("wsdl")) {
		nvr ne = new nvr ();
		string z = ne.b (this, r.m());
		r.g.bgm = nPa.u (z);
	    }
	    else if (r.g.o != null && r.g.o.Equals ("googlegadgetinfo")) {
		string z =  BuildGadgetXml ();

		if (r.D ("") != null) {
		    r.D ("").vZ ("Content-Type", "application/xml");
		}
		r.g.bgm = nPa.u (z);
	    }

	    else if (r.g.o != null && r.g.o.Equals ("iqy")) {     // excel connection
		string cu = "@html";
		// The workbook query uses the "@html-x" key instead of "@html" when nal.T reports true for
		// "ex_non_rss".
		if (nal.T ("ex_non_rss", r.g)) {
		    cu = "@html-x";
		}

		string z = BuildExcelWorkbook (r.m (), cu);


		if (r.D ("") != null) {
		    r.D ("").vZ ("Content-Type", "application/vnd.ms-excel");
		    // The download file name is the display name plus ".xml".
		    r.D ("").vZ ("Content-Disposition", "attachment; filename=" + this.GetDisplayName () + ".xml");
		}

		r.g.bgm = nPa.u (z);
	    }

	    else if (r.g.o != null && r.g.o.Equals ("infoxml")) {
		string z = this.BuildInfoXml ();
		r.g.bgm = nPa.u (z);
	    }

	    else if (r.g.o != null && r.g.o.Equals ("phoneinfo")) {
		string h = BuildPhonePage ();
		r.g.bgm = nPa.u (h);
	    }

	    else {
		string ax = "";
		string rq = "";

		// Title is used for the feed title only when it is non-null and non-empty; otherwise the
		// display name is used. The description falls back in the same way to a generated
		// sentence.
		if (Title != null && !Title.Equals ("")) {
		    ax = Title;
		} else ax = this.GetDisplayName ();

		if (Description != null && !Description.Equals ("")) {
		    rq = Description;
		}
		else 
		    rq = "Usage information for the operation " + this.GetDisplayName () + ".";

		// Overrides any description: the help lines are joined with a space after each, including
		// the last.
		if (UseDefaultHelp) {
		    rq = "";
		    for (int i = 0; i < DefaultHelpLines.Length ; i++) 
			rq = rq + DefaultHelpLines [i] + " ";
		}

		ResultElement rs = r.EW ();
		rs.vZ ("rss:title", ax);
		rs.vZ ("rss:description", rq);
		rs.vZ ("info:methods", this.Methods);
		rs.vZ ("info:keywords", this.Keywords);
		rs.vZ ("info:url", Url);
		rs.vZ ("info:treatas", TreatAs);
		rs.vZ ("info:properties", Properties);
		
		// cp is one record object reused for every entry below. Each loop calls cp.ww("info:*")
		// first and then r.kQ(cp) after filling it, so the call order inside each loop must be
		// kept.
		ResultElement cp = r.EE ();

		cp.Pe ("info", "http://www.melmetro.com/ns?MirorelOps/v2/info");

		// The summary record is emitted only in ModeNone.
		if (OutputMode == ModeNone) {
		    cp.vZ ("info:type", "summary");
		    cp.vZ ("info:name", ax);
		    cp.vZ ("info:title", ax);
		    cp.vZ ("info:description", rq);
		    cp.vZ ("info:methods", this.Methods);
		    cp.vZ ("info:keywords", this.Keywords);
		    cp.vZ ("info:url", Url);
		    cp.vZ ("info:treatas", TreatAs);
		    cp.vZ ("info:properties", Properties);

		    r.kQ (cp);
		}


		// Names of attributes already emitted are collected so that an input with the same name is
		// skipped later, letting the attribute's record stand alone.
		CellCollection c1 = new CellCollection ();   // give precedence to data

		if (this.Attributes.j () != 0) {
		    for (int i = 0; i < this.Attributes.j (); i++) {
			cp.ww ("info:*");

			ParameterInfo ag = (ParameterInfo) this.Attributes.x (i);

			// Attributes whose names fail the AllNamesMask filter get no record.
			if (!nal.Hv (ag.E, this.AllNamesMask)) {
			    continue;
			}

			cp.vZ ("info:type", "data");
			cp.vZ ("info:name", ag.E);
			c1.Add (ag.E);

			cp.vZ ("info:datatype", (ag.W));
			cp.vZ ("info:description", ag.i);
			cp.vZ ("info:required", ag.bgh ? "true" : "false");
			cp.vZ ("info:iskey", "" + ag.l);
			cp.vZ ("info:isreadonly", "" + ag.k);
			cp.vZ ("info:normalized", "" + ag.a);
			cp.vZ ("info:properties", (ag.F));
			cp.vZ ("info:columnsize", (ag.p));
			cp.vZ ("info:other", (ag.c));
			cp.vZ ("info:alias", (ag.n));
			cp.vZ ("info:scale", (ag.o));
			cp.vZ ("info:references", (ag.q));
	
			if (ag.C != null && ag.C.j () > 0) {
			    cp.Pt ("info:value", ag.C);
			}

			if (ag.X != null) {
			    cp.vZ ("info:default", (ag.X));
			} else cp.vZ ("info:default", null);

			// Each extra key collected from "other"-typed lines in ReadMetaLine becomes an
			// "other:" field.
			KeyEnumerator gp = ag.bgi.A ();
			while (gp.wC ()) {
			    string nqt = (string) gp.wq ();
			    string thl = (string) ag.bgi.l (nqt);

			    cp.vZ ("other:" + nqt, thl);
			}

			r.kQ (cp);
		    }
		}

		// Input records appear in ModeNone and ModeInputs. Inputs whose names were already emitted
		// as attributes are skipped.
		if (OutputMode == ModeNone || OutputMode == ModeInputs) {
		    for (int i = 0; i < Inputs.j (); i++) {
			cp.ww ("info:*");
			ParameterInfo ag = (ParameterInfo) Inputs.x (i);


			if (!nal.Hv (ag.E, this.AllNamesMask) || c1.Contains (ag.E)) {
			    continue;
			}


			cp.vZ ("info:type", "input");
			cp.vZ ("info:name", ag.E);

			cp.vZ ("info:datatype", (ag.W));
			cp.vZ ("info:description", ag.i);
			cp.vZ ("info:required", ag.bgh ? "true" : "false");
			cp.vZ ("info:group", (ag.Y == null ? "" : ag.Y));
			cp.vZ ("info:source", (ag.K));
			cp.vZ ("info:style", (ag.D));
			cp.vZ ("info:other", (ag.c));
			cp.vZ ("info:alias", (ag.n));
	
			if (ag.C != null && ag.C.j () > 0) {
			    cp.Pt ("info:value", ag.C);
			}

			if (ag.X != null) {
			    cp.vZ ("info:default", (ag.X));
			} else cp.vZ ("info:default", null);



			KeyEnumerator gp = ag.bgi.A ();
			while (gp.wC ()) {
			    string nqt = (string) gp.wq ();
			    string thl = (string) ag.bgi.l (nqt);

			    cp.vZ ("other:" + nqt, thl);
			}

			r.kQ (cp);
		    }
		}



		// Namespace and output records are emitted only when no attributes are declared.
		if (this.Attributes.j () == 0) {     // we are not an MIRORELData service
		    if (OutputMode == ModeNone || OutputMode == ModeNamespaces) {

			for (int i = 0; i < Prefixes.j (); i++) {
			    cp.ww ("info:*");

			    string j = (string) Prefixes.x (i);
			    string k = (string) Namespaces.x (i);

			    cp.vZ ("info:prefix", j);
			    cp.vZ ("info:namespace", k);
			    cp.vZ ("info:type", "namespace");

			    r.kQ (cp);
			}
		    }
		    
		    if (OutputMode == ModeNone || OutputMode == ModeOutputs) {

			int j;

			// j is reset for every output because it doubles as the index of the matching prefix
			// found below.
			for (int i = 0; i < Outputs.j (); i++) {
			    j = 0;			    
			    cp.ww ("info:*");


			    ParameterInfo ag = (ParameterInfo) Outputs.x (i);

			    if (!nal.Hv (ag.E, this.AllNamesMask)) {
				continue;
			    }

			    string jk = "";
			    string k = ag.E;
			    int bs;

			    // The output name is split at its first colon. For "geo:lat" the prefix is "geo"
			    // and the local name "lat". A name with no colon borrows the first declared
			    // prefix, if there is one.
			    if ((bs = k.IndexOf (':')) != -1) {
				jk = k.Substring (0, bs);
				k = k.Substring (bs+1);
			    } else {
				if (Prefixes.j () > 0) {
				    jk = (string) Prefixes.x (0);
				}
			    }


			    cp.vZ ("info:type", "output");
			    cp.vZ ("info:name", (jk.Length == 0 ? "" : jk + ":") + k);
			    cp.vZ ("info:datatype", ag.W);
			    cp.vZ ("info:description", ag.i);
			    cp.vZ ("info:columnsize", (ag.p));
			    cp.vZ ("info:other", (ag.c));
			    cp.vZ ("info:alias", (ag.n));

			    // The namespace is looked up by prefix. If the loop ends without a match, j equals
			    // the prefix count and the fixed anonymous namespace is used instead.
			    if (!nal.k (jk)) {
				for (j = 0; j < Prefixes.j (); j++) {
				    if (jk.Equals ((string) Prefixes.x (j))) {
					cp.vZ ("info:ns", (string) Namespaces.x (j));
					break;
				    }
				}

				if (j == Prefixes.j ()) {
				 cp.vZ ("info:ns", "http://www.melmetro.com/ns?MirorelOps/v2/anonymous/");
				}
			    
			    }		    

			    KeyEnumerator gp = ag.bgi.A ();

			    while (gp.wC ()) {
				string nqt = (string) gp.wq ();
				string thl = (string) ag.bgi.l (nqt);

				cp.vZ ("other:" + nqt, thl);			
			    }

			    r.kQ (cp);

			}
		    }
		}
	    }
	}


	private string BuildGadgetXml () {

	    string bn = "600";  // height
	    string bs = "800";   // width 
	    string bt = "MelmeTro Gadget Generator";  // author
	    string bm = "info@gadgets.example";   // author email
	    string bp = "true";          // scrolling 
	    string bu = "http://gadgets.example/favicon.ico";  // icon

	    string bq = "http://www.gadgets.example";
	    string o = "";

	    string bo = nal.S ();

	    bo += "?@igoogle";

	    o += "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>";
	    o += "\n\t<Module>";
	    o = o + "\n\t\t<ModulePrefs title=\"" + this.Title + "\"";
	    o = o + "\n\t\t\t title_url=\"" + bq + "\"";
	    o = o + "\n\t\t\t height=\"" + bn + "\"";
	    o = o + "\n\t\t\t width=\"" + bs + "\"";
	    o = o + "\n\t\t\t author=\"" + bt + "\"";
	    o = o + "\n\t\t\t author_email=\"" + bm + "\"";
	    o = o + "\n\t\t\t scrolling=\"" + bp + "\">";
	    o = o + "\n\t\t\t<Icon>" + bu + "</Icon>";
	    o += "\n\t\t</ModulePrefs>";


	    for (int j = 0; j < this.Inputs.j (); j++) {
		ParameterInfo c = (ParameterInfo) Inputs.x (j);
		string db = "string";
	   
		string be = "false";

		string by = "";

		if (c.bgh) {
		    be = "true";
		}
		if (c.C != null && c.C.j () > 0) {
		    for (int u = 0; u < c.C.j (); u++) {
			by += "\n\t\t\t<EnumValue value=\"" + c.C.x (u) + "\"/>";
		    }

		    db = "enum";
		}

		o = o + "\n\t\t<UserPref name=\"" + c.E + "\" display_name=\"" + c.i + "\"";

		o = o + " datatype=\"" + db + "\"";
		// A null default is concatenated as an empty string, giving default_value="".
		o = o  + " default_value=\"" + c.X + "\"";
		o = o + " required=\"" + be;

		// The element is closed with a body only when enum values were written; otherwise it is
		// self-closed.
		if (by.Length > 0) {
		    o = o + "\">" + by + "\n\t\t</UserPref>";
		} else o += "\"/>";
	    }
	    
	    o = o + "\n\t\t<Content preferred_width=\"" + bs + "\" preferred_height=\"" + bn + "\" type=\"url\" href=\"" + bo + "\"/>";


	    o += "\n\t</Module>";	    

	    string il = o;

	    return il;
	}


	public void OnSectionA (string h) { 
	}

	public void OnSectionB (string bw) {
	}


	/// <summary>
	/// Called once per script section. cr names the section, and the key/value pairs are read from
	/// runner.ccf.cbm. Keys are lowercased and mostly matched by prefix, and the first matching
	/// branch wins, so the branch order decides which field a key fills.
	/// </summary>
	public void ReadMetaLine (string bo, string cr, string b, bool c) {

	    nPW y = runner.ccf;
	   

	    // "info" sets operation-level fields. "strict", "treatas" and "keywords" go through
	    // StringHelper.m rather than a prefix test, and "link" must match exactly.
	    if (cr.Equals ("info")) {
		for (int bi = 0; bi < y.cbm.j (); bi++) {
		    nPP ur = (nPP) y.cbm.x (bi);
		    string tz = ur.i ().ToLower ();
		    string m = ur.E ();

		    if (tz.StartsWith ("desc")) {
			Description = m;
		    }

		    else if (tz.StartsWith ("url")) {
			this.Url = m;
		    }

		    else if (tz.StartsWith ("title")) {
			this.Title = m;
		    }

		    else if (tz.StartsWith ("style")) {
			Style = m;
		    }

		    else if (tz.Equals ("link")) {
			Link = m;
		    }

		    else if (StringHelper.m (tz, "strict")) {
			string nis = m;
			this.StrictMode = (nis.ToLower ().Equals ("true"));
		    }

		    else if (StringHelper.m (tz, "treatas")) {
			this.TreatAs = m;
		    }

		    else if (StringHelper.m (tz, "keywords")) {
			this.Keywords = m;
		    }

		    else if (tz.StartsWith ("prop")) {
			this.Properties = m;
		    }
		    
		} // for
	    } // end of info



	    else if (cr.Equals ("input")) {
		// A new ParameterInfo is built for each "input" section and added to Inputs once every
		// pair has been read. Repeating a key in the section overwrites the earlier value.
		ParameterInfo ag = new ParameterInfo ();

		for (int ue = 0; ue < y.cbm.j (); ue++) {
		    nPP ur = (nPP) y.cbm.x (ue);
		    string tz = ur.i ().ToLower ();
		    string m = ur.E ();
		    string pb = ur.Y ().ToLower ();

		    // Pairs typed "other" bypass every key branch and are stored under their lowercased
		    // key in bgi, which HandleRequest later emits as "other:" fields.
		    if (pb.Equals ("other")) {
			ag.bgi.D (tz, m);
			continue;
		    }


		    if (tz.StartsWith ("desc")) {
			ag.i = m;
		    }

		    else if (tz.StartsWith ("nam")) {
			ag.E = m;
		    }

		    else if (tz.StartsWith ("req")) {
			string fsk = m;
			ag.bgh = (fsk.ToLower ().Equals ("true"));
		    }

		    else if (tz.StartsWith ("def")) {
			ag.X = m;
		    }

		    else if (tz.StartsWith ("type") && pb.Equals ("xs")) {
			ag.W = m;
		    }

		    else if (tz.StartsWith ("value")) {
			// The value list is split on commas and each item trimmed in place, so "a, b ,c"
			// becomes "a", "b", "c".
			string ki = m;
			ag.C = nal.Hr (ki, ",");

			for (int i = 0; i < ag.C.j (); i++) {
			    string s = (string) ag.C.x (i);
			    ag.C.V (s.Trim (), i);
			} // for			
		    } // value


		    else if (tz.StartsWith ("style")) {
			ag.D = m;
		    }

		    else if (tz.Equals ("source") || tz.Equals ("src")) {
			ag.K = m;

			SchemaField sa =  nal.XJ (ag.K);
			if (sa != null && !sa.K && !sa.F) {
			    ag.K = sa.W;
			} else ag.K = null;
		    } // source

		    else if (tz.Equals ("group")) {
			ag.Y = m;
		    }

		    else if (tz.StartsWith ("key")) {
			string xd = m;
			ag.l = (xd.ToLower ().Equals ("true"));
		    }

		    else if (tz.StartsWith ("prop")) {
			ag.F = m;
		    }

		    else if (tz.StartsWith ("other")) {
			ag.c = m; 
		    }

		    else if (tz.StartsWith ("alias")) {
			ag.n = m;
		    }
		} // for

		this.Inputs.b (ag);
	    } 


	    else if (cr.Equals ("attr")) {
		// "attr" sections build Attributes entries. Unlike inputs they carry readonly, normalized,
		// column size, scale and reference keys, but no default, source or group.
		ParameterInfo ag = new ParameterInfo ();

		for (int ue = 0; ue < y.cbm.j  (); ue++) {
		    nPP ur = (nPP) y.cbm.x (ue);
		    string tz = ur.i ().ToLower ();
		    string pb = ur.Y ().ToLower ();
		    string m = ur.E ();

		    if (pb.Equals ("other")) {
			ag.bgi.D (tz, m);
			continue;
		    }

		    if (tz.StartsWith ("desc")) {
			ag.i = m;
		    }

		    else if (tz.StartsWith ("nam")) {
			ag.E = m;
		    }

		    else if (tz.StartsWith ("style")) {
			ag.D = m;
		    }

		    else if (tz.StartsWith ("req")) {
			string fsk = m;
			ag.bgh = (fsk.ToLower ().Equals ("true"));
		    }

		    else if (tz.StartsWith ("type") && pb.Equals ("xs")) {
			ag.W = m;
		    }

		    else if (tz.StartsWith ("value")) {
			string ki = m;
			ag.C = nal.Hr (ki, ",");

			for (int i = 0; i < ag.C.j (); i++) {
			    string s = (string) ag.C.x (i);
			    ag.C.V (s.Trim (), i);
			} // for			
		    } // value

		    else if (tz.StartsWith ("key")) {
			string xd = m;
			ag.l = (xd.ToLower ().Equals ("true"));
		    }

		    else if (tz.StartsWith ("readonly")) {
			string xh = m;
			ag.k = (xh.ToLower ().Equals ("true"));
		    }
		    
		    else if (tz.StartsWith ("normalized")) {
			string fhg = m;
			ag.a = (fhg.ToLower ().Equals ("true"));
		    }

		    else if (tz.StartsWith ("prop")) {
			ag.F = m;
		    }

		    else if (StringHelper.m (tz, "columnsize")) { 
			ag.p = m; 
		    }

		    else if (StringHelper.m (tz, "decimaldigits") || StringHelper.m (tz, "numericscale") || StringHelper.m (tz, "scale")) { 
			ag.o = m; 
		    }

		    else if (tz.StartsWith ("other")) {
			ag.c = m; 
		    }

		    else if (tz.StartsWith ("alias")) {
			ag.n = m;
		    }

		    else if (tz.StartsWith ("reference")) {
			ag.q = m;
		    }

		} // for

		this.Attributes.b (ag);
	    } 



	    else if (cr.Equals ("ns")) {
		// Only prefix and name are read. The pair is added to Prefixes and Namespaces together,
		// and only when a prefix was given, which keeps the two lists index-aligned.
		nav er = new nav ();

		for (int ue = 0; ue < y.cbm.j (); ue++) {
		    nPP ur = (nPP) y.cbm.x (ue);
		    string tz = ur.i ().ToLower ();
		    string m = ur.E ();

		    if (tz.StartsWith ("pref")) {
			er.K = m;
		    }

		    else if (tz.StartsWith ("name")) {
			er.g = m;
		    }
		}
		    
		er.E (er.K, er.g);
		if (er.K != null) {
		    this.Prefixes.b (er.K);
		    this.Namespaces.b (er.g);
		}
	    }


	    else if (cr.Equals ("output")) {
		// "output" sections need the exact key "name" for the name, whereas inputs and attributes
		// accept any key starting with "nam".
		ParameterInfo ag = new ParameterInfo ();

		for (int ue = 0; ue < y.cbm.j (); ue++) {
		    nPP ur = (nPP) y.cbm.x (ue);
		    string tz = ur.i ().ToLower ();
		    string pb = ur.Y ().ToLower ();
		    string m = ur.E ();
		    
		    if (pb.Equals ("other")) {
			ag.bgi.D (tz, m);
			continue;
		    }

		    if (tz.StartsWith ("desc")) {
			ag.i = m;
		    }

		    else if (tz.Equals ("name")) {
			ag.E = m;
		    }

		    else if (tz.StartsWith ("type") && pb.Equals ("xs")) {
			ag.W = m;
		    }

		    else if (tz.Equals ("group")) {
			ag.Y = m;
		    }


		    else if (StringHelper.m (tz, "columnsize")) {
			ag.p = m;
		    }


		    else if (tz.StartsWith ("other")) {
			ag.c = m;
		    }

		    else if (tz.StartsWith ("alias")) {
			ag.n = m;
		    }

		}

		Outputs.b (ag);

	    }
	    
	 
	    return;
	}


	public void OnSectionC (string c) {
	}


	public void OnIndexedValue (int g, string b) {
	}
	public void OnListValue (string h, string[] d) {
	}
	public void OnSectionD (string u) {
	}
	public void OnSectionE (string a) {
	}
	public void OnSectionF (string t) {
	}
	public void OnPairA (string c, string t) {
	}
	public void OnFlagged (string kc, string q, string p, bool u) {
	}
	public void OnPairB (string a, string h) {
	}

	/// <summary>
	/// Formats one parameter as a padded name and description line, then optional "Allowed Values"
	/// and "Default" lines indented under a blank padded label.
	/// </summary>
	private string FormatParameter (ParameterInfo c) {
	    string l2 = "";

	    l2 += " " + PadLabel (c.E) + c.i + "\n";

	    if (c.C != null && c.C.j () > 0) {
		l2 += " " + PadLabel ("") + " Allowed Values : ";
		for (int i = 0; i < c.C.j (); i++) {
		    if (i != 0) {
			l2 += ", ";
		    }
		    l2 += (string) c.C.x (i);
		} 
		l2 += "\n";
	    }

	    if (c.X != null) {
		l2 += " " + PadLabel ("") + " Default : " + c.X + "\n"; 
	    }

	    return l2;
	}


	/// <summary>
	/// Left-aligns the label in 20 characters and adds " : ". "Name" gives "Name" followed by 16
	/// spaces and " : "; longer labels are not cut.
	/// </summary>
	private string PadLabel (string c) {
	    string w = "{0,-20}";
	    string d = string.Format (w, c) + " : ";
	    return d;
	}

	public string GetLabel () {
	    string xa = this.Label;
	    return xa;
	}

	public string GetDescription () {
	    string c = this.Description;
	    return c;
	}

	public CellCollection GetInputs () {
	    CellCollection k = this.Inputs;
	    return k;
	}

	public CellCollection GetOutputs () {
	    CellCollection c = this.Outputs;
	    return c;
	}

	/// <summary>
	/// Validates data attributes against posted and request values and returns them in an
	/// "info_item" element. It then applies the declared inputs and fills the feed header. It
	/// throws ConnectorException2 or the nCX errors for unknown names, repeated values or
	/// disallowed values.
	/// </summary>
	public ResultElement BuildOperationResult (ResultElement c, RequestContext x) {
	    ResultElement nin = x.EW ();
	    ResultElement pcs = x.O ("_postdata");

	    pcs.c (true);

	    ResultElement eu = new ResultElement ("pathinfo_item");

	    // When the path can be parsed into eu, and again when post data is found, nal.k is called
	    // with "FormatAsEntry" on the request's g.
	    if (nal.HU (nin.vN ("odata:path", false), eu)) {
		nal.k ("FormatAsEntry", x.g);
	    }

	    // Post data is looked up under the odata, atom and then json names. dqb becomes true only
	    // when the json name supplied it.
	    bool dqb = false;
	    string cq = nin.vN ("odata:postdata", false);
	    if (cq == null) {
		cq = nin.vN ("atom:postdata", false);
	    }
	    if (cq == null) {
		cq = nin.vN ("json:postdata", false);
		dqb = (cq != null);
	    }
	    if (cq != null) {
		nal.n (x, pcs,  cq, dqb);
		nal.k ("FormatAsEntry", x.g);
	    }

	    ResultElement j = new ResultElement ("info_item");
	    CellCollection db = new CellCollection ();

	    for (int ci = 0; ci < this.Attributes.j (); ci++) {   // make sure that all the required fields has been met
		ParameterInfo ag = (ParameterInfo) this.Attributes.x (ci);

		// Spaces are removed from the attribute name before the field lookup; an unknown name
		// aborts the whole call.
		SchemaField sa = nal.XJ (ag.E.Replace (" ", ""));
		if (sa == null)
		    throw new ConnectorException2 ("mirorel:info_check", "Info could not be processed. An invalid attribute name '" + ag.E + "' was used.");


		// Key attributes are remembered so that a single missing key can be filled from the path's
		// default value at the end.
		if (ag.l) {
		    db.Add (sa.W);
		}

		if (!sa.K && !sa.F) {

		    // Value precedence: post data by W, then by x, then the path (key attributes only),
		    // then the request by W, then by x. A null result is still stored.
		    string cm = pcs.vN (sa.W, false);
		    if (cm == null) {
			cm = pcs.vN (sa.x, false);
		    }
		    if (cm == null && ag.l) {
			cm = eu.k (sa.W);
		    }
		    // Only the request is checked for repeated values; more than one value for the
		    // attribute throws.
		    int s = c.vJ (sa.W, true);
		    if (s > 1) {
			throw new ConnectorException2 ("mirorel:info_check", "The data table " + this.GetDisplayName () + " expects a single value for the attribute '" + ag.E + "'. More than one value was provided.");
		    }

		    if (cm == null) {
			cm = c.k (sa.W);
		    }
		    if (cm == null) {
			cm = c.k (sa.x);
		    }
		    if (cm != null) {
			if (ag.C != null && ag.C.j () > 0) {
			    int i;
			    string v = "";
			    // The loop builds the list of allowed values only up to the matching one. With no
			    // match, i reaches the count and v holds the full list for the error. For allowed
			    // "a","b" and value "c", the error lists "a, b".
			    for (i = 0; i < ag.C.j (); i++) {
				if (i != 0) {
				    v += ", ";
				}
				v += (string) ag.C.x (i);
				if (cm.Equals((string) ag.C.x (i))) {
				    break;
				}
			    }
			    if (i == ag.C.j ()) {
				throw new ConnectorException2 ("mirorel:info_check", "The data table " + this.GetDisplayName () + " expects one of the following as a value for the attribute '" + ag.E + "'. The eligible values are: " + v);
			    }
			}
		    }

		    j.Pt (sa.W, cm);
		} else if (sa.K) {     // attribute
		    CellCollection qnk = c.vs (sa.x, true);

		    if (qnk != null) {
			for (int i = 0; i < qnk.j (); i++) {
			    string q = (string) qnk.H (i);

			    if (ag.C != null && ag.C.j () > 0) {
				int w;
				string cw = "";
				for (w = 0; w < ag.C.j (); w++) {
				    if (w != 0) {
					cw += ", ";
				    }
				    cw += (string) ag.C.x (w);
				    if (q.Equals((string) ag.C.x (w))) {
					break;
				    }
				}
				if (w == ag.C.j ()) {
				    throw new ConnectorException2 ("mirorel:info_check", "The operation " + this.GetDisplayName () + " expects one of the following as a value for the attribute '" + ag.E + "'. The eligible values are: " + cw);
				}
			    }
			}
		    }

		    j.Pt (sa.x, qnk);
		} else {
		    throw new ConnectorException2 ("mirorel:info_check", "Info could not be processed. An invalid attribute name '" + ag.E + "' was used.");
		}
	    }

	    // Applies only when exactly one key attribute exists and it is still unset.
	    if (db.j () == 1 && j.k ((string) db.x (0)) == null) {
		j.Pt ((string) db.x (0), eu.vN ("_defaultVALUE", false));
	    }

	    // A null context means inputs with a source cannot be resolved by context here; only
	    // "_global" sources and defaults can fill them.
	    this.ApplyInputs (j, c, null);
      
	    nin.Pt ("_opname", this.GetDisplayName ());

	    if (Title.Length > 0) {
		nin.vZ ("rss:title", Title);
	    } else nin.vZ ("rss:title", this.GetDisplayName ());

	    nin.vZ ("rss:description", this.Description);
	    // A link is added only when the feed has none: Link if set, otherwise the base URL with
	    // "?@html".
	    if (nin.l ("rss:link") == 0) {
		if (Link.Length > 0) {
		    nin.vZ ("rss:link", Link);
		} else {
		    string jb = nal.S () + "?@html";
		    if (jb.Length > 0) {
			nin.vZ ("rss:link", jb);
		    }
		}
	    }

	    return j;
	}

	/// <summary>
	/// Copies each declared input from y into c. Fields with neither K nor F take a single value,
	/// falling back to the source, then the default, and fail if a required value is still missing.
	/// Fields with K take all values. Any other field treats the input name as a pattern and copies
	/// every matching name.
	/// </summary>
	private void ApplyInputs (ResultElement c, ResultElement y, string x) {

	    for (int i = 0; i < this.Inputs.j (); i++) {
		ParameterInfo ag = (ParameterInfo) Inputs.x (i);

		SchemaField sa =  nal.XJ (ag.E.Replace (" ", ""));
		if (sa == null) {
		    throw nCX.H ("mirorel:info_check", "The inputs could not be processed. An invalid attribute name '{0}' was used.", new object[] { ag.E });

		}

		if (!sa.K && !sa.F) {
		    int s = y.vJ (sa.x, true);
		    bool m = false;

		    // No value: m stays false so the fallbacks below are tried.
		    if (s <= 0) {
			m = false;
		    }
		    else if (s == 1) {
			m = true;
			string v = y.k (sa.x);
			if (ag.C != null && ag.C.j () > 0) {
			    int u;
			    string oq = "";
			    for (u = 0; u < ag.C.j (); u++) {
				if (u != 0) {
				    oq += ", ";
				}
				oq += (string) ag.C.x (u);
				if (v.Equals((string) ag.C.x (u))) {
				    break;
				}
			    }
			    if (u == ag.C.j ()) {
				throw nCX.H ("mirorel:info_check", "The operation {0} expects one of the following as a value for the attribute {1}'. The eligible values are: {2}.", new object[] { GetDisplayName (), ag.E, oq });
			    }
			}
			// Exactly one value is copied after the allowed-value check.
			c.Pt (sa.x, y.k (sa.x));
		    }
		    else if (s > 1) {
			throw nCX.H ("mirorel:info_check", "The operation {0} expects a single value for the attribute {1}. More than one value was provided.", new object[] { GetDisplayName (), ag.E });
		    }

		    // Source resolution tries the context x through nCv first. Only names ending "_global"
		    // are then tried through nCt.
		    if (!m && !nal.k (ag.K)) {
			string k = null;

			if (k == null && x != null) {
			    nCv ba = new nCv (x);
			    k = ba.b (ag.K);
			}

			if (k == null && ag.K.EndsWith ("_global")) {
			    nCt tx = new nCt ();
			    k = tx.F (ag.K);
			}

			if (k != null) {
			    c.Pt (sa.x, k);
			    m = true;
			}
		    }
		    // The default is used only when neither the request nor a source supplied a value.
		    if (!m && ag.X != null) {
			c.Pt (sa.x, ag.X);
			m = true;
		    }

		    if (ag.bgh && !m) {
			throw nCX.H ("mirorel:info_check", "The attribute {0} is required by {1}.", new object[] { ag.E, GetDisplayName () });
		    }
		}

		else if (sa.K) {
		    CellCollection ft = y.vs (sa.x, true);
		    if (ag.bgh && (ft == null || ft.j () == 0)) {
			throw nCX.H ("mirorel:info_check", "The attribute {0} is required by {1}.", new object[] { ag.E, GetDisplayName () });
		    }
		    if (ft != null) {
			for (int fi = 0; fi < ft.j (); fi++) {
			    string v = (string) ft.H (fi);

			    if (ag.C != null && ag.C.j () > 0) {
				int u;
				string oq = "";
				for (u = 0; u < ag.C.j (); u++) {
				    if (u != 0) {
					oq += ", ";
				    }
				    oq += (string) ag.C.x (u);
				    if (v.Equals((string) ag.C.x (u))) {
					break;
				    }
				}
				if (u == ag.C.j ()) {
				    throw nCX.H ("mirorel:info_check", "The operation {0} expects one of the following as a value for the attribute {1}. The eligible values are: {2}.", new object[] { GetDisplayName (), ag.E, oq });
				}
			    }
			}
		    }
		    c.Pt (sa.x, ft);
		}

		else { 
		    // vM is called with the input name and every returned name is copied. A required input
		    // fails when nothing matches.
		    CellCollection nqm = y.vM (ag.E, true);

		    if (ag.bgh && nqm.j () == 0) {
			throw nCX.H ("mirorel:info_check", "At least one attribute matching {0} is required to call the operation {1}.", new object[] { ag.E, GetDisplayName () });
		    }

		    for (int mi = 0; mi < nqm.j (); mi++) {
			string df = (string) nqm.x (mi);
			CellCollection hqh = y.vs (df, true);
			if (hqh != null) {
			    for (int j = 0; j < hqh.j (); j++) {
				string v = (string) hqh.H (j);
				if (ag.C != null && ag.C.j () > 0) {
				    int u;
				    string ab = "";
				    for (u = 0; u < ag.C.j (); u++) {
					// This list is separated by newlines rather than commas, so the error message
					// shows one allowed value per line.
					ab = ab + (string) ag.C.x (u) + "\n";
					if (v.Equals((string) ag.C.x (u))) {
					    break;
					}
				    }
				    if (u == ag.C.j ()) {
					throw nCX.H ("mirorel:info_check", "The operation {0} expects one of the following as a value for the attribute {1}. The eligible values are: {2}.", new object[] { this.GetDisplayName (), ag.E, ab });
				    }
				}
			    }
			}
			c.Pt (df, hqh);
		    }
		}

	    } 
      }



	/// <summary>
	/// Applies inputs with the request's g.H as context, fills the feed header, and declares every
	/// namespace pair on the schema element. The first prefix becomes Label.
	/// </summary>
	public ResultElement BuildResultSchema (ResultElement c, RequestContext p) {
	    ResultElement ddr = p.EE ();
	    ResultElement x = p.EW ();
	    string g = p.g.H;

	    ResultElement n = new ResultElement ("info_item");

	    this.ApplyInputs (n, c, g);

	    x.Pt("_opname", this.GetDisplayName ());

	    if (Title.Length > 0) {
		x.vZ ("rss:title", Title);
	    } else x.vZ ("rss:title", this.GetDisplayName ());

	    x.vZ ("rss:description", this.Description);
	    if (x.l ("rss:link") == 0) {
		if (Link.Length > 0) {
		    x.vZ ("rss:link", Link);
		} else {
		    string nzb = nal.S () + "?@html";
		    if (nzb.Length > 0) {
			x.vZ ("rss:link", nzb);
		    }
		}
	    }

	    if (x.l ("rss:treatas") == 0 && TreatAs!=null) {
		x.vZ ("rss:treatas", TreatAs);
	    }

	    // Prefixes are walked from last to first so that index 0 is handled last. That is the step
	    // that calls ddr.u and sets Label, so Label ends up as the first declared prefix.
	    for (int vko = Prefixes.j() - 1; vko >= 0; vko--) {
		string o = (string)Prefixes.x (vko);
		string fqa = (string)Namespaces.x (vko);
		ddr.Pe (o, fqa);
		if (vko == 0) {
		    ddr.u (o); 
		    this.Label = o;
		}
	    }

	    return n;
	}

	/// <summary>
	/// Writes the operation description into u as parallel value lists, one entry per parameter at
	/// the same index in every list. Inputs and outputs are written when no attributes are
	/// declared; otherwise only attributes are written.
	/// </summary>
	public void WriteOperationInfo (ResultElement u) {

	    u.Pt ("info:operation", this.OperationName);
	    u.Pt ("info:operation@title", this.Title);
	    u.Pt ("info:operation@description", this.Description);
	    u.Pt ("info:operation@methods", this.Methods);
      
	    if (this.Attributes.j () == 0) {
		CellCollection sx = new CellCollection ();
		CellCollection ok = new CellCollection ();
		for (int u4 = 0; u4 < this.Prefixes.j (); u4++) {
		    string j = (string) Prefixes.x (u4);
		    string k = (string) Namespaces.x (u4);
		    sx.Add (j);
		    ok.Add (k);
		}	
		u.Pt ("info:prefix", sx);
		u.Pt ("info:prefix@ns", ok);

		CellCollection vf = new CellCollection ();
		CellCollection ld = new CellCollection ();
		CellCollection ix = new CellCollection ();
		CellCollection ah = new CellCollection ();
		CellCollection pz = new CellCollection ();
		CellCollection it = new CellCollection ();
		CellCollection ljg = new CellCollection ();
		CellCollection mv = new CellCollection ();
		CellCollection vz = new CellCollection ();
		CellCollection eh = new CellCollection ();
		CellCollection ye = new CellCollection ();
		CellCollection js = new CellCollection ();
		CellCollection nay = new CellCollection ();

		for (int i = 0; i < Inputs.j (); i++) {
		    ParameterInfo c1 = (ParameterInfo) Inputs.x (i);

		    vf.Add (c1.E);
		    ld.Add (c1.i);

		    // A missing default is written as "" with nulldefault "true", which tells it apart
		    // from an explicit empty default.
		    if (c1.X != null) {
			ix.Add (c1.X);
			nay.Add ("false");
		    }
		    else {
			ix.Add ("");
			nay.Add ("true");
		    }

		    ah.Add (c1.K); 
		    pz.Add (c1.D); 
		    it.Add (c1.Y); 
		    ljg.Add (c1.W); 
		    mv.Add (c1.c); 
		    vz.Add(c1.n); 
	  
		    eh.Add (c1.l ? "true" : "false");

		    string xc = "";

		    // Allowed values are joined with a bare comma, so "a","b" becomes "a,b".
		    if (c1.C != null && c1.C.j () > 0) {
			for (int j2 = 0; j2 < c1.C.j (); j2++) {
			    if (j2 != 0) {
				xc += ",";
			    }
			    xc += (string) c1.C.x (j2);
			}
		    }
		    ye.Add (xc);
		    js.Add ("" + c1.bgh);

		}


		u.Pt ("info:input@name", vf);
		u.Pt ("info:input@description", ld);
		u.Pt ("info:input@default", ix);
		u.Pt ("info:input@nulldefault", nay);
		u.Pt ("info:input@source", ah);
		u.Pt ("info:input@style", pz);
		u.Pt ("info:input@group", it);

		u.Pt ("info:input@ds:type", ljg);
		u.Pt ("info:input@other", mv);
		u.Pt ("info:input@alias", vz);
		u.Pt ("info:input@key", eh);
		u.Pt ("info:input@required", js);

		// output
		vf = new CellCollection ();
		ld = new CellCollection ();
		ljg = new CellCollection ();
		mv = new CellCollection ();
		vz = new CellCollection ();

		for (int i = 0; i < Outputs.j (); i++) {
		    ParameterInfo c1 = (ParameterInfo) Outputs.x (i);

		    vf.Add (c1.E);
		    ld.Add (c1.i);
		    ljg.Add (c1.W); 
		    mv.Add (c1.c); 
		    vz.Add(c1.n); 
		}

		u.Pt ("info:output", vf);
		u.Pt ("info:output@description", ld);
		u.Pt ("info:output@datatype", ljg);
		u.Pt ("info:output@other", mv);
		u.Pt ("info:output@alias", vz);
	    }
	    else {
		CellCollection vf = new CellCollection ();
		CellCollection ld = new CellCollection ();
		CellCollection ah = new CellCollection ();
		CellCollection eh = new CellCollection ();
		CellCollection leq = new CellCollection ();
		CellCollection zk = new CellCollection ();
		CellCollection ye = new CellCollection ();
		CellCollection cg = new CellCollection ();
		CellCollection nm = new CellCollection ();
		for (int i = 0; i < this.Attributes.j (); i++) {
		    ParameterInfo c1 = (ParameterInfo) this.Attributes.x (i);

		    vf.Add (c1.E);
		    ld.Add (c1.i);
		    ah.Add (c1.D); 
		    leq.Add(c1.W); 
		    zk.Add(c1.c); 
		    ye.Add (c1.n); 
		    eh.Add (c1.l ? "true" : "false");
		    cg.Add (c1.k ? "true" : "false");

		    string xc = "";

		    if (c1.C != null && c1.C.j () > 0) {
			for (int j2 = 0; j2 < c1.C.j (); j2++) {
			    if (j2 != 0) {
				xc += ",";
			    }
			    xc += (string) c1.C.x (j2);
			}
		    }
		    nm.Add (xc);

		}

		u.Pt ("info:attr@name", vf);
		u.Pt ("info:attr@description", ld);
		u.Pt ("info:attr@style", ah);

		u.Pt ("info:attr@xs:type", leq);
		u.Pt ("info:attr@other", zk);
		u.Pt ("info:attr@alias", ye);
		u.Pt ("info:attr@key", eh);
		u.Pt ("info:attr@readonly", cg);
	    }
	}

	/// <summary>
	/// Builds an info XML string. The root carries title, methods and description, and the body
	/// holds either namespaces, inputs and outputs, or attributes alone when any are declared.
	/// Optional attributes are written only when nal.k rejects nothing for them.
	/// </summary>
	public string BuildInfoXml () {

	    string vtk = "";

	    vtk = "<info xmlns:mirorel=\"http://www.melmetro.com/ns?MirorelOps/v2/\" ";
	    vtk += "xmlns:xs=\"http://www.w3.org/2001/XMLSchema-instance\" ";
	    vtk = vtk + "title=\"" + this.Title + "\"";
	    vtk = vtk + " methods=\"" + this.Methods + "\"";
	    vtk = vtk + " description=\"" + this.GetDescription () + "\">\n";

	    if (this.Attributes.j () == 0) {
		for (int i = 0; i < Prefixes.j (); i++) {
		    string j = (string) Prefixes.x (i);
		    string k = (string) Namespaces.x (i);

		    vtk += "<ns prefix=\"" + j + "\" name=\"" + k + "\"/>\n";
		}


		for (int i = 0; i < Inputs.j (); i++) {
		    ParameterInfo ag = (ParameterInfo) Inputs.x (i);

		    vtk = vtk + "<input name=\"" + ag.E + "\" ";
		    vtk = vtk + "description=\"" + nal.V (ag.i) + "\" ";

		    if (!nal.k (ag.X)) {
			vtk = vtk + "default=\"" + nal.V (ag.X) + "\" ";
		    }
		    if (!nal.k (ag.K)) {
			vtk = vtk + "source=\"" + ag.K + "\" ";
		    }

		    if (!nal.k (ag.D)) {
			vtk = vtk + "style=\"" + ag.D + "\" ";
		    }
      
		    if (!nal.k (ag.Y)) {
			vtk = vtk + "group=\"" + ag.Y + "\" ";
		    }

		    if (!nal.k (ag.W)) {
			vtk = vtk + "xs:type=\"" + ag.W + "\" ";
		    }

		    if (!nal.k (ag.c)) {
			vtk = vtk + "other=\"" + ag.c + "\" ";
		    }
	  
		    if (!nal.k (ag.n)) {
			vtk = vtk + "alias=\"" + ag.n + "\" ";
		    }
	  
		    if (ag.l) {
			vtk += "key=\"true\" ";
		    }

		    if (ag.C != null && ag.C.j () > 0) {
			vtk += "values=\"";

			for (int j = 0; j < ag.C.j (); j++) {
			    if (j != 0) {
				vtk += ",";
			    }
			    vtk += (string) ag.C.x (j);
			}

			vtk += "\" ";
		    }

		    // "required" is always written, as the bool's string form.
		    vtk += "required=\"" + ag.bgh + "\" ";
		    vtk += "/>\n";
		}

		for (int i = 0; i < Outputs.j (); i++) {
		    ParameterInfo ag = (ParameterInfo) Outputs.x (i);

		    vtk = vtk + "<output name=\"" + ag.E + "\" ";	   
		    if (!nal.k (ag.W)) {
			vtk = vtk + "xs:type=\"" + ag.W + "\" ";
		    }

		    if (!nal.k (ag.c)) {
			vtk = vtk + "other=\"" + ag.c + "\" ";
		    }
	  
		    if (!nal.k (ag.n)) {
			vtk = vtk + "alias=\"" + ag.n + "\" ";
		    }

		    vtk = vtk + "description=\""  + ag.i + "\"/>\n";
		}
	    }
	    else {
		for (int i = 0; i < this.Attributes.j (); i++) {
		    ParameterInfo ag = (ParameterInfo) this.Attributes.x (i);

		    vtk = vtk + "<attr name=\"" + nal.V (ag.E) + "\" ";
		    vtk = vtk + "description=\"" + nal.V (ag.i) + "\" ";

		    if (!nal.k (ag.D)) {
			vtk = vtk + "style=\"" + ag.D + "\" ";
		    }

		    if (!nal.k (ag.W)) {
			vtk = vtk + "xs:type=\"" + ag.W + "\" ";
		    }

		    if (!nal.k (ag.p)) {
			vtk = vtk + "columnsize=\"" + ag.p + "\" ";
		    }

		    if (!nal.k (ag.c)) {
			vtk = vtk + "other=\"" + ag.c + "\" ";
		    }
	  
		    if (!nal.k (ag.n)) {
			vtk = vtk + "alias=\"" + ag.n + "\" ";
		    }

		    if (ag.l) {
			vtk += "key=\"true\" ";
		    }

		    if (ag.C != null && ag.C.j () > 0) {
			vtk += "values=\"";

			for (int j = 0; j < ag.C.j (); j++) {
			    if (j != 0) {
				vtk += ",";
			    }
			    vtk += nal.V ((string) ag.C.x (j));
			}

			vtk += "\" ";
		    }

		    vtk += "/>\n";
		}
	    }
	    vtk += "</info>";

	    string m4 = vtk;

	    return m4;
	}

	/// <summary>
	/// A null or empty argument is ignored, so the previous Methods value stays.
	/// </summary>
	public void SetMethods (string f) {
	    if (f != null && !f.Equals ("")) {
		this.Methods = f;
	    }
	}
    }
}
