/*
 * Links an existing entity to another one through a navigation property by sending a copy request.
 * CreateAssociation first requires both insert and update support. It reads the source table's
 * columns to find the key type and the navigation column's target table and cardinality, then
 * resolves the target key type. It fills Parameters with the OData version, source and destination
 * ids, the destination entity set and the method, and sends them through ConnectionCopyProcedure.
 * Execute runs ConfigureRequest before CreateAssociation. Unless the query is a procedure call,
 * the response comes back through Commit, which finishes the context.
 */
using System;
using Compression;
namespace Compression {
	internal class AssociationRequest : ODataRequestWriter, IRequestPart, IResponseSink {
		/// <summary>
		/// Passed to BuildTableHref and GetTable when building hrefs and content format.
		/// </summary>
		protected internal bool ForceAbsolute = false;
		/// <summary>
		/// When false, hrefs are plain concatenation of ServiceUrl and table name instead of
		/// BuildTableHref output.
		/// </summary>
		protected internal bool UseRelativeUrls = true;
		/// <summary>
		/// Overwritten by CreateAssociation with the target table's key type, or "Edm.String" as a
		/// fallback.
		/// </summary>
		protected internal string EntityTypeName = "";
		public string GetBlankString() {
			string result = "";
			return result;
		}
		public void Execute(IRequestContext context) {
			this.ConfigureRequest(context);
			CreateAssociation(context);
		}
		public void CreateAssociation(IRequestContext context) {
			bool canInsert = Connection.SupportsFeature(ProviderFeature.Insert);
			bool canUpdate = Connection.SupportsFeature(ProviderFeature.Update);
			// Both features are needed. A provider with only one of them is rejected before any
			// metadata is read.
			if ((!canInsert || !canUpdate)) {
				throw ResourceFormatter.CreateError("CreateAssociation", "The provider does not allow the \"{0}\" operation.", "CreateAssociation");
			}
			string fromTable = Context.GetValue("fromtable");
			ColumnInfo[] columns = UriFormatter.GetColumns(Connection, fromTable);
			string fromKeyType = "";
			string targetTable = "";
			string navigationProperty = context.GetValue("tonavigationproperty");
			bool isCollection = false;
			int i = 0;
			// Scans every source column. If there are several key columns, the last one's type
			// wins, and so does the last navigation column whose internal name matches
			// case-insensitively.
			while ((i < columns.Length)) {
				if (columns[i].IsKey()) {
					fromKeyType = columns[i].GetAttribute("other:internaldatatype");
				} else {
					if ((StringUtil.ToBool(columns[i].GetAttribute("other:isnavigation"), false) && StringUtil.EqualsIgnoreCase(columns[i].GetAttribute("other:internalcolumnname"), navigationProperty))) {
						targetTable = columns[i].GetAttribute("other:navgationreftable");
						isCollection = StringUtil.ToBool(columns[i].GetAttribute("other:naviscollection"), false);
					}
				}
				i++;
			}
			// Falls back to the "url" parameter when no service URL was configured.
			if (StringUtil.IsNullOrEmpty(ServiceUrl)) {
				ServiceUrl = Parameters.Get("url");
			}
			if (StringUtil.IsNullOrEmpty(targetTable)) {
				throw new CodedException("500", ((("Unable to perform an association on [" + navigationProperty) + "]. ") + "Could not identify a matching EntitySet to reference the existing entity from."));
			}
			string targetHref = (UseRelativeUrls ? ODataRequestWriter.BuildTableHref(ServiceUrl, targetTable, context, ForceAbsolute) : (ServiceUrl + targetTable));
			string sourceHref = (UseRelativeUrls ? ODataRequestWriter.BuildTableHref(ServiceUrl, fromTable, context, ForceAbsolute) : (ServiceUrl + fromTable));
			// Only the first key column of the target table sets the type. If the columns cannot
			// be retrieved, the matching error message is turned into an "Edm.String" fallback,
			// and any other CodedException is rethrown.
			try {
				columns = UriFormatter.GetColumns(Connection, targetTable);
				i = 0;
				while ((i < columns.Length)) {
					if (columns[i].IsKey()) {
						EntityTypeName = columns[i].GetAttribute("other:internaldatatype");
						break;
					}
					i++;
				}
			}
			catch (CodedException ex) {
				if (StringUtil.EqualsIgnoreCase(StringUtil.GetMessage(ex), ResourceFormatter.Format("Unable to retrieve columns for table [{0}].", targetTable))) {
					EntityTypeName = "Edm.String";
				} else {
					throw;
				}
			}
			// True if either property is true: convertdatetimetogmt is checked first, then
			// ConvertToGMT.
			bool convertToGmt = (Connection.GetBoolProperty("convertdatetimetogmt", false) ? Connection.GetBoolProperty("convertdatetimetogmt", false) : Connection.GetBoolProperty("ConvertToGMT", false));
			double version = this.GetNumericVersion();
			// Forces a dot separator whatever the culture, so 2.5 printed as "2,5" becomes "2.5".
			Parameters.Set("odataversion", version.ToString().Replace(',', '.'));
			this.ApplyContentFormat(Parameters, UriFormatter.GetTable(context, fromTable, ForceAbsolute));
			// A ready-made id from the context wins. Otherwise the id takes the shape sourceHref +
			// "(" + formatted key + ")/", for example ".../Orders(<key>)/".
			if ((!StringUtil.IsNullOrEmpty(context.GetValue("UrlId")))) {
				Parameters.Set("sourceid", context.GetValue("UrlId"));
			} else {
				Parameters.Set("sourceid", ((((sourceHref + "(") + FormatKeyValue(fromKeyType, context.GetValue("fromid"), version, "", convertToGmt, this.GetDateFormat(), this.GetDateTimeFormat(), this.GetDateTimeOffsetFormat(), "", true)) + ")/")));
			}
			Parameters.Set("destinationentityset", navigationProperty);
			if ((!StringUtil.IsNullOrEmpty(context.GetValue("ToUrlId")))) {
				Parameters.Set("destinationid", context.GetValue("ToUrlId"));
			} else {
				Parameters.Set("destinationid", ((((targetHref + "(") + FormatKeyValue(EntityTypeName, context.GetValue("toid"), version, "", convertToGmt, this.GetDateFormat(), this.GetDateTimeFormat(), this.GetDateTimeOffsetFormat(), "", true)) + ")/")));
			}
			if ((!StringUtil.IsNullOrEmpty(context.GetValue("")))) {
				Parameters.Set("method", context.GetValue("").ToUpper());
			} else {
				// A single-valued navigation defaults to PUT. A collection navigation leaves the
				// method unset.
				if ((!isCollection)) {
					Parameters.Set("method", "PUT");
				}
			}
			QueryOperation query = ((QueryOperation)(context.GetObject("query")));
			bool isProcedureCall = (query != null && query.IsProcedureCall());
			// For procedure calls no sink is passed, so completion is signalled right here with
			// Success=true rather than through Commit.
			context.SendRequest(new ConnectionCopyProcedure(), Parameters, (isProcedureCall ? null : this));
			if ((isProcedureCall)) {
				context.SetOutput("Success", "true");
				context.Finish();
			}
		}
		/// <summary>
		/// Thin pass-through to ODataFormatter.FormatLiteralWithOptions, used for both the source
		/// and destination keys.
		/// </summary>
		public string FormatKeyValue(string type, string value, double version, string enumType, bool convertToGmt, string dateFormat, string dateTimeFormat, string dateTimeOffsetFormat, string timeZone, bool quote) {
			string result = ODataFormatter.FormatLiteralWithOptions(type, value, version, enumType, convertToGmt, dateFormat, dateTimeFormat, dateTimeOffsetFormat, timeZone, quote);
			return result;
		}
		/// <summary>
		/// Sink callback for non-procedure requests. It ignores the response content and only
		/// finishes the context.
		/// </summary>
		public void Commit(BatchResponse response) {
			Context.Finish();
		}
	}
}
