/*
 * Lists custom record types. When the input gives neither internalid nor scriptid, it first passes
 * a PvZ to T to collect the account's custom record type references, excluding inactive ones, and
 * adds each reference's ids to byu as indexed entries. Otherwise the ids given become a single
 * reference. It then passes a PrO to T, asking for ten child lists, and writes one output row per
 * collected record. pz appends each result set it receives to i, and i is cleared before each T
 * call, so each loop reads only what was added during that call.
 */
using System;
using EvdeFen.DotNet.ExcelCommand;
using EvdeFen.Seven;

namespace dno150U
{
	/// <summary>
	/// Lists custom record types.
	/// </summary>
	internal class PgK : Pgb, Um, TX
	{

		#region Version

		/// <summary>
		/// Returns version information.
		/// </summary>
		/// <returns>Version information.</returns>
		public string @is()
		{
			// Builds a fixed info block with one description and wildcard input and output
			// entries, and returns it as a single string.
			PHU info = new PHU();
			info.ac("<rsb:info                     desc='Lists custom record information for one or many custom record types.'>");
			info.ac("<input name='*'               desc='Inputs may vary for various operations.' />");
			info.ac("<output name='*'              desc='Entities may be returned with many values.' />");
			info.ac("</rsb:info>");
			string result = info.ToString();
			return result;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <param name="input">Input settings for the command</param>
		public void ps(PnY input)
		{
			d(input);
			// flag is true only when input.Gl yields 0 for both internalid and scriptid. That case
			// lists every custom record type instead of the ones named.
			bool flag = (input.Gl("internalid") == 0 && input.Gl("scriptid") == 0);
			if (flag)
			{
				// customRecordType and includeinactives=false are set before the reference lookup,
				// so only active custom record types are gathered.
				byu.@is("customizationtype", "customRecordType");
				byu.@is("includeinactives", "false");
				i.Clear();
				this.T(new PvZ(), input, byu, this);
				// aD is called on the four keys once, before any indexed entry is added, and not
				// again inside the loop.
				byu.aD("basereftype");
				byu.aD("type");
				byu.aD("internalid");
				byu.aD("scriptid");
				// Each reference in i adds one basereftype#, type#, internalid# and scriptid#
				// entry. The first two hold fixed values and the last two hold the reference's own
				// customizationref ids. For example, three references give three entries under
				// each key.
				for (int refIndex = 0; refIndex < this.i.e(); refIndex++)
				{
					PbT customizationRef = (PbT)this.i.W(refIndex);
					byu.@is("basereftype#", "CustomizationRef");
					byu.@is("type#", "customRecordType");
					byu.@is("internalid#", customizationRef.Gz("customizationref_internalid"));
					byu.@is("scriptid#", customizationRef.Gz("customizationref_scriptid"));
				}
			}
			else
			{
				// When the caller named only one id, the other is set to an empty string. aV
				// yielding 0 for that key decides this, so both keys are set before the fixed base
				// type and type are added.
				flag = (byu.aV("internalid") == 0);
				if (flag)
				{
					byu.@is("internalid", "");
				}
				flag = (byu.aV("scriptid") == 0);
				if (flag)
				{
					byu.@is("scriptid", "");
				}
				byu.@is("basereftype", "CustomizationRef");
				byu.@is("type", "customRecordType");
			}
			// Each of these ten lists is read back from the record under its own name and written
			// to a column with Aggregate appended, e.g. childrenList to childrenListAggregate.
			byu.@is("listnames", "childrenList,formsList,linksList,managersList,onlineFormsList,parentsList,permissionsList,sublistsList,tabsList,translationsList");
			i.Clear();
			this.T(new PrO(), input, byu, this);
			// Each record in i gives one output row. Its columns are set with input.ii, and
			// input.Gi is called once per record after the last column.
			for (int rowIndex = 0; rowIndex < this.i.e(); rowIndex++)
			{
				PbT record = (PbT)this.i.W(rowIndex);
				// Most columns keep the attribute's name. The exceptions are record_internalid to
				// internalid, recordName to Name and enableDle to enableInlineEditing.
				input.ii("internalid", record.Gz("record_internalid"));
				input.ii("scriptid", record.Gz("scriptid"));
				input.ii("Name", record.Gz("recordName"));
				input.ii("accessType", record.Gz("accessType"));
				input.ii("allowAttachments", record.Gz("allowAttachments"));
				input.ii("allowNumberingOverride", record.Gz("allowNumberingOverride"));
				input.ii("allowQuickSearch", record.Gz("allowQuickSearch"));
				input.ii("description", record.Gz("description"));
				input.ii("disclaimer", record.Gz("disclaimer"));
				input.ii("enableInlineEditing", record.Gz("enableDle"));
				input.ii("enableMailMerge", record.Gz("enableMailMerge"));
				input.ii("enableNameTranslation", record.Gz("enableNameTranslation"));
				input.ii("enableNumbering", record.Gz("enableNumbering"));
				input.ii("includeName", record.Gz("includeName"));
				input.ii("isAvailableOffline", record.Gz("isAvailableOffline"));
				input.ii("isInactive", record.Gz("isInactive"));
				input.ii("isNumberingUpdateable", record.Gz("isNumberingUpdateable"));
				input.ii("isOrdered", record.Gz("isOrdered"));
				input.ii("numberingCurrentNumber", record.Gz("numberingCurrentNumber"));
				input.ii("numberingInit", record.Gz("numberingInit"));
				input.ii("numberingMinDigits", record.Gz("numberingMinDigits"));
				input.ii("numberingPrefix", record.Gz("numberingPrefix"));
				input.ii("numberingSuffix", record.Gz("numberingSuffix"));
				input.ii("owner_internalid", record.Gz("owner_internalid"));
				input.ii("owner_name", record.Gz("owner_name"));
				input.ii("showCreationDate", record.Gz("showCreationDate"));
				input.ii("showCreationDateOnList", record.Gz("showCreationDateOnList"));
				input.ii("showId", record.Gz("showId"));
				input.ii("showLastModified", record.Gz("showLastModified"));
				input.ii("showLastModifiedOnList", record.Gz("showLastModifiedOnList"));
				input.ii("showNotes", record.Gz("showNotes"));
				input.ii("showOwner", record.Gz("showOwner"));
				input.ii("childrenListAggregate", record.Gz("childrenList"));
				input.ii("formsListAggregate", record.Gz("formsList"));
				input.ii("linksListAggregate", record.Gz("linksList"));
				input.ii("managersListAggregate", record.Gz("managersList"));
				input.ii("onlineFormsListAggregate", record.Gz("onlineFormsList"));
				input.ii("parentsListAggregate", record.Gz("parentsList"));
				input.ii("permissionsListAggregate", record.Gz("permissionsList"));
				input.ii("sublistsListAggregate", record.Gz("sublistsList"));
				input.ii("tabsListAggregate", record.Gz("tabsList"));
				input.ii("translationsListAggregate", record.Gz("translationsList"));
				input.Gi();
			}
		}

		#endregion

		#region TX Implementation

		/// <summary>
		/// Receives the generated result sets. \n
		/// </summary>
		/// <param name="resultSet">The result set that is being returned.</param>
		public void pz(PbT resultSet)
		{
			// Result sets are appended unchanged in arrival order, and ps reads them back by index
			// as PbT.
			i.Add(resultSet);
		}

		#endregion

	}

}
