/*
 * Builds the final property map for a connection. It first copies a fixed list of options from the
 * stored connection settings into the requested properties. Each option is then checked, rewritten
 * to a fixed spelling, or derived from other options. Finally the map and the settings object go
 * to EntityResolver.I, and the settings object is returned. Invalid values or combinations throw
 * ComparisonException with a message naming the option. Later steps read values that earlier steps
 * wrote, so their order matters: UseSSL can be set from the Server prefix before the AuthScheme
 * checks read it, and IgnoreChildAggregates is forced before FlattenArrays is derived from it.
 */
using System;
using System.IO.Compression;

namespace App.Counters
{
  /// <summary>
  /// Authentication processor for Couchbase servers
  /// </summary>
  internal class ConnectionSettingsBuilder
  {
		/// <summary>
		/// These names take their values from the stored connection settings before any validation
		/// runs, so every check below sees the stored value rather than what the caller supplied.
		/// </summary>
		static string[] PassThroughProperties={"AllowJSONParameters", "AnalyticsPort", "ChildSeparator", "ConnectionMode", "CouchbaseService", "CreateTableRamQuota", "CreateTableSynchronizeDelay", "CredentialsFile", "Dataverse", "DataverseSeparator", "DeleteCollectionsWithBucket", "ExposeTTL", "FlexibleSchemas", "IgnoreChildAggregates", "InferNumSampleValues", "InferSampleSize", "InferSimilarityMetric", "InsertNullValues", "MaxColumnNameSize", "NewChildJoinsMode", "N1QLPort", "NumericStrings", "PageSize", "Password", "PeriodsSeparator", "FlattenArrays", "FlattenObjects", "FlavorSeparator", "QueryExecutionTimeout", "QueryPassthrough", "RowScanDepth", "SearchPort", "Server", "StrictComparison", "TableSupport", "TransactionDurability", "TransactionTimeout", "TypeDetectionScheme", "UpdateNullValues", "User", "UseCollectionsForDDL", "UseSSL", "UseTransactions", "WebConsolePort"};

		/// <summary>
		/// Changes TypeDetectionScheme from doctype to infer only when both the doctype test and
		/// the stored UseInfer flag hold. It runs before the scheme is parsed and validated near
		/// the end of ApplyConnectionSettings, so the changed value passes through the same checks.
		/// </summary>
		private static void ApplyUseInfer(ConnectionSettings2 settings, ArgumentMap properties)
    {
      bool flag = KeywordValidator.tG(settings.hi("UseInfer"), false);
      if (KeywordValidator.tw(properties.fR("TypeDetectionScheme"), "doctype") && flag)
      {
        properties.MU("TypeDetectionScheme", "infer");
      }
    }

    /// <summary>
    /// Apply the connection settings to the requested properties
    /// </summary>
    /// <param name="connection">The Couchbase connection</param>
    /// <param name="requestedProperties">Client properties</param>
    /// <returns>The connection settings</returns>
    public static ConnectionSettings2 ApplyConnectionSettings(ProcedureSession connection, ArgumentMap requestedProperties)
    {
      // The session's "connection" entry is the settings object read throughout this method and
      // returned at the end; the cast expects that entry to be a ConnectionSettings2.
      ConnectionSettings2 ent = (ConnectionSettings2)connection.fJ("connection");
			for (int i = 0; i<PassThroughProperties.Length; i++) {
				string ccn = PassThroughProperties[i];
				requestedProperties.MU(ccn, ent.hi(ccn));
			}
      // The stored Username stands in for User only when ji holds for the requested User and does
      // not hold for Username.
      string username = ent.hi("Username");
      if(KeywordValidator.ji(requestedProperties.fR("User")) && !KeywordValidator.ji(username))
      { 
        requestedProperties.MU("User", username);
      }
      requestedProperties.MU("location", ((ConnectionInfo)(object)ent).Fd());
      
      // Runs after the pass-through copy, so it sees the stored TypeDetectionScheme.
      ApplyUseInfer(ent, requestedProperties);
      // The Server check comes before any code calls Contains, StartsWith or IndexOf on the server
      // string.
      if (KeywordValidator.ji(requestedProperties.fR("Server")))
        throw new ComparisonException("Couchbase", "Must specify Server before connecting to Couchbase");

      // The service value is kept because the cloud branch below uses it to choose which port
      // option receives the active port.
      string service = requestedProperties.fR("CouchbaseService");
      if(!(KeywordValidator.tw(service, "n1ql") || KeywordValidator.tw(service, "analytics")))
      {
        throw new ComparisonException("Couchbase", "CouchbaseService must be either 'N1QL' or 'Analytics'");
      }

      // Empty or "never" becomes NeverOption, and the other two accepted values become the
      // matching CouchbaseContext constants. CouchbaseContext.Initialize compares the stored value
      // against NeverOption, so it must hold one of these constants.
      string useTX = requestedProperties.fR("UseTransactions");
      if(KeywordValidator.ji(useTX) || KeywordValidator.tw(useTX, "never"))
      {
        requestedProperties.MU("UseTransactions", CouchbaseContext.NeverOption);
      }
      else if(KeywordValidator.tw(useTX, "always"))
      {
        requestedProperties.MU("UseTransactions", CouchbaseContext.AlwaysOption);
      }
      else if(KeywordValidator.tw(useTX, "explicit"))
      {
        requestedProperties.MU("UseTransactions", CouchbaseContext.ExplicitOption);
      }
      else
      {
        throw new ComparisonException("Couchbase", "UseTransactions must be 'Never', 'Explicit' or 'Always'");
      }

      // Durability is stored under a fixed spelling; for example, input matching
      // "majorityandpersistactive" becomes "majorityAndPersistActive", and an empty value becomes
      // "none".
      string durability = requestedProperties.fR("TransactionDurability");
      if(KeywordValidator.ji(durability) || KeywordValidator.tw(durability, "none"))
      {
        requestedProperties.MU("TransactionDurability", "none");
      }
      else if(KeywordValidator.tw(durability, "majority"))
      {
        requestedProperties.MU("TransactionDurability", "majority");
      }
      else if(KeywordValidator.tw(durability, "majorityandpersistactive"))
      {
        requestedProperties.MU("TransactionDurability", "majorityAndPersistActive");
      }
      else if(KeywordValidator.tw(durability, "persisttomajority"))
      {
        requestedProperties.MU("TransactionDurability", "persistToMajority");
      }
      else
      {
        throw new ComparisonException("Couchbase", "Invalid TransactionDurability setting");
      }

      bool isCloud = KeywordValidator.tw(requestedProperties.fR("ConnectionMode"), "cloud");
      string activeServer = requestedProperties.fR("Server");

      // For a comma-separated server list, or in cloud mode, the stored _activeServer goes to tQ
      // with the requested Server as the second argument, and the result replaces activeServer.
      if(activeServer.Contains(",") || isCloud)
      {
        activeServer = KeywordValidator.tQ(ent.hi("_activeServer"), activeServer);
      }

      // In cloud mode a stored _activePort goes to N1QLPort for the n1ql service; otherwise it
      // goes to AnalyticsPort, the only other service the check above allows.
      if(isCloud)
      {
        string activePort = ent.hi("_activePort");
        if(!KeywordValidator.ji(activePort))
        {
          if(KeywordValidator.tw(service, "n1ql"))
            requestedProperties.MU("N1QLPort", activePort);
          else
            requestedProperties.MU("AnalyticsPort", activePort);
        }
      }

      if(activeServer.StartsWith("https://"))
      {
        requestedProperties.MU("UseSSL", "true");
        activeServer = activeServer.Substring(8);
      }
      else if(activeServer.StartsWith("http://"))
      {
        requestedProperties.MU("UseSSL", "false");
        activeServer = activeServer.Substring(7);
      }

      // These three values come from the stored settings, not from the requested map.
      string authscheme = ent.hi("AuthScheme");
      string sslclientcert = ent.hi("SSLClientCert");
      string sslclientcerttype = ent.hi("SSLClientCertType");

      // After lowercasing, each named scheme sets the credentials of the other schemes to empty
      // strings, so only one kind reaches the connection. "auto" leaves all of them as they are.
      // Any name starting with "ssl" takes the certificate branch, and an unknown name throws.
      if(!KeywordValidator.ji(authscheme))
      {
        authscheme = authscheme.ToLower();

        if(authscheme.Equals("auto"))
        {
          /* no-op */
        }
        else if(authscheme.Equals("basic"))
        {
          string user = requestedProperties.fR("user");
          string password = requestedProperties.fR("password");

          if(KeywordValidator.ji(user) || KeywordValidator.ji(password))
            throw new ComparisonException("Couchbase", "User and Password required for Basic AuthScheme");

          requestedProperties.MU("credentialsfile", "");
          requestedProperties.MU("sslclientcert", "");
        }
        else if(authscheme.Equals("credentialsfile"))
        {
          string credentialsfile = requestedProperties.fR("credentialsfile");

          if(KeywordValidator.ji(credentialsfile))
            throw new ComparisonException("Couchbase", "CredentialsFile required for CredentialsFile AuthScheme");

          requestedProperties.MU("user", "");
          requestedProperties.MU("password", "");
          requestedProperties.MU("sslclientcert", "");
        }
        else if(authscheme.StartsWith("ssl") /* SSLCertificate or LDAPS */)
        {
          if(!KeywordValidator.tG(requestedProperties.fR("UseSSL"), false))
            throw new ComparisonException("Couchbase", "UseSSL must be true to use SSLCertificate AuthScheme");

          if(KeywordValidator.ji(sslclientcert) || KeywordValidator.ji(sslclientcerttype))
            throw new ComparisonException("Couchbase", "SSLClientCert and SSLClientCertType required for SSLCertificate AuthScheme");

          requestedProperties.MU("user", "");
          requestedProperties.MU("password", "");
          requestedProperties.MU("credentialsfile", "");
        }
        else
          throw new ComparisonException("Couchbase", "Unknown AuthScheme " + authscheme);
      }

      // This check runs even when no AuthScheme is given: if ji does not hold for SSLClientCert
      // and UseSSL is false, the connection is refused.
      bool useSSL = KeywordValidator.tG(requestedProperties.fR("UseSSL"), false);
      if(!(KeywordValidator.ji(sslclientcert) || useSSL))
        throw new ComparisonException("Couchbase", "You must enable UseSSL if you want to use client certificate authentication");

      // Server is written back with any http or https prefix removed, and with the active server
      // chosen above when that applied.
      requestedProperties.MU("Server", activeServer);

      // Text after the first ':' goes to iu; when iu accepts it, the server value is rejected and
      // the user is pointed to the port options.
      int portIndex = activeServer.IndexOf(':');
      if(portIndex != -1)
      {
        string activePort = activeServer.Substring(portIndex + 1);
        if(KeywordValidator.iu(activePort))
          throw new ComparisonException("Couchbase", "The server option cannot contain a port. Please set a port using the AnalyticsPort, N1QLPort or WebConsolePort option instead.");
      }

			if(requestedProperties.fR("FlavorSeparator").Equals(requestedProperties.fR("ChildSeparator"))) {
				throw new ComparisonException("Couchbase", "ChildSeparator and FlavorSeparator must be different");
			}
			// When dd is below zero it takes ddL's value and nothing changes. For example, if dd
			// comes out as 2000 and ddL as 1000, PageSize is raised to "2000" so a page can hold
			// the scanned rows.
			int dd = KeywordValidator.ty(requestedProperties.fR("RowScanDepth"), 100);
      int ddL = KeywordValidator.ty(requestedProperties.fR("PageSize"), 1000);
      if(dd < 0)
        dd = ddL;
      if(dd > ddL && dd > 0)
        requestedProperties.MU("PageSize", "" + dd);

      // Parsing splits at the first '='. For "DocType=kind", hO over 0..7 gives the scheme,
      // lowercased to "doctype", and r from index 8 gives the field name. Without '=', the whole
      // value is the scheme and no field name is set.
      String typeDetectionScheme = requestedProperties.fR("TypeDetectionScheme");
      int equalsIndex = typeDetectionScheme.IndexOf("=");
      String docTypeFieldName = null;
      String scheme;
      if(equalsIndex == -1)
      {
        scheme = typeDetectionScheme.ToLower();
        docTypeFieldName = null;
      }
      else
      {
        scheme = NameMatcher.hO(typeDetectionScheme, 0, equalsIndex).ToLower();
        docTypeFieldName = NameMatcher.r(typeDetectionScheme, equalsIndex + 1);
      }

      requestedProperties.MU("TypeDetectionScheme", scheme);
      if(scheme.Equals("doctype"))
      {
        // doctype falls back to the field name "doctype" when no name followed the '='.
        requestedProperties.MU("doctypefield", docTypeFieldName == null ? "doctype" : docTypeFieldName);
      }

      // The scheme is written back before this check, but an invalid value still throws, so no
      // caller continues with it.
      if(!(scheme.Equals("doctype") || scheme.Equals("infer") || scheme.Equals("rowscan") || scheme.Equals("none")))
      {
        throw new ComparisonException("Couchbase", "TypeDetectionScheme must be DocType, Infer, RowScan or None");
      }
      // Any TableSupport other than full forces IgnoreChildAggregates to "false". Because that
      // happens first, the FlattenArrays override below applies only in full mode.
      String tableSupport = KeywordValidator.tQ(requestedProperties.fR("TableSupport"), "Full");
      if(!KeywordValidator.tw(tableSupport, "full"))
        requestedProperties.MU("IgnoreChildAggregates", "false");
      if(KeywordValidator.tG(requestedProperties.fR("IgnoreChildAggregates"), true))
        requestedProperties.MU("FlattenArrays", "0");

      // All four flags are reset to "false" first, so only the listed types turn on. For example,
      // "number,date" sets StrictCompareNumber and StrictCompareDate to "true". Empty entries are
      // skipped, and an unknown type throws.
      requestedProperties.MU("StrictCompareBoolean", "false");
      requestedProperties.MU("StrictCompareDate", "false");
      requestedProperties.MU("StrictCompareNumber", "false");
      requestedProperties.MU("StrictCompareString", "false");

      String[] SC = KeywordValidator.xJ(requestedProperties.fR("StrictComparison"), ',');
      foreach(String sc in SC)
      {
        if(sc.Equals(""))
          continue;

        String SCLower = sc.ToLower();
        if(SCLower.Equals("boolean"))
          requestedProperties.MU("StrictCompareBoolean", "true");
        else if(SCLower.Equals("date"))
          requestedProperties.MU("StrictCompareDate", "true");
        else if(SCLower.Equals("number"))
          requestedProperties.MU("StrictCompareNumber", "true");
        else if(SCLower.Equals("string"))
          requestedProperties.MU("StrictCompareString", "true");
        else
          throw new ComparisonException("Couchbase", "Unsupported strict type specification: " + sc);
      }

      EntityResolver.I(requestedProperties, ent);

      return ent;
    }
  }
}
