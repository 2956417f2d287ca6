/*
 * Gathers every page of a request into rows: each pass sets token to the connection's
 * OAuthAccessToken, runs eaa.Jm on dzz, keeps all returned rows, and points dzz's url at the first
 * nextLink found in that page. The loop ends when nextLink is null or equals previousLink, so a
 * page repeating the last link stops it; GD returns the collected rows.
 */
namespace lordaro
{
	using System.Security;

	using MelmeTroClr;

	internal class Vff : VfQ
	{
		private bool firstLinkPending;

		private string nextLink;

		private USz<VId> rows;

		private string previousLink;

		public Vff(VAz context, VId request, VQO provider)
			: base(context, request, provider)
		{
			rows = new USz<VId>();
			previousLink = "";
		}

		public override void GT()
		{
			JS connection = (JS)eaa.cV("connection");
			do
			{
				dzz.JT("token", connection.BB("OAuthAccessToken"));
				VId[] array = eaa.Jm(y, dzz);
				previousLink = nextLink;
				firstLinkPending = true;
				foreach (VId row in array)
				{
					rows.Add(row);
					if (firstLinkPending && !dN.mo(row.of("nextLink")))
					{
						nextLink = row.of("nextlink");
						dzz.JT("url", nextLink);
						firstLinkPending = false;
					}
				}
			}
			while (nextLink != null && !dN.Md(previousLink, nextLink));
		}

		public override USz<VId> GD()
		{
			return rows;
		}
	}
}
