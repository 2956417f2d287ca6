/*
 * Reads the shared strings part into a list in <si> order, so t(index) resolves a cell's string
 * index. Text inside each <t> builds up in run and is added to text when the <t> closes. Each
 * closed <si> stores text as one entry, so rich-text runs are joined and phonetic rPh text is left
 * out.
 */
using System;
//custom using

namespace rxo200P
{
	sealed class WgN : WgU, Wgd
	{
		private WAj reader;
		private iPT text;
		private iPT run;
		private iTg strings = null;
		private string element = null;
		/// <summary>
		/// 0 means plain si, 1 inside rPh, 2 inside a run r. Only states 0 and 2 let a closed t
		/// reach text.
		/// </summary>
		private int state = 0;

		public WgN(WXe source, object context) : base(source, context)
		{
			diq.vL("xl/sharedStrings.xml");
			reader = new WAj(this, context);
			reader.r(2);
			strings = new iTg();
			text = new iPT();
			run = new iPT();
		}

		public override void vC(string value)
		{
			reader.A(value);
		}

		public override void HG(string value)	
		{
			// element is the last started element, so stray text after </t> may land in run. That
			// is harmless: run is cleared at the next <t> and only read at </t>.
			if (element != null && element.Equals("t")) {
				run.bz(value);
			}
		}

		public override void EG(string name, bool flag)
		{
			element = name;
			if (name.Equals("si")) {
				text.h(0);
				this.state = 0;
			}else if (name.Equals("rPh")) {
				this.state = 1;
			}else if (name.Equals("r")) {
				this.state = 2;
			}else if (name.Equals("t")) {
				run.h(0);
			}
			diu = true;
		}

		public override void EE(string name, bool flag)
		{
			//    <si>
			//      <t>Column A</t>
			//    </si>
			// or
			//	  <si>
			//      <r>
			//        <t>normal </t></r>
			//		<r>
			//        <rPr>
			//          <b/>
			//          <sz val="12"/>
			//          <color theme="1"/><rFont val="Arial"/>
			//          <family val="2"/>
			//        </rPr>
			//        <t>bold</t>
			//      </r>
			//    </si>

			if (name.Equals("si")) {
				strings.Add(text.ToString());
				this.state = 0;
			}else if (name.Equals("r") || name.Equals("rPh")) {
				this.state = 0;
			}else if (name.Equals("t") && (this.state == 0 || this.state == 2)) {
				text.bz(LF.Sp(run.ToString()));
			}
			
		}

		public override void vN()
		{
			base.vN();
			reader.r();
		}

		public void vM(string name) {}

		public string t(int index)
		{
			string result = (string)strings.c(index);
			return result;
		}

		public void HC(string value)	
		{
			if (element != null && element.Equals("t")) {
				run.bz(value);
			}
		}
	}
}
