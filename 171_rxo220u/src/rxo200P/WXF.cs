/*
 * Reads the spreadsheet styles part and turns a cell style index into a number format.
 * Start-element events build two things: a map from each custom numFmtId to its format code, and a
 * list holding each cellXfs xf's numFmtId in document order. X then looks up both.
 */
using System;
//custom using

namespace rxo200P
{
	sealed class WXF : WgU
	{
		iPF numberFormats;
		iTg cellFormats;
		/// <summary>
		/// 0 means outside both containers, 1 inside numFmts, 2 inside cellXfs. An xf under any
		/// other parent, such as cellStyleXfs, arrives with section 0 and is skipped.
		/// </summary>
		int section = 0;

		public WXF(WXe source, object context) : base(source, context)
		{
			diq.vL("xl/styles.xml");
			numberFormats = new iPF();
			this.cellFormats = new iTg();
		}

		public override void EG(string name, bool flag)
		{
			// <numFmts>
			//  <numFmt numFmtId="165" formatCode="&quot;$&quot;#,##0.00"/>
			// </numFmts>
			// +
			// <cellXfs>
			//  <xf numFmtId="0" fontId="0" fillId="0" borderId="0"/>
			//  <xf numFmtId="14" fontId="0" fillId="0" borderId="0" applyNumberFormat="1"/>
			// </cellXfs>
			
			if (name.Equals("cellXfs")) {
				section = 2;
			}else if (name.Equals("numFmts")) {
				section = 1;
			}else if (section == 1 && name.Equals("numFmt")) {
				iRX.r(numberFormats, dir.Ge("numFmtId"), LF.SF(dir.Ge("formatCode")));
			}else if (section == 2 && name.Equals("xf")) {
				this.cellFormats.r(dir.Ge("numFmtId"));
			}
		}

		public override void EE(string name, bool flag)
		{
			if (name.Equals("cellXfs")) {
				section = 0;
			}else if (name.Equals("numFmts")) {
				section = 0;
			}
		}

		public string X(int index)
		{
			// Example: if the second xf has numFmtId "14", X(1) reads "14". With no numFmts entry
			// for 14, the result comes from WXW.J("14").
			string formatId = (string)this.cellFormats.c(index);
			string result;
			if (iRP.k(formatId)) {
				result = null;
			}else{
				if (numberFormats.ContainsKey(formatId)) {
					result = (string)iRX.l(numberFormats, formatId);
				}else{
					result = WXW.J(formatId);
				}
			}
			return result;
		}
	}
}
