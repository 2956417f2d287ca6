/*
 * Adds a worksheet to a workbook. vH requires workbookid and title, puts the title at /json/name,
 * and POSTs the body to that workbook's worksheets/add URL with HGE as handler. wb sets Success to
 * true when the reply row's id does not satisfy OO.Bg.
 */
using MelmeTro;
using MelmeTro.ConnectionFramework;
using MelmeTro.QueryFramework;

namespace fx230n
{
	internal class HGy : iJ, sWZ
	{
		public void vH(aDt context)
		{
			// context is kept because wb, called later for each reply row, writes its output
			// through it.
			this.context = context;
			HWG input = context.fE();
			input.Av(context.fv());
			HLG.d(context, input);
			string text = context.cR("workbookid");
			bool flag = !OO.Bg(text);
			if (!flag)
			{
				throw new tt("500", "[{0}] parameter is required to perform this operation.", new object[] { "WorkbookId" });
			}
			string text2 = context.cR("title");
			bool flag2 = !OO.Bg(text2);
			if (!flag2)
			{
				throw new tt("500", "[{0}] parameter is required to perform this operation.", new object[] { "title" });
			}
			xG body = new xG();
			body.a("/json/name", text2, xx<xt>.x);
			HGE handler = new HGE();
			yx connection = (yx)context.co("connection");
			string text3 = OO.NE(HLy.B(null, connection, null) + "/items/{0}/workbook/worksheets/add", new string[] { text });
			input.EE("url", text3);
			input.EE("usevectoritem", "true");
			input.EE("requesttype", "POST");
			input.EE("postdata", body.ToString());
			context.LR(handler, input, this);
		}

		public string wR()
		{
			string text = null;
			return text;
		}

		public void wb(HWG row)
		{
			HWG output = this.context.fw();
			output.EE("Success", !OO.Bg(row.Aj("id")) ? "true" : "false");
			this.context.fP();
		}

		private aDt context;
	}
}
