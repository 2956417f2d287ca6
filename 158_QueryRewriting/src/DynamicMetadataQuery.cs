/*
 * Lists the object classes of an LDAP directory's schema as table metadata rows. Execute gathers
 * connection settings through get and copies them into two search requests that run in order. The
 * first is a base search of the Root DSE to find the subschema entry's DN, and the second is a
 * base search of that entry for its schema attributes. Each objectClasses value is parsed with
 * LdapSchemaDefinition and emitted as one row. STRUCTURAL classes become updateable tables and all
 * others read-only views, subject to the TABLE and VIEW filters.
 */
using System;
using System.Linq;

using EvdeFen.Sql;

namespace QueryRewriting {
  internal class DynamicMetadataQuery : LdapOperationBase, IPathProvider {
		public string GetDescription() {
			string s = "";
			return s;
		}

    public void Execute(IFileSystemView proceduredata) {
	    this.proceduredata = proceduredata;

      // Shared settings that both searches copy, so it must be filled before either copy is made.
      // The user setting is passed on as authDn and sslservercert as sslcert, and an empty version
      // falls back to 3.
      IStringList kvbres = proceduredata.CreateNewKeyValueList();
      kvbres.AddInputKey("schema", get("schema"));
      kvbres.AddInputKey("server", get("server"));
      kvbres.AddInputKey("port", get("port"));
      kvbres.AddInputKey("authDn", get("user"));
      kvbres.AddInputKey("authMechanism", get("authMechanism"));
      kvbres.AddInputKey("password", get("password"));
      kvbres.AddInputKey("verbosity", get("verbosity"));
      kvbres.AddInputKey("sslcert", get("sslservercert"));
      kvbres.AddInputKey("logfile", get("logfile"));
      kvbres.AddInputKey("basedn", get("basedn"));
      kvbres.AddInputKey("timeout", get("timeout"));
      kvbres.AddInputKey("pagesize", get("pagesize"));
      kvbres.AddInputKey("version", StringUtil.IsNullOrEmpty(get("version")) ? "3" : get("version"));
      kvbres.AddInputKey("returnValues", "true");

      IStringList kvbrootDSE = proceduredata.CreateNewKeyValueList();
      StringUtil.AddInputKeys(kvbres, kvbrootDSE, false);
      // An empty DN with base scope addresses the Root DSE, and only subschemaSubentry is
      // requested from it.
      kvbrootDSE.AddInputKey("dn", "");
      kvbrootDSE.AddInputKey("scope", "BASEOBJECT");
      kvbrootDSE.AddInputKey("emptyDN", "True");
      kvbrootDSE.AddInputKeyAt("limitAttributes", "subschemaSubentry", 0);

      // Get the subSchemaSubentry attribute of the Root DSE to find the subschema DN
      IStringList[] rootDSEResults = proceduredata.Execute(new LdapSearchEntriesOperation(), kvbrootDSE);

      string subschemaDN = null;
      // Every result is checked and a later non-empty value overwrites an earlier one, so the last
      // one found wins; a result that throws while being read is skipped.
      foreach (IStringList kvblist in rootDSEResults) {
	      try {
		      if (!StringUtil.IsNullOrEmpty(kvblist.GetKeyByName("subschemaSubentry"))) {
			      subschemaDN = kvblist.GetKeyByName("subschemaSubentry");
		      }
	      } catch (Exception) { }
      }
      if (subschemaDN == null) throw ExceptionFactory.NewErrorException(new ErrorRecord.ErrorRecordBuilder().SetMessage("No subschema subentry found").BuildWithSource());


      IStringList kvbsubschema = proceduredata.CreateNewKeyValueList();
      StringUtil.AddInputKeys(kvbres, kvbsubschema, false);
      kvbsubschema.AddInputKey("scope", "BASEOBJECT");
      kvbsubschema.AddInputKey("dn", subschemaDN);
      kvbsubschema.AddInputKey("filter", "objectClass=*");
      kvbsubschema.AddInputKeyAt("limitAttributes", "objectClasses", 0);
      kvbsubschema.AddInputKeyAt("limitAttributes", "attributeTypes", 1);
      kvbsubschema.AddInputKeyAt("limitAttributes", "ldapSyntaxes", 2);
      kvbsubschema.AddInputKeyAt("limitAttributes", "matchingRules", 3);
      kvbsubschema.AddInputKeyAt("limitAttributes", "matchingRuleUse", 4);
      kvbsubschema.AddInputKeyAt("limitAttributes", "createTimestamp", 5);
      kvbsubschema.AddInputKeyAt("limitAttributes", "modifyTimestamp", 6);

      // Get the schema definitions from the subschema entry
      IStringList[] subschemaDNResults = proceduredata.Execute(new LdapSearchEntriesOperation(), kvbsubschema);
      // Only the first result is used, since a base-scope search on one DN is expected to yield
      // the single subschema entry.
      IStringList subschemaResult = subschemaDNResults[0];

      // Get the supported object classes
      
      int oclength = subschemaResult.GetResultSize("objectClasses");
      int atlength = subschemaResult.GetResultSize("attributeTypes");

      // Both checks throw through err, so the loop below only runs when attribute types and object
      // classes are both present; atlength is used for nothing else.
      if (atlength == 0) {
	      // Without the attribute types, we can't do any processing.
	      err("LDAP Attribute Type information is missing. Unable to continue processing dynamic metadata queries.");
      } else if (oclength == 0) {
	      err("No object classes found in dynamic metadata.");
      }
      // Each flag says whether rows of that type are wanted; a class whose type is not wanted is
      // skipped before any row keys are added.
      bool filterTables = DataTypeConverter.FilterEntitiesByType(proceduredata, "TABLE");
      bool filterViews = DataTypeConverter.FilterEntitiesByType(proceduredata, "VIEW");

      for (int i = 0; i < oclength; i++) {
	      LdapSchemaDefinition model = LdapSchemaDefinition.Parse(subschemaResult.GetValueByIndex("objectClasses", i));
	      // Classes whose kind is ABSTRACT, AUXILIARY or absent all count as non-structural; for
	      // example a class declared ABSTRACT becomes a VIEW with IsUpdateable false.
	      bool structural = StringUtil.AreEqual("STRUCTURAL", model.GetKind());
	      // skip entries excluded by the TABLE or VIEW filter
	      if ((structural && !filterTables) || (!structural && !filterViews)) continue;

	      proceduredata.AddResultKey("CatalogName", "EvdeFen");
	      proceduredata.AddResultKey("SchemaName", "Active Directory");
	      proceduredata.AddResultKey("TableName", model.GetName());
	      proceduredata.AddResultKey("TableType", structural ? "TABLE" : "VIEW");
	      proceduredata.AddResultKey("Description", "");
	      proceduredata.AddResultKey("IsUpdateable", structural ? "true" : "false");
	      proceduredata.AddResultKey("IsStandardTable", "false");
	      // Emits one row per object class that passes the filter.
	      proceduredata.EmitResults();
      }
      Trace("Completed dynamic table metadata processing", 3, true, false, true);
    }
	  /// <summary>
	  /// Returns the procedure parameter when non-empty, otherwise the connection's local property
	  /// when it is non-null, otherwise an empty string, so callers never get null. The connection
	  /// context must be a ConfigReader for the cast to succeed.
	  /// </summary>
	  private string get(string key) {
		  if (!StringUtil.IsNullOrEmpty(proceduredata.GetParam(key))) {
				return proceduredata.GetParam(key);
		  } else {
			  ConfigReader conn = (ConfigReader)proceduredata.GetContext("connection");
			  if (conn.GetLocalProperty(key) != null) {
				  return conn.GetLocalProperty(key);
			  }
		  }
		  return "";
	  }

	  /// <summary>
	  /// Always throws, with code 0; it never returns normally.
	  /// </summary>
	  private static void err(string message) {
		  throw ExceptionFactory.NewErrorException(new ErrorRecord.ErrorRecordBuilder().SetCode(0).SetMessage(message).BuildWithSource());
	  }
  }
}
