/*
 * Lists Dataverse entity sets as tables and adds a description to each. With change tracking
 * enabled it also adds change-tracking support and the logical name. Execute first pages through
 * EntityDefinitions with this object as the IFieldSink, and ReadEntitySetRecord fills cacheMap
 * keyed by the lower-cased entity set name. ProcessRequest then lists the sets, and
 * ApplyEntitySetFields copies the cached values onto each record. A static list of excluded sets
 * is skipped both when caching and when listing, and ColumnMetadataProcessor checks the same list.
 */
using System;

namespace DataProvider.Metadata
{
	internal class EntitySetLoader : ViewAwareHandler, ICommand, IConfigurable, IFieldSink
	{
		private static ColumnMap<string, string> excludedEntitySets;

		private bool enableChangeTracking;
		private ColumnMap<string, EntitySetInfo> cacheMap = new ColumnMap<string, EntitySetInfo>();

		public void Execute(ExecutionContext scanContext)
		{
			// Read before the descriptions load, because it decides which EntityDefinitions
			// properties are selected and whether the change-tracking values are cached.
			enableChangeTracking = DataverseConnectionSettings.IsChangeTrackingEnabled(scanContext);

			// Cache the description info of all the entity sets before the tables are listed.
			this.LoadEntitySetDescriptions(scanContext);

			ProcessRequest(scanContext, new DataverseConnectionSettings());
		}

		// Stays true while there are more pages of entity definitions to fetch.
		private bool hasHandleForNextLink = true;
		private bool nextLinkRead = false;

		/// <summary>
		/// Returns early only when the __getEntitySetDescriptions test is off and useMetadataView
		/// passes the StringUtil.Xp check. The first URL selects four properties with change
		/// tracking on, or two without, and keeps only sets where IsPrivate is false.
		/// </summary>
		private void LoadEntitySetDescriptions(ExecutionContext scanContext)
		{
			/* Fetching the description and changetrackingenabled of the table from the entityset information. */
			base.PrepareRequest(scanContext);

			new DataverseConnectionSettings().WriteSettings(scanContext, dqi);

			if (!dqq.dM("__getEntitySetDescriptions", true) && !StringUtil.Xp(dqq.Ye("useMetadataView")))
				return;

			string scanProperties = enableChangeTracking ? "EntitySetName,Description,ChangeTrackingEnabled,LogicalName" : "EntitySetName,Description";

			this.P = dqi.wY("url") + "EntityDefinitions?$select=" + StringUtil.Xf(scanProperties) + "&$filter=" + StringUtil.Xf("IsPrivate eq false");

			// ReadEntitySetRecord replaces P between pages and clears hasHandleForNextLink on a
			// page without a next link.
			while (hasHandleForNextLink)
			{
				nextLinkRead = false;
				FetchEntitySetSchema(scanContext, P);
			}
		}

		/// <summary>
		/// The request carries OData-MaxVersion 4.0, a JSON accept header and the token, and the
		/// "/json/value" path is passed to AggregateDefaults. An HttpStatusException with
		/// entityResponse.r() equal to 401 becomes an ODataException with code "401". Other status
		/// errors are rethrown unchanged.
		/// </summary>
		private void FetchEntitySetSchema(ExecutionContext query, string getEntitySetSchemaUrl)
		{
			HttpRequest entityRequest = new HttpRequest(dqi, ConnectionHelper.yB(query));
			entityRequest.xB((ILogger)query.RG("logger"));

			entityRequest.g("OData-MaxVersion", "4.0");
			entityRequest.g("accept", "application/json");
			entityRequest.KM(dqi.wY("token"));
			entityRequest.Mw(getEntitySetSchemaUrl);

			ODataRequestContext entityResponse = new ODataRequestContext(entityRequest);
			HttpClientHelper rResponse = new HttpClientHelper();

			try
			{
				string jsonResult = rResponse.K(entityResponse, "GET");
				AggregateDefaults oST = new AggregateDefaults(query);
				oST.P("/json/value");
				oST.F((IFieldSink)this);
				oST.K(jsonResult);
			}
			catch (HttpStatusException ex)
			{
				if (entityResponse.r() == 401)
				{
					throw new ODataException("401", StringUtil.lH(ex));
				}

				throw;
			}
		}
		#region Interface Implementations
		/// <summary>
		/// Excluded sets return before base.ApplyEntitySetFields, so they are never listed. Sets
		/// missing from cacheMap still pass through, just without the cached description.
		/// </summary>
		public override void ApplyEntitySetFields(EntityRecord record)
		{
			string entitySetName = record.wY("name").ToLower();
			if (EntitySetLoader.IsExcludedEntity(entitySetName))
				return;

			if (this.cacheMap.ContainsKey(entitySetName))
			{
				EntitySetInfo entityInfo = cacheMap.K(entitySetName);
				record.TO("Description", entityInfo.GetDescription());

				if (enableChangeTracking)
				{
					record.TO("other:supportschangetracking", entityInfo.GetChangeTracking());
					record.TO("other:logicalname", entityInfo.GetLogicalName());
				}
			}

			base.ApplyEntitySetFields(record);
		}
		#endregion

		/// <summary>
		/// changetrackingenabled is read only when change tracking is on and stays null otherwise.
		/// Excluded names are not cached.
		/// </summary>
		public void ReadEntitySetRecord(ExecutionContext scanContext)
		{
			EntityRecord lresult = scanContext.Be();
			string entitySetName = lresult.wY("entitysetname");
			string tableLogicalName = lresult.wY("logicalname");
			string description = lresult.wY("description.userlocalizedlabel.label");
			string changeTrackingSupported = enableChangeTracking ? lresult.wY("changetrackingenabled") : null;

			if (!IsExcludedEntity(entitySetName))
				cacheMap.E(entitySetName.ToLower(), new EntitySetInfo(entitySetName, tableLogicalName, description, changeTrackingSupported));

			if (!nextLinkRead)
			{
				if (!StringUtil.Xp(lresult.wY("@odata.nextLink")))
				{
					P = lresult.wY("@odata.nextLink");
				}
				else
					hasHandleForNextLink = false;

				nextLinkRead = true;
			}
		}

		/// <summary>
		/// AddExtraValues appends one value for each of these two columns, in the order they are
		/// registered here.
		/// </summary>
		protected internal override void RegisterExtraColumns()
		{
			base.RegisterExtraColumns();

			this.i.h("other:supportschangetracking", 11);
			this.i.h("other:logicalname", 12);
		}

		/// <summary>
		/// With change tracking off, every row gets "false" and null whatever the JSON holds.
		/// </summary>
		protected internal override void AddExtraValues(AttributeDefinition2 record, EntityRecord json, string parentKey, string parentValue)
		{
			base.AddExtraValues(record, json, parentKey, parentValue);

			record.Add(enableChangeTracking ? StringUtil.MS(json.wY(""), "false") : "false");
			record.Add(enableChangeTracking ? StringUtil.MS(json.wY("other:logicalname"), null) : null);
		}

		// Entity sets that are not exposed as tables.
		public static bool IsExcludedEntity(string entitySetName)
		{
			bool skipEntitySetName = excludedEntitySets.ContainsKey(entitySetName.ToLower());
			return skipEntitySetName;
		}


		/// <summary>
		/// Only the keys are consulted, by IsExcludedEntity.
		/// </summary>
		static EntitySetLoader()
		{
			excludedEntitySets = new ColumnMap<string, string>();

			excludedEntitySets.E("entities", "");
			excludedEntitySets.E("optionsets", "");
			excludedEntitySets.E("attributes", "");
			excludedEntitySets.E("calendarrules", "");
			excludedEntitySets.E("postregardings", "");
			excludedEntitySets.E("complexcontrols", "");
			excludedEntitySets.E("similarityrules", "");
			excludedEntitySets.E("principalentitymaps", "");
			excludedEntitySets.E("runtimedependencies", "");
			excludedEntitySets.E("timestampdatemappings", "");
			excludedEntitySets.E("languageprovisioningstates", "");
			excludedEntitySets.E("subscriptionsyncentriesoffline", "");
			excludedEntitySets.E("subscriptionsyncentriesoutlook", "");
			excludedEntitySets.E("subscriptionstatisticsofflineset", "");
			excludedEntitySets.E("subscriptionstatisticsoutlookset", "");
			excludedEntitySets.E("subscriptionmanuallytrackedobjects", "");
			excludedEntitySets.E("systemusersyncmappingprofilescollection", "");
			excludedEntitySets.E("teamsyncattributemappingprofilescollection", "");
		}

		/// <summary>
		/// A fixed cache entry. changeTracking holds the raw changetrackingenabled text, or null
		/// when loading ran without change tracking.
		/// </summary>
		private sealed class EntitySetInfo
		{
			private readonly string entitySetName;
			private readonly string description;
			private readonly string logicalName;
			private readonly string changeTracking;

			public EntitySetInfo(string entitySetName, string logicalName, string description, string changeTracking)
			{
				this.entitySetName = entitySetName;
				this.logicalName = logicalName;
				this.description = description;
				this.changeTracking = changeTracking;
			}

			public string GetLogicalName()
			{
				string tableLogicalName = this.logicalName;

				return tableLogicalName;
			}

			public string GetDescription()
			{
				string tableDescription = this.description;

				return tableDescription;
			}

			public string GetChangeTracking()
			{
				string isChangeTrackingSupported = this.changeTracking;

				return isChangeTrackingSupported;
			}
		}
	}
}
