/*
 * Runs three operations against Google Spreadsheets feeds and writes their results as output
 * records on the SaO passed to oC. GSB builds a cells-feed URL from a cells feed, an id or names,
 * and can add a range or row-limit query. It then streams the response: body chunks reach S, S
 * passes them to the parser, and the parser calls dG for each entry, which stores the cell text in
 * cells. After the request, GSB walks the row and column rectangle and writes one record per row.
 * GSR and GSW load a whole feed into a GGy document and write one record per entry element. Each
 * uQ returns an rsb:info XML description of the inputs and outputs.
 */
using System;
using rsbagliv;
using System.Collections.Generic;

namespace dlo150T {
	class GSB : GFN, yU , NV , pZ {
		/// <summary>
		/// Cell text keyed as "R&lt;row&gt;C&lt;col&gt;", for example "R2C3"; dG fills it and oC
		/// reads it back.
		/// </summary>
		protected internal SJC cells = new SJC();
		protected internal bool showFormula = false; // show formula?
		/// <summary>
		/// When true, dG widens lastRow and lastCol to cover every cell it receives, so the bounds
		/// come from the data instead of the request.
		/// </summary>
		protected internal bool growBounds = false;
		/// <summary>
		/// Starts at -1, so the output loops in oC run zero times until a range, maxrow or received
		/// cells set real bounds.
		/// </summary>
		protected internal int lastRow = -1;
		protected internal int lastCol = -1;
		public static string M = "sheetrange";
		//***********************************
		// operation handlers
		//***********************************
		public void oC(SaO b) {
			if (SKh.m()) {
				SKh.Fs(b, null);
			}
			this.C = b;
			string action = l(b,GFN.O);
			string range = b.ph("range");
			string minRow = b.ph("minrow");
			string maxRow = b.ph("maxrow");
			int firstRow = 1;
			int firstCol = 1;
			bool useRowLimits = false;
			// The second argument is the fallback, so showformula is off unless it is given.
			this.showFormula = SKh.P(b.ph("showformula"),false);
			// Row limits take precedence: if minrow or maxrow is present, range is ignored here
			// and also when the URL is built. With only minrow=3, firstRow is 3, lastRow stays -1
			// and is raised later from the received cells.
			if(SKh.KO(maxRow) == false || SKh.KO(minRow) == false) {
				useRowLimits = true;
				firstRow = SKh.N(minRow,1);
				this.lastRow = SKh.N(maxRow,-1);
			} else if(SKh.KO(range)) {
				// With no range and no row limits, all cells are requested, firstRow and firstCol
				// stay 1, and the upper bounds are found from the data.
				growBounds = true;		
			} else { // create the range
				if(range.IndexOf(':') > -1) {
					// Only the first two parts are used, so "A1:B2:C3" is read as A1:B2. Both ends
					// are validated before conversion.
					string[] parts = range.Split(':');
					char[] startCell = parts[0].ToUpper().ToCharArray();
					char[] endCell = parts[1].ToUpper().ToCharArray();
					this.CheckCell(startCell);
					this.CheckCell(endCell);
					firstRow = this.v(startCell);
					firstCol = this.f(startCell);
					this.lastRow = this.v(endCell);
					this.lastCol = this.f(endCell);
				} else {
					this.CheckCell(range.ToCharArray());
					firstRow = this.v(range.ToCharArray());
					firstCol = this.f(range.ToCharArray());
					// A single cell such as "B2" collapses the rectangle to that one cell.
					this.lastRow = firstRow;
					this.lastCol = firstCol;
				}
			}
			string url = "";
			string id = b.ph("id");
			string name = b.ph("name");
			string sheetName = b.ph("sheetname");
			string cellsFeed = b.ph("cellsfeed");
			string feedLink = b.ph("feedlink");

			if(SKh.KO(cellsFeed)) {
				// Derives the cells feed from a worksheet id by replacing "/worksheets/" with
				// "/cells/" and appending "/private/full".
				if(SKh.KO(id) ==false) url = id.Replace("/worksheets/","/cells/")+"/private/full"; 
				else {
					if(SKh.KO(sheetName) == false && (SKh.KO(name) == false || SKh.KO(feedLink) == false)) {
						// Without an id, sheetname plus either name or feedlink is needed, and K
						// performs the lookup. An empty result counts as not found.
						url = this.K(b,action);
						if(SKh.KO(url)) {
							throw GFM.e("GetRangeException","The specified spreadsheet or worksheet cannot be found.");
						}
					} else {
						throw GFM.e("GetRangeException","You must specify (a) Id, (b) sheetname and name,  or (c) sheetname and feedlink.");
					}
				}
			} else {
				url = cellsFeed;
			}
			if(useRowLimits) { // minrow, maxrow
				// A maxrow larger than D is replaced by D, and lastRow follows it, so the request
				// never asks past that value. Both values are parsed with fallback 0.
				if(SKh.N(maxRow,0) > SKh.N(this.D,0)) {
					maxRow = this.D;
					this.lastRow = SKh.N(maxRow,-1);
				}
				// The query holds only the limits that were supplied.
				if(SKh.KO(minRow) == false && SKh.KO(maxRow) == false) {
					url = url + "?min-row="+minRow+"&max-row="+maxRow;
				} else if(SKh.KO(minRow) == false) {
					url = url + "?min-row="+minRow;				
				} else {
					url = url + "?max-row="+maxRow;
				}
				// lastCol is still -1 at this point, so the columns, and the rows when maxrow is
				// absent, must grow from the received cells.
				this.growBounds =true;
			} else if(SKh.KO(range) == false) {
				// The range is passed through SKh.Kg before it is appended to the query.
				url = url + "?range="+SKh.Kg(range);			
			}
			// The parser has to be ready before the request, because S feeds it while i is still
			// running. It reports each "/feed/entry/" back to this object, which ends up in dG.
			this.parser = new GGC(b);
			this.parser.H(this);
			this.parser.a(null,"/feed/entry/",true);
			this.parser.e(true);
			this.bodyBuffer = new SKB();
			string response = null;
			try {
				// Passing this as the last argument is how the response body chunks reach S.
				response = this.i(SNM.k,null,action,url,"3.0",this);
			} catch(Sah ex) {
				if(SKh.KO(response) == false) throw new SKO(response);
				else throw new SKO(ex);
			}

			// Errors raised while parsing inside S are stored, not thrown there. They are rethrown
			// here, once the request has returned.
			if(this.readError != null) throw this.readError;
			
			// Parsing is finished before the cells are read, so the last entries are already in
			// cells.
			this.parser.O(); // finish

			// Every row in the rectangle is written, including rows with no cells. For B2:C3, rows
			// 2 and 3 each get outputs named x(1) and x(2), and missing cells become "".
			for(int row = firstRow; row <= this.lastRow; row++) {
				for(int col = firstCol; col <= this.lastCol; col++) {
					string key = "R"+row+"C"+col;
					object value = this.cells.i(key);
					b.EA(x(col-1),value == null ? "" : value+"");
				}
				b.EC("row: "+row,null);
			}

		}
		public void dG(SaO b) {
			Sxh entry = b.dM();
			string row = entry.GetAttr("gs:cell@row");
			string col = entry.GetAttr("gs:cell@col");
			// Example: with bounds at -1, a cell at row 4, col 2 raises lastRow to 4 and lastCol
			// to 2.
			if(this.growBounds) {
				int rowNum = SKh.KC(row);
				int colNum = SKh.KC(col);
				this.lastRow = (rowNum > this.lastRow) ? rowNum : this.lastRow;
				this.lastCol = (colNum > this.lastCol) ? colNum : this.lastCol;
			}
			string key = "R"+row+"C"+col;
			string value = "";
			// If showFormula is set and inputValue is present, the input value is used. If
			// showFormula is off, the displayed cell text is used. If showFormula is set but
			// inputValue is empty, the value stays "".
			if(SKh.KO(entry.GetAttr("gs:cell@inputValue")) == false && this.showFormula) {
				value = entry.GetAttr("gs:cell@inputValue");
			} else if(this.showFormula == false) {
				value = entry.GetAttr("gs:cell");
			}
			this.cells.e(key,value);
			// The entry's attributes are cleared once the value has been copied.
			entry.ClearAttrs("*");
		}
		/// <summary>
		/// Accepts letters followed by digits, so "AB12" passes and "A1B" throws at "B". A string
		/// of only letters, or one that starts with digits, also passes.
		/// </summary>
		private void CheckCell(char[] chars) {
			bool inLetters = true;
			for(int index = 0; index < chars.Length; index++) {
				char c = chars[index];
				if(inLetters) {
					if(char.IsDigit(c)) inLetters = false;
					else if(char.IsLetter(c) == false) throw GFM.e("GetRangeException","The range format was invalid. Use the format A1:C4 to specify a range.");
				} else {
					if(char.IsDigit(c) == false) throw GFM.e("GetRangeException","The range format was invalid. Use the format A1:C4 to specify a range.");
				}
			}
		}
		//***********************************
		// output handlers
		//***********************************
		private SKB bodyBuffer = null;
		private GGC parser = null;
		/// <summary>
		/// Holds a failure caught in S for oC to rethrow.
		/// </summary>
		private Sah readError = null;
		/// <summary>
		/// The empty handlers below are callbacks this operation does not need.
		/// </summary>
		public void GL(int b,string n) { }
		public void GW(string b, int n, string z) { }
		public void GM(int b, string n) { }
		public void on(int b) { }
		public void GC(int b, string n) { }
		public void Gz(string b,string n) { }
		public void rb(string b,bool[] n) { }
		public void h(byte[] b,string n, string z,string ad,bool[] ai) {}
		public void oY(string b) {}
		public void o(string b, string n, string z,string ad, string ai, bool ak) {}
		public void oW(int b) {}
		public void GF(string b,int n, string z) {}
		public void S(int b, long n, int z, byte[] ad) {
			// Only b == 1 is handled. The chunk is appended to bodyBuffer, and the buffer's B()
			// result is handed to the parser.
			if(b == 1) { // read body
				try {
					this.bodyBuffer.N(ad); // accumulate it
					this.parser.B(this.bodyBuffer.B());
				} catch(Sah ex) { this.readError = ex; }
			}
		}
		/// <summary>
		/// Builds the rsb:info description. The output names are the column letters produced by x.
		/// </summary>
		public string uQ() {
			SID info = new SID();
			info.Xp("<rsb:info desc='Get a specified range of cells from a Google worksheet.'>");
			info.Xp(SNM.V);
			info.Xp(SNM.m);
			info.Xp(SNM.T);
			info.Xp(SNM.csw);
			info.Xp(SNM.cta);
			info.Xp("<input name=name        desc='The spreadsheet name.' />");
			info.Xp("<input name=sheetname   desc='The worksheet name.' default='sheet1' />");
			info.Xp("<input name=id          desc='The ID of this worksheet. This can be obtained from the googleSheetListWorksheets operation. If you know the ID, enter it to avoid the extra requests to the server. If left empty, the spreadsheet and worksheet names are required.' />");
			info.Xp("<input name=cellsfeed   desc='The cells feed of the worksheet. This can be obtained from the googleSheetListWorksheets operation. If you know the cellsfeed, enter it to avoid the extra requests to the server. If left empty, the &apos;name&apos; and &apos;sheetname&apos; or id are required.'/>");
			info.Xp("<input name=range       desc='The cell range you want to get (i.e. &apos;A1:C4&apos;, &apos;A1&apos). If the range is not specified, all cells will be returned.' />");
			info.Xp("<input name=minrow      desc='Specifies a minumum row number to return.'/>");
			info.Xp("<input name=maxrow      desc='Specifies a maximum row number to return.'/>");
			info.Xp("<input name=showformula desc='Whether to return the formula in a cell, or the cell&apos;s value.' />");
			info.Xp(SNM.G);
			info.Xp("<output name=*          desc='Values of the cells within the specified range. Names of the output parameters will be the columns (i.e. a,b,c...aa,ab,ab...).' />");
			info.Xp("</rsb:info>");
			string result = info.ToString();
			return result;
		}
	}

	class GSR : GFN, yU {
		public static string A = "sheetlistspreadsheets";
		public void oC(SaO b) {
			if(SKh.m()) {
				SKh.Fs(b, null);
			}
			this.C = b;
			string action = l(b,GFN.O);
			// Requests the spreadsheets feed at path m + "spreadsheets/private/full".
			string url = m+"spreadsheets/private/full";
			string response = A(SNM.k,null,action,url,"3.0");
			GGy doc = new GGy(b,response);
			int entryIndex = 0;
			string path = "/feed/entry";
			// entryIndex counts only "entry" elements, so the 1-based XPath index [entryIndex]
			// stays aligned with the nth entry even when other elements come between them.
			for(int index = 1; index <= doc.y(); index++) {
				if(doc.VQ(index-1).ToLower().Equals("entry")) {
					entryIndex++;
					string title = doc.f(path+"["+entryIndex+"]/title",null);
					string link = doc.f(path+"["+entryIndex+"]/link[@rel='alternate']","href");
					string id = doc.f(path+"["+entryIndex+"]/id",null);
					// The same link is written under three output names.
					b.EA("rss:link",link);
					b.EA("rss:guid",link);
					b.EA("weblink",link);
					b.EA("author_name",doc.f(path+"["+entryIndex+"]/author/name",null));
					b.EA("author_email",doc.f(path+"["+entryIndex+"]/author/email",null));
					b.EA("id",id);
					b.EA("feedlink",doc.f(path+"["+entryIndex+"]/content","src"));
					b.EA("name",title);
					b.EA("updated",doc.f(path+"["+entryIndex+"]/updated",null));
					b.EC("Google spreadsheet "+title,null);
				}
				// Called after each element, whether or not it was an entry.
				doc.Vf("//");
			}
		}
		public string uQ() {
			SID info = new SID();
			info.Xp("<rsb:info desc='List the spreadsheets in a Google Spreadsheets account.'>");
			info.Xp(SNM.V);
			info.Xp(SNM.m);
			info.Xp(SNM.T);
			info.Xp(SNM.csw);
			info.Xp(SNM.cta);
			info.Xp(SNM.G);
			info.Xp("<output name=author_email  desc='The email of the author of this spreadsheet.'/>");
			info.Xp("<output name=author_name   desc='The name of the author of this spreadsheet.'/>");
			info.Xp("<output name=id            desc='The assigned ID of the spreadsheet.'/>");
			info.Xp("<output name=feedlink      desc='The feed link to work for worksheets of the spreadsheet.'/>");
			info.Xp("<output name=name          desc='The name of this spreadsheet.'/>");
			info.Xp("<output name=updated       desc='The last updated date and time of this spreadsheet.'/>");
			info.Xp("<output name=weblink       desc='Link to the spreadsheet.'/>");
			info.Xp("</rsb:info>");
			string result = info.ToString();
			return result;
		}
	}

	class GSW : GFN, yU {
		public static string Y = "sheetlistworksheets";
        public void oC(SaO b) {
			if(SKh.m()) {
				SKh.Fs(b, null);
			}
			this.C = b;
			string action = l(b,GFN.O);
			string feedLink = b.ph("feedlink");
			string id = b.ph("id");
			string name = b.ph("name");
			string url;
			// Precedence is feedlink, then id, then name. If none is given, an exception is
			// thrown.
			if(SKh.KO(feedLink) == false) {
				url = feedLink;
            } else if(SKh.KO(id) == false) { // specify id
				// SIR.t receives id and the position just past its last "/". For "x/y/key" that
				// position is 4.
				url = m+"worksheets/"+SIR.t(id,id.LastIndexOf("/")+1)+"/private/full";
            } else if(SKh.KO(name) == false) {
				// w resolves the spreadsheet name to a URL, and an empty result counts as not
				// found.
				url = this.w(b,action);
				if(SKh.KO(url)) {
					throw GFM.e("ListWorksheetsException","The specified spreadsheet or worksheet cannot be found.");
                }
			} else throw GFM.e("ListWorksheetsException","The feed link, Id, or name must be specified.");
			string response = A(SNM.k,null,action,url,"3.0");
			GGy doc = new GGy(b,response);
			string path = "/feed/entry";
			int entryIndex = 0;
			// Uses the same entry-counting scan as GSR, so each worksheet entry produces one
			// record.
			for(int index = 1; index <= doc.y(); index++) {
				if(doc.VQ(index-1).ToLower().Equals("entry")) {
					entryIndex++;
					string title = doc.f(path+"["+entryIndex+"]/title",null);
					string worksheetId = doc.f(path+"["+entryIndex+"]/id",null);

					b.EA("id",worksheetId);
					b.EA("rss:guid",worksheetId);
					b.EA("sheetname",title);
					b.EA("listfeed",doc.f(path+"["+entryIndex+"]/content","src"));
					b.EA("cellsfeed",doc.f(path+"["+entryIndex+"]/link[@rel='http://schemas.google.com/spreadsheets/2006#cellsfeed']","href"));
					b.EA("updated",doc.f(path+"["+entryIndex+"]/updated",null));
					b.EA("rowcount",doc.f(path+"["+entryIndex+"]/gs:rowCount",null));
					b.EA("colcount",doc.f(path+"["+entryIndex+"]/gs:colCount",null));
					b.EA("visapilink",doc.f(path+"["+entryIndex+"]/link[@rel='http://schemas.google.com/visualization/2008#visualizationApi']","href"));
					b.EA("editlink",doc.f(path+"["+entryIndex+"]/link[@rel='edit']","href"));
					// The record title is numbered by entry order, starting at 1.
					b.EC("Google worksheet #"+entryIndex,title);
				}
				doc.Vf("//");
			}
        }
		/// <summary>
		/// Describes the inputs name, feedlink and id, along with the per-worksheet outputs.
		/// </summary>
		public string uQ() {
			SID info = new SID();
			info.Xp("<rsb:info desc='List the worksheets in a Google spreadsheet.'>");
			info.Xp(SNM.V);
			info.Xp(SNM.m);
			info.Xp(SNM.T);
			info.Xp(SNM.csw);
			info.Xp(SNM.cta);
			info.Xp("<input  name=name           desc='The spreadsheet name. If left blank the feedlink or id is required.' />");
			info.Xp("<input  name=feedlink       desc='The feed link of the spreadsheet. This can be obtained from the googleSheetListSpreadsheets operation.' />");
			info.Xp("<input  name=id             desc='The ID of the spreadsheet. This can be obtained from the googleSheetListSpreadsheets operation.'/>");
			info.Xp(SNM.G);
			info.Xp("<output name=colcount       desc='Indicates the number of columns in the worksheet, including columns that contain only empty cells.'/>");
			info.Xp("<output name=id             desc='The ID of the worksheet.' />");
			info.Xp("<output name=rowcount       desc='Indicates the number of total rows in the worksheet, including rows that contain only empty cells.'/>");
			info.Xp("<output name=sheetname      desc='The name of the worksheet.'/>");
			info.Xp("<output name=updated        desc='The date and time the worksheet was last updated.'/>");
			info.Xp("<output name=listfeed       desc='The list feed link of the worksheet.'/>");
			info.Xp("<output name=cellsfeed      desc='The cells feed link of the worksheet.'/>");
			info.Xp("<output name=visfeedlink    desc='The Google visualization API link for the worksheet.'/>");
			info.Xp("<output name=editlink       desc='The edit URL of the worksheet contained within the spreadsheet.'/>");
			info.Xp("</rsb:info>");
			string result = info.ToString();
			return result;
		}
	}
}
