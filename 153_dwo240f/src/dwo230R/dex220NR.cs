/*
 * Provides list delete, insert and update operations plus OAuth and connection settings for
 * several storage services. Each of the three list operations calls U first, asks F whether to run
 * asynchronously, and on the synchronous path looks up the list's internal table name, fills
 * attributes on T and passes T to another operation through the context's Call. On the
 * asynchronous path, items that arrive through FireItem build up in pendingItems, which is passed
 * to Wa.g. The settings and provider classes copy connection properties onto an RSBItem, apply
 * defaults and choose client values, scopes and endpoints, and ErrorMessages builds exceptions
 * through one shared instance.
 */
using System;
namespace dwo230R {
	/// <summary>
	/// Deletes one list item. Its id comes from the first column for which rb() is true: if T has
	/// that column's value the search stops, otherwise the operation fails, and later rb() columns
	/// are never examined.
	/// </summary>
	internal class SpsDeleteOperation : jcp, MelmeTro.RSBOperation, MelmeTro.RSBCallback {
		/// <summary>
		/// Receives every item passed to FireItem; only the asynchronous branch reads it, handing
		/// the whole collection to Wa.g.
		/// </summary>
		private jNB<MelmeTro.RSBItem> pendingItems = new jNB<MelmeTro.RSBItem>();
		public void Exec(MelmeTro.RSBContext s) {
			// Runs before anything else in the method reads b, H or T.
			U(s);
            string operationName = "spsDelete";
            // Keeps this initial value when no column passes rb(), and that value is still written
            // to T as itemid.
            string itemId = "";
            string listName = b.v().hf().D();
			bool isAsync;
			string tableName;
            // Validate the parameters.
            if (itemId == null || listName == null) {
                throw QNQ.E("Delete", "The list must be specified.");
            }
            // Determine whether the statement needs to be executed asynchronously.
            isAsync = false;
            // This object is passed as the callback, and FireItem is its callback method; a true
            // result skips the synchronous delete.
            isAsync = F(operationName, this);
            if (!isAsync) {
				// Stays null when lists.U rejects the list name, so the list attribute set below
				// is then null.
				tableName = null;
                try {
                    // The three null arguments make H.yi unfiltered; Bms then looks the name up
                    // and reads its internaltablename attribute.
                    Bms lists = new Bms(H.yi(null, null, null));
                    if (lists.U(listName)) {
                        tableName = lists.ef(listName, "internaltablename");
                    }
                } catch (Exception ex) {
                    // Any failure while looking up the list is rethrown as a SharePoint exception
                    // built from jjR.X of the original.
                    throw QNQ.E("SharePoint Exception", jjR.X(ex));
                }
                try {
                    // Take the value of the key column as the id of the item to delete.
                    BZN[] columns = Wa.Y((cN)H, listName);
                    foreach (BZN column in columns) {
                        string columnName = column.A();
                        if (column.rb()) {
                            if (this.T.GetAttr(columnName) != null) {
                                itemId = this.T.GetAttr(columnName);
                                break;
                            }
                            // This exception is thrown inside the try, so the handler below
                            // catches it and wraps it again through jjR.X.
                            throw QNQ.E("SharePoint Exception", "Specify the {0} to delete data from {1}.", columnName, listName);
                        }
                    }
                } catch (Exception ex) {
                    throw QNQ.E("SharePoint Exception", jjR.X(ex));
                }
                // itemid, the optional fileref and list must all be on T before the Call, which
                // receives T as its argument.
                this.T.SetAttr("itemid", itemId);
                // fileref is copied only when KK.aG is false for the input; otherwise any fileref
                // already on T stays as it was.
                if (!KK.aG(s.GetInput("fileref"))) {
                    this.T.SetAttr("fileref", s.GetInput("fileref"));
                }
                this.T.SetAttr("list", tableName);
                // Delete the item.
                ((NpF)s).Call(new Qlm(), this.T);
            } else {
                Wa.g((BZN[])null, H.aP(), pendingItems);
            }
		}
		/// <summary>
		/// Always returns an empty string.
		/// </summary>
		public string Info() {
            string info = "";
            return info;
		}
		/// <summary>
		/// Appends each delivered item to pendingItems.
		/// </summary>
		public void FireItem(MelmeTro.RSBItem s) {
			pendingItems.Add(s);
		}
	}
	/// <summary>
	/// Inserts an item. For each column of the list it searches the statement's assignments for a
	/// matching BeR, and for every column whose z() is false and that has a value, it adds a name#,
	/// value# and format# entry to T before calling jZx.
	/// </summary>
	internal class SpsInsertOperation : jcp, MelmeTro.RSBOperation, MelmeTro.RSBCallback {
		private jNB<MelmeTro.RSBItem> pendingItems = new jNB<MelmeTro.RSBItem>();
		public void Exec(MelmeTro.RSBContext s) {
			U(s);
            string operationName = "spsInsert";
            // Copied to T's id attribute as given, including null when the input is absent.
            string itemId = s.GetInput("id");
  			string listName = b.v().hf().D();
            if (listName == null) {
                throw QNQ.E("Insert", "The list in which the item is to be inserted must be specified.");
            }
            // Determine whether the statement needs to be executed asynchronously.
			bool isAsync;
			isAsync = false;
			isAsync = F(operationName, this);
			if (!isAsync) {
			// Get the value from the internaltablename attribute.
			string tableName;
			tableName = null;
			try {
				Bms lists = new Bms(H.yi(null, null, null));
				if (lists.U(listName)) {
					tableName = lists.ef(listName, "internaltablename");
				}
			} catch(Exception ex) {
				throw QNQ.E("SharePoint Exception", jjR.X(ex));
			}
			this.T.SetAttr("id", itemId);
			this.T.SetAttr("list", tableName);
			try {
				// Clearing all three attribute families before the loop means only the entries
				// added below go to jZx.
				this.T.ClearAttrs("name");
				this.T.ClearAttrs("value");
                this.T.ClearAttrs("format");
 				BZN[] columns;
				columns = Wa.Y((cN)H, listName);
				BFU<BFs> assignments = b.v().ht();
				foreach (BZN column in columns) {
					string columnName = column.A();
					string value = null;
					// A new enumerator is made for every column, so the assignments are scanned
					// once per column; with 10 columns and 4 assignments, up to 40 comparisons
					// run.
					BFF<BFs> enumerator = assignments.R();
					try {
					while (enumerator.MoveNext()) {
						BFs assignment = enumerator.Current;
						// An assignment counts only when it is a BeR, KK.Rd matches its X() to the
						// column name, and its wa() is not null.
						if (assignment is BeR && KK.Rd(columnName, assignment.X()) && assignment.wa() != null) {
					  		// When wG() is true the column gets an empty value instead of the
					  		// evaluated one.
					  		if (assignment.wG())
								value = "";
							else
					 			value = assignment.wa().we().S("", System.Globalization.CultureInfo.InvariantCulture);
							// The first matching assignment wins; later assignments to the same
							// column are ignored.
							break;
						}
					}
				 } finally {
					// The finally block disposes the enumerator whether the loop ends, breaks on a
					// match or throws.
					if (enumerator != null) ((IDisposable)enumerator).Dispose();
				 }
					// A null value means no assignment matched. Columns whose z() is true are
					// skipped even when assigned, while an empty value from the wG() case still
					// passes.
					if (value != null && !column.z()) {
						// The three entries are always set together, so name#, value# and format#
						// stay in step for each accepted column.
						this.T.SetAttr("name#", column.qu("internalcolumnname"));
						this.T.SetAttr("value#", value);
                		this.T.SetAttr("format#", "" + column.M());
					}
		         }
            } catch (Exception ex) {
                throw QNQ.E("SharePoint Exception", jjR.X(ex));
            }
            ((NpF)s).Call(new jZx(), this.T);
            } else {
                Wa.g((BZN[])null, H.aP(), pendingItems);
            }
		}
		public string Info() {
            string info = "";
            return info;
		}
		public void FireItem(MelmeTro.RSBItem s) {
			pendingItems.Add(s);
		}
	}
	/// <summary>
	/// Updates a list item. The statement is validated first, then the internal table name is
	/// found, and each column is sorted: columns whose z() is false become set entries, and rb()
	/// key columns other than FileRef supply the item id from T.
	/// </summary>
	internal class SpsUpdateOperation : jcp, MelmeTro.RSBOperation, MelmeTro.RSBCallback {
		/// <summary>
		/// Set by ValidateQuery when it returns false and used in the exception message that
		/// follows.
		/// </summary>
		private string errorMessage = null;
		private jNB<MelmeTro.RSBItem> pendingItems = new jNB<MelmeTro.RSBItem>();
		public void Exec(MelmeTro.RSBContext s) {
			U(s);
            Bsy tableRef = b.v().hf();
            string operationName = "spsUpdate";
            string itemId = "";
            string listName = tableRef.D();
            if (listName == null) {
                throw QNQ.E("Update", "The list must be specified.");
            }
            // Determine whether the statement needs to be executed asynchronously.
            bool isAsync;
			isAsync = false;
            // If the query is invalid, terminate the operation.
            if (!ValidateQuery(b.v())) {
                throw QNQ.E("SharePointException", "The {0} query is invalid. Error: {1}", b.S(), this.errorMessage);
            }
            isAsync = F(operationName, this);
            if (!isAsync) {
			string tableName;
			tableName = null;
			try {
				// Unlike delete and insert, the lookup passes the table reference's R() and E() to
				// H.yi and compares the names with both sides lower-cased; the first match wins,
				// and tableName stays null if nothing matches.
				Nly[] tables = H.yi(tableRef.R(), tableRef.E(), null);
				foreach (Nly table in tables) {
					if (table.I().ToLower().Equals(listName.ToLower())) {
						tableName = table.qu("internaltablename");
						break;
					}
				}
			} catch(Exception ex) {
				throw QNQ.E("SharePoint Exception", jjR.X(ex));
			}
			base.T.SetAttr("list", tableName);
			// Both this text and the column names tested with IndexOf are lower-cased, so letter
			// case does not matter for membership.
			string nullColumns = dgk.J(b.v()).ToLower();
			jNB<string> nullColumnList = KK.Cd(jNR.U(nullColumns, ","));
            try {
                BZN[] columns = Wa.g((cN)H, tableRef.R(), tableRef.E(), tableRef.D());
                base.T.ClearAttrs("name");
                base.T.ClearAttrs("value");
                base.T.ClearAttrs("format");
                // Identify the internal names of the columns to update and select the id column for the matching item.
                BFU<BFs> assignments = b.v().ht();
 				foreach (BZN column in columns) {
					string columnName = column.A();
					// Columns whose z() is false can receive values; the rest are only examined as
					// possible key columns.
					if (!column.z()) {
                        string value = Wa.Of(assignments, columnName);
						// Membership in the null-column list takes precedence: a column that is
						// both assigned "x" and listed there is written with an empty value.
						if (nullColumnList.IndexOf(columnName.ToLower()) != -1) {
							// Include the corresponding item in the set clause:
							base.T.SetAttr("name#", column.qu("internalcolumnname"));
							base.T.SetAttr("value#", "");
							base.T.SetAttr("format#", "" + column.M());
						}
						else {
							// A column that is neither listed nor assigned adds no entries to T.
							if (value != null) {
								// Include the corresponding item in the set clause:
								base.T.SetAttr("name#", column.qu("internalcolumnname"));
								base.T.SetAttr("value#", value);
								base.T.SetAttr("format#", "" + column.M());
							}
						}
					}
					else {
						// FileRef is excluded by a case-sensitive Equals. The loop does not break,
						// so when several rb() columns have values the last one read sets itemId.
						if (column.rb() && !columnName.Equals("FileRef")) {
                            // Retrieve the value assigned to the parameter:
							if (base.T.GetAttr(columnName) != null) {
								itemId = base.T.GetAttr(columnName);
							}
							else {
								// This is caught by the handler below and wrapped again as a
								// SharePoint exception.
								throw QNQ.E("Update", "Specify the {0} column  to update data in the {1} table.", columnName, listName);
							}
						}
					}
				}
            }
            catch (Exception ex) {
                throw QNQ.E("SharePoint Exception", jjR.X(ex));
            }
            // Empty when no key column qualified.
            base.T.SetAttr("itemid", itemId);
            // Perform the update.
            ((NpF)s).Call(new QNT(), base.T);
            } else {
                Wa.g((BZN[])null, H.aP(), pendingItems);
            }
        }
		public string Info() {
            string info = "";
            return info;
		}
		public void FireItem(MelmeTro.RSBItem s) {
			pendingItems.Add(s);
		}
        /// <summary>
        /// Returns true only when the query is a BsU and every assignment is a BeR whose wa() is
        /// null or whose wy() is true. An empty assignment list passes, and the first failure stops
        /// the scan.
        /// </summary>
        private bool ValidateQuery(BFG query)
        {
            // Cleared first so a message left from an earlier call cannot be reported for this
            // one.
            this.errorMessage = null;
            // The update/set clause is in the form column name = value.  Iterate
            // through the items and validate that each one assigns a value to a column.
            if (query is BsU)
            {
                BFF<BFs> enumerator = query.ht().R();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        BFs assignment = enumerator.Current;
                        // Confirm that the first term identifies a column.
                        if (assignment is BeR)
                        {
                            BFR value = assignment.wa();
                            if (value != null && !value.wy())
                            {
                                this.errorMessage = yc.I(QNQ.o, "The value in set clause could not be evaluated.");
                                return false;
                            }
                        }
                        else
                        {
                            this.errorMessage = yc.I(QNQ.o, "The column in set clause MUST be the general column.");
                            return false;
                        }
                    }
                }
                finally
                {
                    // Disposal also happens on the early return false inside the loop.
                    if (enumerator != null) ((IDisposable)enumerator).Dispose();
                }
            }
            else
            {
                this.errorMessage = yc.I(QNQ.o, "The statement is not an UPDATE statement.");
                return false;
            }
            return true;
        }
	}
	/// <summary>
	/// Holds only static strings: two names and CAML fragments for a filter keeping items whose ID
	/// is not null and an ordering by ID, which CAML treats as ascending by default.
	/// </summary>
	internal class SpsSelectColumnsQuery : WR {
		private static string selectColumnsName = "SPSelectColumns";
		private static string camlQueryName = "CAMLQuery";
		private static string idNotNullFilter = "<IsNotNull><FieldRef Name='ID'/></IsNotNull>";
		private static string orderById = "<OrderBy><FieldRef Name=\"ID\" /></OrderBy>";
	}
	/// <summary>
	/// Static helpers that prepare OAuth settings on an item; the private constructor stops
	/// instances from being created.
	/// </summary>
	internal class BoxOAuthSettings {
		private BoxOAuthSettings() {
		}
      	/// <summary>
      	/// Takes the connection stored under "connection" in the context and delegates to X; the
      	/// object must be a cN or the cast throws.
      	/// </summary>
      	public static void b(MelmeTro.RSBContext context, MelmeTro.RSBItem item) {
			X((cN)context.GetObject("connection"), item);
		}
      	public static void X(cN connection, MelmeTro.RSBItem item) {
            Wa.E(item, connection);
            // True only when KK.aG holds for both the client id and the client secret; one of the
            // two is enough to make this false.
            bool noClientCredentials = KK.aG(connection.OP("OAuthClientId")) && KK.aG(connection.OP("OAuthClientSecret"));
            // So the callback attribute below is set when KK.Rk reports the app flag attribute, or
            // when KK.aG holds for both credential properties.
            bool isAppRegistered = !KK.Rk(item.GetAttr("IsEvdeFenApp"), false) && !noClientCredentials;
            if (!isAppRegistered)
            {
                item.SetAttr("UseEvdeFenCallback", "true");
                jUU.F(connection, item, clientId, clientSecret);
            } else
            {
                jUU.F(connection, item, clientId, clientSecret);
            }
			// Each property is copied from the connection only when the item lacks it and the
			// connection value passes KK.aG. For example, an item without IncludeCustomFields and
			// a connection value of "true" gives IncludeCustomFields=true, while a value already
			// on the item is kept. OAuthAccessToken is stored under accesstoken instead of its own
			// name.
			string[] propertyNames = {"OAuthAccessToken","OAuthJWTSubjectType","OAuthJWTPublicKeyId","IncludeCustomFields","ExposeCollectionViews", "ImpersonateUserMode"};
			foreach (string propertyName in propertyNames) {
				bool alreadySet = !KK.aG(item.GetAttr(propertyName));
				string value = connection.OP(propertyName);
				if (!alreadySet && !KK.aG(value)) {
					if (KK.Rd(propertyName, "OAuthAccessToken"))
						item.SetAttr("accesstoken", value);
					else
						item.SetAttr(propertyName, value);
				}
			}
			// The authorization and token endpoints are fixed and replace any values the item
			// held.
			item.SetAttr("authorize_url", "https://app.box.com/api/oauth2/authorize");
			item.SetAttr("access_token_url", "https://app.box.com/api/oauth2/token");
			// Both JSON store types become PEMKEY_BLOB with is_jwt_json set to true, and is_blob
			// keeps the blob variant apart. Any other store type is left unchanged, and the two
			// flags are then not written.
			string certStoreType = item.GetAttr("jwt_cert_store_type");
			if (KK.Rd(certStoreType, "BOXJSON")) {
				item.SetAttr("jwt_cert_store_type", "PEMKEY_BLOB");
				item.SetAttr("is_jwt_json", "true");
				item.SetAttr("is_blob", "false");
			} else if (KK.Rd(certStoreType, "BOXJSONBLOB")) {
				item.SetAttr("jwt_cert_store_type", "PEMKEY_BLOB");
				item.SetAttr("is_jwt_json", "true");
				item.SetAttr("is_blob", "true");
			}
		}
		private static readonly string clientId = "xdop0Oqac3r4sqasdd0OnfGN3cy3erIw3YIWyWOB716qMRfVsG9X5tunq0uPofjU";
		private static readonly string clientSecret = "X2bmUxqlnMx/VVK2XPcsr0pkzosCKa2Ew8NwIuO98WodQKrBwI5K0dirq7wSykpB";
	}
	internal class DropboxProvider : jcO {
		public DropboxProvider() {
			E = "https://www.dropbox.com/oauth2/token";
			this.W = "https://www.dropbox.com/oauth2/authorize";
			this.R = "9LAbvTT+wbz2+spFQi4FXw==";
			dgi = "Hx0S+mMlB0Q8OxmlQ9qTHg==";
		}
        /// <summary>
        /// Passes four connection property names to Y.
        /// </summary>
        public override void nK() {
			Y("IncludeSubDirectories");
            Y("ImpersonateUserMode");
            Y("ImpersonateUserId");
            Y("IncludeTeamResources");
        }
        public override void Os(MelmeTro.RSBContext s, cN connection, MelmeTro.RSBItem item) {
			// The base work runs first; X is set afterwards and only when KK.Rk reports the app
			// flag attribute.
			base.Os(s, connection, item);
            bool isEvdeFenApp = KK.Rk(item.GetAttr("IsEvdeFenApp"), false);
            if (isEvdeFenApp)
                X = true;
		}
	}
	internal class GoogleDriveOAuthSettings {
      	public static void b(MelmeTro.RSBContext context, MelmeTro.RSBItem item) {
			E((cN)context.GetObject("connection"), item);
		}
      	/// <summary>
      	/// Wa.E runs first, then jUU.R with one of two credential pairs chosen by the app flag,
      	/// then connection values are copied or defaulted. For example, a connection with no
      	/// MaximumRequestRetries gives the item "5", and one with no RandomTclServerPort gives
      	/// "2000".
      	/// </summary>
      	public static void E(cN connection, MelmeTro.RSBItem item) {
            Wa.E(item, connection);
            bool isEvdeFenApp = KK.Rk(item.GetAttr("IsEvdeFenApp"), false);
            if (isEvdeFenApp)
            {
                item.SetAttr("UseEvdeFenCallback", "true");
                jUU.R(connection, item, "Ojq3DiUl5lF5Z/JpB6H0tM1sq3MsjjmX1jVURCUtL0hbWIppMlXV/aK3zrZ0m59LSuWj0WWQoOVpQehPVL0MQfm1UVvxvA/R52GdNySE4u4="
                ,"HJjbO2iTB9vMQ4BaZNsjZ5ezYI56braN9TMBbC0MBt8=", null);
            }
            else{
                jUU.R(connection, item, clientId, clientSecret, null);
            }
            if (!KK.aG(connection.OP("SupportsAllDrives")))
                item.SetAttr("SupportsAllDrives", connection.OP("SupportsAllDrives").ToLower());
            else
                item.SetAttr("SupportsAllDrives", "false");
            if (!KK.aG(connection.OP("oauthaccesstoken")))
                item.SetAttr("oauthaccesstoken", connection.OP("oauthaccesstoken"));
            if (!KK.aG(connection.OP("OfflineTestsTcl")))
                item.SetAttr("OfflineTestsTcl", connection.OP("OfflineTestsTcl"));
            else
                item.SetAttr("OfflineTestsTcl", "false");
            if (!KK.aG(connection.OP("RandomTclServerPort")))
                item.SetAttr("RandomTclServerPort", connection.OP("RandomTclServerPort"));
            else
                item.SetAttr("RandomTclServerPort", "2000");
            if (!KK.aG(connection.OP("MaximumRequestRetries")))
                item.SetAttr("MaximumRequestRetries", connection.OP("MaximumRequestRetries"));
            else
                item.SetAttr("MaximumRequestRetries", "5");
            if (!KK.aG(connection.OP("RetryWaitTime")))
                item.SetAttr("RetryWaitTime", connection.OP("RetryWaitTime"));
            else
                item.SetAttr("RetryWaitTime", "2");
            // Copied without a KK.aG check, so whatever the connection returns is written, with no
            // default.
            item.SetAttr("skipChildren", connection.OP("skipChildren"));
        }
		private static readonly string clientId = "CKFyEjzp4Ic/0TrIXX4+UjElQGX+0JoKoOLGz76sCi//901XUgp3NhxBw52uoBmXSuWj0WWQoOVpQehPVL0MQfm1UVvxvA/R52GdNySE4u4=";
		private static readonly string clientSecret = "kcowevQO3NhxB0Cb4JtJX2qr0lcZwmjc9Z93FA/pS+F=";
	}
	internal class AzureDataLakeProvider : jcO {
        /// <summary>
        /// After the base work, "sig" is added to the comma-separated sensitiveurlparams whenever
        /// KK.Rx of the item's and the connection's SharedAccessSignature passes KK.aG: empty
        /// becomes "sig", and "code" becomes "code,sig".
        /// </summary>
        public override void Ou(MelmeTro.RSBContext s, cN connection, MelmeTro.RSBItem item) {
			base.Ou(s, connection, item);
            if (!KK.aG(KK.Rx(item.GetAttr("SharedAccessSignature"), connection.OP("SharedAccessSignature")))) {
                string sensitiveParams = item.GetAttr("sensitiveurlparams");
                item.SetAttr("sensitiveurlparams", KK.aG(sensitiveParams) ? "sig" : sensitiveParams + ",sig");
            }
		}
        public override void nu() {
            // The values for the AzureAD scheme are assigned before base.nu runs, so base.nu sees
            // them; other schemes leave them unchanged.
            if (KK.Rd(x.OP("AuthScheme"), "AzureAD")) {
                dgh = jcO.IA.Code;
                this.R = "VREHtfbbca+Lnl647zvAqSLHOhZQt8/x3L2uusAH0dNH3QmFhbAwMscvWzLJONg6";
                dgi = "nfa+boxYCYFhg6Alz9lQCifN8NKaWJK4rMLTCr51ce3iAAkKeN3Q3srru9oDtiaF";
                X = true;
            }
            base.nu();
        }
        public override void nK() { 
            Y("Directory");
			Y("ChunkSize");
			Y("MaxThreads");
			Y("IncludeSubDirectories");
			b("Account", true);
			Y("AccessKey");
			Y("FileSystem");
			string environmentProperty = "AzureEnvironment";
			string separator = ",";
			string[] environments = {"GLOBAL","CHINA","USGOVT","USGOVTDOD","GERMANY"};
			// S receives the property name and KK.aJ of the comma separator and the five
			// environment names.
			S(environmentProperty, KK.aJ(separator, environments));
			if (!KK.aG(x.OP("SharedAccessSignature"))) {
				string signature = x.OP("SharedAccessSignature");
				// When the signature begins with "?", jNR.C(signature, 1) replaces it before it is
				// stored on y.
				if (signature.StartsWith("?")) {
					signature = jNR.C(signature, 1);
				}
				this.y.SetAttr("SharedAccessSignature", signature);
			}
        }
	}
	internal class AzureDataLakeGetAccessToken : jUT, MelmeTro.RSBOperation {
        public void Exec(MelmeTro.RSBContext s) {
            // Uses the "AccessToken" endpoint name; in ut the endpoint only affects the scope when
            // it is "AdminAuthURL", which neither operation here passes.
            Q(s, new AzureDataLakeOAuth("AccessToken"));
        }
	}
	internal class AzureDataLakeGetAuthUrl : jUh, MelmeTro.RSBOperation {
		public void Exec(MelmeTro.RSBContext s) {
            D(s, new AzureDataLakeOAuth("AuthURL"));
        }
	}
	/// <summary>
	/// Sets up OAuth for the data lake resource. ut fixes the endpoint version and callback and
	/// picks a scope, while nw, nm and nP return the resource address and the stored client values.
	/// </summary>
	internal class AzureDataLakeOAuth : jUd {
		private readonly string clientId = "VREHtfbbca+Lnl647zvAqSLHOhZQt8/x3L2uusAH0dNH3QmFhbAwMscvWzLJONg6";
		private readonly string clientSecret = "nfa+boxYCYFhg6Alz9lQCifN8NKaWJK4rMLTCr51ce3iAAkKeN3Q3srru9oDtiaF";
        /// <summary>
        /// The default applies only until the constructor replaces it.
        /// </summary>
        private string endpoint = "AuthURL";
		public AzureDataLakeOAuth(string endpoint) {
			this.endpoint = endpoint;
		}
        public override MelmeTro.RSBItem ut(MelmeTro.RSBContext s) {
            MelmeTro.RSBItem item = base.ut(s);
			cN connection = (cN)s.GetObject("connection");
			string grantType = connection.OP("oauthgranttype");
			item.SetAttr("oauthendpointversion","2.0");
			item.SetAttr("useEvdeFenCallback", "true");
            // Service principal authentication, matched against connection.OP(""), or the CLIENT
            // grant type always gets the resource's .default scope, even when a scope input was
            // given.
            if (KK.Rd(connection.OP(""), "AzureServicePrincipal") || KK.Rd(connection.OP(""), "AzureServicePrincipalCert") || KK.Rd(grantType, "CLIENT")) {
                item.SetAttr("scope", "https://datalake.azure.net//.default");
            } else
            if (KK.aG(s.GetInput("scope")) && KK.Rd(this.endpoint, "AdminAuthURL")) {
        		item.SetAttr("scope", "https://datalake.azure.net//.default");
            } else
            if (KK.aG(s.GetInput("scope"))) {
        		item.SetAttr("scope", "https://datalake.azure.net//user_impersonation offline_access");
            }
			return item;
        }
        public override string nw() {
            return "https://datalake.azure.net/";
        }
        public override string nm() {
            return this.clientId;
        }
        public override string nP() {
            return clientSecret;
        }
	}
	/// <summary>
	/// OAuth settings for the Graph resource that also take certificate events. ut chooses the
	/// scope the same way as the data lake class, and f decides whether to accept a server
	/// certificate; the other event methods do nothing.
	/// </summary>
	internal class MicrosoftGraphOAuth : jUd, jFh {
		public QN k = Qj.P;
		public object O = null;
		protected internal byte[] Y = null;
		/// <summary>
		/// W must hold the context before f runs, because f reads its input and logger from it.
		/// </summary>
		protected internal MelmeTro.RSBItem d = null;
		protected internal MelmeTro.RSBContext W = null;
		private string endpoint = "AuthURL";
		protected internal static string[] x = {"ParentReference","serviceProvisioningErrors","authorizationInfo_certificateUserIds","interests","pastProjects","responsibilities","schools","skills","aboutMe","birthday","deviceEnrollmentLimit","mailboxSettings","mySite","preferredName","hireDate","ageGroup","assignedLicenses","assignedPlans","consentProvidedForMinor","creationType","customSecurityAttributes","externalUserState","externalUserStateChangeDateTime","faxNumber","legalAgeGroupClassification","licenseAssignmentStates","passwordPolicies","passwordProfile","preferredDataLocation","provisionedPlans","proxyAddresses","showInAddressList","signInSessionsValidFromDateTime","usageLocation"};
		public MicrosoftGraphOAuth() {
		}
		public MicrosoftGraphOAuth(string endpoint) {
			this.endpoint = endpoint;
		}
        public override MelmeTro.RSBItem ut(MelmeTro.RSBContext s) {
            MelmeTro.RSBItem item = base.ut(s);
			cN connection = (cN)s.GetObject("connection");
			string grantType = connection.OP("oauthgranttype");
			item.SetAttr("useEvdeFenCallback", "true");
			item.SetAttr("oauthendpointversion","2.0");
            // After negation this is true when the grant type passes KK.aG and KK.Rd matches
            // CLIENT, or when connection.OP("") matches either service principal value; those
            // cases get the .default scope.
            if (!((KK.aG(grantType) || !KK.Rd(grantType, "CLIENT")) && !KK.Rd(connection.OP(""), "azureServicePrincipal") && !KK.Rd(connection.OP(""), "azureServicePrincipalcert"))) {
                item.SetAttr("scope", "https://graph.microsoft.com/.default");
            } else
            if (KK.aG(s.GetInput("scope")) && KK.Rd(this.endpoint, "AdminAuthURL")) {
        		item.SetAttr("scope", "https://graph.microsoft.com/files.readwrite.all");
            } else
            if (KK.aG(s.GetInput("scope"))) {
        		item.SetAttr("scope", "offline_access https://graph.microsoft.com/files.readwrite.all");
            }
			return item;
        }
        public override string nm() {
            return "w4ser4Iv0so8ij2rLG8UnhkIgTMLpwK0g3la2xtykUlMVhzsCuYzjuUIlkkOi3eh";
        }
        public override string nP() {
            return "6XlSg7Vb5EOUp09GxgMLF/LArIpXHF+M4sRCU07HqK6qMRfVsG9X5tunq0uPofjU";
        }
        public override string nw() {
            return "https://graph.microsoft.com/";
        }
        /// <summary>
        /// accept is a one-element array used as an in-out flag. When neither k.jl() nor accept[0]
        /// is true, QQ.M decides acceptance and the certificate is kept in Y; otherwise QQ.E is
        /// given the sslcert input. Logging through k.a always follows, and each of the three steps
        /// discards its own exceptions so the next still runs.
        /// </summary>
        public void f(byte[] certificate, string subject, string issuer, string status, bool[] accept) {
			if (!(k.jl() || accept[0])) {
				try {
					accept[0] = QQ.M(this.W, certificate, accept[0]);
					Y = certificate;
				} catch(Exception) {
				}
			} else {
				try {
					QQ.E(this.W, this.W.GetInput("sslcert"), certificate, accept[0]);
				} catch(Exception) {
				}
			}
			try {
				k.a((dT)this.W.GetObject("logger"), certificate, O, accept);
			} catch(Exception) {
			}
		}
		/// <summary>
		/// These event methods have empty bodies, so the events are ignored here.
		/// </summary>
		public void m(string url, string method, string statusLine, int statusCode, string description, string response) {}
		public void ux(int code) {}
		public void iV(int code, string description) {}
		public void On(int first, int second, bool[] flags) {}
		public void ii(string name, string value) {}
		public void Oc(int code, string name, string value) {}
		public void yP(int direction, long bytesTransferred, long total, int percent) {}
		public void j(string name, string value, string domain, string path, int expires, string expiration, string comment, long maxAge, string version, bool secure) {}
		public void ud(string text) {}
		public void uZ(int code) {}
		public void yB(int direction, long position, int length, byte[] data) {}
	}
	internal class MicrosoftGraphGetAuthUrl : jUh, MelmeTro.RSBOperation {
		public override void Exec(MelmeTro.RSBContext s) {
			// Same pattern as the data lake operations, with the Graph OAuth settings and the
			// "AuthURL" endpoint name.
			D(s, new MicrosoftGraphOAuth("AuthURL"));
		}
	}
	internal class MicrosoftGraphGetAccessToken : jUT, MelmeTro.RSBOperation {
        public override void Exec(MelmeTro.RSBContext s) {
            Q(s, new MicrosoftGraphOAuth("AccessToken"));
        }
	}
	internal class IbmCloudStorageProvider : jcO {
		/// <summary>
		/// dgh and E are assigned before base.Ou so the base work uses them.
		/// </summary>
		public override void Ou(MelmeTro.RSBContext s, cN connection, MelmeTro.RSBItem item) {
			dgh = jcO.IA.Client;
			E = "https://iam.bluemix.net/identity/token";
			base.Ou(s, connection, item);
		}
		public override void nK() {
			// ApiKey is registered through b with true; the other three names go through Y.
			b("ApiKey", true);
			Y("CloudObjectStorageCRN");
			Y("Location");
			Y("Region");
		}
	}
	internal class GoogleCloudStorageOAuthSettings {
		/// <summary>
		/// The connection must cast to sG, and to cN for Wa.E, or the casts throw. Credentials are
		/// applied first, then callback values, then ProjectId, which is required.
		/// </summary>
		public static void H(MelmeTro.RSBContext context, MelmeTro.RSBItem item) {
			sG connection = (sG)context.GetObject("connection");
			Wa.E(item, (cN)connection);
			jUU.R(connection, item, "efmrNTpODRCyUwgzPPagNoe5CqUlLvnReEYl3303LCQ8kXQ1nteZCs6/dh+z3TE0SuWj0WWQoOVpQehPVL0MQfm1UVvxvA/R52GdNySE4u4=", "Kc7+YliAmcg3rrox4/UqfTJR0rgUdqAa6WlwAl7VVNM=", null);
			string clientId = connection.OP("oauthclientid");
			string clientSecret = connection.OP("oauthclientsecret");
			// The relay callback is used only when KK.aG holds for both client id and secret. The
			// local callback comes from the item, then the connection, and falls back to the
			// loopback default on port 33332 when empty or equal to the bare loopback root; it is
			// passed on as state.
			if (KK.aG(clientId) && KK.aG(clientSecret)) {
				string callbackUrl = item.GetAttr("CallbackUrl");
				if (KK.aG(callbackUrl)) {
					callbackUrl = connection.OP("CallbackUrl");
				}
				if (KK.aG(callbackUrl) || KK.Rd("http://127.0.0.1/", callbackUrl)) {
					callbackUrl = "http://127.0.0.1:33332";
				}
				item.SetAttr("callback_url", "https://oauth.evdefen.com/oauth/");
				item.SetAttr("state", callbackUrl);
			}
			if (!KK.aG(connection.OP("ProjectId"))) {
				item.SetAttr("ProjectId", connection.OP("ProjectId"));
			} else {
				// Thrown after the item has already been changed above, so a failure here leaves
				// those attributes set.
				throw ErrorMessages.C("OAuthException", "Connection property {0} is required", "ProjectId");
			}
			if (!KK.aG(connection.OP("oauthaccesstoken"))) {
				item.SetAttr("oauthaccesstoken", connection.OP("oauthaccesstoken"));
			}
			if (!KK.aG(connection.OP("SimpleUploadLimit"))) {
				item.SetAttr("SimpleUploadLimit", connection.OP("SimpleUploadLimit"));
			}
		}
	}
	internal class GoogleCloudStorageProvider {
	}
    internal class GoogleCloudStorageUrls {
        public static string x = "https://storage.googleapis.com/storage/v1/b";
    }
    internal class ErrorMessages : B {
	    private Nmy<string,string> messages;
	    /// <summary>
	    /// Registers two message keys mapped to empty strings in messages.
	    /// </summary>
	    private ErrorMessages() { 
	        messages = new Nmy<string,string>();
	        messages.rB("Column {0} is required","");
	        messages.rB("Operator {0} not supported","");
		}
		/// <summary>
		/// Passes the shared instance to yc.Y with the type, message and arguments, and returns the
		/// exception without throwing it; callers such as H throw it themselves.
		/// </summary>
		public static MelmeTro.RSBException C(string type, string message, params object[] args) {
			MelmeTro.RSBException exception = yc.Y(instance, type, message, args);
			return exception;
		}
		/// <summary>
		/// Looks up a substitute only when type equals yc.u, and uses it only when KK.aG is false
		/// for the result; otherwise the message is returned unchanged.
		/// </summary>
		public string l(string type, string message) {
        	string result = message;
			if (type.Equals(yc.u)) {
				string localized = messages.b(message);
				if (!KK.aG(localized)) 
					result = localized;
			}
			return result;
		}
		/// <summary>
		/// Created once during type initialization, before C can read it.
		/// </summary>
		private static ErrorMessages instance = new ErrorMessages();
	}
}
