/*
 * Before delegating a query to DrT it calls bu for a PersonalDriveId entry when one is present,
 * and it lists table references for Drives and Workbooks based on settings.
 */
namespace fx220U
{
	class Djj : DrT
	{
		public Djj(ajl source, aEj settings) : base(source, settings) { }

		public override ara oi(aTv context, sMw query, int maxRecords)
		{
			sCG dict = V.bF();
			// A null result from kZ counts as no entry, so bu runs only when a value exists.
			bool hasPersonalDriveId = dict.kZ("PersonalDriveId") != null;
			if (hasPersonalDriveId)
			{
				dict.bu("PersonalDriveId");
			}
			ara result = base.oi(context, query, maxRecords);
			return result;
		}

		public override srQ<eB> lk(string tableName)
		{
			// Starts empty, so any other table name, or unmet conditions, returns an empty list.
			srQ<eB> references = new srQ<eB>();
			bool includeSharePointSites = aEk.Wl(V.FW("IncludeSharePointSites"), false);
			if (includeSharePointSites && aEk.Wx(tableName, "Drives"))
			{
				references.Add(new eB("SiteId", "SharePointSites", "Id"));
			}
			if (aEk.Wx(tableName, "Workbooks") && aEk.FU(V.FW("Drive")) && aEk.FU(V.FW("User")))
			{
				references.Add(new eB("DriveId", "Drives", "Id"));
			}
			return references;
		}
	}
}
