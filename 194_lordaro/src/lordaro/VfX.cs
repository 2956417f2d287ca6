/*
 * Lists drives and workbooks in phases keyed by the rows@next token. The ListingSharedDocuments
 * and RetrievePersonalDrive tokens each run Vfl once, with the matching flag set and the token
 * cleared. Any other token runs Vfl with J passed as driveidtracker. Then, depending on dze, dzg,
 * dzf and dzi, it either runs the personal-drive pass at once or queues one of those two tokens
 * through the pageprovider when dN.mo accepts next.
 */
using lordaro;

namespace lordaro
{
	internal class VfX : VfU, mH
	{
		public void wn(VAz b)
		{
			U(b);
			string next = y.of("rows@next");
			UAC pageProvider;
			if (dN.Md(next, "ListingSharedDocuments"))
			{
				y.JT("ListingSharedDocuments", "true");
				y.JT("rows@next", "");
				b.Jn(new Vfl(), y);
			}
			else if (dN.Md(next, "RetrievePersonalDrive"))
			{
				y.JT("RetrievePersonalDrive", "true");
				y.JT("rows@next", "");
				b.Jn(new Vfl(), y);
			}
			else
			{
				b.JB("driveidtracker", this.J);
				b.Jn(new Vfl(), y);
				if (dze)
				{
					if (dzg && (dzf || dN.Md(dzi, "Drives")))
					{
						if (dzf)
						{
							y.JT("RetrievePersonalDrive", "true");
							b.Jn(new Vfl(), y);
						}
						else if (dN.Md(dzi, "Drives") && dN.mo(next))
						{
							pageProvider = (UAC)b.cV("pageprovider");
							pageProvider.ni("RetrievePersonalDrive");
						}
					}
					else
					{
						string[] values = new string[] {"Drives", "Workbooks"};
						if (dN.LD(values, dzi, true))
						{
							if (dN.Md(dzi, "Drives") && this.J.Hw() > 0)
							{
								string driveId = this.J.JP(0);
								UVA settings = G.sT();
								VfR personalDrive = (VfR)(object)settings.GT("PersonalDriveId");
								// PersonalDriveId is stored only when none is set yet, using J's
								// first entry.
								if (personalDrive == null)
								{
									settings.mq("PersonalDriveId", new VfR(driveId, dzg));
								}
							}
							else if (dN.Md(dzi, "Workbooks") && dN.mo(next))
							{
								pageProvider = (UAC)b.cV("pageprovider");
								pageProvider.ni("ListingSharedDocuments");
							}
						}
					}
				}
			}
		}

		public string wm()
		{
			string result = null;
			return result;
		}

		protected internal USz<string> J = new USz<string>();
	}

}
