using System;
using System.Windows.Forms;

namespace ralriRen
{
	/// <summary>
	/// This class is a base class for DynamicsCRM related methods.
	/// </summary>
	internal class BnH
	{
		/// <summary>The metacommand object.</summary>
		protected internal BuM R = null;

		/// <summary>The command state object.</summary>
		protected internal BTA o = null;

		/// <summary>The name of the schema in use.</summary>
		protected internal string clz = null;

		/// <summary>Boolean indicating whether the legacy services are used.</summary>
		protected internal bool e = false;

		/// <summary>Boolean indicating whether the schema is an online or a 2013 schema.</summary>
		protected internal bool g = false;

		/// <summary>String representing the list of Dynamics tables that are case sensitive.</summary>
		protected internal string[] cma = null;

		/// <summary>The connection properties.</summary>
		protected internal BTA M;

		// The storage for the result tables.
		private nC resultStore = null;

		// The list of columns for the LastResultInfo argument for execution methods.
		private BEf<string, int> resultColumns = null;

		// The constructor.
		public BnH()
		{
		}

		/// <summary>
		/// Applies the security token and the pricing precision to the command state.
		/// </summary>
		/// <param name="cmd">The command.</param>
		internal void q(Bnn cmd)
		{
			// A new token is requested only when the command reports that none is usable for these
			// connection properties.
			BSi dynamicsSecurityToken;
			bool tokenExists = cmd.VI(M);
			if (!tokenExists)
			{
				dynamicsSecurityToken = new global::ralriRen.BSi();
				((Bul)R).Wt(cmd.tr(), this.o, dynamicsSecurityToken);
				// The fresh token is stored on the connection properties, so later commands on the
				// same connection can reuse it.
				this.StoreSecurityToken(dynamicsSecurityToken.a);
			}

			// The token is always copied from the connection properties into the command state,
			// whether it was just fetched or stored earlier.
			this.CopySecurityToken(this.o, M);
			// Precision is applied after the token is in place, because the "auto" setting runs a
			// query against the service.
			this.ApplyPricingPrecision(cmd, R, this.o, M);
		}

		private void StoreSecurityToken(BTA context)
		{
			this.M.NV("_securitydata", context.tY("securitydata"));
			this.M.NV("_assertionid", context.tY("assertionid"));
			this.M.NV("_expiredtime", context.tY("expiredtime"));
			this.M.NV("_crmticket", context.tY("crmticket"));
			this.M.NV("_proofToken", context.tY("prooftoken"));

			// A run-as value on the connection is passed on to the command state, but only when it
			// is set.
			string runAs = M.tY(Ax.baf);
			if (!BYn.kj(runAs))
			{
				this.o.NV(Ax.baf, runAs);
			}
		}

		private void CopySecurityToken(BTA ctx, BTA connProperties)
		{
			// Get the dynamics token from the connection properties.
			string securityData = connProperties.tY("_securitydata");
			string assertionId = connProperties.tY("_assertionid");
			string crmTicket = connProperties.tY("_crmticket");
			string expiredTime = connProperties.tY("_expiredtime");
			string proofToken = connProperties.tY("_prooftoken");
			
			ctx.NV("securitydata", securityData);
			ctx.NV("assertionid", assertionId);
			ctx.NV("crmticket", crmTicket);
			ctx.NV("expiredtime", expiredTime);
			ctx.NV("prooftoken", proofToken);
		}

		/// <summary>
		/// It intializes the BnH object.
		/// </summary>
		/// <param name="cmd">The command.</param>
		protected internal void s(BuM cmd)
		{
			// The command and its state must be set first. Every later step reads from this.o or
			// this.M.
			R = cmd;
			this.o = cmd.Ya();

			BYn.CG(cmd.Yu(), this.o, false);

			// Intitialize the local connection property object.
			BiE lpms = (BiE)cmd.bt("language.service");
			this.M = lpms.YD("_connection");

			// Get the schema.
			this.clz = Bxn.q(this.M);

			// Runs once the schema name is known, because it receives that name.
			BnP.c(cmd, this.M, this.o, this.clz);

			// Initialize relevant schema boolean variables.
			this.e = !this.clz.Equals("CRMOnline") && !this.clz.Equals("CRMOnlineWLID") && !this.clz.Equals("CRMOnlineOffice365") && !this.clz.Equals("CRM2011IFD") && !this.clz.Equals("CRM2011") && !this.clz.Equals("CRM2013") && !this.clz.Equals("CRM2013IFD");
			// Legacy services are used for every schema not named above. CRM2011 can also opt into
			// them through "usev4services".
			if (this.clz.Equals("CRM2011") && BYn.Sr(this.M.tY("usev4services"), false))
			{
				this.e = true;
			}

			this.g = this.clz.Equals("CRMOnline") || this.clz.Equals("CRMOnlineWLID") || this.clz.Equals("CRMOnlineOffice365") || this.clz.Equals("CRM2013") || this.clz.Equals("CRM2013IFD");

			// This must run after this.o is assigned, because the table list comes from the
			// command state.
			this.LoadCaseSensitiveTableNames();

			// Do the homework for the paging operations.
			if (!BYn.kj(cmd.bQ("rows@next")))
			{
				// The "rows@next" paging state holds the count of records already returned, the
				// page count and, optionally, a cookie, one per line.
				BTA props = lpms.YD("_query");

				int pageSize = -1;
				int actualLimit = -1;
				// Intersect the limit and the page size.
				if (!BYn.kj(this.M.tY("pagesize"))) 
				{
					pageSize = BYn.kF(this.M.tY("pagesize"));
				}
				
				if (!BYn.kj(props.tY("limit"))) 
				{
					actualLimit = BYn.kF(props.tY("limit"));
				}
				
				string[] inputs = BYn.SO(cmd.bQ("rows@next"), "\r\n");
				int records = BYn.kF(inputs[0]);
				if (actualLimit > 0 && pageSize > 0)
				{
					// The page size is shrunk so the last page does not pass the limit. With limit
					// 250, page size 100 and 200 records returned, the page size becomes 50. If
					// the limit is already reached, the page size is left as it is.
					int maxrecords = actualLimit - records;
					if (maxrecords > 0) 
					{
						if (maxrecords < pageSize) 
						{
							this.o.NV("pagesize", "" + maxrecords);
						}
					}
				}

				this.o.NV("resultsreturned", "" + records);
				this.o.NV("pagecount", inputs[1] ?? "");
				// The cookie line is optional. An empty string is stored when it is absent.
				this.o.NV("cookiestring", inputs.Length > 2 ? inputs[2] ?? "" : "");
			}
		}

		/// <summary>
		/// Resolves the data type of a column.
		/// </summary>
		/// <param name="type">The type of the column.</param>
		/// <returns>A string containing the resolved data type.</returns>
		protected internal string k(string type)
		{
			string retType;
			// The legacy and current schemas accept different type names: "internal" and
			// "calendarrules" only in legacy, "bigint", "double", "entityname" and
			// "managedproperty" only in current.
			if (e)
			{
				retType = ResolveLegacyType(type);
			}
			else
			{
				retType = ResolveType(type);
			}

			return retType;
		}
		
		/// <summary>
		/// Determines whether the specified table needs to be case sensitive.
		/// </summary>
		/// <param name="tableName">The table in context.</param>
		/// <returns>A string containing the case sensitive Dynamics table, if applicable.</returns>
		protected internal string d(string tableName)
		{
			// A name from the configured list keeps its stored casing. Any other table name is
			// lower-cased.
			if (cma != null)
			{
				for (int i = 0; i < cma.Length; i++)
				{
					if (BoE.QJ(cma[i], tableName))
					{
						return cma[i];
					}
				}
			}

			return tableName.ToLower();
		}

		private void LoadCaseSensitiveTableNames()
		{
			string tables = this.o.tY("CaseSensitiveTableNames");
			// The table names are comma-separated. Each is trimmed so that "a, b" matches "b".
			cma = BoE.s(tables, ",", false);
			for (int i = 0; i < cma.Length; i++)
			{
				cma[i] = cma[i].Trim();
			}
		}
		
		private string ResolveLegacyType(string type)
		{
			string itype = type.ToLower();
			if (itype.Equals("boolean"))
			{
				return "bool";
			}
			else if (itype.Equals("calendarrules"))
			{
				return "string";
			}
			else if (itype.Equals("customer"))
			{
				return "string";
			}
			else if (itype.Equals("datetime"))
			{
				return "datetime";
			}
			else if (itype.Equals("decimal"))
			{
				return "decimal";
			}
			else if (itype.Equals("float"))
			{
				return "double";
			}
			else if (itype.Equals("integer"))
			{
				return "int";
			}
			else if (itype.Equals("internal"))
			{
				return "string";
			}
			else if (itype.Equals("lookup"))
			{
				return "string";
			}
			else if (itype.Equals("memo"))
			{
				return "string";
			}
			else if (itype.Equals("money"))
			{
				return "decimal";
			}
			else if (itype.Equals("owner"))
			{
				return "string";
			}
			else if (itype.Equals("partylist"))
			{
				return "string";
			}
			else if (itype.Equals("picklist"))
			{
				return "string";
			}
			else if (itype.Equals("primarykey"))
			{
				return "string";
			}
			else if (itype.Equals("state"))
			{
				return "string";
			}
			else if (itype.Equals("status"))
			{
				return "string";
			}
			else if (itype.Equals("string"))
			{
				return "string";
			}
			else if(itype.Equals("uniqueidentifier"))
			{
				return "string";
			}
			else if (itype.Equals("virtual"))
			{
				return "string";
			}

			// An unknown type name throws instead of falling back to a default.
			throw Bni.i("ADOCoreException", "The type {0} could not be resolved.", type);
		}
		
		private string ResolveType(string type)
		{
			string itype = type.ToLower();
			if (itype.Equals("uniqueidentifier"))
			{
				return "string";
			}
			else if (itype.Equals("picklist"))
			{
				return "string";
			}
			else if (itype.Equals("primarykey")) 
			{
				return "string";
			}
			else if (itype.Equals("bigint"))
			{
				return "long";
			}
			else if (itype.Equals("money"))
			{
				return "decimal";
			}
			else if (itype.Equals("memo"))
			{
				return "string";
			}
			else if (itype.Equals("virtual"))
			{
				return "string";
			}
			else if (itype.Equals("decimal"))
			{
				return "decimal";
			}
			else if (itype.Equals("float"))
			{
				return "double";
			}
			else if (itype.Equals("boolean"))
			{
				return "bool";
			}
			else if (itype.Equals("string"))
			{
				return "string";
			}
			else if (itype.Equals("lookup"))
			{
				return "string";
			}
			else if (itype.Equals("entityname"))
			{
				return "string";
			}
			else if (itype.Equals("state")) 
			{
				return "string";
			}
			else if (itype.Equals("datetime"))
			{
				return "datetime";
			}
			else if (itype.Equals("integer"))
			{
				return "int";
			}
			else if (itype.Equals("owner"))
			{
				return "string";
			}
			else if (itype.Equals("status"))
			{
				return "string";
			}
			else if (itype.Equals("managedproperty"))
			{
				return "string";
			}
			else if (itype.Equals("customer"))
			{
				return "string";
			}
			else if (itype.Equals("partylist"))
			{
				return "string";
			}
			else if (itype.Equals("double"))
			{
				return "double";
			}
			
			throw Bni.i("ADOCoreException", "The type {0} could not be resolved.", type);
		}

		/// <summary>
		/// If the user passed an optionset name instead of a value, this function overwrites with value.
		/// </summary>
		/// <param name="columnName">The name of the column, which is a union of the name of the entity and the attribute.</param>
		/// <param name="columnType">The type of the column.</param>
		/// <param name="columnValue">The value of the specified column.</param>
		/// <param name="bulkColumnValue">The value of the bulk operation in the same format as the metadata.</param>
		/// <param name="filterColumnName">The filter column name.</param>
		/// <returns>A string containing the overriden value.</returns>
		public static string n(string columnName, string columnType, string columnValue, string bulkColumnValue, string filterColumnName)
		{
			/* Resolve optionset values. The following inputs are allowed:
				1) "value" inside the tuple for the column "name"
				2) "name" inside the tuple for the column "name"
				3) "value" inside the tuple for a filter column
				4) "name" inside the tuple for a filter column
			 */
			string retStr = columnValue;
			// Nothing is resolved when either the option list or the supplied value is empty, so
			// an empty value passes through unchanged.
			if (BYn.kj(bulkColumnValue) || BYn.kj(columnValue))
			{
				return retStr;
			}

			// The option list holds one entry per line. For option sets each line is
			// "label<TAB>value", with an optional third field naming a filter column.
			string[] vs = BEM.q(bulkColumnValue, "\n");
			if(vs != null && vs.Length > 0)
			{
				string ct = columnType.ToLower();
				// Lookup-style columns accept only one of the listed entries. The input is
				// lower-cased before the comparison but the entries are not, so only entries
				// stored in lower case can match.
				if (ct.Equals("lookup") || ct.Equals("owner") || ct.Equals("customer")) 
				{
					bool validColumnValue = false;
					for (int i = 0; i < vs.Length; i++)
					{
						if (columnValue.ToLower().Equals(vs[i]))
						{
							validColumnValue = true;
							retStr = vs[i];
							break;
						}
					}
					
					if (!validColumnValue)
					{
						// The error shows the allowed entries comma-separated by turning the line
						// breaks into commas.
						throw Bni.i("ADOCoreException", "The value of {0} must be one of the values present in the following list: {1}", columnName, bulkColumnValue.Replace('\n', ','));
					}
				}
				else if (ct.Equals("picklist") || ct.Equals("status") || ct.Equals("state"))
				{
					bool found = false;
					string validValues = "";
					for (int i = 0; i < vs.Length; i++)
					{
						if (!BYn.kj(vs[i]))
						{	
							string[] temp = vs[i].Split('\t');
							// When no filter column is given, every line is matched on its label,
							// whatever its field count. Two-field lines are always matched this
							// way.
							if (temp.Length == 2 || filterColumnName == null)
							{
								validValues += temp[0] + ",";
								if (columnValue.ToLower().Equals(temp[0].ToLower()))
								{
									found = true;
									retStr = temp[1];
									break;
								}
							}
							else if (temp.Length == 3)
							{
								validValues += temp[0] + ",";
								// Three-field lines with a filter column given match only when the
								// label and the lower-cased third field both agree.
								if (columnValue.ToLower().Equals(temp[0].ToLower()) && filterColumnName.Equals(temp[2].ToLower()))
								{
									found = true;
									retStr = temp[1];
									break;
								}
							}
						}
					}

					if (!found)
					{
						// The trailing comma is cut from the collected labels, so "A,B," is shown
						// as "A,B".
						throw Bni.i("ADOCoreException", "The value of {0} must be one of the values present in the following list: {1}", columnName, BEM.M(validValues, 0, validValues.Length - 1));
					}
				}
			}

			return retStr;
		}

		/// <summary>
		/// If the user passed an optionset value, this function overwrites it with the name.
		/// </summary>
		/// <param name="columnType">The type of the column.</param>
		/// <param name="columnValue">The value of the specified column.</param>
		/// <param name="bulkColumnValue">The value of the bulk operation in the same format as the metadata.</param>
		/// <returns>A string containing the overriden value.</returns>
		public static string f(string columnType, string columnValue, string bulkColumnValue)
		{
			string retStr = columnValue;
			if (BYn.kj(bulkColumnValue))
			{
				return retStr;
			}

			string[] vs = BEM.q(bulkColumnValue, "\n");
			if (vs != null && vs.Length > 0)
			{
				string ct = columnType.ToLower();
				if (ct.Equals("picklist") || ct.Equals("status") || ct.Equals("state"))
				{
					for (int i = 0; i < vs.Length; i++)
					{
						if (!BYn.kj(vs[i]))
						{	
							string[] temp = vs[i].Split('\t');
							// This is the reverse lookup: it compares the value field
							// case-insensitively and returns the label. Unmatched input is
							// returned unchanged, not rejected.
							if (temp.Length == 2 || temp.Length == 3)
							{
								if (columnValue.ToLower().Equals(temp[1].ToLower()))
								{
									retStr = temp[0];
									break;
								}
							}
						}
					}					
				}
			}

			return retStr;
		}

		/// <summary>
		/// Gets the multiple requests query properties.
		/// </summary>
		/// <param name="cmd">The metacommand object.</param>
		/// <returns>An array of PJs that represents the collection of columns in a multiple request.</returns>
		protected internal PJ[] B(BuM cmd)
		{
			BTA context = cmd.Ya();
			if (this.resultStore == null)
			{
				this.resultStore = new global::ralriRen.nC(cmd);
			}

			PJ[] fields = new PJ[1];
			// The result table has a single "Id" column, at most 30 characters wide.
			fields[0] = new PJ("Id", "VARCHAR", 30);
			try
			{
				// Delete the bulk operation request table if exists before creting a new one.
				this.resultStore.T("LastResultInfo");
			}
			catch (Exception)
			{
				// Ignore if there is no request table.
			}

			// Any earlier result table is dropped first, so the new table holds only this
			// operation's rows.
			return this.resultStore.w(fields);
		}
		
		/// <summary>
		/// Constructs the list of columns for the LastResultInfo argument for execution methods.
		/// </summary>
		/// <param name="cmd">The metacommand object.</param>
		/// <param name="newRecordId">The id of the newly inserted record.</param>
		/// <param name="success">A boolean indicating whether the operation succeeded.</param>
		/// <param name="hint">The error code.</param>
		/// <param name="error">The error message.</param>
		/// <param name="metainfo">The list of columns.</param>
		protected internal void c(BuM cmd, string newRecordId, bool success, string hint, string error, PJ[] metainfo)
		{
			BTA context = cmd.Ya();
			if (this.resultStore == null)
			{
				this.resultStore = new global::ralriRen.nC(cmd);
			}

			// Column positions are looked up once, from the first metadata passed in, and reused
			// for every later row on this instance.
			if (this.resultColumns == null)
			{
				this.resultColumns = new BEf<string, int>();
				int idxSuccess = -1, idxErrorCode = -1, idxErrorMessage = -1, idxErrorDescription = -1, idxId = -1;
				for (int i = 0; i < metainfo.Length; i++)
				{
					if (metainfo[i].L().Equals("Success"))
					{
						idxSuccess = i;
					}
					else if (metainfo[i].L().Equals("ErrorStatusCode"))
					{
						idxErrorCode = i;
					}
					else if (metainfo[i].L().Equals("ErrorMessage"))
					{
						idxErrorMessage = i;
					}
					else if (metainfo[i].L().Equals("ErrorDescription"))
					{
						idxErrorDescription = i;
					}
					else if (metainfo[i].L().Equals("Id"))
					{
						idxId = i;
					}
				}
				
				this.resultColumns.c("Success", idxSuccess);
				this.resultColumns.c("ErrorStatusCode", idxErrorCode);
				this.resultColumns.c("ErrorMessage", idxErrorMessage);
				this.resultColumns.c("ErrorDescription", idxErrorDescription);
				this.resultColumns.c("id", idxId);
			}

			// The row has exactly five slots, one for each result column above.
			string[] datarow = new string[5];
			datarow[this.resultColumns.c("Success")] = success?"true":"false";
			// An empty hint is recorded as error code "0".
			datarow[this.resultColumns.c("ErrorStatusCode")] = BYn.kj(hint) ? "0" : hint;
			datarow[this.resultColumns.c("ErrorMessage")] = error;
			datarow[this.resultColumns.c("ErrorDescription")] = "";
			datarow[this.resultColumns.c("id")] = newRecordId;
			this.resultStore.S("LastResultInfo", metainfo, datarow);
		}

		/// <summary>
		/// Gets the batch size.
		/// </summary>
		/// <returns>An integer represnting the batch size.</returns>
		protected internal int B()
		{
			// Only values from 1 to 99 are accepted. Anything else, including 100 or more, zero or
			// an empty setting, gives 100.
			int defaultbatch = 100;
			string batchsize = this.M.tY("batchsize");
			if (!BYn.kj((batchsize)))
			{
				int x = BYn.kF(batchsize);
				if (x > 0 && x < 100)
				{
					defaultbatch = x;
				}
			}

			return defaultbatch;
		}
		
		/// <summary>
		/// Gets the query results.
		/// </summary>
		/// <param name="cmd">The metacommand object.</param>
		/// <param name="tablename">The name of the table.</param>
		/// <returns>An array of BTA objects representing the entities.</returns>
		protected internal BTA[] L(BuM cmd, string tablename)
		{
			BTA context = cmd.Ya();
			if (this.resultStore == null)
			{
				this.resultStore = new global::ralriRen.nC(cmd);
			}

			return this.resultStore.g(tablename);
		}

		/// <summary>
		/// Drops the temporary storage table.
		/// </summary>
		/// <param name="cmd">The metacommand object.</param>
		/// <param name="tablename">The name fo the table.</param>
		protected internal void A(BuM cmd, string tablename)
		{
			BTA context = cmd.Ya();
			if (this.resultStore == null)
			{
				this.resultStore = new global::ralriRen.nC(cmd);
			}

			resultStore.T(tablename);
		}
		
		/// <summary>
		/// Populates the context for the bulk operation execution.
		/// </summary>
		/// <param name="records">The array of BTA objects.</param>
		/// <param name="isUpdate">A boolean indicating whether the operation is an Update.</param>
		/// <param name="start">The start index of a batch.</param>
		/// <param name="end">The end index of a batch.</param>
		/// <param name="tableName">The name of the table.</param>
		/// <param name="ids">The list of ids.</param>
		protected internal void s(BTA[] records, bool isUpdate, int start, int end, string tableName, BVw ids)
		{
			// An empty record array leaves the command state untouched, including the entity
			// count.
			if(records.Length == 0)
			{
				return;
			}

			int actualBatchCount = 0;
			// Both start and end are inclusive, and end is clipped to the array. With start 0, end
			// 99 and 40 records, 40 entries are written.
			for(int i = start; i <= end && i < records.Length; i++)
			{
				BEA primaryKeys = new BEA(), primaryKeyValues = new BEA();
				BTA record = records[i];
				string[] partsInRecord = record.bS();
				bool idFound = false;
				for (int j = 0; j < partsInRecord.Length; j++)
				{
					string part = partsInRecord[j];
					string partValue = record.tY(part);
					// In an update, the "id" field becomes the record id instead of a column and
					// is also added to ids.
					if (isUpdate && BEM.e(part, "id")) 
					{
						ids.Add(partValue);
						// Per-record keys use the absolute index i, not the offset within the
						// batch. "entitystartIndex" is recorded below so the two can be related.
						this.o.NV("Id:record" + i, partValue);
						idFound = true;
					} 
					else 
					{
						primaryKeys.tD(part);
						primaryKeyValues.tD(partValue);
						primaryKeys.tD("%SEP% ");
						primaryKeyValues.tD("%SEP% ");
					}
				}
				
				if (isUpdate && !idFound) 
				{
					throw Bni.i("ADOCoreException", "The Id must be specified in an update.");
				}
				
				this.o.NV("table:record" + i, tableName);
				// Each column and value is followed by "%SEP% ", which is six characters long.
				// Removing the last six characters drops only the trailing separator.
				this.o.NV("ColumnName:record" + i, BEM.d(primaryKeys, 0, primaryKeys.g() - 6));
				this.o.NV("ColumnValue:record" + i, BEM.d(primaryKeyValues, 0, primaryKeyValues.g() - 6));
				this.o.NV("Separator:record" + i, "%SEP%");
				actualBatchCount++;
			}

			this.o.NV("entitycount", "" + actualBatchCount);
			this.o.NV("entitystartIndex", "" + start);
		}

		/// <summary>
		/// This function normalizes the fields for the downlevel servers.
		/// </summary>
		/// <param name="ctxt">The command state.</param>
		protected internal void U(BTA ctxt)
		{
			string primaryKey = ctxt.tY("primarykey");
			string id = ctxt.tY("id");

			if (BYn.kj(id) || BYn.kj(primaryKey))
			{
				return;
			}

			// Property names are split on "," and ids on "|". For example, "a,b" with "1|2" gives
			// the pairs a=1 and b=2.
			string[] primaryKeyValues = BYn.SO(primaryKey, BnH.D);
			string[] idValues = BYn.SO(id, BnH.cly);

			// Each name needs exactly one id. Unequal counts throw before anything is written.
			if (primaryKeyValues.Length != idValues.Length) 
			{
				throw Bni.i("ExecuteOperationException", "The number of inputs for Id and PrimaryKey must match.");
			}
			
			for (int i = 0; i < primaryKeyValues.Length; i++)
			{
				ctxt.Wr("propertyname", primaryKeyValues[i], i);
				ctxt.Wr("propertyvalue", idValues[i], i);
			}
		}
		
		/// <summary>
		/// Normalizes the inputs for MultipleRequest service. Should only be called for multiple rows insert.
		/// </summary>
		protected internal void L()
		{
			bool checkValues = BYn.Sr(this.M.tY("UseNameForPickListValue"), true);

			// The number of "table:" entries sets the loop count, and the records are then read as
			// record0 to recordN-1. The keys must therefore be numbered from 0 without gaps.
			string[] tables = this.o.tt("table:*");
			if (tables.Length == 0)
			{
				throw Bni.i("ExecuteOperationException", "No table found in this operation.");
			}
			
			// Construct multiple requests.
			for (int it = 0; it < tables.Length; it++) 
			{
				string recordIterator = "record" + it;

				// Get the parameters in a single request
				string tablename = this.o.tY("table:" + recordIterator);
				string idInRecord = this.o.tY("id:" + recordIterator);
				string separator = this.o.tY("separator:" + recordIterator);
				if (BYn.kj(separator))
				{
					// Records with no stored separator are split on commas.
					separator = ",";
				}

				string[] colsToInsert = BYn.SO(this.o.tY("columnName:" + recordIterator), separator);
				string[] valsToInsert = BYn.SO(this.o.tY("columnValue:" + recordIterator), separator);

				if (colsToInsert.Length != valsToInsert.Length)
				{
					throw Bni.i("ExecuteOperationException", "The values do not match to the columns.");
				}

				string[] dataTypes = new string[colsToInsert.Length];

				// Populate a query.
				this.o.NV("query:table", tablename);
				// The column metadata query reads "query:table", so that entry must be set just
				// before this call.
				BTA[] metainfo = ((Bul)R).ma(new wV(), this.o);
				if (metainfo.Length == 0)
				{
					throw Bni.i("ExecuteOperationException", "The columns in the table {0} could not be found.", tablename);
				}
				
				// Populate a request.
				this.o.NV("multiplerequestname#" + (it + 1), "request" + (it + 1));
				this.o.NV("entityset:request" + (it + 1), tablename);
				if (!BYn.kj(idInRecord))
				{
					this.o.NV("entityid:request" + (it + 1), idInRecord);
				}

				int cnt = 0;
				for (int itm = 0; itm < colsToInsert.Length; itm++) 
				{
					// Empty values are skipped, so those columns are not sent.
					if (BYn.kj(valsToInsert[itm]))
					{
						continue;
					}

					bool found = false;
					bool kpFound = false;
					for (int itv = 0; itv < metainfo.Length; itv++) 
					{
						string colName = metainfo[itv].tY("columnname");
						if (BEM.e(colName, colsToInsert[itm]))
						{
							if(metainfo[itv].tY("IsReadOnly").ToLower().Equals("true"))
							{
								throw Bni.i("ExecuteOperationException", "The insert/update could not be executed: The column {0} is read-only.", colName);
							}

							// Status and state codes are rejected in this operation and must be
							// updated separately afterwards.
							if(metainfo[itv].tY("InternalColumnName").ToLower().Equals("statuscode"))
							{
								throw new BuA("ExecuteOperationException", "The bulk operation could not be executed: The StatusCode was specified. Update the StatusCode after you insert/update the data.");
							}
							if(metainfo[itv].tY("InternalColumnName").ToLower().Equals("statecode"))
							{
								throw new BuA("ExecuteOperationException", "The bulk operation could not be executed: The StateCode was specified. Update the StateCode after you insert/update the data.");
							}

							kpFound = BYn.Sr(metainfo[itv].tY("iskey"), false);
							colsToInsert[itm] = metainfo[itv].tY("originalname");
							dataTypes[itm] = metainfo[itv].tY("datasourcedatatype");
							// Option labels are turned into values only when the column has a
							// value list and "UseNameForPickListValue" is not switched off. It
							// defaults to on.
							if (!BYn.kj(metainfo[itv].tY("Values")) && checkValues)
							{
								valsToInsert[itm] = BnH.n(metainfo[itv].tY("OriginalName"), metainfo[itv].tY("DataSourceDataType"), valsToInsert[itm], metainfo[itv].tY("Values"), null);
							}

                            found = true;
							break;
						}
					}
					
					if (found)
					{
						// A key column goes into "newid" and takes no property slot. cnt counts
						// only the properties written, so property numbers have no gaps.
						if(kpFound)
						{
							this.o.NV("newid:request" + (it + 1), valsToInsert[itm]);
						}
						else
						{
							this.o.NV("propertyname:request" + (it + 1) + "#" + (cnt + 1), colsToInsert[itm]);
							this.o.NV("propertyvalue:request" + (it + 1) + "#" + (cnt + 1), valsToInsert[itm]);
							this.o.NV("propertytype:request" + (it + 1) + "#" + (cnt + 1), dataTypes[itm]);
							cnt++;
						}
					}
					else
					{
						throw Bni.i("ExecuteOperationException", "The column {0} does not belong to the table {1}.", colsToInsert[itm], tablename);
					}
				} // end for each column
			} // end for each record
		}

		private void ApplyPricingPrecision(Bnn cmd, BuM invoker, BTA ctxt, BTA connProps)
		{
			// Get the precision
			string precision = connProps.tY("_defaultprecision");
			// The cached "_defaultprecision" takes priority, then the "defaultprecision" setting,
			// then "2".
			if (BYn.kj(precision))
			{
				precision = connProps.tY("defaultprecision");
				if(BYn.kj(precision))
				{
					precision = "2";
				}
			}

			if(precision.ToLower().Equals("auto")) 
			{
				// Get the precision from the organization.
				BTA [] orgVosOrgEntityColValues = ((Bul)invoker).ma(cmd.VW(), ctxt);
				if(orgVosOrgEntityColValues != null)
				{
					// Only the first returned row is read. A missing value falls back to "2".
					precision = BYn.Sd(orgVosOrgEntityColValues[0].tY("pricingdecimalprecision"), "2");
				}
				ctxt.NV("pricingdecimalprecision", precision);
				// The resolved "auto" value is cached on the connection, so later calls skip the
				// organization query.
				connProps.NV("_defaultprecision", precision);
			}
			else
			{
				ctxt.NV("pricingdecimalprecision", precision);				
			}
		}

		/// <summary>
		/// The separator for the primary key names.
		/// </summary>
		public static string D = ",";
		
		/// <summary>
		/// The separator for the ids.
		/// </summary>    
		public static string cly = "|";

	}
}
