/*
 * Runs a Dataverse entity query that builds the OData Prefer header and, with change tracking on,
 * requests tracked changes and fills the delta columns on each record. Execute stores the query
 * context before ProcessRequest. OnInitialize reads the flags, collects generated preferences in
 * fheaders and merges them with any user Prefer header through AppendUserDefinedPreferHeader.
 * InitChangeTracking decides between a full and a delta read and leaves that choice in shouldAddV.
 * ApplyDeltaFields then uses shouldAddV together with the first delta token it extracts, and
 * MapAttributeNames ties the annotated response names to the column names.
 */
using System;

namespace DataProvider.Metadata
{
	internal partial class ChangeTrackingQuery : ODataEntityHandlerBase, ICommand
	{

		/// <summary>
		/// These flags are read in OnInitialize. includeLookUpLogicalName also widens the
		/// include-annotations value to "*".
		/// </summary>
		private bool includeFormattedValues;
		private bool includeLookUpLogicalName;
		private bool enableChangeTracking;
		private QueryContext queryContext;
		/// <summary>
		/// Holds generated Prefer preference names and values. AppendUserDefinedPreferHeader joins
		/// them into preferHeader.
		/// </summary>
		private ColumnMap<string, string> fheaders = new ColumnMap<string, string>();
		/// <summary>
		/// Stays null until OnInitialize creates it. It holds the combined Prefer text and starts
		/// with the user's own Prefer value when there is one.
		/// </summary>
		private TextBuilder preferHeader = null;
		/// <summary>
		/// Becomes true once ExtractDeltaToken stores a token. From then on ApplyDeltaFields writes
		/// the stored token instead of parsing each record's link.
		/// </summary>
		private bool customDeltaToken = false;
		/// <summary>
		/// Set to Full when GetDeltaTokenFilter returns null, that is when the query has no
		/// condition, and to Delta when a DeltaToken filter supplied a token. Only Delta makes
		/// ApplyDeltaFields set deltaisdeleted.
		/// </summary>
		private DeltaState shouldAddV;
		private string nextDeltaToken;
		/// <summary>
		/// Filled on first use by LoadPrimaryKeys and holds at most two key columns. That is enough
		/// for SetPrimaryKeyValue to tell a single-column key from a composite one.
		/// </summary>
		ColumnList<AttributeMetadata> normalizedPrimaryKeys;

		/// <summary>
		/// queryContext is taken before ProcessRequest because InitChangeTracking,
		/// GetDeltaTokenFilter and LoadPrimaryKeys all read it.
		/// </summary>
		public void Execute(ExecutionContext scanContext)
		{
			k = new ChangeTrackingQueryTranslator();
			this.queryContext = ((QueryCommand)scanContext.RG("query")).qK();
			ProcessRequest(scanContext, new DataverseConnectionSettings());
		}


		#region Protected Methods

		/// <summary>
		/// Walks the 1-based header:name#N entries looking for Prefer. Each match rebuilds
		/// preferHeader from that header's value and appends the generated preferences the value
		/// does not already name, so the last matching header wins and its index is kept.
		/// </summary>
		protected internal override void OnInitialize()
		{
			includeFormattedValues = dqq.dM("IncludeFormattedValues", false);
			enableChangeTracking = dqq.dM("EnableChangeTracking", false);
			includeLookUpLogicalName = dqq.dM("IncludeLookUpLogicalName", false);

			// "*" requests all annotations. Otherwise only the FormattedValue annotation is
			// requested.
			string includeAnnotations = includeLookUpLogicalName ? "*" : "OData.Community.Display.V1.FormattedValue";

			// 5000 is the fallback. For example, pagesize 1000 adds an odata.maxpagesize entry,
			// while 5000 adds none.
			int pagesize = dqq.ds("pagesize", 5000);

			if (pagesize != 5000)
				fheaders.E("odata.maxpagesize", StringUtil.XX(pagesize));

			// Define the annotations which will be included in the response.
			if (includeFormattedValues || includeLookUpLogicalName)
				fheaders.E("odata.include-annotations", "\"" + includeAnnotations + "\"");

			// InitChangeTracking can throw a 500 error for an unsupported table or filter before
			// any header is merged.
			if (enableChangeTracking)
				InitChangeTracking();

			int headerNamesCount = dqi.wf("header:name");
			int preferHeaderIndex = 1;
			int customPreferIndex = -1;

			while (preferHeaderIndex <= headerNamesCount)
			{
				string headerName = dqi.wY("header:name#" + preferHeaderIndex);

				// Check if the user supplied a prefer header and merge it with the generated prefer values.
				if (StringUtil.Mh(headerName, "Prefer"))
				{
					string preferHeaderValue = dqi.wY("header:value#" + preferHeaderIndex);
					preferHeader = new TextBuilder();
					preferHeader.wn(preferHeaderValue);
					AppendUserDefinedPreferHeader(preferHeaderValue);
					customPreferIndex = preferHeaderIndex;
				}

				preferHeaderIndex++;
			}

			// With no Prefer header from the user, the text is built from the generated
			// preferences alone.
			if (customPreferIndex == -1)
			{
				preferHeader = new TextBuilder();
				AppendUserDefinedPreferHeader("");
			}

			// The Prefer name and value go to the user's Prefer index, so that pair is
			// overwritten, or else to count + 1. For example, two headers with no Prefer give
			// header:name#3 and header:value#3.
			if (!StringUtil.Xp(preferHeader.ToString()))
			{
				dqi.TO("header:name#" + (customPreferIndex == -1 ? headerNamesCount + 1 : customPreferIndex), "Prefer");
				dqi.TO("header:value#" + (customPreferIndex == -1 ? headerNamesCount + 1 : customPreferIndex), preferHeader.ToString());
			}
		}

		/// <summary>
		/// If StringUtil.wt finds $skiptoken in the inherited value, the result is cut from the
		/// piece StringUtil2.A returns at the $skiptoken position. endIndex is that piece's length,
		/// or the index of its first '&amp;' when there is one. Any other value is returned
		/// unchanged.
		/// </summary>
		protected internal override String ExtractSkipToken(String er, String ePT)
		{
			String value = base.ExtractSkipToken(er, ePT);
			String res;

			if (StringUtil.wt(value, "$skiptoken", true))
			{
				String skiptokenValue = StringUtil2.A(value, value.IndexOf("$skiptoken"));
				int endIndex = skiptokenValue.Length;

				if (skiptokenValue.IndexOf("&") > -1)
					endIndex = skiptokenValue.IndexOf("&");

				skiptokenValue = StringUtil2.V(skiptokenValue, 0, endIndex);

				res = skiptokenValue;
			}
			else
				res = value;

			return res;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Builds a map from lower-cased response names to lower-cased column names.
		/// _lookuplogicalname and _display columns are keyed by their internal name plus the
		/// annotation suffix, but only when the matching flag is on. Otherwise they fall into the
		/// general branch like any other column.
		/// </summary>
		public override ColumnMap<string, string> MapAttributeNames(AttributeMetadata[] columns, bool keepEtagColumns, bool option)
		{
			ColumnMap<string, string> nameMap = new ColumnMap<string, string>();

			// With dqm set, all three etag spellings point to the single etag column.
			if (dqm)
			{
				nameMap.E("_@etag", "etag");
				nameMap.E("entry:entry_etag", "etag");
				nameMap.E("odata.etag", "etag");
			}

			foreach (AttributeMetadata column in columns)
			{
				bool isDisplayColumn = StringUtil.i(column.S(), "_display", true);
				bool isLookUpLogicalNameColumn = StringUtil.i(column.S(), "_lookuplogicalname", true);
				string internalName;

				if (isLookUpLogicalNameColumn && includeLookUpLogicalName)
				{
					internalName = column.pX("other:internalcolumnname") + "@Microsoft.Dynamics.CRM.lookuplogicalname";
					nameMap.E(internalName.ToLower(), column.S().ToLower());
				}
				else if (isDisplayColumn && includeFormattedValues)
				{
					internalName = column.pX("other:internalcolumnname") + "@OData.Community.Display.V1.FormattedValue";
					nameMap.E(internalName.ToLower(), column.S().ToLower());
				}
				else
				{
					// Columns are skipped when the internal name fails StringUtil.Xp, starts with
					// "EvdeFen." or is marked as navigation. A slash becomes an underscore, so a/b
					// becomes a_b. No entry is added when the result passes StringUtil.Mh against
					// column.S().
					internalName = column.pX("other:internalcolumnname");

					if (StringUtil.Xp(internalName) || internalName.IndexOf("EvdeFen.") == 0 || StringUtil.My(column.pX("other:isnavigation"), false))
						continue;

					internalName = internalName.Replace("/", "_");

					if (StringUtil.Mh(internalName, column.S()))
						continue;

					// The name is lower-cased before the etag test, which compares against
					// lowercase "etag". For example, ETag1 becomes etag1, and the remaining "1"
					// then goes through StringUtil.ll.
					internalName = internalName.ToLower();

					// The etag columns are already mapped above.
					if (!keepEtagColumns && dqm && internalName.IndexOf("etag") == 0 && (internalName.Length == 4 || StringUtil.ll(StringUtil2.A(internalName, 4))))
						continue;

					nameMap.E(internalName.ToLower(), column.S().ToLower());
				}
			}

			return nameMap;
		}

		/// <summary>
		/// Delta columns are set only when change tracking is on. base.ApplyDeltaFields runs for
		/// every record either way.
		/// </summary>
		public override void ApplyDeltaFields(EntityRecord record)
		{
			if (enableChangeTracking)
			{
				// In Full mode deltaisdeleted is not written. In Delta mode a deleted record also
				// gets its id copied into a single-column key.
				if (shouldAddV == DeltaState.Delta)
				{
					if (StringUtil.Mh(record.wY("deltaoperation"), "deleted"))
					{
						record.TO("deltaisdeleted", "true");
						SetPrimaryKeyValue(record, record.wY("id"));
					}
					else
					{
						record.TO("deltaisdeleted", "false");
					}
				}

				// The first record that carries a deltaLink has its token extracted. Every later
				// record then gets that stored token, even when its own link is empty.
				if (!customDeltaToken)
				{
					string deltaLink = record.wY("nextdeltatoken");

					if (!StringUtil.Xp(deltaLink))
						record.TO("nextdeltatoken", ExtractDeltaToken(deltaLink));
				}
				else
				{
					record.TO("nextdeltatoken", nextDeltaToken);
				}
			}

			base.ApplyDeltaFields(record);
		}

		public string GetDefaultText()
		{
			string qe = "";
			return qe;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Throws a 500 error unless HasChangeTrackingEntity holds for the query's table. The two
		/// element-map pairs are written at indexes count and count + 1. For example, three
		/// existing paths put nextdeltatoken at 3 and deltaoperation at 4.
		/// </summary>
		private void InitChangeTracking()
		{
			if (DataverseConnectionSettings.HasChangeTrackingEntity(dqq, queryContext.S()))
			{
				fheaders.E("odata.track-changes", "");

				int elementMapCount = dqi.wf("elementmap:path");
				dqi.Yd("elementmap:name", "nextdeltatoken", elementMapCount);
				dqi.Yd("elementmap:path", "[@odata.deltaLink]", elementMapCount);
				dqi.Yd("elementmap:name", "deltaoperation", elementMapCount + 1);
				dqi.Yd("elementmap:path", "value/reason", elementMapCount + 1);

				// A token from the filter is sent as "$deltatoken=<token>&" in customqueryoptions,
				// and the null check chooses the delta mode.
				string deltaToken = GetDeltaTokenFilter();

				if (!StringUtil.Xp(deltaToken))
					dqi.TO("customqueryoptions", "$deltatoken=" + deltaToken + "&");

				shouldAddV = deltaToken == null ? DeltaState.Full : DeltaState.Delta;
			}
			else
			{
				string errorCode = "500";
				string errorMessage = "The change tracking feature is not supported for the [{0}] table.";
				object[] errorMessageArgs = new object[] { queryContext.S() };

				throw ErrorFactory.CreateError(errorCode, errorMessage, errorMessageArgs);
			}
		}

		/// <summary>
		/// Returns null when the query has no condition. Any condition that is not a DeltaToken
		/// comparison, or a comparison whose value comes out null, ends in a 500 error, so no other
		/// filter can be combined with change tracking.
		/// </summary>
		private string GetDeltaTokenFilter()
		{
			Condition criteria = queryContext.LC();

			if (criteria == null)
				return null;

			if (DataverseConnectionSettings.IsDeltaTokenFilter(dqq, criteria, queryContext.S()))
			{
				string deltaToken = ((ComparisonCondition)criteria).E().Lk().J((string)null);

				if (deltaToken != null)
					return StringUtil.Xf(deltaToken);
			}

			throw ErrorFactory.CreateError("500", "The filters are not supported when change tracking is enabled.", new object[0]);
		}

		/// <summary>
		/// The text after '?' is passed to StringUtil.wN together with a name list and a value
		/// list. The value at the position of $deltatoken among the names becomes nextDeltaToken.
		/// </summary>
		private string ExtractDeltaToken(string deltaLink)
		{
			int queryIndex = deltaLink.IndexOf("?");

			if (queryIndex != -1)
			{
				AttributeDefinition2 parameterNames = new AttributeDefinition2();
				AttributeDefinition2 parameterValues = new AttributeDefinition2();
				StringUtil.wN(StringUtil2.A(deltaLink, queryIndex + 1), parameterNames, parameterValues);

				int deltaTokenIndex = parameterNames.IndexOf("$deltatoken");

				if (deltaTokenIndex != -1)
					nextDeltaToken = (string)parameterValues.c(deltaTokenIndex);
			}

			// A deltaLink with no '?' or no $deltatoken ends in a 500 error with "-1" as its
			// detail.
			if (nextDeltaToken == null)
			{
				string errorCode = "500";
				string errorMessage = "Error when trying to retrieve the delta token. Error: {0}";
				object[] errorMessageArgs = new object[] { "-1" };

				throw ErrorFactory.CreateError(errorCode, errorMessage, errorMessageArgs);
			}

			customDeltaToken = true;
			return nextDeltaToken;
		}

		/// <summary>
		/// Returns early for ids that StringUtil.Xp flags. The key list is loaded on the first call
		/// only and reused for later records.
		/// </summary>
		private void SetPrimaryKeyValue(EntityRecord record, string id)
		{
			if (StringUtil.Xp(id))
				return;

			if (normalizedPrimaryKeys == null)
				LoadPrimaryKeys();

			// Only single column keys can be filled from the record id.
			if (normalizedPrimaryKeys.F() > 1)
				return;

			record.TO(normalizedPrimaryKeys.S(0).S().ToLower(), id);
		}

		/// <summary>
		/// Collects the columns for which NN() holds from ConnectionHelper.K for the query's table.
		/// It stops once F() exceeds 1, because SetPrimaryKeyValue only compares that count with 1.
		/// </summary>
		private void LoadPrimaryKeys()
		{
			normalizedPrimaryKeys = new ColumnList<AttributeMetadata>();
			AttributeMetadata[] columns = ConnectionHelper.K((ConnectionInfo)dqq, queryContext.S());

			foreach (AttributeMetadata column in columns)
			{
				if (column.NN())
					normalizedPrimaryKeys.Add(column);

				if (normalizedPrimaryKeys.F() > 1)
					break;
			}
		}

		#endregion
	}
}
