/*
 * Configures response reading and error handling for these operations. AJ builds a VQC reader that
 * maps the JSON nextLink attribute to nextLink along with every elementmap path and name pair from
 * the request, reads schema calls through iW.Y or iW.M and others through AB, and applies
 * pushprefix and pushRepeatElementName. VD turns known response errors into specific exceptions
 * before falling back to the base, and AH sends externalToken as a Bearer value when dN.mo does
 * not hold for it.
 */
namespace lordaro
{
	using System;
	using MelmeTroClr;
	
	using EvdeFenClr;
	
	internal class Vpe : VQO
	{
		public override VQS AJ()
		{
			VId vId = i.VR();
			bool isSchemaCall = dN.Me(vId.of("isSchemaCall"), false);
			VQC vQC = new VQC(i, !isSchemaCall);
			vQC.O.s("/json/[@odata.nextLink]", "nextLink");
			// Pairs are matched by index, so callers such as VpO must add each path together with
			// its name.
			for (int num = 0; num < vId.oL("elementmap:name"); num++)
			{
				vQC.O.s(vId.Ju("elementmap:path", num), vId.Ju("elementmap:name", num));
			}
			IW iW = vQC.y;
			if (isSchemaCall)
			{
				if (vQC.dtx.Hw() == 1)
				{
					iW.Y(vQC.O, vQC.dtx.JP(0), false);
				}
				else
				{
					iW.M(vQC.O, vQC.dtx, false);
				}
			}
			else
			{
				vQC.AB();
			}
			iW.z(true);
			bool pushRepeatElementName = dN.Me(vId.of("pushRepeatElementName"), false);
			iW.j(vId.of("pushprefix"));
			iW.s(pushRepeatElementName);
			iW.U(false);
			return vQC;
		}

		public override void VD(Exception exception)
		{
			if (duc.e() == 429)
			{
				YS yS = new YS("429", dN.XE(exception));
				VgJ headers = duc.W();
				// Example: if the retry-after value converts to 2.5, Math.Ceiling gives 3 and num
				// is 3000; a zero result leaves F uncalled, and the YS is thrown either way.
				int num = (int)Math.Ceiling(dN.MU(dN.mB(headers.oo("retry-after")), 0d)) * 1000;
				if (num > 0)
				{
					yS.F(num);
				}
				throw yS;
			}
			string text = p();
			string tableName = i.cE("tableName");
			if (text != null && text.Length > 0)
			{
				// A 404 with itemNotFound, a 400 with a malformed identifier, or a worksheets
				// table for which VfU.v holds all become UVT.
				if ((duc.e() == 404 && dN.LT(text, "itemNotFound", true)) || (duc.e() == 400 && dN.LT(text, "Provided identifier is malformed", true)) || (dN.Md(tableName, "worksheets") && VfU.v(text, duc.e(), i.VR())))
				{
					throw new UVT("Invalid Id or Not Found");
				}
				if (duc.e() == 401 && dN.LT(text, "InvalidAuthenticationToken", true))
				{
					string message = dN.XE(exception);
					throw new SC("401", message);
				}
			}
			base.VD(exception);
		}

		public override void AH()
		{
			string text = i.cE("externalToken");
			if (!dN.mo(text))
			{
				A.qq("Bearer " + text);
			}
			else
			{
				base.AH();
			}
		}
	}
}
