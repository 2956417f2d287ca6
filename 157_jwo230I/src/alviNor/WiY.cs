/*
 * Registers three named settings sets and picks which one applies. iA builds the wql, report and
 * rest xxQ objects, each with its own keys plus the shared ones from WLz.G. iJ maps the schema
 * kind from WiR.f to a mode name.
 */
using System;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using melmetro;

namespace alviNor
{
	internal sealed class WiY : Rtk
	{
		
		public override void iA()
		{
			xxQ wqlSettings = new xxQ();
			wqlSettings.s((xxu) v.cs, true);
			wqlSettings.s((xxu) v.f, RtP.f);
			wqlSettings.s((xxu) v.d, typeof(ARA));
			wqlSettings.s((xxu) v.r, typeof(RRN));
			wqlSettings.s((xxu) v.dy, false);
			// v.d and v.f were just set and WLz.G sets them again, so which value stays depends on
			// how s handles a repeated key.
			WLz.G(wqlSettings);
			this.G("wql", wqlSettings);
			xxQ reportSettings = new xxQ();
			reportSettings.s((xxu) v.cs, true);
			reportSettings.s((xxu) v.f, RtP.n);
			reportSettings.s((xxu) v.d, typeof(Wke));
			WLz.G(reportSettings);
			this.G("report", reportSettings);
			xxQ restSettings = new xxQ();
			restSettings.s((xxu) v.cs, true);
			restSettings.s((xxu) v.f, RtP.f);
			restSettings.s((xxu) v.d, typeof(WzA));
			restSettings.s((xxu) v.l, typeof(WzF));
			restSettings.s((xxu) v.n, new string[]{"Tables", "Views"});
			WLz.G(restSettings);
			this.G("rest", restSettings);
		}
		
		protected internal override string iJ()
		{
			int schemaKind;
			try
			{
				schemaKind = WiR.f(this.iy());
			}
			catch (Exception)
			{
				schemaKind = 0;
			}
			string schemaMode;
			switch (schemaKind)
			{
				case 0:
					schemaMode = "wql";
					break;
				case 1:
					schemaMode = "report";
					break;
				case 2:
					schemaMode = "rest";
					break;
				case 3:
					schemaMode = "soap";
					break;
				default:
					schemaMode = "wql";
					break;
			}
			return schemaMode;
		}
	}
}
