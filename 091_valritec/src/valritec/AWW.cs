/*
 * Shared base for service operations. Q loads the context, settings and connection objects and
 * derives the connection-type flags and paging values; G then copies security values into the
 * settings and sets the pricing precision. The connection object j is reused across calls to hold
 * the underscore-prefixed token values and the resolved precision. Record preparation has two
 * steps: P flattens input rows into indexed table, ColumnName and ColumnValue settings, and the
 * parameterless a turns those into numbered request properties after checking each column against
 * the table metadata. The other helpers map type names, translate picklist names and codes, and
 * read or write result tables through a WF that is created when first needed.
 */
using System;
using System.Management;
namespace valritec {
	class AWW {
		/// <summary>
		/// Must run after Q, because it reads j, o and S, which Q sets.
		/// </summary>
		internal void G(ASB operation) {
			ASp response;
			// Xg is called only when operation.gD(j) returns false. The token it places in
			// response.G is then cached on the connection object j.
			if (!operation.gD(j)) {
				response = new ASp();
				((Ami)this.S).Xg (operation.Vw(), o, response);
				StoreSecurityToken(response.G);
			}
			// This step runs on every call, so the settings receive the token values j already
			// holds from an earlier call even when no new request was made.
			this.CopySecurityToken (o, j);
			this.SetPricingPrecision (operation, this.S, o, j);
		}
		/// <summary>
		/// Caches the token fields on the connection under underscore-prefixed names, so G calls
		/// that skip the request can still use them. The attribute named by eh.azs is passed from
		/// the connection to the settings only when Any.Rx returns false for it.
		/// </summary>
		void StoreSecurityToken(Ayy token) {
			j.SetAttr ("_securitydata", token.GetAttr ("securitydata"));
			j.SetAttr ("_assertionid", token.GetAttr ("assertionid"));
			j.SetAttr ("_expiredtime", token.GetAttr ("expiredtime"));
			j.SetAttr ("_crmticket", token.GetAttr ("crmticket"));
			j.SetAttr ("_proofToken", token.GetAttr ("prooftoken"));

			var value = j.GetAttr (eh.azs);
			if (!Any.Rx (value)) {
				this.o.SetAttr (eh.azs, value);
			}
		}
		/// <summary>
		/// Reverse of the caching step: reads the underscore-prefixed values from source and writes
		/// them to target under the unprefixed names.
		/// </summary>
		void CopySecurityToken(Ayy target, Ayy source) {
			var securityData = source.GetAttr ("_securitydata");
			var assertionId = source.GetAttr ("_assertionid");
			var crmTicket = source.GetAttr ("_crmticket");
			var expiredTime = source.GetAttr ("_expiredtime");
			var proofToken = source.GetAttr ("_prooftoken");
			target.SetAttr ("securitydata", securityData);
			target.SetAttr ("assertionid", assertionId);
			target.SetAttr ("crmticket", crmTicket);
			target.SetAttr ("expiredtime", expiredTime);
			target.SetAttr ("prooftoken", proofToken);

		}

		/** Initializes the connection settings and the paging state **/
		protected internal void Q(Amj context) {
			// This method must run before G, x, m, P and the other members that read S, o, j, cjj
			// or cjl, and fT calls it first.
			this.S = context;
			this.o = context.NO();
			Any.Z (context.Nu (), this.o, false);
			var languageService = (AjS)context.Vg ("language.service");
			// j is the connection object from the language service. It also serves as the cache
			// for token values and _defaultprecision.
			this.j = languageService.Nh ("_connection");
			this.cjj = AWB.t (this.j);
			AWg.L (this.S, this.j, this.o,this.cjj); 
			// r is true for every connection type other than the seven names listed, and x uses it
			// to choose ResolveLegacyType over ResolveType. For example, cjj "CRM2013" gives
			// false, while any unlisted type gives true.
			this.r = !(this.cjj.Equals("CRMOnline")||this.cjj.Equals("CRMOnlineWLID")||this.cjj.Equals("CRMOnlineOffice365")||this.cjj.Equals("CRM2011IFD")||this.cjj.Equals("CRM2011")||this.cjj.Equals("CRM2013")||this.cjj.Equals("CRM2013IFD"));
			// CRM2011 also takes the legacy path when Any.kg returns true for usev4services.
			if ((this.cjj.Equals("CRM2011")) && (Any.kg(j.GetAttr("usev4services"), false))) {
				this.r = true;
			}
			// cjk is true only for the three CRMOnline variants and the two CRM2013 types.
			this.cjk = (this.cjj.Equals("CRMOnline")||this.cjj.Equals("CRMOnlineWLID")||this.cjj.Equals("CRMOnlineOffice365")||this.cjj.Equals("CRM2013")||this.cjj.Equals("CRM2013IFD"));

			// Reads o, so this call has to come after o is assigned above.
			LoadCaseSensitiveTableNames ();
			// The paging block runs only when Any.Rx returns false for the context's rows@next
			// value.
			if (!Any.Rx (context.Vf ("rows@next"))) {
				var query = languageService.Nh ("_query");
				int pageSize = -1;
				int limit = -1;
				if (!Any.Rx(this.j.GetAttr("pagesize"))) {
					pageSize = Any.RE(this.j.GetAttr("pagesize"));
				}
				if (!Any.Rx(query.GetAttr("limit"))) {
					limit = Any.RE(query.GetAttr("limit"));
				}
				// The pieces Any.km returns for CRLF are used by position: the first is the count
				// of rows already returned, the second is the page count, and an optional third is
				// the cookie string.
				var nextRows = Any.km (context.Vf ("rows@next"), "\r\n");
				var returned = Any.RE (nextRows[0]);
				// Page size is reduced only when both limit and pagesize are positive and the
				// remainder is positive but smaller than one page. Each of the two stays -1 when
				// Any.Rx returns true for its attribute. Example: limit 250, returned 200 and
				// pagesize 100 give remaining 50, so pagesize becomes "50"; with returned 120, the
				// remainder of 130 leaves it unchanged.
				if ((limit > 0) && (pageSize > 0)) {
					int remaining = limit - returned;
					if (remaining > 0) {
						if (remaining < pageSize) {
							this.o.SetAttr("pagesize", "" + remaining);

						}
					}
				}

				this.o.SetAttr("resultsreturned", "" + returned);
				this.o.SetAttr("pagecount", nextRows[1] ?? "");
				this.o.SetAttr("cookiestring", (nextRows.Length > 2 ? nextRows[2] : "" )?? "" );
			}
		}

		/// <summary>
		/// Chooses the legacy or the current type map from the r flag that Q sets.
		/// </summary>
		protected internal string x(string type) {
			string resolved;
			if (this.r) {
				resolved = ResolveLegacyType (type);
			} else {
				resolved = this.ResolveType (type);
			}
			return resolved;
		}

		/// <summary>
		/// Returns the first cjl entry that AkF.HH accepts for the table name, spelled as it is
		/// stored. With no match, the name is lower-cased, so "Account" becomes "account".
		/// </summary>
		protected internal string m (string table) {
			if (this.cjl != null) {
				for (int k = 0; k < this.cjl.Length; k++) {
					if (AkF.HH (this.cjl[k], table)) {
						return this.cjl [k];
					}
				}
			}
			return table.ToLower ();
		}

		/// <summary>
		/// Reads the comma-separated CaseSensitiveTableNames setting. Each entry is trimmed, so the
		/// list "A, B" gives "B" rather than " B" for m to return.
		/// </summary>
		private void LoadCaseSensitiveTableNames () {
			var names = this.o.GetAttr ("CaseSensitiveTableNames");
			cjl = AkF.Q (names, ",", false);
			// trim the spaces
			for (int k = 0; k < cjl.Length; k++) {
				cjl [k] = cjl [k].Trim ();
			}
		}

		/// <summary>
		/// Maps a type name to a value type name, comparing the lower-cased input, and throws
		/// ADOCoreException for unknown names. For example, "Money" gives "decimal" and "Float"
		/// gives "double". Unlike ResolveType, it accepts calendarrules and internal but not
		/// bigint, entityname, managedproperty or double.
		/// </summary>
		private string ResolveLegacyType (string type) {
			var lower = type.ToLower();
            if (lower.Equals("boolean")) {
                return "bool";
            } else if (lower.Equals("calendarrules")) {
                return "string";
            } else if (lower.Equals("customer")) {
                return "string";
            } else if (lower.Equals("datetime")) {
                return "datetime";
            } else if (lower.Equals("decimal")) {
                return "decimal";
            } else if (lower.Equals("float")) {
                return "double";
            } else if (lower.Equals("integer")) {
                return "int";
            } else if (lower.Equals("internal")) {
                return "string";
            } else if (lower.Equals("lookup")) {
                return "string";
            } else if (lower.Equals("memo")) {
                return "string";
            } else if (lower.Equals("money")) {
                return "decimal";
            } else if (lower.Equals("owner")) {
                return "string";
            } else if (lower.Equals("partylist")) {
                return "string";
            } else if (lower.Equals("picklist")) {
				return "string";
            } else if (lower.Equals("primarykey")) {
				return "string";
            } else if (lower.Equals("state")) {
                return "string";
            } else if (lower.Equals("status")) {
                return "string";
            } else if (lower.Equals("string")) {
                return "string";
            } else if (lower.Equals("uniqueidentifier")) {
                return "string";
            } else if (lower.Equals("virtual")) {
                return "string";
            }
			throw AWp.a ("ADOCoreException", "The type {0} could not be resolved.", type);
		}

		/// <summary>
		/// Uses the same case-insensitive lookup and adds bigint, entityname, managedproperty and
		/// double. For example, "BigInt" gives "long".
		/// </summary>
		private string ResolveType (string type) {
			var lower = type.ToLower();
            if (lower.Equals("uniqueidentifier")) {
                return "string";
            } else if (lower.Equals("picklist")) {
				return "string";
            } else if (lower.Equals("primarykey")) {
				return "string";
            } else if (lower.Equals("bigint")) {
				return "long";
            } else if (lower.Equals("money")) {
                return "decimal";
            } else if (lower.Equals("memo")) {
                return "string";
            } else if (lower.Equals("virtual")) {
                return "string";
            } else if (lower.Equals("decimal")) {
                return "decimal";
            } else if (lower.Equals("float")) {
                return "double";
            } else if (lower.Equals("boolean")) {
                return "bool";
            } else if (lower.Equals("string")) {
                return "string";
            } else if (lower.Equals("lookup")) {
                return "string";
            } else if (lower.Equals("entityname")) {
                return "string";
            } else if (lower.Equals("state")) {
                return "string";
            } else if (lower.Equals("datetime")) {
                return "datetime";
            } else if (lower.Equals("integer")) {
                return "int";
            } else if (lower.Equals("owner")) {
                return "string";
            } else if (lower.Equals("status")) {
                return "string";
            } else if (lower.Equals("managedproperty")) {
                return "string";
            } else if (lower.Equals("customer")) {
                return "string";
            } else if (lower.Equals("partylist")) {
                return "string";
            } else if (lower.Equals("double")) {
				return "double";
			} 
			throw AWp.a ("ADOCoreException", "The type {0} could not be resolved.", type);
		}

		/// <summary>
		/// Translates a display value using values as a newline-separated list of options. The
		/// value is returned unchanged when Any.Rx holds for value or for values, or when dataType
		/// is none of the six kinds handled below.
		/// </summary>
		public static string a (string column, string dataType, string value, string values, string state) {
			var result = value;
            if (Any.Rx(values) || Any.Rx(value)){
				return result;
			}
            var options = AUB.I (values, "\n");
			if (options != null && options.Length > 0) {
				string lowerType;
                bool found;
                int k;
				string names;
				string[] parts;
				lowerType = dataType.ToLower();
                // For lookup, owner and customer, the lower-cased value is compared with each
                // option exactly as stored, so only lower-case options can match. The matching
                // option is returned; otherwise ADOCoreException lists the options joined by
                // commas.
                if (lowerType.Equals("lookup") || lowerType.Equals("owner") || lowerType.Equals("customer")) {
                    found = false;
                    k = 0;
                    while (k < options.Length) {
                        if (value.ToLower().Equals(options[k])) {
                            found = true;
                            result = options[k];
                            break;
                        }
                        k++;
                    }
                    if (!found) {
                        throw AWp.a("ADOCoreException", "The value of {0} must be one of the values present in the following list: {1}", column, values.Replace('\n', ','));
                    }
                } else if (lowerType.Equals("picklist") || lowerType.Equals("status") || lowerType.Equals("state")) {
                    found = false;
                    names = "";
                    k = 0;
                    while (k < options.Length) {
                        if (!Any.Rx(options[k])) {
                            parts = options[k].Split('\t');
                            // Two-field entries, and any entry when state is null, match on name
                            // alone. Three-field entries with a state also need state to equal the
                            // lower-cased third field, so the caller must pass state in lower
                            // case.
                            if ((parts.Length == 2)
                                    || (state == null)) {
                                // names collects each checked name plus a trailing comma, for the
                                // error message below.
                                names = names + parts[0] + ",";
                                if (value.ToLower().Equals(parts[0].ToLower())) {
                                    found = true;
                                    result = parts[1];
                                    break;
                                }
                            } else if (parts.Length == 3) {
                                names = names + parts[0] + ",";
                                if (value.ToLower().Equals(parts[0].ToLower()) && (state.Equals(parts[2].ToLower()))) {
                                    found = true;
                                    result = parts[1];
                                    break;
                                }

                            }
                        }
                        k++;
                    }
                    if (!found) {
                        throw AWp.a("ADOCoreException", "The value of {0} must be one of the values present in the following list: {1}", column, AUB.k(names, 0, names.Length - 1));
                    }
                }
            }
			return result;
		}

		/// <summary>
		/// Reverse of a for picklist, status and state: it finds the option whose second tab field
		/// equals value, ignoring case, and returns the first field. With "Inactive\t1" in values,
		/// "1" gives "Inactive". When nothing matches, or for other types, value is returned
		/// unchanged.
		/// </summary>
		public static string s (string dataType, string value, string values) {
			string result = value;
			if (Any.Rx (values)) {
				return result;
			}
            string[] options = AUB.I (values, "\n");
			if (options != null && options.Length > 0) {
                string lowerType;
                int k;
				string[] parts;
				lowerType = dataType.ToLower();
                if (lowerType.Equals("picklist") || lowerType.Equals("status") || lowerType.Equals("state")) {
                    k = 0;
                    while (k < options.Length) {
                        if (!Any.Rx(options[k])) {
                            parts = options[k].Split('\t');
                            if ((parts.Length == 2) || (parts.Length == 3)) {
                                if (value.ToLower().Equals(parts[1].ToLower())) {
                                    result = parts[0];
                                    break;
                                }
                            }
                        }
                        k++;
                    }
                }
            }
			return result;
		}

		/** Creates the LastResultInfo table **/
		protected internal ex[] e(Amj context) {
			var settings = context.NO();
			// resultTable is created from the given context on first use, here and in A, c and p.
			if (this.resultTable == null) {
				this.resultTable = new WF (context);
			}
			var columns = new ex[1];

			columns[0] = new ex ("Id", "VARCHAR", 30);

			// Any exception from resultTable.x is discarded, so the H call below still runs.
			try {
				this.resultTable.x ("LastResultInfo");
			} catch (Exception) {
			}

			var result = this.resultTable.H (columns);
			return result;
		}


		/** Inserts a new row to the LastResultInfo table with the values **/
		protected internal void A(Amj context, string id, bool success, string statusCode, string message, ex[] columns) {
			var settings = context.NO();
			if (this.resultTable == null) {
				this.resultTable = new WF (context);
			}

			// The name-to-index map is built only on the first call and then kept. Later calls
			// reuse the positions found in the first call's columns, even if a different array is
			// passed.
			if (this.columnIndexes == null) {
				this.columnIndexes = new Aho<string, int> ();
				int successIndex = -1; //"Success";
				int statusIndex = -1; //"ErrorStatusCode";
				int messageIndex = -1;//"ErrorMessage";
				int descriptionIndex = -1;//"ErrorDescription";
				int idIndex = -1;//"Id";
				for (int k = 0; k < columns.Length; k++) {
					if (columns [k].k ().Equals ("Success")) {
						successIndex = k;
					} else if (columns [k].k ().Equals ("ErrorStatusCode")) {
						statusIndex = k;
					} else if (columns [k].k ().Equals ("ErrorMessage")) {
						messageIndex = k;
					} else if (columns [k].k ().Equals ("ErrorDescription")) {
						descriptionIndex = k;
					} else if (columns [k].k ().Equals ("Id")) {
						idIndex = k;
					}
				}
				this.columnIndexes.e ("Success", successIndex);
				this.columnIndexes.e ("ErrorStatusCode", statusIndex);
				this.columnIndexes.e ("ErrorMessage", messageIndex);
				this.columnIndexes.e ("ErrorDescription", descriptionIndex);
				// The Id column is stored under the lower-case key "id", and the row assignment
				// below uses the same key.
				this.columnIndexes.e ("id", idIndex);
			}

			// The row has five slots, so columns must hold all five names at positions 0 to 4.
			var row = new string[5];
			row [this.columnIndexes.t ("Success")] = (success ? "true" : "false") ?? "";
			// An empty status code is stored as "0", and ErrorDescription is always written as an
			// empty string.
			row [this.columnIndexes.t ("ErrorStatusCode")] = Any.Rx(statusCode)?"0" : statusCode;
			row [this.columnIndexes.t ("ErrorMessage")] = message;
			row [this.columnIndexes.t ("ErrorDescription")] = "";
			row [this.columnIndexes.t ("id")] = id;
			this.resultTable.I ("LastResultInfo", columns, row);
		}

		/// <summary>
		/// Batch size comes from the batchsize connection attribute, but only values from 1 to 99
		/// replace the default of 100. For example, 50 gives 50, while 0 or 250 give 100.
		/// </summary>
		protected internal int I() {
			int batchSize = 100;
            string value = this.j.GetAttr("batchsize");
			if (!Any.Rx(value)) {
				int size = Any.RE(value);
				if (size > 0) {
					if (size < 100) {
						batchSize = size;
					}
				}
			}
			return batchSize;
		}

		protected internal Ayy[] c(Amj context, string table) {
			Ayy settings = context.NO();
			if (this.resultTable == null) {
				this.resultTable = new WF (context);
			}
            Ayy[] rows = this.resultTable.o(table);
			return rows;
		}
        
		protected internal void p(Amj context, string table) {
			Ayy settings = context.NO();
			if (this.resultTable == null) {
				this.resultTable = new WF (context);
			}
			// Unlike the same call in e, exceptions from resultTable.x pass to the caller here.
			this.resultTable.x (table);
		}

		/**Stores the columns and values of each record **/
		protected internal void P(Ayy[] rows, bool isUpdate, int start, int end, string table, AhD ids) {
			// An empty array returns before entitycount and entitystartIndex are written, so any
			// earlier values stay in place.
			if (rows.Length == 0) {
				return;
			}
			int count = 0;
			// start and end are inclusive and limited to the array length. Records are keyed by
			// the absolute index k, not by count, and entitystartIndex stores start.
			for (int k = start; k <= end && k < rows.Length; k++) {
				AUm names = new AUm ();
				AUm values = new AUm ();
				Ayy row = rows [k];
				string[] attrs = row.ListAttrs ();
				bool hasId = false;
				for (int n = 0; n < attrs.Length; n++) {
					string name = attrs [n];
					string value = row.GetAttr (name);
					// In an update, the id attribute matched through AUB.m goes into ids and
					// Id:recordN instead of the column lists. A row without it throws.
					if (isUpdate && AUB.m(name, "id")) {
						ids.Add (value);
						hasId = true;
						this.o.SetAttr ("Id:record" + k, value);
						continue;
					}
					names.gE (name);
					values.gE (value);
					// Each name and value is followed by "%SEP% ", and the 6 subtracted below is
					// the length of that trailing marker. For example, Name=A and City=B give
					// ColumnName "Name%SEP% City" and ColumnValue "A%SEP% B".
					names.gE ("%SEP% ");
					values.gE ("%SEP% ");
				}
				if (isUpdate && !hasId) {
					throw AWp.a ("ADOCoreException", "The Id must be specified in an update.");
				}
				this.o.SetAttr ("table:record" + k, table);
				this.o.SetAttr ("ColumnName:record" + k, AUB.U(names, 0, names.I () - 6));
				this.o.SetAttr ("ColumnValue:record" + k, AUB.U(values, 0, values.I () - 6));
				this.o.SetAttr ("Separator:record" + k, "%SEP%");
				count++;
			}
			this.o.SetAttr ("entitycount", "" + count);
			this.o.SetAttr ("entitystartIndex", "" + start);

		}

		/**Builds the Property Set for Update Request**/
		protected internal void a(Ayy item) {
			var primaryKey = item.GetAttr ("primarykey");
			var id = item.GetAttr ("id");
			// Runs only when Any.Rx returns false for both id and primarykey. The key names from
			// Any.km on V (comma) and the values from Any.km on F (pipe) must be equal in number.
			// For example, primarykey "a,b" and id "1|2" give index 0 the name a with value 1, and
			// index 1 the name b with value 2.
			if (!Any.Rx (id) && !Any.Rx (primaryKey)) {
				var names = Any.km(primaryKey, V);
				var values = Any.km(id, F);
				if (names.Length != values.Length) {
					throw AWp.a ("ExecuteOperationException", "The number of inputs for Id and PrimaryKey must match.");
				}
				for (int k = 0; k < names.Length; k++) {
					item.SetAttr ("propertyname", names [k], k);
					item.SetAttr ("propertyvalue", values [k], k);
				}
			}
		}
        
		/**Prepares the requests for the Insert or Update **/
		protected internal void a() {
			// useNames controls the picklist translation below, and Any.kg receives true as its
			// second argument here.
			bool useNames = Any.kg (this.j.GetAttr ("UseNameForPickListValue"), true);
            var tables = this.o.ListAttrs("table:*");
			if (tables.Length == 0) {
				throw AWp.a("ExecuteOperationException", "No table found in this operation.");
			}

			// Records are read as record0, record1 and so on, up to the number of table:* entries,
			// which matches P's keys when it starts at 0. Request numbers are one higher, so
			// record0 becomes request1.
			for (int k = 0; k < tables.Length; k++) {
                string record = "record" + k;
                var table = this.o.GetAttr("table:" + record);
                var id = this.o.GetAttr("id:" + record);
                var separator = this.o.GetAttr("separator:" + record);
				// Without a stored separator the lists are divided on commas, while P stores
				// "%SEP%".
				if (Any.Rx (separator)) {
                    separator = ",";
				}
                var names = Any.km (this.o.GetAttr ("columnName:" + record), separator);
                var values = Any.km (this.o.GetAttr ("columnValue:" + record), separator);
				if (names.Length != values.Length) {
					throw AWp.a("ExecuteOperationException", "The values do not match to the columns.");
				}
				string[] types = new string[names.Length];
				this.o.SetAttr("query:table", table);
                // MO receives o after query:table has been set to this record's table, and an
                // empty result throws.
                var columns = ((Ami)this.S).MO(new Ve(), this.o);
				if (columns.Length == 0) {
					throw AWp.a("ExecuteOperationException", "The columns in the table {0} could not be found.", table);
				}

				this.o.SetAttr("multiplerequestname#" + (k+1), "request" + (k+1));
				this.o.SetAttr ("entityset:request" + (k+1), table);
				if (!Any.Rx (id)) {
					this.o.SetAttr ("entityid:request" + (k+1), id);
				}
				int propertyCount = 0;
				for (int n = 0; n < names.Length; n++) {
					// Values for which Any.Rx returns true are skipped and never become
					// properties.
					if (Any.Rx (values [n])) {
						continue;
					}
					bool found = false;
					bool isKey = false;

					for (int col = 0; col < columns.Length; col++) {
						string columnName = columns [col].GetAttr ("columnname");
                        if (AUB.m(columnName, names[n])) {
							// A matched column that is read-only, or whose internal name is
							// statuscode or statecode, stops the whole preparation with an
							// exception.
							if(columns[col].GetAttr("IsReadOnly").ToLower().Equals("true")){
								throw AWp.a("ExecuteOperationException", "The insert/update could not be executed: The column {0} is read-only." ,columnName);
							}
                            if (columns [col].GetAttr ("InternalColumnName").ToLower ().Equals ("statuscode")) {
								throw new Amy ("ExecuteOperationException", "The bulk operation could not be executed: The StatusCode was specified. Update the StatusCode after you insert/update the data.");
                            }
                            if (columns [col].GetAttr ("InternalColumnName").ToLower ().Equals ("statecode")) {
								throw new Amy ("ExecuteOperationException", "The bulk operation could not be executed: The StatusCode was specified. Update the StateCode after you insert/update the data.");
							}
                            // The name and type are replaced by the metadata's originalname and
                            // datasourcedatatype. When the column has a Values list and useNames
                            // is set, the value goes through a with a null state, so options match
                            // on their name field alone.
                            isKey = Any.kg (columns [col].GetAttr ("iskey"), false);
                            names [n] = columns [col].GetAttr ("originalname");
                            types [n] = columns [col].GetAttr ("datasourcedatatype");
                            if (!Any.Rx (columns [col].GetAttr ("Values")) && useNames) {
								values[n] = AWW.a (columns[col].GetAttr("OriginalName"), columns[col].GetAttr("DataSourceDataType"), values[n], columns[col].GetAttr("Values"),null);
							}
							found = true;
							break;
						}
					}
					if (found) {
						// A key column fills newid:requestN instead of becoming a property. Other
						// columns get 1-based numbered slots, so the second property of record0 is
						// propertyname:request1#2.
						if (isKey) {
                            this.o.SetAttr("newid:request" + (k+1), values[n]);
						} else {
							this.o.SetAttr("propertyname:request" + (k+1) + "#" + (propertyCount + 1), names [n]);
							this.o.SetAttr("propertyvalue:request" + (k+1) + "#" + (propertyCount + 1), values [n]);
							this.o.SetAttr("propertytype:request" + (k+1) + "#" + (propertyCount + 1), types [n]);
							propertyCount++;
						}
					} else {
						throw AWp.a ("ExecuteOperationException", "The column {0} does not belong to the table {1}.", names[n], table);
					}
				}
			}
		}

		/**Resolves the pricing decimal precision **/
		private void SetPricingPrecision(ASB operation, Amj context, Ayy settings, Ayy connection) {
			// The underscore-prefixed value is checked first, then defaultprecision, and "2" is
			// used when both are empty.
			string precision = connection.GetAttr ("_defaultprecision");

			if (Any.Rx (precision)) {
				precision = connection.GetAttr ("defaultprecision");
				if (Any.Rx (precision)) {
					precision = "2";
				}
			}

			// For "auto" in any letter case, the precision comes from the first row that MO
			// returns for operation.VS(), with "2" passed to Any.kP. The result is written to both
			// the settings and the connection's _defaultprecision.
			if (precision.ToLower ().Equals ("auto")) {
				Ayy[] rows = ((Ami)context).MO (operation.VS(), settings);
				if (rows != null) {
					precision = Any.kP (rows [0].GetAttr ("pricingdecimalprecision"), "2");

				}
				settings.SetAttr ("pricingdecimalprecision", precision);
				connection.SetAttr ("_defaultprecision", precision);
			} else {
				settings.SetAttr ("pricingdecimalprecision", precision);
			}
		}

		/// <summary>
		/// Connection object from the language service, which also holds the cached token values
		/// and _defaultprecision.
		/// </summary>
		protected internal Ayy j;
		protected internal Amj S = null;
		/// <summary>
		/// Settings object from context.NO(), which receives the paging, token, record and request
		/// attributes.
		/// </summary>
		protected internal Ayy o =null;
		/// <summary>
		/// Value of AWB.t(j), which Q compares with the fixed type names.
		/// </summary>
		protected internal string cjj = null;
		protected internal bool r = false;
		protected internal bool cjk=false;
		protected internal string[] cjl=null;
		WF resultTable = null;
		/// <summary>
		/// Name-to-index map that A builds on its first call.
		/// </summary>
		Aho<string, int> columnIndexes = null;
		/// <summary>
		/// Separator for primarykey names in a(item); F is the separator for id values.
		/// </summary>
		public static string V = ",";
		public static string F = "|";
	}
}
