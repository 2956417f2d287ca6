/*
 * Supplies the table map that ppF uses to split queries: each table name maps to the single key
 * column whose values drive the split. ppF clears csz after every matching query, so OE re-adds
 * these eleven entries on each call.
 */
using evdefen.util;
using evdefen.core.meta.jqj;
using evdefen.core.meta.jpp;
using evdefen.core.text;
using evdefen.core.data.streams;
using evdefen.core.meta.json;
using evdefen.core.host;
using evdefen.core.host.security;
using evdefen.core.host.util;
using evdefen.core.meta;
using evdefen.core.meta.data;
using evdefen.core.servlet.serveroperations;
using evdefen.core.servlet.serveroperations.util;
using evdefen.core.meta.soap;
using evdefen.core.servlet;
using evdefen.core.meta.odata;
using evdefen.core.meta.util;
namespace fn200a
{
	internal class ppS : ppF
	{
		public override void OE()
		{
			// Names must be lowercase, because ppF lowercases the table name before looking it up
			// in csz. For example, a query on tripbookings splits by tripid.
			csz. Hg("formfields", new string[] {"formid"});
			csz. Hg("expensegroupconfigurationattendeetypes", new string[] {"expensegroupconfigurationid"});
			csz. Hg("expensegroupconfigurationpaymenttypes", new string[] {"expensegroupconfigurationid"});
			csz. Hg("expensegroupconfigurationpolicies", new string[] {"expensegroupconfigurationid"});
			csz. Hg("expensegroupconfigurationpolicyexpensetypes", new string[] {"expensegroupconfigurationid"});
			csz. Hg("tripbookingpassengers", new string[] {"tripid"});
			csz. Hg("tripbookings", new string[] {"tripid"});
			csz. Hg("tripbookingsegmentcharges", new string[] {"tripid"});
			csz. Hg("tripbookingsegmentseats", new string[] {"tripid"});
			csz. Hg("tripbookingsegments", new string[] {"tripid"});
			csz. Hg("usersdetails", new string[] {"loginid"});
		}
	}

}
