/*
 * Builds a static registry once, when the type is first used, and G looks up the ndx settings for
 * a table by name. The registry's OVH.x entry holds a map from lowercase table names to ndx
 * values. G gives null when that entry is absent or the table is not listed.
 */
using System;
namespace fn230e
{
	internal class ndP
	{
		public static OdG<OVH, object> q;

		static ndP()
		{
			q = new OdG<OVH, object>();
			OdG<string, ndx> tableSettings = new OdG<string, ndx>();
			tableSettings.dW("expensegroupconfigurations", new ndx("limit", 10, 10, true));
			tableSettings.dW("usersv4", new ndx("count", 100, 100, true, true));
			tableSettings.dW("expensegroupconfigurationpaymenttypes", new ndx("limit", 10, 10, true));
			tableSettings.dW("expensegroupconfigurationattendeetypes", new ndx("limit", 10, 10, false));
			tableSettings.dW("expensegroupconfigurationpolicies", new ndx("limit", 10, 10, false));
			tableSettings.dW("expensegroupconfigurationpolicyexpensetypes", new ndx("limit", 10, 10, false));
			tableSettings.dW("reportdetailsexpenseentry", new ndx("limit", 100, 25, false));
			tableSettings.dW("reportdetailsexpenseentryitemization", new ndx("limit", 100, 25, false));
			tableSettings.dW("reportdetailsexpenseentryitemizationallocation", new ndx("limit", 100, 25, false));
			tableSettings.dW("reportdetailsexpenseentryitemizationallocationjournalentry", new ndx("limit", 100, 25, false));
			tableSettings.dW("reportdetailsexpenseentryitemizationallocationvatdata", new ndx("limit", 100, 25, false));
			tableSettings.dW("reportdetailsexpenseentryitemizationattendee", new ndx("limit", 100, 25, false));
			// The inner map is stored under OVH.x as object, so G has to cast it back to
			// OdG<string, ndx>.
			q.dW(OVH.x, tableSettings);
		}

		public static ndx G(string tableName)
		{
			if (q.ContainsKey(OVH.x))
			{
				OdG<string, ndx> tableSettings = (OdG<string, ndx>)q.Mx(OVH.x);
				// Keys are registered in lowercase and the lookup lowercases its argument, so
				// "UsersV4" finds the "usersv4" entry. A null tableName throws at ToLower.
				if (tableSettings.ContainsKey(tableName.ToLower()))
				{
					return tableSettings.Mx(tableName.ToLower());
				}
			}
			return null;
		}
	}
}
