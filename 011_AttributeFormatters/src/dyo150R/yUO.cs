/*
 * Describes one operation from its loaded metadata, renders that description in several output
 * forms, and checks call values against it. i() hands a text to a yJA loader built on this object,
 * and the loader calls back into h() once per tag. h() fills the summary fields, the RsbAttrList,
 * RsbQueryList and RsbOutputList, and the paired namespace lists. v() then picks a rendering from
 * the request's C.c string, while W() and u() build the value item for a call, checking value
 * counts and allowed values and throwing ygA or yOK-built errors. B() and Q() export the same
 * metadata as schema lists or XML text, so every output reflects whatever the last load put into
 * the shared lists.
 */
using System;

using System.CodeDom;
using System.CodeDom.Compiler;
using System.Reflection;

using dyo150R;

namespace dyo150R {
	/// <summary>
	/// Passed as both arguments to the yJA loader in i(), so h() receives the loader's tag
	/// callbacks; the callback methods with empty bodies ignore their events.
	/// </summary>
	internal sealed class yUO : xh {

		/// <summary>
		/// Passed with each item name to ytO.B in v(); items for which ytO.B returns false are not
		/// pushed to the context. Starts as "*".
		/// </summary>
		internal String namespaceColumn = "*";

		/// <summary>
		/// Items built by h() from "input" tags; read by the text, form, gadget, spreadsheet,
		/// schema and XML renderings and checked by pathInfoPopulateQuery.
		/// </summary>
		internal ynZ RsbAttrList = null;
		internal ynZ RsbOutputList = null;
		/// <summary>
		/// Items from "attr" tags. While this list is non-empty, most renderings show only these
		/// items and skip the input and output lists.
		/// </summary>
		internal ynZ RsbQueryList = null;
		/// <summary>
		/// Namespace prefixes from "ns" tags, index-aligned with RsbNSNameList: entry i of one
		/// pairs with entry i of the other, and h() appends to both together.
		/// </summary>
		internal ynZ RsbNSList = null;
		internal ynZ RsbNSNameList = null;

		internal string OpInfo = "";
		/// <summary>
		/// Title taken from a "title" meta; GetShortName uses it in place of OpType only for
		/// "RSBOperation" operations.
		/// </summary>
		public string bkk = "";
		/// <summary>
		/// The type string given to the constructor; B() also writes it as info:operation.
		/// </summary>
		internal string OpType = "";
		internal string OpSummary = "";
		internal string OpStyle = "";

		internal string AdditionalKeywords = "";
		internal string AdditionalProperties = "";
		/// <summary>
		/// Compared in v() against a, p, k and bkh to choose which item groups are pushed: a emits
		/// all of them, p adds inputs, k adds outputs and bkh adds namespaces.
		/// </summary>
		internal int OperationType = 0;
		/// <summary>
		/// Set in h() when yfr.r matches the meta name against "strict"; true only for a value
		/// equal to "true" ignoring case.
		/// </summary>
		internal bool Backwards = false;
		/// <summary>
		/// When true, v() replaces the description with the joined MissingInfoMessages.
		/// </summary>
		public bool bkr = false;

		/// <summary>
		/// Method list; changed only through s(), which ignores null or empty input.
		/// </summary>
		internal string OpBody = "";
		internal string OpLink = null;
		internal string TreatAs = null;
		internal string DefaultPrefix = "";

		/// <summary>
		/// Created by i() and read by h() through its cbq member, so h() can only run after i() has
		/// built it.
		/// </summary>
		private yJA OpLoader = null;



		/// <summary>
		/// Creates all five lists so renderings work before any metadata is loaded. i() later
		/// replaces only the input, output and query lists, so namespace entries from earlier loads
		/// stay in place.
		/// </summary>
		public yUO(String type) {
			RsbAttrList = new ynZ();
			RsbOutputList = new ynZ();
			RsbQueryList = new ynZ();
			RsbNSList = new ynZ();
			RsbNSNameList = new ynZ();
			OpType = type;
		}

		/// <summary>
		/// Example: OpType "RSBOperation" with bkk "Orders" gives "Orders"; OpType "Lookup" gives
		/// "Lookup" whatever bkk holds. The type comparison is case-sensitive, and bkk is used only
		/// when ytO.X(bkk) returns false.
		/// </summary>
		private String GetShortName() {
			String name;
			if (!ytO.X(bkk) && OpType.Equals("RSBOperation")) {
				name = bkk;
			} else {
				name = OpType;
			}
			return name;
		}

		/// <summary>
		/// Builds one two-cell row with the name in column 1 and the value in column 2; GetAsXMLSS
		/// depends on this layout because its Parameter formulas read column 2 of each row.
		/// </summary>
		private yfB GenXMLSSRow(String name, String value) {
			yfB sb = new yfB();

			sb.Tk("\n   <Row ss:AutoFitHeight='0'>");
			sb.Tk("\n    <Cell><Data ss:Type='String'>" + name + "</Data></Cell>");
			sb.Tk("\n    <Cell><Data ss:Type='String'>" + value + "</Data></Cell>");
			sb.Tk("\n   </Row>");

			return sb;
		}


		/// <summary>
		/// Plain-text usage page. With an empty RsbQueryList it lists inputs split by their k flag
		/// (set means required) and then outputs; otherwise it lists only the query items as data
		/// attributes. Each heading appears only when at least one item falls under it.
		/// </summary>
		private String GetAsPhone() {
			String sb = "";
			bool outHeader = false;
			bool inHeader = false;
			String outStr = "";
			String inStr = "";

			sb += "\n\n Usage Info \n";
			sb += "-------------\n\n";

			sb += " " + Format("Name") + GetShortName() + "\n";
			sb += " " + Format("Description") + OpSummary + "\n";
			sb += " " + Format("Methods") + OpBody + "\n";

			if (RsbQueryList.c() == 0) {
				int i;
				for (i = 0; i < RsbAttrList.c(); i++) {
					yth attr = (yth)RsbAttrList.i(i);

					// Items with k false go into inStr and print under Optional; items with k true
					// go into outStr under Required, which is printed first whatever the
					// declaration order.
					if (!attr.k) {
						inStr += GetAsPhone(attr);
						inHeader = true;
					} else {
						outHeader = true;
						outStr += GetAsPhone(attr);
					}
				}

				if (outHeader) {
					sb += "\n Required Input Attributes ";
					sb += "\n---------------------------\n\n";
					sb += outStr;
				}

				if (inHeader) {
					sb += "\n Optional Input Attributes ";
					sb += "\n---------------------------\n\n";
					sb += inStr;
				}

				// The heading is written on the first pass, so no heading appears when there are
				// no outputs.
				for (i = 0; i < RsbOutputList.c(); i++) {
					if (i == 0) {
						sb += "\n Output Attributes ";
						sb += "\n-------------------\n\n";
					}
					yth attr = (yth)RsbOutputList.i(i);

					sb += GetAsPhone(attr);
				}

			} else {
				int i;
				for (i = 0; i < RsbQueryList.c(); i++) {
					if (i == 0) {
						sb += "\n Data Attributes ";
						sb += "\n-------------------\n\n";
					}
					yth attr = (yth)RsbQueryList.i(i);

					sb += GetAsPhone(attr);
				}
			}

			return sb;
		}

		/// <summary>
		/// Builds a spreadsheet XML workbook whose web query posts the input values back to the
		/// operation URL with paramString appended. names and values are parallel lists: entry i of
		/// each fills row i+2, and the Parameter element for that row reads its value cell.
		/// </summary>
		private String GetAsXMLSS(ygd query, String paramString) {
			ynZ names = new ynZ();
			ynZ values = new ynZ();

			// Width of the result range; with no declared outputs it falls back to 10 columns.
			int outputCount = RsbOutputList.c();
			if (outputCount == 0) outputCount = 10;

			String url = ytO.u() + "?" + paramString;

			string postString = "";
			bool first = true;

			// First collects every value from the request query, skipping names that begin with
			// "@"; each value becomes its own row, so a name given twice yields two rows.
			ynZ attrs = query.B("");

			int i;
			for (i = 0; i < attrs.c(); i++) {
				string attrName = (string)attrs.i(i);
				if (attrName.StartsWith("@")) {
					continue;
				}
				ynZ attrValues = query.xk(attrName, true);
				for (int j = 0; j < attrValues.c(); j++) {
					names.Add(attrName);
					values.Add((string)attrValues.i(j));

					if (!first) {
						postString += "&amp;";
					}

					// Quotes and ampersands are written as entities because the post string sits
					// inside an XML element.
					postString += attrName + "=[&quot;" + attrName + (j + 1) + "&quot;,&quot;" + attrName + "&quot;]";

					first = false;
				}
			}

			// Then adds declared inputs that pass the ytO.rX checks and are either flagged by k or
			// have a default, unless the query already supplied that name; the value cell holds
			// the default, or an empty string when there is none.
			for (i = 0; i < RsbAttrList.c(); i++) {
				yth att = (yth)RsbAttrList.i(i);

				ytS pa = ytO.rX(att.M);
				if (pa != null && !pa.W && !pa.P) {
					if (att.k || att.E != null) {

						if (!names.Contains(att.M)) {
							names.Add(att.M);
							values.Add((att.E == null ? "" : att.E));

							if (!first) {
								postString += "&amp;";
							}

							postString += att.M + "=[&quot;" + att.M + "&quot;,&quot;" + att.M + "&quot;]";

							first = false;
						}
					}
				}
			}

			// Row of the result range. Row 1 is the heading and rows 2 to n+1 hold the n inputs,
			// which leaves blank rows before the range. Example: 3 inputs fill rows 2 to 4, and
			// the range sits on row 7, columns 1 to outputCount.
			int rowCount = names.c() + 4;

			yfB sb = new yfB();

			sb.Tk("\n<?xml version='1.0'?>");
			sb.Tk("\n" + "<?mso-application progid='Excel.Sheet'?>");
			sb.Tk("\n" + "<Workbook xmlns='urn:schemas-microsoft-com:office:spreadsheet'");
			sb.Tk("\n" + " xmlns:o='urn:schemas-microsoft-com:office:office'");
			sb.Tk("\n" + " xmlns:x='urn:schemas-microsoft-com:office:excel'");
			sb.Tk("\n" + " xmlns:ss='urn:schemas-microsoft-com:office:spreadsheet'");

			sb.Tk("");
			sb.Tk("\n" + " <DocumentProperties xmlns='urn:schemas-microsoft-com:office:office'>");
			sb.Tk("\n" + "  <Author>MelmeTro Excel Generator</Author>");
			sb.Tk("\n" + "  <LastAuthor>MelmeTro Excel Generator</LastAuthor>");
			sb.Tk("\n" + "  <Created>" + ytO.i() + "</Created>");
			sb.Tk("\n" + "  <Company>MelmeTro</Company>");
			sb.Tk("\n" + "  <Version>12.00</Version>");
			sb.Tk("\n" + " </DocumentProperties>");
			sb.Tk("\n" + " <Styles>");
			sb.Tk("\n" + "  <Style ss:ID='s82'>");
			sb.Tk("\n" + "   <Borders>");
			sb.Tk("\n" + "    <Border ss:Position='Bottom' ss:LineStyle='Continuous' ss:Weight='1' />");
			sb.Tk("\n" + "   </Borders>");
			sb.Tk("\n" + "   <Font ss:FontName='Calibri' x:Family='Swiss' ss:Size='11' ss:Color='#000000' ss:Bold='1'/>");
			sb.Tk("\n" + "  </Style>");
			sb.Tk("\n" + "  <Style ss:ID='s83'>");
			sb.Tk("\n" + "   <Borders>");
			sb.Tk("\n" + "    <Border ss:Position='Bottom' ss:LineStyle='Continuous' ss:Weight='1' />");
			sb.Tk("\n" + "   </Borders>");
			sb.Tk("\n" + "   <Font ss:FontName='Calibri' x:Family='Swiss' ss:Size='11' ss:Color='#000000' ss:Italic='1'/>");
			sb.Tk("\n" + "  </Style>");
			sb.Tk("\n" + " </Styles>");
			sb.Tk("\n");
			sb.Tk("\n" + " <Worksheet ss:Name='" + GetShortName() + "'>");
			sb.Tk("\n" + "  <Names>");
			// The sheet name and the formula references both come from GetShortName, so they must
			// stay equal for the named range and the parameters to resolve.
			sb.Tk("\n" + "   <NamedRange ss:Name='MelmeTro_Result_Range' ss:RefersTo='=" + GetShortName() + "!R" + rowCount + "C1:R" + rowCount + "C" + outputCount + "'/>");
			sb.Tk("\n" + "  </Names>");
			sb.Tk("\n" + "  <Table ss:ExpandedColumnCount='40' ss:ExpandedRowCount='80' x:FullColumns='1' x:FullRows='1' ss:DefaultRowHeight='15'>");

			for (i = 0; i < names.c(); i++) {
				// The heading row is written before the first input only, so a workbook with no
				// inputs has an empty table; the 25 extra cells carry the underline style further
				// along the row.
				if (i == 0) {
					sb.Tk("\n" + "   <Row ss:AutoFitHeight='0'>");
					sb.Tk("\n" + "    <Cell ss:StyleID='s82'><Data ss:Type='String'>Input Parameters</Data></Cell>");
					sb.Tk("\n" + "    <Cell ss:StyleID='s83'><Data ss:Type='String'>(Please enable data connections to retrieve data from the service.)</Data></Cell>");
					for (int j = 0; j < 25; j++) {
						sb.Tk("\n" + "    <Cell ss:StyleID='s83'/>");
					}
					sb.Tk("\n" + "   </Row>");
				}
				sb.Tk(GenXMLSSRow((string)names.i(i), (string)values.i(i)));
			}

			sb.Tk("\n" + "  </Table>");
			sb.Tk("\n" + "  <QueryTable xmlns='urn:schemas-microsoft-com:office:excel'>");
			sb.Tk("\n" + "   <RefreshOnFileOpen/>");
			sb.Tk("\n" + "   <Name>MelmeTro_Result_Range</Name>");
			sb.Tk("\n" + "   <AutoFormatFont/>");
			sb.Tk("\n" + "   <AutoFormatPattern/>");
			sb.Tk("\n" + "   <QuerySource>");
			sb.Tk("\n" + "    <QueryType>Web</QueryType>");
			sb.Tk("\n" + "    <EnableRedirections/>");
			sb.Tk("\n" + "    <RefreshedInXl9/>");
			sb.Tk("\n" + "    <URLString x:HRef='" + url + "'/>");
			sb.Tk("\n" + "    <WebPostString>" + postString + "</WebPostString>");
			sb.Tk("\n" + "    <HTMLTables>");
			sb.Tk("\n" + "     <Number>1</Number>");
			sb.Tk("\n" + "    </HTMLTables>");
			sb.Tk("\n" + "    <VersionLastEdit>3</VersionLastEdit>");
			sb.Tk("\n" + "    <VersionLastRefresh>3</VersionLastRefresh>");


			// One Parameter per row, named by the input name plus its 1-based position. Its
			// formula points at column 2 of row i+2, so i = 0 reads R2C2, the value cell written
			// by GenXMLSSRow.
			for (i = 0; i < names.c(); i++) {
				String name = (String)names.i(i);
				sb.Tk("\n" + "    <Parameter>");
				sb.Tk("\n" + "     <Name>" + name + (i + 1) + "</Name>");
				sb.Tk("\n" + "     <SQLType>Character</SQLType>");
				sb.Tk("\n" + "     <ParameterType>Formula</ParameterType>");
				sb.Tk("\n" + "     <Formula>" + GetShortName() + "!R" + (i + 2) + "C2</Formula>");
				sb.Tk("\n" + "     <NonDefaultName/>");
				sb.Tk("\n" + "     <RefreshOnChange/>");
				sb.Tk("\n" + "    </Parameter>");
			}

			sb.Tk("\n" + "   </QuerySource>");
			sb.Tk("\n" + "  </QueryTable>");
			sb.Tk("\n" + " </Worksheet>");
			sb.Tk("\n" + "</Workbook>");

			return sb.ToString();
		}



		/// <summary>
		/// Builds a form page from data-role markup placed between ydM.c(name) and ydM.v(). Inputs
		/// that pass the ytO.rX checks become fields from ydM.e, keyed "id" plus their list
		/// position. Fields flagged by k are shown first, and the rest go in a collapsed block.
		/// </summary>
		private String GetAsIPhone() {
			yfB sb = new yfB();

			String name = bkk;

			if (name == null) {
				name = GetShortName();
			}

			sb.Tk(ydM.c(name));

			sb.Tk("<div data-role=\"page\">\n  <div data-role=\"header\">\n");
			sb.Tk("    <h1>").Tk(name).Tk("</h1>\n");
			sb.Tk("  </div>\n");
			sb.Tk("  <p>").Tk(OpSummary).Tk("</p>\n");

			yfB headerString = new yfB();
			yfB itemsString = new yfB();


			int i = 0;
			for (i = 0; i < RsbAttrList.c(); i++) {

				yth attr = (yth)RsbAttrList.i(i);
				String s = "";
				ytS pa = ytO.rX(attr.M);

				if (pa != null && !pa.W && !pa.P) {
					s = ydM.e(attr.M, "id" + i, attr.o, attr.E, attr.D, attr.bfq);
					if (attr.k) {
						headerString.Tk(s);
					} else {
						itemsString.Tk(s);
					}
				}
			}

			// The form posts to the operation URL with "?@phone" appended.
			sb.Tk("  <form action=\"").Tk(ytO.u() + "?@phone").Tk("\" method=\"post\">\n");

			// Each section is written only when B() on its buffer is above zero, so with no
			// qualifying inputs only the submit button remains.
			if (headerString.B() > 0) {
				sb.Tk("    <h3>Required Parameters</h3>\n");
				sb.Tk(headerString);
			}

			if (itemsString.B() > 0) {
				sb.Tk("    <div data-role=\"collapsible\" data-collapsed=\"true\">\n      <h3>Optional Parameters</h3>\n");
				sb.Tk(itemsString);
				sb.Tk("</div>\n");
			}

			sb.Tk("    <div data-role=\"fieldcontain\">\n      <button type=\"submit\" data-theme=\"a\">Submit</button>\n    </div>\n  </form>\n");

			sb.Tk(ydM.v());

			return sb.ToString();
		}



		/// <summary>
		/// Loads metadata from the given text. It returns with no change when ytO.X(about) is true;
		/// otherwise it clears the input, output and query lists and runs a new yJA, which reports
		/// each tag through h(). Any exception during loading is caught and discarded, and whatever
		/// h() added before the exception stays in place.
		/// </summary>
		public void i(string about) {
			if (ytO.X(about)) return;

			RsbAttrList = new ynZ();
			RsbOutputList = new ynZ();
			RsbQueryList = new ynZ();

			try {
				OpLoader = new yJA(this, this);
				OpLoader.r(true);
				OpLoader.d(about);
			} catch (Exception) {
			}
		}

		/// <summary>
		/// Dispatches on context.C.c. "infocon" gives the text page, "wsdl" output from ynS,
		/// "googlegadgetinfo" gadget XML, "iqy" the spreadsheet workbook, "infoxml" the result of
		/// Q() and "phoneinfo" the form page; each stores its string in context.C.m through yPv.G.
		/// Any other value, null included, pushes info items to the context instead.
		/// </summary>
		public void v(yUx context) {
			String urlString;
			if (context.C.c != null && context.C.c.Equals("infocon")) {
				urlString = this.GetAsPhone();
				context.C.m = yPv.G(urlString);
			} else if (context.C.c != null && context.C.c.Equals("wsdl")) {
				String wsdl = new ynS().Q(this, context.m());
				context.C.m = yPv.G(wsdl);
			} else if (context.C.c != null && context.C.c.Equals("googlegadgetinfo")) {
				urlString = this.getGoogleGadgetXml();
				// Headers are set only when context.B("") returns non-null; the body is produced
				// either way.
				if (context.B("") != null) {
					context.B("").xZ("Content-Type", "application/xml");
				}
				context.C.m = yPv.G(urlString);
			} else if (context.C.c != null && context.C.c.Equals("iqy")) {
				String param = "@html";
				// Uses "@html-x" instead of "@html" when ytO.f accepts "ex_non_rss" for this
				// request; the choice ends up in the web query URL.
				if (ytO.f("ex_non_rss", context.C)) param = "@html-x";
				String results = GetAsXMLSS(context.m(), param);

				if (context.B("") != null) {
					context.B("").xZ("Content-Type", "application/vnd.ms-excel");
					context.B("").xZ("Content-Disposition", "attachment; filename=" + GetShortName() + ".xml");
				}
				context.C.m = yPv.G(results);

			} else if (context.C.c != null && context.C.c.Equals("infoxml")) {
				urlString = Q();
				context.C.m = yPv.G(urlString);
			} else if (context.C.c != null && context.C.c.Equals("phoneinfo")) {
				urlString = GetAsIPhone();
				context.C.m = yPv.G(urlString);
			} else {

				// The name falls back to GetShortName, and the description to a generated
				// sentence, when bkk or OpSummary is null or empty.
				String nameStr = "";
				String infoStr = "";

				if (bkk != null && !bkk.Equals("")) {
					nameStr = bkk;
				} else {
					nameStr = GetShortName();
				}
				if (OpSummary != null && !OpSummary.Equals("")) {
					infoStr = OpSummary;
				} else {
					infoStr = "Usage information for the operation " + GetShortName() + ".";
				}

				// bkr overrides any description with the three MissingInfoMessages joined by
				// spaces, which leaves a trailing space.
				if (bkr) {
					infoStr = "";
					int i;
					for (i = 0; i < MissingInfoMessages.Length; i++) {
						infoStr = infoStr + MissingInfoMessages[i] + " ";
					}
				}


				// Operation-level values go onto context.i() as rss and info fields; the items
				// below are built on context.z() under the info prefix.
				ygd rsb = context.i();
				rsb.xZ("rss:title", nameStr);
				rsb.xZ("rss:description", infoStr);
				rsb.xZ("info:methods", OpBody);
				rsb.xZ("info:keywords", AdditionalKeywords);
				rsb.xZ("info:url", this.OpLink);
				rsb.xZ("info:treatas", TreatAs);
				rsb.xZ("info:properties", AdditionalProperties);


				ygd info = context.z();
				info.IO("info", "http://www.melmetro.com/ns?RsbOps/v2/info");

				// The summary item is pushed only for OperationType a.
				if (OperationType == a) {
					info.xZ("info:type", "summary");
					info.xZ("info:name", nameStr);
					info.xZ("info:title", nameStr);
					info.xZ("info:description", infoStr);
					info.xZ("info:methods", OpBody);
					info.xZ("info:keywords", AdditionalKeywords);
					info.xZ("info:url", this.OpLink);
					info.xZ("info:treatas", TreatAs);
					info.xZ("info:properties", AdditionalProperties);
					context.rL(info);
				}


				// reqd records the names already pushed as data items, so the input loop below
				// does not push the same name a second time.
				ynZ reqd = new ynZ();
				if (RsbQueryList.c() != 0) {
					for (int i = 0; i < RsbQueryList.c(); i++) {
						// Each item starts with Tg on "info:*", is filled, and is pushed with one
						// rL call; items rejected by ytO.B are never pushed.
						info.Tg("info:*");

						yth attr = (yth)RsbQueryList.i(i);

						if (!ytO.B(attr.M, this.namespaceColumn)) {
							continue;
						}

						info.xZ("info:type", "data");
						info.xZ("info:name", attr.M);

						reqd.Add(attr.M);

						info.xZ("info:datatype", attr.Y);
						info.xZ("info:description", attr.D);
						info.xZ("info:required", attr.k ? "true" : "false");
						// bool ToString yields "True" or "False", while info:required above uses
						// lowercase.
						info.xZ("info:iskey", attr.N.ToString());
						info.xZ("info:isreadonly", attr.b.ToString());
						info.xZ("info:normalized", attr.I.ToString());
						info.xZ("info:isnullable", attr.W.ToString());
						info.xZ("info:properties", attr.F);
						info.xZ("info:columnsize", attr.Q);
						info.xZ("info:other", attr.x);
						info.xZ("info:alias", attr.i);
						info.xZ("info:scale", attr.n);
						info.xZ("info:references", attr.r);

						if (attr.bfq != null && attr.bfq.c() > 0) {
							info.Iq("info:value", attr.bfq);
						}

						if (attr.E != null) {
							info.xZ("info:default", attr.E);
						} else {
							info.xZ("info:default", null);
						}

						// Entries in P, which h() fills from metas in the "other" namespace, are
						// copied as fields with an "other:" prefix.
						yfQ en = attr.P.H();
						while (en.gb()) {
							String key = (string)en.gM();
							String value = (string)attr.P.n(key);
							info.xZ("other:" + key, value);
						}

						context.rL(info);
					}
				}

				// Inputs are pushed for OperationType a or p, and so also for M, which has the
				// same value as p. This happens even when query items exist.
				if (OperationType == a || OperationType == p) {
					for (int i = 0; i < RsbAttrList.c(); i++) {
						info.Tg("info:*");
						yth attr = (yth)RsbAttrList.i(i);

						if (!ytO.B(attr.M, this.namespaceColumn) || reqd.Contains(attr.M)) {
							continue;
						}

						info.xZ("info:type", "input");
						info.xZ("info:name", attr.M);
						info.xZ("info:datatype", attr.Y);
						info.xZ("info:description", attr.D);
						info.xZ("info:required", attr.k ? "true" : "false");
						info.xZ("info:group", (attr.w == null ? "" : attr.w));
						info.xZ("info:source", attr.t);
						info.xZ("info:style", attr.o);
						info.xZ("info:other", attr.x);
						info.xZ("info:alias", attr.i);

						if (attr.bfq != null && attr.bfq.c() > 0) {
							info.Iq("info:value", attr.bfq);
						}

						if (attr.E != null) {
							info.xZ("info:default", attr.E);
						} else {
							info.xZ("info:default", null);
						}

						yfQ en = attr.P.H();
						while (en.gb()) {
							String key = (string)en.gM();
							String value = (string)attr.P.n(key);
							info.xZ("other:" + key, value);
						}

						context.rL(info);
					}
				}

				// Namespaces and outputs are pushed only when there are no query items.
				if (RsbQueryList.c() == 0) {
					if (OperationType == a || OperationType == bkh) {
						for (int i = 0; i < RsbNSList.c(); i++) {
							info.Tg("info:*");
							String prefix = (String)RsbNSList.i(i);
							String ns = (String)RsbNSNameList.i(i);

							info.xZ("info:prefix", prefix);
							info.xZ("info:namespace", ns);
							info.xZ("info:type", "namespace");
							context.rL(info);
						}
					}

					if (OperationType == a || OperationType == k) {
						for (int i = 0; i < RsbOutputList.c(); i++) {
							int index = 0;
							info.Tg("info:*");
							yth attr = (yth)RsbOutputList.i(i);

							if (!ytO.B(attr.M, this.namespaceColumn)) {
								continue;
							}

							String aliasOfCols = "";
							String name = attr.M;
							// When the output name holds a colon, yfr.i and yfr.u take the prefix
							// and the name from either side of it. Without a colon, the first
							// declared prefix is used if there is one, so "lat" with prefixes
							// ["a"] is listed as "a:lat".
							if ((index = name.IndexOf(':')) != -1) {
								aliasOfCols = yfr.i(name, 0, index);
								name = yfr.u(name, index + 1);
							} else if (RsbNSList.c() > 0) {
								aliasOfCols = (String)RsbNSList.i(0);
							}

							info.xZ("info:type", "output");
							info.xZ("info:name", ((aliasOfCols.Length == 0) ? "" : aliasOfCols + ":") + name);
							info.xZ("info:datatype", attr.Y);
							info.xZ("info:description", attr.D);
							info.xZ("info:columnsize", attr.Q);
							info.xZ("info:other", attr.x);
							info.xZ("info:alias", attr.i);

							// The loop ends with index equal to the list count only when no prefix
							// matched, and that selects the anonymous namespace. Example: prefixes
							// ["a","b"] with "b" stop at index 1, while "c" runs on to 2 and takes
							// the fallback.
							if (!ytO.X(aliasOfCols)) {
								for (index = 0; index < RsbNSList.c(); index++) {
									if (aliasOfCols.Equals((String)RsbNSList.i(index))) {
										info.xZ("info:ns", (String)RsbNSNameList.i(index));
										break;
									}
								}
								if (index == RsbNSList.c()) {
									info.xZ("info:ns", "http://www.melmetro.com/ns?RsbOps/v2/anonymous/");
								}
							}

							yfQ en = attr.P.H();
							while (en.gb()) {
								String key = (string)en.gM();
								String value = (string)attr.P.n(key);
								info.xZ("other:" + key, value);
							}

							context.rL(info);
						}
					}
				}
			}
		}

		private String getGoogleGadgetXml() {
			String Height = "600";
			String Width = "800";
			String Author = "MelmeTro Gadget Generator";
			String Email = "info@melmetro.com";
			String Scroll = "true";
			String Thumbnail = "http://melmetro.com/favicon.ico";
			String Link = "http://www.melmetro.com";

			String retVal = "";

			String gadgetUrl = ytO.u();
			gadgetUrl += "?@igoogle";

			retVal += "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>";
			retVal += "\n\t<Module>";
			retVal = retVal + "\n\t\t<ModulePrefs title=\"" + bkk + "\"";
			retVal = retVal + "\n\t\t\t title_url=\"" + Link + "\"";
			retVal = retVal + "\n\t\t\t height=\"" + Height + "\"";
			retVal = retVal + "\n\t\t\t width=\"" + Width + "\"";
			retVal = retVal + "\n\t\t\t author=\"" + Author + "\"";
			retVal = retVal + "\n\t\t\t author_email=\"" + Email + "\"";
			retVal = retVal + "\n\t\t\t scrolling=\"" + Scroll + "\">";
			retVal = retVal + "\n\t\t\t<Icon>" + Thumbnail + "</Icon>";
			retVal += "\n\t\t</ModulePrefs>";

			int i;
			for (i = 0; i < this.RsbAttrList.c(); i++) {
				yth attr = (yth)RsbAttrList.i(i);

				String dataType = "string";
				String required = "false";
				String strChoices = "";

				if (attr.k == true)
					required = "true";

				// Inputs with a value list become enum prefs with one EnumValue each and a closing
				// tag; the others are self-closed. A null default is written as an empty
				// attribute, because string concatenation turns null into "".
				if (attr.bfq != null && attr.bfq.c() > 0) {
					int j;
					for (j = 0; j < attr.bfq.c(); j++) {
						strChoices = strChoices + "\n\t\t\t<EnumValue value=\"" + attr.bfq.i(j) + "\"/>";
					}
					dataType = "enum";
				}


				retVal = retVal + "\n\t\t<UserPref name=\"" + attr.M + "\" display_name=\"" + attr.D + "\"";
				retVal = retVal + " datatype=\"" + dataType + "\"";
				retVal = retVal + " default_value=\"" + attr.E + "\"";
				retVal = retVal + " required=\"" + required;

				if (strChoices.Length > 0) {
					retVal = retVal + "\">" + strChoices + "\n\t\t</UserPref>";
				} else {
					retVal += "\"/>";
				}
			}

			retVal = retVal + "\n\t\t<Content preferred_width=\"" + Width + "\" preferred_height=\"" + Height + "\" type=\"url\" href=\"" + gadgetUrl + "\"/>";

			retVal += "\n\t</Module>";

			return retVal;
		}


		public void RF(String name) {
		}

		public void RD(String name) {
		}

		/// <summary>
		/// Loader callback for each metadata tag. It reads the tag's attributes from OpLoader.cbq,
		/// so it works only after i() has set OpLoader. Attribute names are lowercased and matched
		/// mostly by prefix in a fixed order, and the first matching branch wins.
		/// </summary>
		public void h(string name, string tag, string version, bool isPublic) {
			yPB meta = this.OpLoader.cbq;

			// The "info" tag sets operation-level fields; names that match no branch are ignored.
			if (tag.Equals("info")) {
				for (int i = 0; i < meta.cay.c(); i++) {
					yPw av = (yPw)meta.cay.i(i);
					String n = av.Y().ToLower();
					String val = av.f();

					if (n.StartsWith("desc")) {
						OpSummary = val;
					} else if (n.StartsWith("url")) {
						OpLink = val;
					} else if (n.StartsWith("title")) {
						bkk = val;
					} else if (n.StartsWith("style")) {
						OpStyle = val;
					} else if (n.Equals("link")) {
						OpInfo = val;
					} else if (yfr.r(n, "strict")) {
						Backwards = val.ToLower().Equals("true");
					} else if (yfr.r(n, "treatas")) {
						TreatAs = val;
					} else if (yfr.r(n, "keywords")) {
						AdditionalKeywords = val;
					} else if (n.StartsWith("prop")) {
						AdditionalProperties = val;
					}
				}
			} else if (tag.Equals("input")) {
				// Each "input" tag adds one new item to RsbAttrList, even when its name repeats an
				// earlier one.
				yth attr = new yth();
				for (int i = 0; i < meta.cay.c(); i++) {
					yPw av = (yPw)meta.cay.i(i);
					String n = av.Y().ToLower();
					String val = av.f();
					String nsp = av.v().ToLower();

					// Attributes in the "other" namespace go into P under their lowercased name
					// and skip all the other tests.
					if (nsp.Equals("other")) {
						attr.P.G(n, val);
						continue;
					}
					if (n.StartsWith("desc")) {
						attr.D = val;
					} else if (n.StartsWith("nam")) {
						attr.M = val;
					} else if (n.StartsWith("req")) {
						attr.k = (val.ToLower().Equals("true"));
					} else if (n.StartsWith("def")) {
						attr.E = val;
					} else if (n.StartsWith("type") && nsp.Equals("xs")) {
						attr.Y = val;
					} else if (n.StartsWith("value")) {
						// ytO.W(val, ",") supplies the entries, and each one is then trimmed and
						// written back at its own index through t.
						attr.bfq = ytO.W(val, ",");
						for (int j = 0; j < attr.bfq.c(); j++) {
							String aVal = (String)attr.bfq.i(j);
							attr.bfq.t(aVal.Trim(), j);
						}
					} else if (n.StartsWith("style")) {
						attr.o = val;
					} else if (n.Equals("source") || n.Equals("src")) {
						attr.t = val;

						ytS pa = ytO.rX(attr.t);
						if (pa != null && !pa.W && !pa.P) {
							attr.t = pa.K;
						} else {
							attr.t = null;
						}
					} else if (n.Equals("group")) {
						attr.w = val;
					} else if (n.StartsWith("key")) {
						attr.N = (val.ToLower().Equals("true") ? true : false);
					} else if (n.StartsWith("prop")) {
						attr.F = val;
					} else if (n.StartsWith("other")) {
						attr.x = val;
					} else if (n.StartsWith("alias")) {
						attr.i = val;
					}
				}
				RsbAttrList.K(attr);
			} else if (tag.Equals("attr")) {
				yth attr = new yth();
				for (int i = 0; i < meta.cay.c(); i++) {
					yPw av = (yPw)meta.cay.i(i);
					String n = av.Y().ToLower();
					String nsp = av.v().ToLower();
					String val = av.f();

					if (nsp.Equals("other")) {
						attr.P.G(n, val);
						continue;
					}
					if (n.StartsWith("desc")) {
						attr.D = val;
					} else if (n.StartsWith("nam")) {
						attr.M = val;
					} else if (n.StartsWith("style")) {
						attr.o = val;
					} else if (n.StartsWith("req")) {
						attr.k = (val.ToLower().Equals("true"));
					} else if (n.StartsWith("type") && nsp.Equals("xs")) {
						attr.Y = val;
					} else if (n.StartsWith("value")) {
						attr.bfq = ytO.W(val, ",");
						for (int j = 0; j < attr.bfq.c(); j++) {
							String aVal = (String)attr.bfq.i(j);
							attr.bfq.t(aVal.Trim(), j);
						}
					} else if (n.StartsWith("key")) {
						attr.N = (val.ToLower().Equals("true") ? true : false);
					} else if (n.StartsWith("readonly")) {
						attr.b = (val.ToLower().Equals("true") ? true : false);
					} else if (n.StartsWith("normalized")) {
						attr.I = (val.ToLower().Equals("true") ? true : false);
					} else if (n.StartsWith("isnullable")) {
						attr.W = (val.ToLower().Equals("true") ? true : false);
					} else if (n.StartsWith("prop")) {
						attr.F = val;
					} else if (yfr.r(n, "columnsize")) {
						attr.Q = val;
					} else if (yfr.r(n, "decimaldigits") || yfr.r(n, "numericscale") || yfr.r(n, "scale")) {
						attr.n = val;
					} else if (n.StartsWith("other")) {
						attr.x = val;
					} else if (n.StartsWith("alias")) {
						attr.i = val;
					} else if (n.StartsWith("reference")) {
						attr.r = val;
					}
				}
				this.RsbQueryList.K(attr);
			} else if (tag.Equals("ns")) {
				// A pair is recorded only when a prefix was given. A name without a prefix is
				// dropped, while a prefix without a name adds a null namespace, so both lists keep
				// the same length.
				ytr schema = new ytr();
				for (int i = 0; i < meta.cay.c(); i++) {
					yPw av = (yPw)meta.cay.i(i);
					string n = av.Y().ToLower();
					String val = av.f();

					if (n.StartsWith("pref")) {
						schema.bga = val;
					} else if (n.StartsWith("name")) {
						schema.o = val;
					}
				}
				schema.W(schema.bga, schema.o);
				if (schema.bga != null) {
					RsbNSList.K(schema.bga);
					RsbNSNameList.K(schema.o);
				}
			} else if (tag.Equals("output")) {
				yth attr = new yth();
				for (int i = 0; i < meta.cay.c(); i++) {
					yPw av = (yPw)meta.cay.i(i);
					string n = av.Y().ToLower();
					String nsp = av.v().ToLower();
					String val = av.f();

					if (nsp.Equals("other")) {
						attr.P.G(n, val);
						continue;
					}

					if (n.StartsWith("desc")) {
						attr.D = val;
					} else if (n.Equals("name")) {
						attr.M = val;
					} else if (n.StartsWith("type") && nsp.Equals("xs")) {
						attr.Y = val;
					} else if (n.Equals("group")) {
						attr.w = val;
					} else if (yfr.r(n, "columnsize")) {
						attr.Q = val;
					} else if (n.StartsWith("other")) {
						attr.x = val;
					} else if (n.StartsWith("alias")) {
						attr.i = val;
					}
				}
				RsbOutputList.K(attr);
			}
		}

		public void RS(string value) {
		}

		public void Vw(int position, string message) {
		}

		public void VN(string name, string[] values) {
		}

		public void RM(string value) {
		}

		public void Rb(string value) {
		}

		public void Rk(string value) {
		}

		public void VU(string name, string value) {
		}

		public void F(string name, string tag, string version, bool isPublic) {
		}

		public void VJ(string name, string value) {
		}




		/// <summary>
		/// Writes one block per item: the padded name and description, then an allowed-values line
		/// and a default line when they are present. Example: "color" with values ["red","blue"]
		/// and no default gives two lines, and the second ends in "Allowed Values : red, blue".
		/// </summary>
		private String GetAsPhone(yth attr) {
			String sb = "";

			sb += " " + Format(attr.M) + attr.D + "\n";
			if (attr.bfq != null && attr.bfq.c() > 0) {
				sb = sb + " " + Format("") + " Allowed Values : ";
				for (int j = 0; j < attr.bfq.c(); j++) {
					if (j != 0) {
						sb += ", ";
					}
					sb += (string)attr.bfq.i(j);
				}
				sb += "\n";
			}

			if (attr.E != null) {
				sb += " " + Format("") + " Default : " + attr.E + "\n";
			}


			return sb;
		}



		/// <summary>
		/// Left-aligns s in a 20-character field and appends " : ". Longer text is not cut, so
		/// "Name" gets 16 trailing spaces, while a 25-character name pushes its column to the
		/// right.
		/// </summary>
		private String Format(String s) {
			String format = "{0,-20}";
			String f = String.Format(format, s) + " : ";
			return f;
		}

		/// <summary>
		/// Returns the prefix last set by u(), or "" before u() has run.
		/// </summary>
		public String A() {
			String s = DefaultPrefix;
			return s;
		}

		public String n() {
			String s = OpSummary;
			return s;
		}

		public ynZ K() {
			ynZ list = RsbAttrList;
			return list;
		}

		public ynZ B() {
			ynZ list = RsbOutputList;
			return list;
		}

		/// <summary>
		/// Builds the value item for a data-table call. It reads posted data, path info and the
		/// query, checks each query item, adds the input values through pathInfoPopulateQuery, and
		/// then fills the operation fields on context.i().
		/// </summary>
		public ygd W(ygd query, yUx context) {
			ygd info = context.i();
			ygd po = context.A("_postdata");
			po.t(true);

			ygd pathItem = new ygd("pathinfo_item");

			// When ytO.G accepts the "odata:path" value into pathItem, ytO.t is called with
			// "FormatAsEntry" on the context.
			if (ytO.G(info.xp("odata:path", false), pathItem)) {
				ytO.t("FormatAsEntry", context.C);
			}

			bool postFlag = false;

			// Posted data is looked up under odata, then atom, then json; postFlag is true only
			// when it was found under json.
			String postData = info.xp("odata:postdata", false);
			if (postData == null) {
				postData = info.xp("atom:postdata", false);
			}
			if (postData == null) {
				postData = info.xp("json:postdata", false);
				postFlag = (postData == null) ? false : true;
			}

			if (postData != null) {
				ytO.D(context, po, postData, postFlag);
				ytO.t("FormatAsEntry", context.C);
			}

			ygd fillin = new ygd("info_item");

			ynZ reqd = new ynZ();
			for (int i = 0; i < this.RsbQueryList.c(); i++) {
				yth attr = (yth)RsbQueryList.i(i);

				// Spaces are removed before ytO.rX, and a null result throws.
				ytS pa = ytO.rX(attr.M.Replace(" ", ""));
				if (pa == null) {
					throw new ygA("rsb:info_check", "Info could not be processed. An invalid attribute name '" + attr.M + "' was used.");
				}

				// Items flagged by N are collected so that a single key can later take the path's
				// default value.
				if (attr.N) {
					reqd.Add(pa.K);
				}
				// Value order: the posted value under pa.K, then under pa.c, then the path value
				// for N items, then the query under pa.K and then pa.c.
				if (!pa.W && !pa.P) {
					String val = po.xp(pa.K, false);
					if (val == null) {
						val = po.xp(pa.c, false);
					}
					if (val == null && attr.N) {
						val = pathItem.Y(pa.K);
					}

					// More than one query value for the name throws, even when posted data already
					// supplied a value.
					int cnt = query.xb(pa.K, true);
					if (cnt > 1) {
						throw new ygA("rsb:info_check", "The data table " + GetShortName() + " expects a single value for the attribute '" + attr.M + "'. More than one value was provided.");
					}
					if (val == null) val = query.Y(pa.K);
					if (val == null) val = query.Y(pa.c);

					if (val != null) {
						// xs collects the entries up to and including the match. Reaching the end
						// means no match, and xs then lists every allowed value. Example: values
						// ["a","b"] with "c" end at j = 2 and report "a, b".
						if (attr.bfq != null && attr.bfq.c() > 0) {
							int j;
							String xs = "";
							for (j = 0; j < attr.bfq.c(); j++) {
								if (j != 0) {
									xs = xs + ", ";
								}
								xs = xs + (String)attr.bfq.i(j);
								if (val.Equals((String)attr.bfq.i(j))) {
									break;
								}
							}

							if (j == attr.bfq.c()) {
								throw new ygA("rsb:info_check", "The data table " + GetShortName() + " expects one of the following as a value for the attribute '" + attr.M + "'. The eligible values are: " + xs);
							}
						}
					}

					// The value is stored under pa.K even when it is null.
					fillin.Iq(pa.K, val);
				} else {
					// Names with W set take all query values under pa.c as a list, and each value
					// is checked against the allowed values; names with only P set are rejected.
					if (pa.W) {
						ynZ list = query.xk(pa.c, true);
						if (list != null) {
							for (int z = 0; z < list.c(); z++) {
								String val = (String)list.B(z);
								if (attr.bfq != null && attr.bfq.c() > 0) {
									int j;
									String xs = "";
									for (j = 0; j < attr.bfq.c(); j++) {
										if (j != 0) {
											xs = xs + ", ";
										}
										xs = xs + (String)attr.bfq.i(j);
										if (val.Equals((String)attr.bfq.i(j))) {
											break;
										}
									}

									if (j == attr.bfq.c()) {
										throw new ygA("rsb:info_check", "The operation " + GetShortName() + " expects one of the following as a value for the attribute '" + attr.M + "'. The eligible values are: " + xs);
									}
								}
							}
						}

						fillin.Iq(pa.c, list);
					} else {
						throw new ygA("rsb:info_check", "Info could not be processed. An invalid attribute name '" + attr.M + "' was used.");
					}
				}
			}

			// Only when exactly one N item exists and it still has no value does the path's
			// "_defaultVALUE" fill it.
			if (reqd.c() == 1 && fillin.Y((String)reqd.i(0)) == null) {
				fillin.Iq((String)reqd.i(0), pathItem.xp("_defaultVALUE", false));
			}

			// Passing null as the substitution means inputs here can be filled only from the
			// query, a "_global" source or a default.
			pathInfoPopulateQuery(fillin, query, null);

			info.Iq("_opname", GetShortName());
			if (this.bkk.Length > 0) {
				info.xZ("rss:title", this.bkk);
			} else {
				info.xZ("rss:title", GetShortName());
			}
			info.xZ("rss:description", this.OpSummary);

			// rss:link is set only when absent: OpInfo when non-empty, otherwise the operation URL
			// with "?@html" appended.
			if (info.m("rss:link") == 0) {
				if (this.OpInfo.Length > 0) {
					info.xZ("rss:link", this.OpInfo);
				} else {
					String url = ytO.u() + "?@html";
					if (url.Length > 0) {
						info.xZ("rss:link", url);
					}
				}
			}

			ygd thing = fillin;
			return thing;
		}

		/// <summary>
		/// Fills thing with a value for each input in RsbAttrList and throws on bad input. For
		/// plain names the order is: exactly one query value, then the source resolved through the
		/// substitution text or, for sources ending in "_global", through yOx, then the default. A
		/// required item with none of these throws. Example: with no query value, a source
		/// "rate_global" that resolves to null and a default "10", the stored value is "10".
		/// </summary>
		private void pathInfoPopulateQuery(ygd thing, ygd query, string substitution) {
			for (int i = 0; i < this.RsbAttrList.c(); i++) {
				yth attr = (yth)RsbAttrList.i(i);

				ytS pa = ytO.rX(attr.M.Replace(" ", ""));
				if (pa == null) {
					throw yOK.c("rsb:info_check", "The inputs could not be processed. An invalid attribute name '{0}' was used.", new object[] { attr.M });
				}

				if (!pa.W && !pa.P) {
					int cnt = query.xb(pa.c, true);
					bool applied = false;
					if (cnt <= 0) {
						applied = false;
					} else if (cnt == 1) {
						applied = true;
						String val = query.Y(pa.c);

						if (attr.bfq != null && attr.bfq.c() > 0) {
							int j;
							String xs = "";
							for (j = 0; j < attr.bfq.c(); j++) {
								if (j != 0) {
									xs = xs + ", ";
								}
								xs = xs + (String)attr.bfq.i(j);
								if (val.Equals((String)attr.bfq.i(j))) {
									break;
								}
							}

							if (j == attr.bfq.c()) {
								throw yOK.c("rsb:info_check", "The operation {0} expects one of the following as a value for the attribute {1}'. The eligible values are: {2}.", new object[] { GetShortName(), attr.M, xs });
							}
						}

						thing.Iq(pa.c, query.Y(pa.c));
					} else if (cnt > 1) {
						// Two or more values throw, so they never reach the fallback steps.
						throw yOK.c("rsb:info_check", "The operation {0} expects a single value for the attribute {1}. More than one value was provided.", new object[] { GetShortName(), attr.M });
					}

					if (!applied && !ytO.X(attr.t)) {
						String val = null;
						// The substitution lookup runs only when u() passed one; W() passes null.
						if (val == null && substitution != null) {
							yOr simpleSub = new yOr(substitution);
							val = simpleSub.X(attr.t);
						}
						if (val == null && attr.t.EndsWith("_global")) {
							yOx glob = new yOx();
							val = glob.K(attr.t);
						}

						if (val != null) {
							thing.Iq(pa.c, val);
							applied = true;
						}
					}

					if (!applied && attr.E != null) {
						thing.Iq(pa.c, attr.E);
						applied = true;
					}

					if (attr.k && !applied) {
						throw yOK.c("rsb:info_check", "The attribute {0} is required by {1}.", new object[] { attr.M, GetShortName() });
					}
				} else {
					// Names with W set take the whole list under pa.c, and a required one needs at
					// least one value.
					if (pa.W) {
						ynZ list = query.xk(pa.c, true);

						if (attr.k && (list == null || list.c() == 0)) {
							throw yOK.c("rsb:info_check", "The attribute {0} is required by {1}.", new object[] { attr.M, GetShortName() });
						}

						if (list != null) {
							for (int z = 0; z < list.c(); z++) {
								String val = (String)list.B(z);

								if (attr.bfq != null && attr.bfq.c() > 0) {
									int j;
									String xs = "";
									for (j = 0; j < attr.bfq.c(); j++) {
										if (j != 0) {
											xs = xs + ", ";
										}
										xs = xs + (String)attr.bfq.i(j);
										if (val.Equals((String)attr.bfq.i(j))) {
											break;
										}
									}

									if (j == attr.bfq.c()) {
										throw yOK.c("rsb:info_check", "The operation {0} expects one of the following as a value for the attribute {1}. The eligible values are: {2}.", new object[] { GetShortName(), attr.M, xs });
									}
								}


							}
						}

						thing.Iq(pa.c, list);
					} else {
						// Other names act as patterns: xa returns every matching query name, and
						// each is stored with its own list. A required pattern needs at least one
						// match.
						ynZ matches = query.xa(attr.M, true);
						if (attr.k && matches.c() == 0) {
							throw yOK.c("rsb:info_check", "At least one attribute matching {0} is required to call the operation {1}.", new object[] { attr.M, GetShortName() });
						}

						for (int i2 = 0; i2 < matches.c(); i2++) {
							String key = (String)matches.i(i2);
							ynZ list = query.xk(key, true);

							if (list != null) {
								for (int z = 0; z < list.c(); z++) {
									String val = (String)list.B(z);
									if (attr.bfq != null && attr.bfq.c() > 0) {
										int j;
										String xs = "";
										for (j = 0; j < attr.bfq.c(); j++) {
											// This message joins the allowed values with line
											// breaks rather than commas.
											xs = xs + (String)attr.bfq.i(j) + "\n";
											if (val.Equals((String)attr.bfq.i(j))) {
												break;
											}
										}

										if (j == attr.bfq.c()) {
											throw yOK.c("rsb:info_check", "The operation {0} expects one of the following as a value for the attribute {1}. The eligible values are: {2}.", new object[] { GetShortName(), attr.M, xs });
										}
									}
								}
							}

							thing.Iq(key, list);
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds the value item for an operation call using the request's substitution text. It
		/// then sets the same operation fields as W(), adds rss:treatas when absent, and registers
		/// the namespaces on context.z().
		/// </summary>
		public ygd u(ygd query, yUx context) {
			ygd te = context.z();
			ygd info = context.i();
			string substitution = context.C.b;

			ygd thing = new ygd("info_item");

			pathInfoPopulateQuery(thing, query, substitution);

			info.Iq("_opname", GetShortName());
			if (this.bkk.Length > 0) {
				info.xZ("rss:title", this.bkk);
			} else {
				info.xZ("rss:title", GetShortName());
			}
			info.xZ("rss:description", this.OpSummary);

			if (info.m("rss:link") == 0) {
				if (this.OpInfo.Length > 0) {
					info.xZ("rss:link", this.OpInfo);
				} else {
					String url = ytO.u() + "?@html";
					if (url.Length > 0) {
						info.xZ("rss:link", url);
					}
				}
			}

			if (info.m("rss:treatas") == 0 && TreatAs != null) {
				info.xZ("rss:treatas", TreatAs);
			}

			// Runs from last to first, so the pass at index 0 comes last and the first declared
			// prefix is the one given to te.c and stored in DefaultPrefix.
			for (int i = RsbNSList.c() - 1; i >= 0; i--) {
				String pref = (String)RsbNSList.i(i);
				String ns2 = (String)RsbNSNameList.i(i);

				te.IO(pref, ns2);
				if (i == 0) {
					te.c(pref);
					DefaultPrefix = pref;
				}
			}

			return thing;

		}

		/// <summary>
		/// Writes the metadata into schema as parallel lists, with each item at the same index in
		/// every list, so item i can be read across all of them. Without query items it writes
		/// prefixes, inputs and outputs; with query items it writes only the attr lists.
		/// </summary>
		public void B(ygd schema) {
			schema.Iq("info:operation", OpType);
			schema.Iq("info:operation@title", bkk);
			schema.Iq("info:operation@description", OpSummary);
			schema.Iq("info:operation@methods", OpBody);

			if (RsbQueryList.c() == 0) {
				ynZ prefixes = new ynZ();
				ynZ prefixNamespaces = new ynZ();

				for (int i = 0; i < RsbNSList.c(); i++) {
					String prefix = (String)RsbNSList.i(i);
					String ns = (String)RsbNSNameList.i(i);

					prefixes.Add(prefix);
					prefixNamespaces.Add(ns);
				}

				schema.Iq("info:prefix", prefixes);
				schema.Iq("info:prefix@ns", prefixNamespaces);

				ynZ names = new ynZ();
				ynZ descriptions = new ynZ();
				ynZ defaults = new ynZ();
				ynZ sources = new ynZ();
				ynZ styles = new ynZ();
				ynZ groups = new ynZ();
				ynZ dataTypes = new ynZ();
				ynZ others = new ynZ();
				ynZ aliases = new ynZ();
				ynZ keys = new ynZ();
				ynZ valueLists = new ynZ();
				ynZ required = new ynZ();
				ynZ nullDefaults = new ynZ();

				for (int i = 0; i < RsbAttrList.c(); i++) {
					yth attr = (yth)RsbAttrList.i(i);
					names.Add(attr.M);
					descriptions.Add(attr.D);
					// A null default becomes "" with nulldefault set to "true", so an absent
					// default and an empty one stay distinguishable.
					if (attr.E == null) {
						defaults.Add("");
						nullDefaults.Add("true");
					} else {
						defaults.Add(attr.E);
						nullDefaults.Add("false");
					}
					sources.Add(attr.t);
					styles.Add(attr.o);
					groups.Add(attr.w);
					dataTypes.Add(attr.Y);
					others.Add(attr.x);
					aliases.Add(attr.i);
					keys.Add(attr.N ? "true" : "false");
					String tempW = "";
					if (attr.bfq != null && attr.bfq.c() > 0) {
						for (int j = 0; j < attr.bfq.c(); j++) {
							if (j != 0) {
								tempW += ",";
							}
							tempW += (string)attr.bfq.i(j);
						}
					}
					valueLists.Add(tempW);
					// Concatenating a bool gives "True" or "False", while key uses lowercase.
					required.Add(string.Empty + attr.k);
				}

				schema.Iq("info:input@name", names);
				schema.Iq("info:input@description", descriptions);
				schema.Iq("info:input@default", defaults);
				schema.Iq("info:input@nulldefault", nullDefaults);
				schema.Iq("info:input@source", sources);
				schema.Iq("info:input@style", styles);
				schema.Iq("info:input@group", groups);
				schema.Iq("info:input@ds:type", dataTypes);
				schema.Iq("info:input@other", others);
				schema.Iq("info:input@alias", aliases);
				schema.Iq("info:input@key", keys);
				schema.Iq("info:input@required", required);

				names = new ynZ();
				dataTypes = new ynZ();
				descriptions = new ynZ();
				others = new ynZ();
				aliases = new ynZ();

				for (int i = 0; i < RsbOutputList.c(); i++) {
					yth attr = (yth)RsbOutputList.i(i);
					names.Add(attr.M);
					descriptions.Add(attr.D);
					dataTypes.Add(attr.Y);
					others.Add(attr.x);
					aliases.Add(attr.i);
				}

				schema.Iq("info:output", names);
				schema.Iq("info:output@description", descriptions);
				schema.Iq("info:output@datatype", dataTypes);
				schema.Iq("info:output@other", others);
				schema.Iq("info:output@alias", aliases);

			} else {

				ynZ names = new ynZ();
				ynZ descriptions = new ynZ();
				ynZ styles = new ynZ();
				ynZ dataTypes = new ynZ();
				ynZ others = new ynZ();
				ynZ aliases = new ynZ();
				ynZ keys = new ynZ();
				ynZ valueLists = new ynZ();
				ynZ readOnly = new ynZ();

				for (int i = 0; i < RsbQueryList.c(); i++) {
					yth attr = (yth)RsbQueryList.i(i);
					names.Add(attr.M);
					descriptions.Add(attr.D);
					styles.Add(attr.o);
					dataTypes.Add(attr.Y);
					others.Add(attr.x);
					aliases.Add(attr.i);
					keys.Add(attr.N ? "true" : "false");
					readOnly.Add(attr.b ? "true" : "false");

					String tempW = "";
					if (attr.bfq != null && attr.bfq.c() > 0) {
						for (int j = 0; j < attr.bfq.c(); j++) {
							if (j != 0) {
								tempW += ",";
							}
							tempW += (string)attr.bfq.i(j);
						}
					}
					valueLists.Add(tempW);
				}

				schema.Iq("info:attr@name", names);
				schema.Iq("info:attr@description", descriptions);
				schema.Iq("info:attr@style", styles);
				schema.Iq("info:attr@xs:type", dataTypes);
				schema.Iq("info:attr@other", others);
				schema.Iq("info:attr@alias", aliases);
				schema.Iq("info:attr@key", keys);
				schema.Iq("info:attr@readonly", readOnly);
			}
		}

		/// <summary>
		/// Returns the metadata as XML text, split the same way as B(): namespaces, inputs and
		/// outputs when there are no query items, otherwise one attr element per query item.
		/// Optional attributes are written only when ytO.X returns false for them, and only some
		/// values are passed through ytO.Q.
		/// </summary>
		public String Q() {
			String retVal = "";

			retVal = "<info xmlns:rsb=\"http://www.melmetro.com/ns?RsbOps/v2/\" ";
			retVal += "xmlns:xs=\"http://www.w3.org/2001/XMLSchema-instance\" ";
			retVal = retVal + "title=\"" + bkk + "\"";
			retVal = retVal + " methods=\"" + this.OpBody + "\"";
			retVal = retVal + " description=\"" + this.n() + "\">\n";

			int i;
			if (RsbQueryList.c() == 0) {
				for (i = 0; i < RsbNSList.c(); i++) {
					String one = (String)RsbNSList.i(i);
					String two = (String)RsbNSNameList.i(i);
					retVal += "<ns prefix=\"" + one + "\" name=\"" + two + "\"/>\n";
				}
				for (i = 0; i < RsbAttrList.c(); i++) {
					yth attr = (yth)RsbAttrList.i(i);

					retVal = retVal + "<input name=\"" + attr.M + "\" ";
					retVal = retVal + "description=\"" + ytO.Q(attr.D) + "\" ";

					if (!ytO.X(attr.E)) {
						retVal = retVal + "default=\"" + ytO.Q(attr.E) + "\" ";
					}
					if (!ytO.X(attr.t)) {
						retVal = retVal + "source=\"" + attr.t + "\" ";
					}
					if (!ytO.X(attr.o)) {
						retVal = retVal + "style=\"" + attr.o + "\" ";
					}
					if (!ytO.X(attr.w)) {
						retVal = retVal + "group=\"" + attr.w + "\" ";
					}
					if (!ytO.X(attr.Y)) {
						retVal = retVal + "xs:type=\"" + attr.Y + "\" ";
					}
					if (!ytO.X(attr.x)) {
						retVal = retVal + "other=\"" + attr.x + "\" ";
					}
					if (!ytO.X(attr.i)) {
						retVal = retVal + "alias=\"" + attr.i + "\" ";
					}
					if (attr.N) {
						retVal += "key=\"true\" ";
					}
					if (attr.bfq != null && attr.bfq.c() > 0) {
						retVal += "values=\"";
						for (int j = 0; j < attr.bfq.c(); j++) {
							if (j != 0) {
								retVal += ",";
							}
							retVal += (string)attr.bfq.i(j);
						}
						retVal += "\" ";
					}
					// required is written for every input, as "True" or "False" from bool
					// formatting.
					retVal += "required=\"" + attr.k + "\" ";
					retVal += "/>\n";
				}

				for (i = 0; i < RsbOutputList.c(); i++) {
					yth attr = (yth)RsbOutputList.i(i);

					retVal = retVal + "<output name=\"" + attr.M + "\" ";
					if (!ytO.X(attr.Y)) {
						retVal = retVal + "xs:type=\"" + attr.Y + "\" ";
					}
					if (!ytO.X(attr.x)) {
						retVal = retVal + "other=\"" + attr.x + "\" ";
					}
					if (!ytO.X(attr.i)) {
						retVal = retVal + "alias=\"" + attr.i + "\" ";
					}
					retVal = retVal + "description=\"" + attr.D + "\"/>\n";
				}
			} else {
				for (i = 0; i < RsbQueryList.c(); i++) {
					yth attr = (yth)RsbQueryList.i(i);

					retVal = retVal + "<attr name=\"" + ytO.Q(attr.M) + "\" ";
					retVal = retVal + "description=\"" + ytO.Q(attr.D) + "\" ";

					if (!ytO.X(attr.o)) {
						retVal = retVal + "style=\"" + attr.o + "\" ";
					}
					if (!ytO.X(attr.Y)) {
						retVal = retVal + "xs:type=\"" + attr.Y + "\" ";
					}
					if (!ytO.X(attr.Q)) {
						retVal = retVal + "columnsize=\"" + attr.Q + "\" ";
					}
					if (!ytO.X(attr.x)) {
						retVal = retVal + "other=\"" + attr.x + "\" ";
					}
					if (!ytO.X(attr.i)) {
						retVal = retVal + "alias=\"" + attr.i + "\" ";
					}
					if (attr.N) {
						retVal += "key=\"true\" ";
					}
					if (attr.bfq != null && attr.bfq.c() > 0) {
						retVal += "values=\"";
						for (int j = 0; j < attr.bfq.c(); j++) {
							if (j != 0) {
								retVal += ",";
							}
							retVal += ytO.Q((string)attr.bfq.i(j));
						}
						retVal += "\" ";
					}
					retVal += "/>\n";
				}
			}
			retVal += "</info>";
			return retVal;
		}

		/// <summary>
		/// Replaces OpBody only with a non-empty value; null or "" keeps the current one.
		/// </summary>
		public void s(String methods) {
			if (!(methods == null || methods.Equals(""))) {
				OpBody = methods;
			}
		}

		/// <summary>
		/// Values that v() compares with OperationType.
		/// </summary>
		public static int a = 0;
		public static int p = 1;
		/// <summary>
		/// M shares the value 1 with p, so it selects the same groups in v().
		/// </summary>
		public static int M = 1;
		public static int bkh = 3;
		public static int k = 2;
		/// <summary>
		/// Joined with spaces and used as the description when bkr is set.
		/// </summary>
		private static String[] MissingInfoMessages = new String[] { "This service does not define any meta-information (see the keyword rsb:info in RSBScript guide).", "Please encourage the administrator of this service to describe the API of this service.", "Simple meta-information not only clarifies the usage but also facilitates calling the service using software tools." };
	}
}
