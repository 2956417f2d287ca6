/*
 * Runs a NetSuite search from a saved search id, from a query string of search-record XML, or by
 * continuing an earlier page. ps checks the inputs and sets limit and page size. With a rows@next
 * value, it resumes by passing a PrY to T. Otherwise it builds a search element whose namespace
 * and xsi:type come from a fixed mapping for four search types, or from table metadata for any
 * other type, and passes it with a Prw. WriteResults then writes each row collected in i through
 * WriteRow, which flattens netsuite: attributes, custom fields and paging data into columns.
 * currentInput and apiVersion carry state from ps into WriteRow.
 */
using System;
using EvdeFen.DotNet.ExcelCommand;
using EvdeFen.Seven;

namespace dno150U
{
	/// <summary>
	/// Provides functionality for the ExecuteSavedSearch command.
	/// </summary>
	internal class PgX : Pgb, Um, TX
	{

		#region Member Variables

		/// <summary>
		/// Set at the start of ps for WriteResults and WriteRow, which take no input parameter.
		/// </summary>
		private PnY currentInput;

		private string searchType = "";

		/// <summary>
		/// Uses the underscore form found in namespace URIs, e.g.
		/// urn:common_2013_1.platform.webservices.netsuite.com. It is replaced by byv's version
		/// when that is non-empty, and WriteRow reads its first four characters as a year.
		/// </summary>
		private string apiVersion = "2013_1";

		#endregion

		#region Version

		/// <summary>
		/// Returns version information.
		/// </summary>
		/// <returns>Version information.</returns>
		public string @is()
		{
			// No info block is provided for this command; an empty string is returned.
			string result = "";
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
			currentInput = input;
			d(input);

			bool flag = (!Pcg.IY(byv.Gz("version")));
			if (flag)
			{
				apiVersion = byv.Gz("version");
			}
			searchType = input.GE("searchtype");
			string savedSearchId = input.GE("savedsearchid");
			string searchXml = "";
			string queryString = input.GE("querystring");
			// searchtype is required together with either savedsearchid or querystring; a query
			// string can stand in for the saved search id.
			flag = ((!Pcg.IY(savedSearchId) || !Pcg.IY(queryString)) && !Pcg.IY(searchType));
			if (!flag)
			{
				throw PrL.X("ExecuteSavedSearch", "Both a SearchType and a SavedSearchId must be specified to execute a saved search.");
			}
			POH cache = (POH)input.Gx("language.service");
			PbT query = cache.Gb("_query");
			// limit always comes from the _query entry of the language.service object. pagesize is
			// copied only when byv has one.
			byu.@is("limit", query.Gz("limit"));
			flag = (!Pcg.IY(byv.Gz("pagesize")));
			if (flag)
			{
				byu.@is("pagesize", byv.Gz("pagesize"));
			}
			flag = (!Pcg.IY(queryString));
			if (flag)
			{
				byu.@is("isjoin", "true");
			}
			// rows@next carries "searchid|pageindex" as WriteRow writes it, split on '|'. For
			// example, "s1|2" resumes search s1 at page index 2 without rebuilding the search XML.
			flag = (!Pcg.IY(input.GE("rows@next")));
			if (flag)
			{
				string[] nextParts = Pcg.aP(input.GE("rows@next"), '|');
				byu.@is("searchid", nextParts[0]);
				byu.@is("pageindex", nextParts[1]);
				i.Clear();
				this.T(new PrY(), input, byu, this);
			}
			else
			{
				string namespaceUri = "";
				string searchTypeName = input.GE("SearchType");
				string savedSearchAttribute = "";
				string searchRecordType = "";
				// Entity and GroupMember map to the common namespace with Basic search records.
				// Item maps to accounting lists with ItemSearchAdvanced and Transaction to sales
				// transactions with TransactionSearchAdvanced. For example, Item with version
				// 2013_1 gives urn:accounting_2013_1.lists.webservices.netsuite.com.
				flag = searchTypeName.Equals("Entity");
				if (flag)
				{
					namespaceUri = "urn:common_" + apiVersion + ".platform.webservices.netsuite.com";
					searchRecordType = "EntitySearchBasic";
				}
				else
				{
					flag = searchTypeName.Equals("GroupMember");
					if (flag)
					{
						namespaceUri = "urn:common_" + apiVersion + ".platform.webservices.netsuite.com";
						searchRecordType = "GroupMemberSearchBasic";
					}
					else
					{
						flag = searchTypeName.Equals("Item");
						if (flag)
						{
							namespaceUri = "urn:accounting_" + apiVersion + ".lists.webservices.netsuite.com";
							searchRecordType = "ItemSearchAdvanced";
						}
						else
						{
							flag = searchTypeName.Equals("Transaction");
							if (flag)
							{
								namespaceUri = "urn:sales_" + apiVersion + ".transactions.webservices.netsuite.com";
								searchRecordType = "TransactionSearchAdvanced";
							}
							else
							{
								// Any other name is looked up as a table with sD. namespaceuri and
								// searchname of the first entry in i then replace both values.
								searchRecordType = searchTypeName;
								byu.@is("tablename", searchTypeName);
								byu.@is("connectionobject", byv.Gz(Tc.ave));
								i.Clear();
								((PnK)input).bG(new sD(), byu, this);
								PnZ tableInfo = (PnZ)i.W(0);
								namespaceUri = tableInfo.f("namespaceuri");
								searchRecordType = tableInfo.f("searchname");
							}
						}
					}
				}
				i.Clear();
				// A fresh search starts at page index 0, unlike the resumed path, which takes the
				// index from rows@next.
				byu.@is("pageindex", "0");
				flag = (!Pcg.IY(queryString));
				if (flag)
				{
					// The query string is appended after string.Format, so literal braces in it
					// are kept as written.
					searchXml = string.Format("<search xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n  <searchRecord xmlns:platformSearch=\"{1}\" xsi:type=\"platformSearch:{2}\">\r\n", apiVersion, namespaceUri, searchRecordType) + queryString + "  </searchRecord>\r\n</search>";
				}
				else
				{
					// The savedSearchId attribute is added only when savedsearchid is non-empty,
					// after Pcg.IS. For Transaction with id 42 the element opens as searchRecord
					// with xsi:type platformSearch:TransactionSearchAdvanced and
					// platformSearch:savedSearchId="42", as long as Pcg.IS leaves 42 unchanged.
					byu.@is("searchid", input.GE("SavedSearchId"));
					flag = (!Pcg.IY(input.GE("savedsearchid")));
					if (flag)
					{
						savedSearchAttribute = " platformSearch:savedSearchId=\"" + Pcg.IS(input.GE("savedsearchid")) + "\"";
					}
					searchXml = "<search xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n  <searchRecord xmlns:platformSearch=\"{1}\" xsi:type=\"platformSearch:{2}\"{3}>\r\n  </searchRecord>\r\n</search>";
					searchXml = string.Format(searchXml, apiVersion, namespaceUri, searchRecordType, savedSearchAttribute);
				}
				byu.@is("query", searchXml);
				i.Clear();
				this.T(new Prw(), input, byu, this);
			}
			// Both the resumed and the fresh paths end here, so rows are written the same way for
			// either.
			this.WriteResults();
		}

		private void WriteResults()
		{
			for (int rowIndex = 0; rowIndex < this.i.e(); rowIndex++)
			{
				PnZ row = (PnZ)this.i.W(rowIndex);
				WriteRow(row);
				currentInput.Gi();
			}
		}

		private void WriteRow(PnZ row)
		{
			// apiYear stays 2013 unless apiVersion has at least four characters, in which case
			// Pcg.Ij over PHX.e(apiVersion, 0, 4) supplies it. Below, only apiYear > 2013 matters.
			int apiYear = 2013;
			bool flag = (apiVersion.Length >= 4);
			if (flag)
			{
				apiYear = Pcg.Ij(PHX.e(apiVersion, 0, 4));
			}
			// Only netsuite: attributes for which row.X yields 1 are written. 9 is the length of
			// "netsuite:", and "_searchvalue" is then removed from the column name wherever it
			// occurs.
			Pes attributeNames = row.Y("netsuite:*");
			for (int index = 0; index < attributeNames.e(); index++)
			{
				string name = (string)attributeNames.W(index);
				flag = (row.X(name) == 1);
				if (flag)
				{
					string value = row.f(name);
					string columnName = PHX.W(name, 9);
					flag = columnName.Contains("_searchvalue");
					if (flag)
					{
						columnName = columnName.Replace("_searchvalue", "");
					}
					currentInput.ii(columnName, value);
				}
			}
			// 16 is the length of "netsuite:record_". These columns are written after the plain
			// netsuite: ones for each row.
			attributeNames = row.Y("netsuite:record_*");
			for (int index = 0; index < attributeNames.e(); index++)
			{
				string name = (string)attributeNames.W(index);
				string columnName = PHX.W(name, 16);
				string value = row.f(name);
				currentInput.ii(columnName, value);
			}
			// 19 is the length of "netsuite:searchRow_".
			attributeNames = row.Y("netsuite:searchRow_*");
			for (int index = 0; index < attributeNames.e(); index++)
			{
				string name = (string)attributeNames.W(index);
				string columnName = PHX.W(name, 19);
				string value = row.f(name);
				currentInput.ii(columnName, value);
			}
			// Custom field columns are named by internal id up to 2013 and by script id for later
			// years.
			string customFieldKey = "customfieldlist_customfield_internalid";
			flag = (apiYear > 2013);
			if (flag)
			{
				customFieldKey = "customfieldlist_customfield_scriptid";
			}
			// Indexes run from 1 up to and including row.X(customFieldKey); for example, 3 gives
			// indexes 1, 2 and 3.
			for (int index = 1; index < row.X(customFieldKey) + 1; index++)
			{
				string fieldName = row.e(customFieldKey, index);
				string fieldValue = row.e("customfieldlist_customfield_value", index);
				// For value, internal id, external id and type id alike, the _value attribute is
				// used, with the _searchvalue one only as a fallback when the first is null. The
				// columns are fieldName plus _internalid, _externalid or _typeid.
				flag = (fieldValue == null);
				if (flag)
				{
					fieldValue = row.e("customfieldlist_customfield_searchvalue", index);
				}
				currentInput.ii(fieldName, fieldValue);
				string internalId = row.e("customfieldlist_customfield_value_internalid", index);
				flag = (internalId == null);
				if (flag)
				{
					internalId = row.e("customfieldlist_customfield_searchvalue_internalid", index);
				}
				currentInput.ii(fieldName + "_internalid", internalId);
				string externalId = row.e("customfieldlist_customfield_value_externalid", index);
				flag = (externalId == null);
				if (flag)
				{
					externalId = row.e("customfieldlist_customfield_searchvalue_externalid", index);
				}
				currentInput.ii(fieldName + "_externalid", externalId);
				string typeId = row.e("customfieldlist_customfield_value_typeid", index);
				flag = (typeId == null);
				if (flag)
				{
					typeId = row.e("customfieldlist_customfield_searchvalue_typeid", index);
				}
				currentInput.ii(fieldName + "_typeid", typeId);
			}
			// internalid and externalid are set from their _searchvalue_internalid attributes only
			// when these are non-empty, after the attribute loops have run.
			flag = (!Pcg.IY(row.f("internalid_searchvalue_internalid")));
			if (flag)
			{
				currentInput.ii("internalid", row.f("internalid_searchvalue_internalid"));
			}
			flag = (!Pcg.IY(row.f("externalid_searchvalue_internalid")));
			if (flag)
			{
				currentInput.ii("externalid", row.f("externalid_searchvalue_internalid"));
			}
			// rows@next is written only when both searchid and pageindex are present. The
			// "searchid|pageindex" form matches the split in ps on the next call.
			flag = (!Pcg.IY(row.f("searchid")) && !Pcg.IY(row.f("pageindex")));
			if (flag)
			{
				currentInput.ii("rows@next", row.f("searchid") + "|" + row.f("pageindex"));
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
			// The cast to Pbg throws InvalidCastException for any result set of another type. The
			// stored row is what j() returns.
			PnZ row = ((Pbg)resultSet).j();
			i.Add(row);
		}

		#endregion

	}

}
