using System;
using dratenix;

namespace dratenix
{
	/// <summary>
	/// CrmExecuteOperation - Base class for execute operations against a DynamicsCRM source
	/// </summary>
	internal class CrmExecuteOperation
	{
		//
		// Data members
		//

		/// <summary>
		/// A HMb object to represent the source of data.
		/// </summary>
		protected internal HMb Server = null;

		/// <summary>
		/// The main HIT object.
		/// </summary>
		protected internal HIT Request = null;

		/// <summary>
		/// The settings of the connection.
		/// </summary>
		protected internal HIT Connection;

		/// <summary>
		/// The CRM version that was inferred from the connection.
		/// </summary>
		protected internal string CrmVersion = null;

		/// <summary>
		/// Whether the legacy services are used or not
		/// </summary>
		protected internal bool UsesLegacyServices = false;

		/// <summary>
		/// Is this CRM 2013 or CRM Online or not
		/// </summary>
		protected internal bool IsCrm2013OrOnline = false;

		/// <summary>
		/// List of the column names that are case sensitive.
		/// </summary>
		protected internal string[] CaseSensitiveTableNames = null;

		/// <summary>
		/// Shared withi the different operations for the LastResultInfo table.
		/// </summary>
		private NZ lastResultStore = null;

		/// <summary>
		/// In the LastresultInfo table, this maps the index of the column
		///  in the Columns array to the column name.
		///  
		///  For example, HashColumnIndex["ErrorMessage"] represents the
		///  index pointing to the particular column in the Columns array.
		/// </summary>
		private Hfl<string, int> lastResultColumnIndexes = null;

		/// <summary>
		/// Character that separates the primary key
		/// </summary>
		public static string t = ",";

		/// <summary>
		/// Character that separates the id's
		/// </summary>
		public static string cfd = "|";

		//
		// methods
		//


		/// <summary>
		/// Sets the _connection variables.
		/// </summary>
		internal void Authenticate(HCo operations)
		{
			// Security data is fetched from the server only when operations.tj reports the
			// connection lacks it; otherwise the cached values on the connection are reused.
			HCW authResult;
			bool authenticated = operations.tj(Connection);
			if (!authenticated)
			{
				authResult = new HCW();
				((HMf)(object)Server).it(operations.Nb(), Request, authResult);
				// The fetched values are stored on the connection under underscore-prefixed names,
				// so later operations on the same connection can skip this round trip.
				this.CacheSecurityData(authResult.t);
			}
			// This copy runs on both paths, so the request always carries the security values held
			// on the connection, whether freshly fetched or cached.
			this.CopySecurityData(Request, Connection);
			// Precision is applied after authentication because the "auto" setting queries the
			// server with the request that now holds the security data.
			ApplyDefaultPrecision(operations, Server, Request, Connection);
		}


		/// <summary>
		/// This routine sets the _attributes in the connection after
		/// retrieving the data from the CRM server and returning
		/// a LastResultInfo object.  This is done for caching purposes.
		/// </summary>
		/// <param name="result">
		/// The LastResultInfo object.
		/// </param>
		private void CacheSecurityData(HIT result)
		{
			this.Connection.SetAttr("_securitydata", result.GetAttr("securitydata"));
			this.Connection.SetAttr("_assertionid", result.GetAttr("assertionid"));
			this.Connection.SetAttr("_expiredtime", result.GetAttr("expiredtime"));
			this.Connection.SetAttr("_crmticket", result.GetAttr("crmticket"));
			// Written as "_proofToken", but CopySecurityData reads "_prooftoken"; whether the two
			// match depends on how GetAttr compares names.
			this.Connection.SetAttr("_proofToken", result.GetAttr("prooftoken"));

			// set the Range attribute and store it in our copy of the connection
			// object if we have it.
			string range = this.Connection.GetAttr(Kp.aur);
			// The request only gets a Range value when the connection has a non-empty one, so an
			// empty value never overwrites the request's own.
			if (!HWT.SK(range))
			{
				this.Request.SetAttr(Kp.aur, range);
			}
		}


		/// <summary>
		/// Copy all the _connection data to the given HIT object.
		/// </summary>
		/// <param name="target">
		/// The HIT object to which the _connection 
		/// data is copied to.
		/// </param>
		/// <param name="source">
		/// The HIT object from which the _connection 
		/// data is copied.
		/// </param>
		private void CopySecurityData(HIT target, HIT source)
		{
			// These keys must match the underscore-prefixed names written by CacheSecurityData;
			// the target gets them back without the underscore.
			string securityData = source.GetAttr("_securitydata");
			string assertionId = source.GetAttr("_assertionid");
			string crmTicket = source.GetAttr("_crmticket");
			string expiredTime = source.GetAttr("_expiredtime");
			string proofToken = source.GetAttr("_prooftoken");

			target.SetAttr("securitydata", securityData);
			target.SetAttr("assertionid", assertionId);
			target.SetAttr("crmticket", crmTicket);
			target.SetAttr("expiredtime", expiredTime);
			target.SetAttr("prooftoken", proofToken);
		}


		/// <summary>
		/// After a select call, sets the query information to the
		/// current connection object.  The query information is stored
		/// with Internal Key symbol in front of it to distinguish it
		/// from the current connection information.
		/// </summary>
		protected internal void Initialize(HMb server)
		{
			this.Server = server;
			// Request is taken from the server before anything else, because every later step
			// reads from or writes to it.
			this.Request = server.Fc();
			HWT.jR(server.FO(), Request, false);

			HYH languageService = (HYH)server.Nt("language.service");

			//
			// Get the _connection's setting
			//

			this.Connection = languageService.FU("_connection");

			// CrmVersion must be set before the comparisons below; a null value would make the
			// Equals calls throw.
			this.CrmVersion = HNo.m(this.Connection);

			HCY.x(this.Server, this.Connection, this.Request, this.CrmVersion);

			// Legacy services are used for any version not on this list, so an unrecognised
			// version string falls back to the legacy type mapping.
			this.UsesLegacyServices = !this.CrmVersion.Equals("CRMOnline")
					&& !this.CrmVersion.Equals("CRMOnlineWLID")
					&& !this.CrmVersion.Equals("CRMOnlineOffice365")
					&& !this.CrmVersion.Equals("CRM2011IFD")
					&& !this.CrmVersion.Equals("CRM2011")
					&& !this.CrmVersion.Equals("CRM2013")
					&& !this.CrmVersion.Equals("CRM2013IFD");

			//since 2011 can use 5.0 endpoints, check attrs to see if usev4services is true or not.
			if (this.CrmVersion.Equals("CRM2011") && (HWT.rS(this.Connection.GetAttr("usev4services"), false)))
			{
				// CRM2011 alone can opt back into the legacy services through the usev4services
				// attribute; it defaults to false when absent.
				this.UsesLegacyServices = true;
			}

			// 2013, 2013IFD, Online
			this.IsCrm2013OrOnline = this.CrmVersion.Equals("CRMOnline")
				|| this.CrmVersion.Equals("CRMOnlineWLID")
				|| this.CrmVersion.Equals("CRMOnlineOffice365")
				|| this.CrmVersion.Equals("CRM2013")
				|| this.CrmVersion.Equals("CRM2013IFD");
				
			// Table names are loaded here so ResolveTableName can use them in every operation
			// built from this object.
			this.LoadCaseSensitiveTableNames();

			//
			// Set pagination properties
			//
			if (!HWT.SK(server.NM("rows@next")))
			{

				// The "rows@next" value holds newline-separated parts: rows returned so far, the
				// page count, and an optional cookie string.
				HIT query = languageService.FU("_query");

				// these two values are relied on later:
				int pageSize = -1, limit = -1;

				//
				// In cases where we need to be able to detect that we're
				// paging, set the pagesize manually.  To do so we can exploit
				// the fact that cs will pass the original value of limit to
				// the schema's used during execution and we place the original
				// pagesize value there.
				//
				if (!HWT.SK(this.Connection.GetAttr("pagesize")))
				{
					// A value of -1 means "not configured" and turns off the page size trim below.
					pageSize = HWT.Sb(this.Connection.GetAttr("pagesize"));
				}
				if (!HWT.SK(query.GetAttr("limit")))
				{
					limit = HWT.Sb(query.GetAttr("limit"));
				}

				string[] nextInfo = HWT.rl(server.NM("rows@next"), "\r\n");

				// The first part is always read; a "rows@next" value with no second part would
				// make nextInfo[1] go out of range.
				int returned = HWT.Sb(nextInfo[0]);

				// The page size is trimmed only when both limit and page size are positive. For
				// example, limit 250, 200 returned and pagesize 100 gives 50 remaining, so
				// pagesize becomes "50".
				if (limit > 0 && pageSize > 0)
				{
					int remaining = limit - returned;

					if (remaining > 0)
					{
						if (remaining < pageSize)
						{
							// reset the page size to take in the case where we have
							// fewer rows left to retrieve
							//
							this.Request.SetAttr("pagesize", "" + remaining);
						}
					}
				}

				// now set things up so the schema builder knows what to do with things.
				this.Request.SetAttr("resultsreturned", "" + returned);
				// A null part is stored as an empty string so the schema builder always finds
				// these attributes.
				this.Request.SetAttr("pagecount", nextInfo[1] == null ? "" : nextInfo[1]);
				// The cookie string is optional; with fewer than three parts it is stored as an
				// empty string.
				this.Request.SetAttr("cookiestring", nextInfo.Length > 2 ? nextInfo[2] == null ? "" : nextInfo[2] : "");

			}

		}


		/// <summary>
		/// Resolve a server datatype to an ADO.NET type, depending on
		/// which services are used.
		/// </summary>
		/// <param name="dataType">
		/// The data type to resolve.
		/// </param>
		/// <returns>
		/// The resolved data type.
		/// </returns>
		protected internal string ResolveDataType(string dataType)
		{
			string resolved;
			// The type table is chosen by UsesLegacyServices, so Initialize must have run first.
			if (this.UsesLegacyServices)
			{
				resolved = this.ResolveLegacyDataType(dataType);
			}
			else
			{
				resolved = this.ResolveCurrentDataType(dataType);
			}
			return resolved;
		}


		/// <summary>
		/// Resolve a server table to one that we can reference on the server.
		/// If we can't resolve a table, return it in lowercase.
		/// </summary>
		/// <param name="table">
		/// The table to resolve.
		/// </param>
		/// <returns>
		/// The resolved table.
		/// </returns>
		protected internal string ResolveTableName(string table)
		{
			if (null != this.CaseSensitiveTableNames)
			{
				// Matching goes through HVZ.k against each configured name; the first hit returns
				// the configured spelling, so the order of the configured list decides any ties.
				for (int index = 0; index < this.CaseSensitiveTableNames.Length; index++)
				{
					if (HVZ.k(this.CaseSensitiveTableNames[index], table))
					{
						return this.CaseSensitiveTableNames[index];
					}
				}
			}

			//If we can't resolve it, just send back lowercase because CRM won't find anything anyway.
			return table.ToLower();
		}


		/// <summary>
		/// Set the information to parse the case sensetive table names.
		/// </summary>
		private void LoadCaseSensitiveTableNames()
		{
			string names = this.Request.GetAttr("CaseSensitiveTableNames");
			// The configured names are split on commas; a result of null here would make the loop
			// below throw.
			this.CaseSensitiveTableNames = HVZ.w(names, ",", false);
			for (int index = 0; index < this.CaseSensitiveTableNames.Length; index++)
			{
				// Surrounding spaces are trimmed so a list such as "a, b" still matches "b".
				this.CaseSensitiveTableNames[index] = this.CaseSensitiveTableNames[index].Trim();
			}
		}


		/// <summary>
		/// Resolve a server datatype of the legacy services to an ADO.NET type.
		/// </summary>
		/// <param name="dataType">
		/// The data type to resolve.
		/// </param>
		/// <returns>
		/// The resolved data type.
		/// </returns>
		private string ResolveLegacyDataType(string dataType)
		{
			string type = dataType.ToLower();
			string resolved;
			if (0 == string.Compare(type, "boolean", true))
			{
				resolved = "bool";
			}
			else if (0 == string.Compare(type, "calendarrules", true))
			{
				// getting deprecated
				resolved = "string";
			}
			else if (0 == string.Compare(type, "customer", true))
			{
				resolved = "string";
			}
			else if (0 == string.Compare(type, "datetime", true))
			{
				resolved = "datetime";
			}
			else if (0 == string.Compare(type, "decimal", true))
			{
				resolved = "decimal";
			}
			else if (0 == string.Compare(type, "float", true))
			{
				resolved = "double";
			}
			else if (0 == string.Compare(type, "integer", true))
			{
				resolved = "int";
			}
			else if (0 == string.Compare(type, "internal", true))
			{
				// undocumented CRM value, just treat as a string for now
				resolved = "string";
			}
			else if (0 == string.Compare(type, "lookup", true))
			{
				resolved = "string";
			}
			else if (0 == string.Compare(type, "memo", true))
			{
				resolved = "string";
			}
			else if (0 == string.Compare(type, "money", true))
			{
				resolved = "decimal";
			}
			else if (0 == string.Compare(type, "owner", true))
			{
				resolved = "string";
			}
			else if (0 == string.Compare(type, "partylist", true))
			{
				resolved = "string";
			}
			else if (0 == string.Compare(type, "picklist", true))
			{
				resolved = "string";
			}
			else if (0 == string.Compare(type, "primarykey", true))
			{
				resolved = "string";
			}
			else if (0 == string.Compare(type, "state", true))
			{
				resolved = "string";
			}
			else if (0 == string.Compare(type, "status", true))
			{
				resolved = "string";
			}
			else if (0 == string.Compare(type, "string", true))
			{
				resolved = "string";
			}
			else if (0 == string.Compare(type, "uniqueidentifier", true))
			{
				resolved = "string";
			}
			else if (0 == string.Compare(type, "virtual", true))
			{
				resolved = "string";
			}
			else
			{
				// An unknown type stops the operation rather than being treated as a string.
				throw HNW.R("ADOCoreException", "The type {0} could not be resolved.", dataType);
			}
			return resolved;

		}


		/// <summary>
		/// Resolve a server datatype of the current services to an ADO.NET type.
		/// </summary>
		/// <param name="dataType">
		/// The data type to resolve.
		/// </param>
		/// <returns>
		/// The resolved data type.
		/// </returns>
		private string ResolveCurrentDataType(string dataType)
		{
			string type = dataType.ToLower();
			string resolved;
			if (0 == string.Compare(type, "uniqueidentifier", true))
			{
				resolved = "string";
			}
			else if (0 == string.Compare(type, "picklist", true))
			{
				resolved = "string";
			}
			else if (0 == string.Compare(type, "primarykey", true))
			{
				resolved = "string";
			}
			else if (0 == string.Compare(type, "bigint", true))
			{
				resolved = "long";
			}
			else if (0 == string.Compare(type, "money", true))
			{
				resolved = "decimal";
			}
			else if (0 == string.Compare(type, "memo", true))
			{
				resolved = "string";
			}
			else if (0 == string.Compare(type, "virtual", true))
			{
				resolved = "string";
			}
			else if (0 == string.Compare(type, "decimal", true))
			{
				resolved = "decimal";
			}
			else if (0 == string.Compare(type, "float", true))
			{
				resolved = "double";
			}
			else if (0 == string.Compare(type, "boolean", true))
			{
				resolved = "bool";
			}
			else if (0 == string.Compare(type, "string", true))
			{
				resolved = "string";
			}
			else if (0 == string.Compare(type, "lookup", true))
			{
				resolved = "string";
			}
			// Regarding entityname - this type cannot be returned by the server, but may be
			// used in the input for a bulk operation
			else if (0 == string.Compare(type, "entityname", true))
			{
				resolved = "string";
			}
			else if (0 == string.Compare(type, "state", true))
			{
				resolved = "string";
			}
			else if (0 == string.Compare(type, "datetime", true))
			{
				resolved = "datetime";
			}
			else if (0 == string.Compare(type, "integer", true))
			{
				resolved = "int";
			}
			else if (0 == string.Compare(type, "owner", true))
			{
				resolved = "string";
			}
			else if (0 == string.Compare(type, "status", true))
			{
				resolved = "string";
			}
			else if (0 == string.Compare(type, "managedproperty", true))
			{
				resolved = "string";
			}
			else if (0 == string.Compare(type, "customer", true))
			{
				resolved = "string";
			}
			else if (0 == string.Compare(type, "partylist", true))
			{
				resolved = "string";
			}
			else if (0 == string.Compare(type, "double", true))
			{
				resolved = "double";
			}
			else
			{
				// Types not in this table, including "calendarrules" and "internal" that only the
				// legacy table accepts, throw here.
				throw HNW.R("ADOCoreException", "The type {0} could not be resolved.", dataType);
			}
			return resolved;
		}


		/// <summary>
		/// Get the value of a pick list item.
		/// </summary>
		/// <param name="columnName">
		/// The name of the variable where the pick list value is.
		/// </param>
		/// <param name="dataType">
		/// The ado.net data type of the pick list.
		/// </param>
		/// <param name="value">
		/// The value that is used (either the value or the name).
		/// </param>
		/// <param name="options">
		/// The options for the pick list.
		/// </param>
		/// <param name="attribute">
		/// A string used for attributes
		/// </param>
		/// <returns>
		/// The name of the pick list for this server.
		/// </returns>
		public static string c(string columnName, string dataType, string value, string options, string attribute)
		{

			// With empty options or an empty value, or any type not handled below, the input value
			// comes back unchanged.
			string result = value;
			string[] lines;
			string type;
			bool found;
			int index;
			string validValues;
			string[] parts;

			if (!HWT.SK(options) && !HWT.SK(value))
			{
				lines = HQo.s(options, "\n");
				if (null != lines && lines.Length > 0)
				{
					type = dataType.ToLower();
					if (0 == string.Compare(type, "lookup", true)
						|| 0 == string.Compare(type, "owner", true)
						|| 0 == string.Compare(type, "customer", true))
					{

						found = false;
						for (index = 0; index < lines.Length; index++)
						{
							// The comparison is case-sensitive against the option as written, but
							// the value is lower-cased first, so an option containing capitals can
							// never match.
							if (0 == string.Compare(value.ToLower(), lines[index], false))
							{
								found = true;
								result = lines[index];
								break;
							}
						}
						if (!found)
						{
							// On a match for lookup, owner or customer types, the option line
							// itself is returned, not a mapped value.
							throw HNW.R("ADOCoreException", "The value of {0} must be one of the values present in the following list: {1}", columnName, options.Replace('\n', ','));
						}
					}
					else if ((0 == string.Compare(type, "picklist", true))
							|| (0 == string.Compare(type, "status", true))
							|| (0 == string.Compare(type, "state", true)))
					{
						found = false;
						validValues = "";
						for (index = 0; index < lines.Length; index++)
						{
							if (!HWT.SK(lines[index]))
							{
								// Picklist lines are split on tabs as name, value and an optional
								// attribute.
								parts = lines[index].Split(new char[] { '\t' });

								// With no attribute given, lines of any width are matched by name
								// alone; a line with no tab then makes parts[1] go out of range on
								// a match.
								if ((parts.Length == 2) || attribute == null)
								{
									validValues = validValues + parts[0] + ",";
									if (0 == string.Compare(value.ToLower(), parts[0].ToLower(), false))
									{
										found = true;
										result = parts[1];
										break;
									}
								}
								else if (parts.Length == 3)
								{
									validValues = validValues + parts[0] + ",";
									// With an attribute given, three-part lines match only when
									// both the name and the lower-cased third part agree.
									if (0 == string.Compare(value.ToLower(), parts[0].ToLower(), false) &&
										(0 == string.Compare(attribute, parts[2].ToLower())))
									{
										found = true;
										result = parts[1];
										break;
									}
								}
							}
						}
						if (!found)
						{
							// The message lists every name seen before the search stopped, with
							// the trailing comma removed by taking Length - 1 characters.
							throw HNW.R("ADOCoreException", "The value of {0} must be one of the values present in the following list: {1}", columnName, HQo.g(validValues, 0, validValues.Length - 1));
						}
					}
				}
			}

			return result;
		}


		/// <summary>
		/// Gets the name of a pick list value.
		/// </summary>
		/// <param name="dataType">
		/// The ado.net data type of the pick list.
		/// </param>
		/// <param name="value">
		/// The value that we are comparing against
		/// </param>
		/// <param name="options">
		/// The options for the pick list.
		/// </param>
		/// <returns>
		/// The value for the given pick list item.
		/// </returns>
		public static string m(string dataType, string value, string options)
		{

			int index;
			string[] lines;
			string result = value;
			string type;

			// This is the reverse of c: it maps a stored value back to its name and returns the
			// input unchanged when nothing matches.
			if (!HWT.SK(options))
			{
				lines = HQo.s(options, "\n");
				if (null != lines && lines.Length > 0)
				{
					type = dataType.ToLower();
					if ((0 == string.Compare(type, "picklist", true))
							|| (0 == string.Compare(type, "status", true))
							|| (0 == string.Compare(type, "state", true)))
					{
						for (index = 0; index < lines.Length; index++)
						{
							if (!HWT.SK(lines[index]))
							{
								string[] parts = lines[index].Split(new char[] { '\t' });

								if ((parts.Length == 2) || (parts.Length == 3))
								{

									// The match here is on the second part, the value, ignoring
									// case.
									if (0 == string.Compare(value.ToLower(), parts[1].ToLower(), false))
									{
										result = parts[0];
										break;
									}
								}
							}
						}
					}
				}
			}

			return result;
		}


		/// <summary>
		/// Get the LastResultInfo object.
		/// </summary>
		/// <param name="server">
		/// The IService object that receives the 
		/// LastResultInfo object.
		/// </param>
		/// <returns>
		/// Returns the SGA[] recieved from the getLastResultInfo
		/// function.
		/// </returns>
		protected internal SG[] GetLastResultInfo(HMb server)
		{
			HIT request = server.Fc();

			//
			// Need the cs object to get a connection
			//

			if (null == lastResultStore)
			{
				// The result store is created on first use and shared by all methods on this
				// object.
				lastResultStore = new NZ(server);
			}

			SG[] keyColumns;
			SG[] columns;

			keyColumns = new SG[1];
			keyColumns[0] = new SG("Id", "VARCHAR", 30);


			try
			{
				// The LastResultInfo table is cleared before each read of its columns; any failure
				// while clearing is ignored, for example when the table does not exist yet.
				lastResultStore.k("LastResultInfo");
			}
			catch (System.Exception)
			{
			}

			// The single key column "Id", up to 30 characters, is passed to the store when it
			// builds the column list.
			columns = lastResultStore.g(keyColumns);

			return columns;
		}


		/// <summary>
		/// Set the LastResultInfo object for the next operation.
		/// </summary>
		/// <param name="server">
		/// The IService object that receives the 
		/// LastResultInfo object.
		/// </param>
		/// <param name="id">
		/// The string ID of the new record.
		/// </param>
		/// <param name="success">
		/// The bool to determin output of Success.
		/// </param>
		/// <param name="errorStatusCode">
		/// The string of ErrorStatusCode.
		/// </param>
		/// <param name="errorMessage">
		/// The string of ErrorMessage.
		/// </param>
		/// <param name="columns">
		/// The SG[] information from the CRM so we can see if "id" is in there.
		/// </param>
		protected internal void SetLastResultInfo(HMb server, string id, bool success, string errorStatusCode, string errorMessage, SG[] columns)
		{

			HIT request = server.Fc();

			//
			// Need the cs object to get a connection
			//

			if (null == this.lastResultStore)
			{
				this.lastResultStore = new NZ(server);
			}

			if (null == this.lastResultColumnIndexes)
			{
				// The column positions are found once and cached, so every later call must pass a
				// columns array in the same order.
				this.lastResultColumnIndexes = new Hfl<string, int>();

				int successIndex = -1;
				int errorStatusCodeIndex = -1;
				int errorMessageIndex = -1;
				int errorDescriptionIndex = -1;
				int idIndex = -1;
				// A column missing from the array keeps -1, and writing to it below would make the
				// values array go out of range.
				for (int index = 0; index < columns.Length; index++)
				{
					if (columns[index].g().Equals("Success"))
					{
						successIndex = index;
					}
					else if (columns[index].g().Equals("ErrorStatusCode"))
					{
						errorStatusCodeIndex = index;
					}
					else if (columns[index].g().Equals("ErrorMessage"))
					{
						errorMessageIndex = index;
					}
					else if (columns[index].g().Equals("ErrorDescription"))
					{
						errorDescriptionIndex = index;
					}
					else if (columns[index].g().Equals("Id"))
					{
						idIndex = index;
					}
				}

				this.lastResultColumnIndexes.I("Success", successIndex);
				this.lastResultColumnIndexes.I("ErrorStatusCode", errorStatusCodeIndex);
				this.lastResultColumnIndexes.I("ErrorMessage", errorMessageIndex);
				this.lastResultColumnIndexes.I("ErrorDescription", errorDescriptionIndex);
				// The key is stored as "id" although the column searched for is "Id"; the lookups
				// below use "id".
				this.lastResultColumnIndexes.I("id", idIndex);
			}

			// Five slots are allocated, so the columns array must hold exactly these five result
			// columns and no more.
			string[] values = new string[5];
			values[this.lastResultColumnIndexes.C("Success")] = success ? "true" : "false";
			// An empty error status code is stored as "0".
			values[this.lastResultColumnIndexes.C("ErrorStatusCode")] = HWT.SK(errorStatusCode) ? "0" : errorStatusCode;
			values[this.lastResultColumnIndexes.C("ErrorMessage")] = errorMessage;
			values[this.lastResultColumnIndexes.C("ErrorDescription")] = "";
			values[this.lastResultColumnIndexes.C("id")] = id;

			this.lastResultStore.Y("LastResultInfo", columns, values);
		}


		/// <summary>
		/// Give the pagesize in the connection, pagees/batches it out to the requests.  Pagesize
		/// is currently null for any operation besides select, so we have to make some assumptions.
		/// </summary>
		/// <returns>
		/// The batch size to use during processing (minimum 1, maximum 100)
		/// </returns>
		protected internal int GetBatchSize()
		{
			// The default is 100, and only configured values from 1 to 99 replace it; zero,
			// negative or larger values keep 100.
			int batchSize = 100;
			string configured = this.Connection.GetAttr("batchsize");
			if (!HWT.SK(configured))
			{
				int size = HWT.Sb(configured);
				if (size > 0 && size < 100)
				{
					batchSize = size;
				}
			}
			int result = batchSize;

			return result;
		}


		/// <summary>
		/// Get the pending records information.
		/// </summary>
		/// <param name="server">
		/// The IService object that receives the 
		/// pending records information.
		/// </param>
		/// <param name="table">
		/// The table name.
		/// </param>
		/// <returns>
		/// A HIT[] which contains the data about the pending records
		/// </returns>
		protected internal HIT[] GetPendingRecords(HMb server, string table)
		{
			HIT request = server.Fc();

			//
			// Need the cs object to get a connection
			//

			if (null == lastResultStore)
			{
				lastResultStore = new NZ(server);
			}

			HIT[] records = lastResultStore.Q(table);

			return records;
		}


		/// <summary>
		/// Clears the given table kept by the result store.
		/// </summary>
		/// <param name="server">
		/// The IService object that owns the table.
		/// </param>
		/// <param name="table">
		/// The table name.
		/// </param>
		protected internal void ClearTable(HMb server, string table)
		{
			HIT request = server.Fc();

			if (null == lastResultStore)
			{
				lastResultStore = new NZ(server);
			}

			lastResultStore.k(table);
		}


		/// <summary>
		/// Give the pagesize in the connection, pagees/batches it out to the requests.  Pagesize
		/// is currently null for any operation besides select, so we have to make some assumptions.
		/// </summary>
		/// <param name="records">
		/// A HIT[] of the records to be inserted, updated or deleted.
		/// </param>
		/// <param name="isUpdate">
		/// Indicates whether or not the records are updatable.
		/// </param>
		/// <param name="startIndex">
		/// The startIndex where the processing will begin.
		/// </param>
		/// <param name="maxIndex">
		/// The max index for processing (the total count or the index indicated
		/// by the batch size).
		/// </param>
		/// <param name="table">
		/// The name of the table currently being processed
		/// </param>
		/// <param name="primaryKeys">
		/// An array which holds all the primary keys being batched.
		/// </param>
		protected internal void BuildBatchRecords(HIT[] records, bool isUpdate, int startIndex, int maxIndex, string table, HfV primaryKeys)
		{
			int count;
			int recordIndex;

			// With no records, no request attributes are written, not even entitycount.
			if (0 == records.Length)
			{
				return;
			}

			count = 0;
			recordIndex = startIndex;

			// maxIndex is inclusive, and the loop also stops at the end of the array, so an overly
			// large maxIndex is harmless.
			while (recordIndex <= maxIndex && recordIndex < records.Length)
			{
				HQQ names = new HQQ();
				HQQ values = new HQQ();
				HIT record = records[recordIndex];

				string[] attributes = record.ListAttrs();
				bool hasId = false;
				int attributeIndex;
				for (attributeIndex = 0; attributeIndex < attributes.Length; attributeIndex++)
				{
					string name = attributes[attributeIndex];
					string value = record.GetAttr(name);

					if (isUpdate)
					{
						// For updates the id is removed from the column list and kept as the
						// record key; an update with no id throws below.
						if (HQo.H(name, "id"))
						{
							primaryKeys.Add(value);
							hasId = true;
							// The record number here is the absolute index in records, but
							// BuildMultipleRequest reads keys from record0 upward, so only a batch
							// starting at index 0 lines up.
							this.Request.SetAttr("Id:record" + recordIndex, value);
							continue;
						}
					}

					names.td(name);
					values.td(value);

					// Each name and value is followed by "%SEP% " (six characters), and the final
					// one is cut off below by R() - 6.
					names.td("%SEP% ");
					values.td("%SEP% ");
				}

				if (isUpdate && !hasId)
				{
					throw HNW.R("ADOCoreException", "The Id must be specified in an update.");
				}

				this.Request.SetAttr("table:record" + recordIndex, table);
				// A record with no attributes would give a negative length of -6 here.
				this.Request.SetAttr("ColumnName:record" + recordIndex, HQo.I(names, 0, names.R() - 6));
				this.Request.SetAttr("ColumnValue:record" + recordIndex, HQo.I(values, 0, values.R() - 6));

				// since this is a multipleRequest, set the batch to the constant used by the server (%SEP% )
				this.Request.SetAttr("Separator:record" + recordIndex, "%SEP%");
				// count goes up only for records actually written.
				count = count + 1;
				recordIndex = recordIndex + 1;
			}

			//
			// Tell which record we ended on, and how many records were actually used.
			//
			this.Request.SetAttr("entitycount", "" + count);
			this.Request.SetAttr("entitystartIndex", "" + startIndex);
		}


		/// <summary>
		/// Determines if the primary key and id in the table are set.  If they are, 
		/// take the actual value out of them and put it in the correct table format.
		/// </summary>
		/// <param name="record">
		/// The id to blow out into the entity entity format.
		/// </param>
		protected internal void ExpandPrimaryKeys(HIT record)
		{
			string primaryKey = record.GetAttr("primarykey");
			string id = record.GetAttr("id");

			if (!HWT.SK(id) && !HWT.SK(primaryKey))
			{
				string[] keyNames = HWT.rl(primaryKey, t);
				string[] keyValues = HWT.rl(id, cfd);

				if (keyNames.Length != keyValues.Length)
				{
					throw HNW.R("ExecuteOperationException", "The number of inputs for Id and PrimaryKey must match.");
				}

				for (int index = 0; index < keyNames.Length; index++)
				{
					record.SetAttr("propertyname", keyNames[index], index);
					record.SetAttr("propertyvalue", keyValues[index], index);
				}
			}
		}


		/// <summary>
		/// Sets a string of information regarding the mappings between a table and it's
		/// columns.
		/// </summary>
		protected internal void BuildMultipleRequest()
		{

			bool useNameForPickList = HWT.rS(this.Connection.GetAttr("UseNameForPickListValue"), true);
			// Each "table:" attribute stands for one record, and its position sets the record
			// number read below.
			string[] tables = this.Request.ListAttrs("table:*");

			if (tables.Length == 0)
			{
				throw HNW.R("ExecuteOperationException", "No table found in this operation.");
			}

			for (int tableIndex = 0; tableIndex < tables.Length; tableIndex++)
			{
				string recordKey = "record" + tableIndex;
				string table = this.Request.GetAttr("table:" + recordKey);
				string id = this.Request.GetAttr("id:" + recordKey);
				string separator = this.Request.GetAttr("separator:" + recordKey);

				if (HWT.SK(separator))
				{
					// Requests without a separator fall back to a comma.
					separator = ",";
				}

				string[] columnNames = HWT.rl(this.Request.GetAttr("columnName:" + recordKey), separator);
				string[] columnValues = HWT.rl(this.Request.GetAttr("columnValue:" + recordKey), separator);

				if (columnNames.Length != columnValues.Length)
				{
					throw HNW.R("ExecuteOperationException", "The values do not match to the columns.");
				}

				string[] columnTypes = new string[columnNames.Length];

				// get column info
				this.Request.SetAttr("query:table", table);
				// Column metadata for the table is fetched for each record, with the table passed
				// through the "query:table" attribute.
				HIT[] columns = ((HMf)(object)this.Server).hc(new JA(), this.Request);


				if (columns.Length == 0)
				{
					throw HNW.R("ExecuteOperationException", "The columns in the table {0} could not be found.", table);
				}

				// set the info about the table in the header for all tables not just the first one.
				this.Request.SetAttr("multiplerequestname#" + (tableIndex + 1), "request" + (tableIndex + 1));
				this.Request.SetAttr("entityset:request" + (tableIndex + 1), table);

				if (!HWT.SK(id))
				{
					this.Request.SetAttr("entityid:request" + (tableIndex + 1), id);
				}
				int propertyIndex = 0;
				for (int columnIndex = 0; columnIndex < columnNames.Length; columnIndex++)
				{
					// Empty values are skipped, so they are never sent and never checked against
					// the table.
					if (HWT.SK(columnValues[columnIndex]))
					{
						continue;
					}
					bool found = false;
					bool isKey = false;

					for (int infoIndex = 0; infoIndex < columns.Length; infoIndex++)
					{
						string columnName = columns[infoIndex].GetAttr("columnname");

						if (HQo.H(columnName, columnNames[columnIndex]))
						{
							// Read-only columns and the status and state codes are rejected before
							// any property is written.
							if (columns[infoIndex].GetAttr("IsReadOnly").ToLower().Equals("true"))
							{
								throw HNW.R("ExecuteOperationException", "The insert/update could not be executed: The column {0} is read-only.", columnName);
							}

							if (columns[infoIndex].GetAttr("InternalColumnName").ToLower().Equals("statuscode"))
							{
								throw new HMT("ExecuteOperationException", "The bulk operation could not be executed: The StatusCode was specified. Update the StatusCode after you insert/update the data.");
							}

							if (columns[infoIndex].GetAttr("InternalColumnName").ToLower().Equals("statecode"))
							{
								// This state code message also says "StatusCode".
								throw new HMT("ExecuteOperationException", "The bulk operation could not be executed: The StatusCode was specified. Update the StateCode after you insert/update the data.");
							}

							//
							// If this is the key field, this takes precedence over the primarykey
							//
							isKey = HWT.rS(columns[infoIndex].GetAttr("iskey"), false);

							// The caller's column name is replaced by the server's original name
							// and data type.
							columnNames[columnIndex] = columns[infoIndex].GetAttr("originalname");
							columnTypes[columnIndex] = columns[infoIndex].GetAttr("datasourcedatatype");

							// Picklist names are turned into values unless UseNameForPickListValue
							// is false; it defaults to true.
							if (!HWT.SK(columns[infoIndex].GetAttr("Values")) && useNameForPickList)
							{
								columnValues[columnIndex] = CrmExecuteOperation.c(columns[infoIndex].GetAttr("OriginalName"), columns[infoIndex].GetAttr("DataSourceDataType"), columnValues[columnIndex], columns[infoIndex].GetAttr("Values"), null);
							}

							found = true;
							break;
						}
					}

					if (found)
					{
						if (isKey)
						{
							// A key column is sent as the new record id instead of as a property.
							this.Request.SetAttr("newid:request" + (tableIndex + 1), columnValues[columnIndex]);
						}
						else
						{
							this.Request.SetAttr("propertyname:request" + (tableIndex + 1) + "#" + (propertyIndex + 1), columnNames[columnIndex]);
							this.Request.SetAttr("propertyvalue:request" + (tableIndex + 1) + "#" + (propertyIndex + 1), columnValues[columnIndex]);
							this.Request.SetAttr("propertytype:request" + (tableIndex + 1) + "#" + (propertyIndex + 1), columnTypes[columnIndex]);
							// propertyIndex counts only properties that are sent, so the numbering
							// stays continuous after skipped or key columns.
							propertyIndex++;
						}
					}
					else
					{
						throw HNW.R("ExecuteOperationException", "The column {0} does not belong to the table {1}.", columnNames[columnIndex], table);
					}
				}
			}
		}


		/// <summary>
		/// Applies the default decimal precision to the HIT object, while
		/// adjusting the value of the _prefences_defaultprecision
		/// to reflect what we just did.
		/// </summary>
		/// <param name="operations">
		/// For peering into the server.
		/// </param>
		/// <param name="server">
		/// For retrieving the query.
		/// </param>
		/// <param name="request">
		/// Used that we can get preferences.
		/// </param>
		/// <param name="connection">
		/// The object the data is stored on.
		/// </param>
		private void ApplyDefaultPrecision(HCo operations, HMb server, HIT request, HIT connection)
		{
			// Precision is looked up in order: the cached "_defaultprecision", then
			// "defaultprecision", then the default "2".
			string precision = connection.GetAttr("_defaultprecision");
			if (HWT.SK(precision))
			{
				precision = connection.GetAttr("defaultprecision");

				if (HWT.SK(precision))
				{
					precision = "2";
				}
			}

			if (0 == string.Compare("auto", precision, true))
			{
				// "auto" asks the server for the pricing precision, stores it on the request and
				// caches it on the connection, so later calls skip the lookup.
				HIT[] preferences = ((HMf)(object)server).hc(operations.Ny(), request);
				if (null != preferences)
				{
					// Only the first preference row is read; an empty value becomes "2".
					precision = HWT.rp(preferences[0].GetAttr("pricingdecimalprecision"), "2");
				}
				request.SetAttr("pricingdecimalprecision", precision);
				connection.SetAttr("_defaultprecision", precision);
			}
			else
			{
				request.SetAttr("pricingdecimalprecision", precision);
			}
		}
	}
}
