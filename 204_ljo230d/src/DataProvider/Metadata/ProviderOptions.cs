/*
 * Registers two option tables, CRMOptions and ERPOptions. Each is started by ProviderMappings.r
 * and then given its own handler type and orderedColumnNames list. GetOptionsKey picks a table
 * from the Edition property and returns null when the edition fails StringUtil.Xp or matches
 * neither list.
 */
using System;

namespace DataProvider.Metadata
{
	internal class ProviderOptions : ProviderOptionsBase
	{
		public override void RegisterOptions()
		{
			MappingTable oCM = new MappingTable();
			ProviderMappings.r(oCM);
			oCM.b(MappingKey.driverCompatibleVersion, (object)false);
			oCM.b(MappingKey.deleteViewName, DefaultMapping.bsu);
			oCM.b(MappingKey.tableInterfaceClassName, typeof(ChangeTrackingQueryHandler));
			oCM.b(MappingKey.orderedColumnNames, new string[] { "modifiedon" });

			// Only CRMOptions can get the ChangeTrackingEnabled column mapping, and only when
			// IsChangeTrackingEnabledOn holds for this.Ce().
			if (DataverseConnectionSettings.IsChangeTrackingEnabledOn(this.Ce()))
				oCM.b(MappingKey.columnMappings, new string[] { "ChangeTrackingEnabled=other:supportschangetracking" });

			this.S("CRMOptions", oCM);

			MappingTable erpOptions = new MappingTable();
			ProviderMappings.r(erpOptions);
			erpOptions.b(MappingKey.driverCompatibleVersion, (object)true);
			erpOptions.b(MappingKey.deleteViewName, DefaultMapping.bsu);
			erpOptions.b(MappingKey.tableInterfaceClassName, typeof(QueryTranslatorSetup));
			erpOptions.b(MappingKey.orderedColumnNames, new string[]
			{
				"ModifiedDate",
				"SKS_EFT_AcctModifiedDate",
				"ModifiedDateTime1",
				"PlannedOrderModifiedDateTime",
				"ModifiedDT",
				"OrderModifiedDateTime",
				"ModifiedOn",
				"PurchaseOrderResponseLastModificationDateTime",
				"ModifyDate",
				"LastUpdateDate",
				"UndiscountedCashFlowLastUpdatedDate",
				"RecoverableAmountLastUpdatedDate",
				"DateUpdated",
				"ModifiedTimestamp",
				"AccountEntryModifiedDate",
				"SysModifiedDateTime",
				"LastModifiedDateTime",
				"LastModifiedOn",
				"LastUpdatedDateTime",
				"MostRecentModifiedDate",
				"System_ModifiedDateTime",
				"SysRowVersionNumber",
				"SysRecVersion",
				"SysRowVersion"
			});

			this.S("ERPOptions", erpOptions);

		}

		/// <summary>
		/// The CRM list is checked first, so an edition found in both lists gets CRMOptions.
		/// </summary>
		protected internal override string GetOptionsKey()
		{
			string edition = this.Ce().Ye("Edition");

			if (!StringUtil.Xp(edition))
			{
				if (StringUtil.Mc(EditionLists.CrmEditions, edition.ToLower()))
					return "CRMOptions";

				if (StringUtil.Mc(EditionLists.ErpEditions, edition.ToLower()))
					return "ERPOptions";
			}
			return null;
		}
	}
}
