/*
 * Handles responses for the operations in this connector. HK builds an HCa parser that maps
 * nextLink and every elementmap:path and elementmap:name pair, then either writes schema output or
 * calls HE. bI maps some failures, chosen by Y.r() and the message text, to RK or sxq before
 * falling back to the base. HN picks the authorization value.
 */
using MelmeTro;
using MelmeTro.QueryFramework;
using MelmeTro.ConnectionFramework;

namespace fx230n
{
	internal class HGE : HMK
	{
		public override HMG HK()
		{
			bool isSchemaCall = OO.hR(((HMF)this).R.fv().Aj("isSchemaCall"), false);
			HCa parser = new HCa(((HMF)this).R, !isSchemaCall);
			parser.h.W("/json/[@odata.nextLink]", "nextLink");
			// The elementmap:name count drives this loop, so elementmap:path needs an entry at
			// each of those indexes.
			for (int i = 0; i < ((HMF)this).R.fv().AD("elementmap:name"); i++)
			{
				parser.h.W(((HMF)this).R.fv().ES("elementmap:path", i), ((HMF)this).R.fv().ES("elementmap:name", i));
			}
			xa writer = parser.W;
			if (isSchemaCall)
			{
				bool flag2 = parser.efe.GK().Equals(1);
				if (flag2)
				{
					writer.u(parser.h, parser.efe.Ec(0), false);
				}
				else
				{
					writer.d(parser.h, parser.efe, false);
				}
			}
			else
			{
				parser.HE();
			}
			writer.Gs(true);
			bool pushRepeatElementName = OO.hR(((HMF)this).R.fv().Aj("pushRepeatElementName"), false);
			writer.O(((HMF)this).R.fv().Aj("pushprefix"));
			writer.Gl(pushRepeatElementName);
			writer.GG(false);
			return parser;
		}

		public override void bI(System.Exception ex)
		{
			// When Y.r() equals 429, an RK is always thrown. If the value taken from retry-after
			// is 2.3, Ceiling gives 3 and s receives 3000.
			bool flag = this.Y.r() != 429;
			if (!flag)
			{
				RK rateLimitError = new RK("429", OO.lQ(ex));
				HHa headers = this.Y.C();
				int num = (int)System.Math.Ceiling(OO.i(OO.BC(headers.n("retry-after")), 0d)) * 1000;
				bool flag2 = num > 0;
				if (flag2)
				{
					rateLimitError.s(num);
				}
				throw rateLimitError;
			}
			string text = this.efk.t();
			string tableName = ((HMF)this).R.cR("tableName");
			bool flag3 = text != null && text.Length > 0;
			if (flag3)
			{
				bool notFound;
				// A 404 with itemNotFound or a 400 with the malformed-identifier text raises sxq.
				// Otherwise HLy.l decides, and only when tableName matches worksheets.
				if (this.Y.r() == 404 && OO.Xl(text, "itemNotFound", true))
				{
					notFound = true;
				}
				else if (this.Y.r() == 400 && OO.Xl(text, "Provided identifier is malformed", true))
				{
					notFound = true;
				}
				else
				{
					notFound = OO.hj(tableName, "worksheets") && HLy.l(text, this.Y.r(), ((HMF)this).R.fv());
				}
				if (notFound)
				{
					throw new sxq("Invalid Id or Not Found");
				}
			}
			base.bI(ex);
		}

		public override void HN()
		{
			string text = ((HMF)this).R.cR("externalToken");
			// Unless OO.Bg holds for externalToken, its value goes to o.q as a Bearer value and
			// the base HN is skipped.
			bool flag = !OO.Bg(text);
			if (flag)
			{
				this.o.q("Bearer " + text);
			}
			else
			{
				base.HN();
			}
		}
	}
}
