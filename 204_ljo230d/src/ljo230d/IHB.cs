using System;
using System.Data.CData;
using System.Data.CData.CSCore;

namespace ljo230d {
    class IHB : Ixr, Wl, CCr, Sm {
	public void RD(uWB context)
	{
		this.changeTrackingSupported = IHl.P(context);
		this.LoadEntitySetDescriptions(context);
		this.s(context, new IHl());
	}
	private void LoadEntitySetDescriptions(uWB context)
	{
		base.nO(context);
		new IHl().kC(context, this.dws);
		// When this test is false, nothing is fetched, descriptions stays empty and vn passes rows
		// on without a Description.
		bool load = this.dxa.pu("__getEntitySetDescriptions", true) || vE.qq(this.dxa.ER(""));
		if (!load)
		{
			return;
		}
		// ChangeTrackingEnabled is selected only when it is supported, which matches the tracking
		// value fb reads.
		string fields = (this.changeTrackingSupported) ? "EntitySetName,Description,ChangeTrackingEnabled" : "EntitySetName,Description";
		this.dzv = this.dws.OC("url") + "EntityDefinitions?$select=" + vE.qn(fields) + "&$filter=" + vE.qn("IsPrivate eq false");
		// Each pass resets pageHandled so that fb takes its next link from the first row of the
		// new page. The loop stops once such a row has no @odata.nextLink.
		while (this.hasMorePages)
		{
			this.pageHandled = false;
			this.RequestPage(context, this.dzv);
		}
	}
	private void RequestPage(uWB context, string url)
	{
		mC request = new mC(this.dws, Hl.Kg(context));
		request.qO((FG) context.Aj("logger"));
		request.Q("OData-MaxVersion", "4.0");
		request.Q("accept", "application/json");
		request.Xu(this.dws.OC("token"));
		request.JR(url);
		IJ connection = new IJ(request);
		IK client = new IK();
		try
		{
			string response = client.P(connection, "GET");
			SQ parser = new SQ(context);
			parser.F("/json/value");
			parser.c(this);
			parser.Y(response);
		}
		catch (Fa error)
		{
			// When connection.Y() returns 401 the error is wrapped in lr with code "401". Any
			// other Fa is rethrown unchanged.
			if (connection.Y() == 401)
			{
				throw new lr("401", vE.nc(error));
			}
			throw;
		}
	}
	public override void vn(ICF row)
	{
		// Both the lookup key and the key fb stores are lower-cased, so the match ignores case.
		// Excluded names never reach base.vn.
		string name = row.OC("name").ToLower();
		if (!IHB.i(name))
		{
			if (this.descriptions.ContainsKey(name))
			{
				IHB.EntitySetInfo info = this.descriptions.o(name);
				row.lq("Description", info.GetDescription());
				if (this.changeTrackingSupported)
				{
					row.lq("other:supportschangetracking", info.GetChangeTracking());
				}
			}
			base.vn(row);
		}
	}
	public void fb(uWB context)
	{
		ICF row = context.nv();
		string entitySet = row.OC("entitysetname");
		string description = row.OC("description.userlocalizedlabel.label");
		string tracking = this.changeTrackingSupported ? row.OC("changetrackingenabled") : null;
		if (!IHB.i(entitySet))
		{
			this.descriptions.K(entitySet.ToLower(), new IHB.EntitySetInfo(entitySet, description, tracking));
		}
		// Only the first row of a page sets the paging state. nextLink values on later rows of the
		// same page are ignored.
		if (!this.pageHandled)
		{
			if (!vE.qq(row.OC("@odata.nextLink")))
			{
				this.dzv = row.OC("@odata.nextLink");
			}
			else
			{
				this.hasMorePages = false;
			}
			this.pageHandled = true;
		}
	}
	protected internal override void bE()
	{
		base.bE();
		// Adds the other:supportschangetracking column that vn fills and ph supplies a value for.
		base.v.N("other:supportschangetracking", 11);
	}
	protected internal override void ph(IIv values, ICF row, string name, string type)
	{
		base.ph(values, row, name, type);
		// Appends one extra value for the column added in bE. It is "false" whenever change
		// tracking is unsupported.
		values.Add((this.changeTrackingSupported) ? vE.pm(row.OC(""), "false") : "false");
	}
	public static bool i(string name)
	{
		// The table stores lower-case names and the input is lowered as well, so a name like
		// Entities is excluded.
		bool excluded = IHB.excludedSets.ContainsKey(name.ToLower());
		return excluded;
	}
	static IHB()
	{
		IHB.excludedSets = new uav<string, string>();
		IHB.excludedSets.K("entities", "");
		IHB.excludedSets.K("optionsets", "");
		IHB.excludedSets.K("attributes", "");
		IHB.excludedSets.K("calendarrules", "");
		IHB.excludedSets.K("postregardings", "");
		IHB.excludedSets.K("complexcontrols", "");
		IHB.excludedSets.K("similarityrules", "");
		IHB.excludedSets.K("principalentitymaps", "");
		IHB.excludedSets.K("runtimedependencies", "");
		IHB.excludedSets.K("timestampdatemappings", "");
		IHB.excludedSets.K("languageprovisioningstates", "");
		IHB.excludedSets.K("subscriptionsyncentriesoffline", "");
		IHB.excludedSets.K("subscriptionsyncentriesoutlook", "");
		IHB.excludedSets.K("subscriptionstatisticsofflineset", "");
		IHB.excludedSets.K("subscriptionstatisticsoutlookset", "");
		IHB.excludedSets.K("subscriptionmanuallytrackedobjects", "");
		IHB.excludedSets.K("systemusersyncmappingprofilescollection", "");
		IHB.excludedSets.K("teamsyncattributemappingprofilescollection", "");
	}
	private static uav<string, string> excludedSets;
	private bool changeTrackingSupported;
	private uav<string, IHB.EntitySetInfo> descriptions = new uav<string, IHB.EntitySetInfo>();
	private bool hasMorePages = true;
	private bool pageHandled = false;
	/// <summary>
	/// Holds one EntityDefinitions row, keyed in descriptions by its lower-cased set name.
	/// </summary>
	private sealed class EntitySetInfo
	{
		public EntitySetInfo(string name, string description, string changeTracking)
		{
			this.name = name;
			this.description = description;
			this.changeTracking = changeTracking;
		}
		public string GetDescription()
		{
			string result = this.description;
			return result;
		}
		public string GetChangeTracking()
		{
			string result = this.changeTracking;
			return result;
		}
		private readonly string name;
		private readonly string description;
		private readonly string changeTracking;
	}
    }
}
