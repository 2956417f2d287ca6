/*
 * Validates and normalizes the Couchbase connection properties before a connection is used. Create
 * first copies each named property from the connection's type info into the property bag, then
 * fills in defaults and checks the service, transaction, server, authentication, separator,
 * paging, type detection and strict comparison settings. Invalid values throw CDataException, and
 * the finished bag is persisted on the connection. HandleInferType runs before the
 * TypeDetectionScheme is split and validated, so its "infer" rewrite is checked like a value the
 * user supplied.
 */
namespace System.Data.CData.Couchbase {
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Data.CData.Common;

	internal class CouchbaseAnalyticsSyntaxFactory {

        /// <summary>
        /// These names are copied from the connection's type info into the property bag at the
        /// start of Create; each later check reads them back through SubProperty.
        /// </summary>
        private static string[] properties = new string[] {
            "AllowJSONParameters",
			"AnalyticsPort", 
			"ChildSeparator",
			"ConnectionMode", 
			"CouchbaseService", 
			"CreateTableRamQuota", 
			"CreateTableSynchronizeDelay", 
			"CredentialsFile", 
			"Dataverse", 
			"DataverseSeparator", 
			"DeleteCollectionsWithBucket", 
			"ExposeTTL", 
			"FlexibleSchemas", 
			"IgnoreChildAggregates", 
			"InferNumSampleValues", 
			"InferSampleSize", 
			"InferSimilarityMetric", 
			"InsertNullValues", 
			"MaxColumnNameSize", 
			"NewChildJoinsMode", 
			"N1QLPort", 
			"NumericStrings", 
			"PageSize", 
			"Password", 
			"PeriodsSeparator", 
			"FlattenArrays", 
			"FlattenObjects", 
			"FlavorSeparator", 
			"QueryExecutionTimeout", 
			"QueryPassthrough", 
			"RowScanDepth", 
			"Server", 
			"StrictComparison",
			"TableSupport", 
			"TransactionDurability", 
			"TransactionTimeout", 
			"TypeDetectionScheme", 
			"UpdateNullValues", 
			"User", 
			"UseCollectionsForDDL",
			"UseSSL", 
			"UseTransactions", 
			"WebConsolePort"
		};
		
		/// <summary>
		/// Upgrades a plain "doctype" scheme to "infer" when the UseInfer type info is true. A
		/// value such as "doctype=kind" does not compare equal to "doctype", so it is left alone.
		/// </summary>
		private static void HandleInferType(CouchbaseConnection c, CBridgeProperties param) {
			bool useInfer = Util.ParseBool (c.TypeInfo("UseInfer"), false);
			bool specifiedDataType = Util.IsEq(param.SubProperty ("TypeDetectionScheme"), "doctype") && useInfer;
			if (specifiedDataType) {
				param.Property ("TypeDetectionScheme", "infer");
			}
		}

		public static CouchbaseConnection Create(IQueryBase cb, CBridgeProperties param) {
		    CouchbaseConnection con = (CouchbaseConnection) cb.Lookup ("connection");
            foreach (String pn in properties) {
                param.Property (pn, con.TypeInfo (pn));
            }

            // Username from type info fills User only when User is still empty, so an explicit
            // User always wins.
            string user = con.TypeInfo("Username");
    		if (Util.IsEmpty(param.SubProperty("User")) && !Util.IsEmpty(user)) {
                param.Property("User", user);
            } 
		
			param.Property ("location", ((CBridgeConnection) con).ConnectionString ());
			
			HandleInferType(con, param);
			
			if (Util.IsEmpty(param.SubProperty ("Server"))) {
				throw new CDataException("Couchbase", "Must specify Server before connecting to Couchbase");
			}
			
			string service = param.SubProperty("CouchbaseService");
			if (!Util.IsEq(service, "n1ql") && !Util.IsEq(service, "analytics")) {	
				throw new CDataException("Couchbase", "CouchbaseService must be either 'N1QL' or 'Analytics'");
			}
			
			string useTransactions = param.SubProperty("UseTransactions");
			// Empty and "never" both map to the canonical Never constant. Normalizing to the
			// CouchbaseUtils constants matters because CouchbaseUtils compares UseTransactions
			// against UseTransactionsNever with exact Equals.
			if (Util.IsEmpty (useTransactions) || Util.IsEq (useTransactions, "never")) {	
				param.Property ("UseTransactions", CouchbaseUtils.UseTransactionsNever);
			} else if (Util.IsEq (useTransactions, "always")) {	
				param.Property ("UseTransactions", CouchbaseUtils.UseTransactionsAlways);
			} else if (Util.IsEq (useTransactions, "explicit")) {
				param.Property ("UseTransactions", CouchbaseUtils.UseTransactionsExplicit);
			} else {
				throw new CDataException("Couchbase", "UseTransactions must be 'Never', 'Explicit' or 'Always'");
			}

			string transactionDurability = param.SubProperty ("TransactionDurability");
			// Accepted durability spellings are rewritten to one fixed casing, for example
			// "MAJORITYANDPERSISTACTIVE" becomes "majorityAndPersistActive"; an empty value means
			// "none".
			if (Util.IsEmpty (transactionDurability) || Util.IsEq (transactionDurability, "none")) {
				param.Property ("TransactionDurability", "none");
			} else if (Util.IsEq (transactionDurability, "majority")) {
				param.Property ("TransactionDurability", "majority");
			} else if (Util.IsEq (transactionDurability, "majorityandpersistactive")) {
				param.Property ("TransactionDurability", "majorityAndPersistActive");
			} else if (Util.IsEq (transactionDurability, "persisttomajority")) {
				param.Property ("TransactionDurability", "persistToMajority");
			} else {
				throw new CDataException("Couchbase", "Invalid TransactionDurability setting");
			}

			bool cloud = Util.IsEq (param.SubProperty ("ConnectionMode"), "cloud");
			String server = param.SubProperty("Server");

			// For a comma-separated server list or cloud mode, the cached _activeServer value is
			// preferred and the configured server is the fallback.
			if (server.Contains (",") || cloud) {
				server = Util.Choose (con.TypeInfo ("_activeServer"), server);
			}

			if (cloud) {
			    // In cloud mode a cached active port goes to the port property of the chosen
			    // service only; the other service's port is untouched.
			    string port = con.TypeInfo ("_activePort");
                if (!Util.IsEmpty (port)) {
    				if (Util.IsEq (service, "n1ql")) {
				    	param.Property ("N1QLPort", port);
                    } else {
	    				param.Property("AnalyticsPort", port);
                    }
	    		}
			}

			if (server.StartsWith ("https://")) {
				param.Property ("UseSSL", "true");
				server = Global.Mid(server, 8);
			} else if (server.StartsWith ("http://")) {
				param.Property ("UseSSL", "false");
				server = Global.Mid(server, 7);
			}

			string authscheme = con.TypeInfo("AuthScheme");
			string sslclientcert = con.TypeInfo("SSLClientCert");
			string sslclientcerttype = con.TypeInfo("SSLClientCertType");

			// Each AuthScheme requires its own credentials and blanks the properties of the others
			// so only one mechanism remains set. "auto" changes nothing, and any scheme starting
			// with "ssl" counts as certificate authentication.
			if (!Util.IsEmpty (authscheme)) {
				authscheme = authscheme.ToLower ();
				if (authscheme.Equals ("auto")) {
				    //allow for user/password to be provided
				} else if (authscheme.Equals ("basic")) {
					String user1 = param.SubProperty("user");
					String pass  = param.SubProperty("password");
					if (Util.IsEmpty(user1) || Util.IsEmpty(pass)) {
						throw new CDataException("Couchbase", "User and Password required for Basic AuthScheme");
					}
					param.Property("credentialsfile", "");
					param.Property("sslclientcert", "");
				} else if (authscheme.Equals ("credentialsfile")) {
					String credfile = param.SubProperty("credentialsfile");
					if (Util.IsEmpty(credfile)) {
						throw new CDataException("Couchbase", "CredentialsFile required for CredentialsFile AuthScheme");
					}
					param.Property("user", "");
					param.Property("password", "");
					param.Property("sslclientcert", "");
				} else if (authscheme.StartsWith ("ssl")) {
					if (!Util.ParseBool(param.SubProperty("UseSSL"), false)) {
						throw new CDataException("Couchbase", "UseSSL must be true to use SSLCertificate AuthScheme");
					}
					if (Util.IsEmpty(sslclientcert) || Util.IsEmpty(sslclientcerttype)) {
						throw new CDataException("Couchbase", "SSLClientCert and SSLClientCertType required for SSLCertificate AuthScheme");
					}
					param.Property("user", "");
					param.Property("password", "");
					param.Property("credentialsfile", "");
				} else {
					throw new CDataException("Couchbase", "Unknown AuthScheme " + authscheme);
				}
			}
			// This check uses the SSLClientCert read from type info, not the property that the
			// Basic or CredentialsFile branches may have cleared, so it applies whatever
			// AuthScheme is set.
			if (!Util.IsEmpty(sslclientcert) && !Util.ParseBool(param.SubProperty("UseSSL"), false)) {
				throw new CDataException("Couchbase", "You must enable UseSSL if you want to use client certificate authentication");
			}
			
			param.Property ("Server", server);

			// Only a numeric part after the first ':' is rejected: "host:8091" throws, while
			// "host:abc" passes and keeps its text.
			int colIndex = server.IndexOf (':');
			if (colIndex != -1) {
				//there was a port on the server
				string port = Global.Mid(server, colIndex + 1);
				if (Util.IsNumeric(port)) {
					throw new CDataException("Couchbase", "The server option cannot contain a port. Please set a port using the AnalyticsPort, N1QLPort or WebConsolePort option instead.");
				}
			}
			
			// The two separators must differ, otherwise names built with them could not be split
			// apart again.
			if (param.SubProperty ("FlavorSeparator").Equals (param.SubProperty ("ChildSeparator"))) {
				throw new CDataException("Couchbase", "ChildSeparator and FlavorSeparator must be different");
			}

			// The page size is raised to cover the row scan depth. For example, RowScanDepth 5000
			// with PageSize 1000 stores PageSize "5000".
			int rowScanDepth = Util.ParseInt (param.SubProperty ("RowScanDepth"), 100);
			int pageSize = Util.ParseInt (param.SubProperty ("PageSize"), 1000);

			
			if (rowScanDepth > pageSize && rowScanDepth > 0) {
			    param.Property ("PageSize", rowScanDepth + "");
			}

			// The scheme may carry a value after '=': "DocType=kind" stores scheme "doctype" and
			// doctypefield "kind". A bare "DocType" uses "doctype" as the field name, and the
			// scheme is validated only after it is split.
			string predicate = param.SubProperty ("TypeDetectionScheme");
			int split = predicate.IndexOf ("=");
			string tscscheme;
			string tscvalue = null;
			if (split == -1) {
				tscscheme = predicate.ToLower();
				tscvalue = null;
			} else {
				tscscheme = predicate.Substring (0, split).ToLower();
				tscvalue = predicate.Substring (split + 1);
			}

			param.Property ("TypeDetectionScheme", tscscheme);

			if (tscscheme.Equals ("doctype")) {
				param.Property ("doctypefield", tscvalue == null ? "doctype" : tscvalue);
			}

			if (!(tscscheme.Equals ("doctype") || tscscheme.Equals ("infer") || tscscheme.Equals ("rowscan") || tscscheme.Equals ("none"))) {
				throw new CDataException("Couchbase", "TypeDetectionScheme must be DocType, Infer, RowScan or None");
			}

			// Only Full table support keeps IgnoreChildAggregates as configured.
			// IgnoreChildAggregates then defaults to true and, when set, forces FlattenArrays to
			// "0".
			string tableSupport = Util.Choose(param.SubProperty ("TableSupport"), "Full");
			if (!Util.IsEq (tableSupport, "full")) {
				param.Property ("IgnoreChildAggregates", "false");
			}

			bool mergeChildern = Util.ParseBool (param.SubProperty ("IgnoreChildAggregates"), true);
			if (mergeChildern) {
				//don't flatten arrays
				param.Property ("FlattenArrays", "0");
			}

			// All four strict flags are reset to false first, so only types listed in
			// StrictComparison end up true.
			param.Property(CouchbaseUtils.StrictComparisonBoolean, "false");
			param.Property(CouchbaseUtils.StrictComparisonDate, "false");
			param.Property(CouchbaseUtils.StrictComparisonNumber, "false");
            param.Property(CouchbaseUtils.StrictComparisonString, "false");

			// Tokens are matched case-insensitively after lowering and empty tokens are skipped:
			// "Boolean,,date" sets the boolean and date flags, and any other word throws.
			String[] strictComparisons = Util.Tokenize(param.SubProperty("StrictComparison"), ',');
			foreach (string s in strictComparisons)
            {
                if (s.Equals(""))
                    continue;
                string st = s.ToLower();
                if (st.Equals("boolean"))
                    param.Property(CouchbaseUtils.StrictComparisonBoolean, "true");
                else if (st.Equals("date"))
                    param.Property(CouchbaseUtils.StrictComparisonDate, "true");
                else if (st.Equals("number"))
                    param.Property(CouchbaseUtils.StrictComparisonNumber, "true");
                else if (st.Equals("string"))
                    param.Property(CouchbaseUtils.StrictComparisonString, "true");
                else
                    throw new CDataException("Couchbase", "Unsupported strict type specification: " + s);
            }

            ConnectionHelper.Persist(param, con);
			return con;
		}
	}
}
