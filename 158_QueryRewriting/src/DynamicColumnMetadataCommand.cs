/*
 * Builds column metadata for LDAP-backed tables from the server's live schema. Execute gathers
 * connection settings, reads the root DSE, and then reads the subschema entry's attribute types
 * and object classes into two lookup tables. When a schema naming context exists, it annotates the
 * parsed attribute definitions from attributeSchema entries. For each requested table, it merges
 * inherited attributes up the superior chain and then writes standard columns followed by one
 * column per usable attribute through H. ParseAttributeType, SyntaxNames and AddStandardColumns
 * feed that final step.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting {
internal class DynamicColumnMetadataCommand : LdapOperationBase, IPathProvider {

    // Based on OID
    private static ColumnEncodings SyntaxNames = null;
      /// <summary>
      /// Fills SyntaxNames once per type. Several keys share a display name, so one name can come
      /// from different syntax identifiers. The table is only read at the must-attribute step,
      /// where its result becomes ldapType.
      /// </summary>
      static DynamicColumnMetadataCommand()
      {
          SyntaxNames = new ColumnEncodings();
          SyntaxNames.u("1.3.6.1.1.16.1", "UUID");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.3", "Attribute Type Description");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.6", "Bit String");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.7", "Boolean");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.1.7", "Boolean");
          SyntaxNames.u("2.5.5.8", "Boolean");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.11", "Country String");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.12", "DN Syntax");
          SyntaxNames.u("2.5.5.14", "DN Syntax");
          SyntaxNames.u("1.2.840.113556.1.4.904", "DN-String");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.14", "Delivery Method");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.15", "Directory String");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.16", "DIT Content Rule Description");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.17", "DIT Structure Rule Description");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.2", "Access Point");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.1", "ACI Item");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.21", "Enhanced Guide");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.22", "Facsimile Telephone Number");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.23", "Fax");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.24", "Generalized Time");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.25", "Guide LDAPSyntax");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.26", "IA5 String");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.27", "Integer");
          SyntaxNames.u("1.2.840.113556.1.4.906", "Large Integer/Interval");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.28", "JPEG");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.30", "Matching Rule Description");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.31", "Matching Rule Use Description");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.34", "Name And Optional UID");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.35", "Name Form Description");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.36", "Numeric String");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.37", "Object Class Description");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.38", "OID");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.39", "Other Mailbox");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.4", "Audio");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.8", "Certificate");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.9", "Certificate List");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.40", "Octet String");
          SyntaxNames.u("1.2.840.113556.1.4.903", "Octet String");
          SyntaxNames.u("octetstring", "Octet String");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.41", "Postal Address");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.44", "Printable String");
          SyntaxNames.u("1.2.840.113556.1.4.907", "String(NT-Sec-Desc)");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.5", "Binary");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.50", "Telephone Number");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.51", "Teletex Terminal Identifier");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.52", "Telex Number");
          SyntaxNames.u("1.2.840.113556.1.4.905", "Telex Number");
          SyntaxNames.u("2.5.5.4", "Telex Number");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.53", "UTC Time");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.54", "LDAP Syntax Description");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.58", "Substring Assertion");
          SyntaxNames.u("2.16.840.1.113719.1.1.5.1.4", "Backlink");
          SyntaxNames.u("2.16.840.1.113719.1.1.5.1.6", "CaseIgnore List");
          SyntaxNames.u("2.16.840.1.113719.1.1.5.1.22", "Counter");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.10", "Certificate Pair");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.13", "Data Quality Syntax");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.18", "DL Submit Permission");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.1.12", "DN");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.19", "DSA Quality Syntax");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.20", "DSE Type");
          SyntaxNames.u("2.16.840.1.113719.1.1.5.1.14", "Email Address");
          SyntaxNames.u("2.5.5.9", "Integer");
          SyntaxNames.u("2.5.5.16", "Large Integer/Interval");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.56", "LDAP Schema Definition");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.57", "LDAP Schema Definition");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.32", "Mail Preference");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.29", "Master And Shadow Access Points");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.33", "MHS OR Address");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.55", "Modify Rights");
          SyntaxNames.u("2.16.840.1.113719.1.1.5.1.12", "Net Address");
          SyntaxNames.u("2.16.840.1.113719.1.1.5.1.17", "Object ACL");
          SyntaxNames.u("2.5.5.7", "Object(DN-Binary)");
          SyntaxNames.u("2.5.5.1", "Object(DS-DN");
          SyntaxNames.u("1.2.840.113556.1.4.1221", "Object(OR-Name)");
          SyntaxNames.u("2.5.5.13", "Object(Presentation-Address)");
          SyntaxNames.u("2.16.840.1.113719.1.1.5.1.13", "Octet List");
          SyntaxNames.u("2.16.840.1.113719.1.1.5.1.15", "Path");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.43", "Presentation Address");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.42", "Protocol Information");
          SyntaxNames.u("2.16.840.1.113719.1.1.5.1.16", "Replica Pointer");
          SyntaxNames.u("2.5.5.3", "String(CaseSensitive)");
          SyntaxNames.u("1.2.840.113556.1.4.1362", "String(CaseSensitive)");
          SyntaxNames.u("2.5.5.11", "String(Generalized-Time)");
          SyntaxNames.u("2.5.5.5", "String(IA5/Printable)");
          SyntaxNames.u("2.5.5.15", "String(NT-Sec-Desc)");
          SyntaxNames.u(" 2.5.5.6", "String(Numeric)");
          SyntaxNames.u("2.5.5.2", "String(Object-Identifier)");
          SyntaxNames.u("2.5.5.10", "String(Octet)");
          SyntaxNames.u("2.5.5.17", "String(SID) ");
          SyntaxNames.u("2.5.5.12", "String(Unicode)");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.45", "Subtree Specification");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.48", "Supplier And Consumer");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.46", "Supplier Information");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.47", "Supplier Or Consumer");
          SyntaxNames.u("1.3.6.1.4.1.1466.115.121.1.49", "Supported Algorithm");
          SyntaxNames.u("2.16.840.1.113719.1.1.5.1.19", "Timestamp");
          SyntaxNames.u("2.16.840.1.113719.1.1.5.1.25", "Typed Name");
      }
    public String GetDescription() { String description = ""; return description;}

    /// <summary>
    /// Holds the parsed form of one attributeTypes value. IsSingleValued and IsReadOnly start from
    /// the parser. The other flags are set only by the attributeSchema annotation pass, and
    /// IsIncluded gates whether the attribute becomes a column at all.
    /// </summary>
    internal sealed class AttributeDefinition
    {
      public String Identifier ;
      public String Names ;
      public String Syntax ;
      public String Description ;
      public bool IsSystemOnly =false;
      public bool IsConstructed =false;
      public bool IsSingleValued =false;
      public bool IsReadOnly = false;
      public bool IsIncluded =false;
      

    }
    
    /// <summary>
    /// ParseAttributeType uses this list to split definition text into clauses. Any token found
    /// here ends the previous clause's value and starts a new one.
    /// </summary>
    private string[] AttributeKeywords = new string[] { "NAME", "SYNTAX", "SINGLE-VALUE", "NO-USER-MODIFICATION","EQUALITY","ORDERING","USAGE","DESC","SUP","SUBSTR","X-ORIGIN","USAGE" };
    /// <summary>
    /// Checked against ldapType alongside the Generalized Time test when choosing the datetime
    /// type.
    /// </summary>
    private string[] DateTimeAttributes = new string[] { "AccountExpires", "BadPasswordTime", "CreateTimeStamp", "LastLogon", "LockoutTime", "ModifyTimeStamp", "PwdLastSet","WhenChanged","WhenCreated" };

    /// <summary>
    /// Steps run strictly in order: tables, root DSE, subschema, parsing, annotation, and then
    /// column rows. Errors before the column loop propagate to the caller, while errors inside the
    /// column loop are caught and only traced.
    /// </summary>
    public void Execute ( IFileSystemView input )
    {
      H =input;
      
      ConfigReader connection =(ConfigReader)input.HV("connection");
      IStringList connectionProperties = input.aa();
      
      connectionProperties.QU("schema", GetConnectionProperty("schema"));
      connectionProperties.QU("server", GetConnectionProperty("server"));
      // Version is the only property with a fallback: when GetConnectionProperty yields an empty
      // value, 3 is used.
      connectionProperties.QU("version", StringUtil.uu(GetConnectionProperty("version"))?"3": GetConnectionProperty("version"));
      connectionProperties.QU("port", GetConnectionProperty("port"));
      connectionProperties.QU("authDn", GetConnectionProperty("user"));
      connectionProperties.QU("authMechanism", GetConnectionProperty("authMechanism"));
      connectionProperties.QU("password", GetConnectionProperty("password"));
      connectionProperties.QU("verbosity", GetConnectionProperty("verbosity"));
      connectionProperties.QU("sslcert", GetConnectionProperty("sslservercert"));
      connectionProperties.QU("logfile", GetConnectionProperty("logfile"));
      connectionProperties.QU("basedn", GetConnectionProperty("basedn"));
      connectionProperties.QU("timeout", GetConnectionProperty("timeout"));
      connectionProperties.QU("pagesize", GetConnectionProperty("pagesize"));
      connectionProperties.QU("returnValues","true");

      TableInfo[] tables;
      try
      {
        // Table lookup failures are rethrown through ExceptionFactory.s wrapped with a message, so
        // the caller sees the metadata context as well as the cause.
        tables = connection.KV(null, null, H.Xa("tableName"));
      }
      catch (Exception ex)
      {
        throw ExceptionFactory.s(ex, new EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder().SetMessage("Failed to retrieve tables when getting Dynamic column info").BuildWithSource());
      }

      IStringList rootDseQuery = input.aa();
      StringUtil.Vf(connectionProperties, rootDseQuery, false);

      // An empty dn with BASEOBJECT scope and emptyDN True asks only for the root entry, limited
      // to the two attributes read below.
      rootDseQuery.QU("dn", "");
      rootDseQuery.QU("scope", "BASEOBJECT");
      rootDseQuery.QU("emptyDN", "True");
      rootDseQuery.Un("limitAttributes", "subschemaSubentry", 0);
      rootDseQuery.Un("limitAttributes", "schemaNamingContext", 1);

      IStringList[] rootDseResults = input.le(new LdapSearchEntriesOperation(), rootDseQuery);

      String subschemaEntry = null;
      String schemaNamingContext = null;
      // If several rows carry a value, later rows overwrite earlier ones. Any exception while
      // reading a row is ignored, so a partial row cannot stop the scan.
      foreach (IStringList row in rootDseResults)
      {
        try
        {
          if (!StringUtil.uu(row.Hg("subschemaSubentry")))
          {
            subschemaEntry = row.Hg("subschemaSubentry");
          }
          if (!StringUtil.uu(row.Hg("schemaNamingContext")))
          {
            schemaNamingContext = row.Hg("schemaNamingContext");
          }
        }
        catch (Exception)
        {
        }
      }

      // Only subschemaSubentry is mandatory. A missing schemaNamingContext merely skips the
      // annotation pass.
      if (subschemaEntry == null)
      {
        throw ExceptionFactory.r(new EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder().SetMessage("No subschema subentry found").BuildWithSource());
      }

      IStringList schemaQuery = input.aa();
      StringUtil.Vf(connectionProperties, schemaQuery, false);

      // The seven limitAttributes are placed at indices 0 to 6. Only objectClasses and
      // attributeTypes are read back, and both come from the first result row.
      schemaQuery.QU("scope", "BASEOBJECT");
      schemaQuery.QU("dn", subschemaEntry);
      schemaQuery.QU("filter", "objectClass=*");
      schemaQuery.Un("limitAttributes", "objectClasses", 0);
      schemaQuery.Un("limitAttributes", "attributeTypes", 1);
      schemaQuery.Un("limitAttributes", "ldapSyntaxes", 2);
      schemaQuery.Un("limitAttributes", "matchingRules", 3);
      schemaQuery.Un("limitAttributes", "matchingRuleUse", 4);
      schemaQuery.Un("limitAttributes", "createTimestamp", 5);
      schemaQuery.Un("limitAttributes", "modifyTimestamp", 6);

      IStringList[] schemaResults = input.le(new LdapSearchEntriesOperation(), schemaQuery);

      int objectClassCount = schemaResults[0].Hy("objectClasses");
      int attributeTypeCount = schemaResults[0].Hy("attributeTypes");

      // Attribute types are checked before object classes, so an empty schema reports the
      // attribute-type message.
      if (attributeTypeCount == 0)
      {
        ThrowMetadataError("LDAP Attribute Type information is missing. Unable to continue processing dynamic metadata queries.");
      }
      if (objectClassCount == 0)
      {
        ThrowMetadataError("No object classes found in dynamic metadata.");
      }

      // Definitions are keyed by their Names value as the parser stored it. Later lookups use
      // attribute names from object classes and display names from attributeSchema entries, so
      // those must match this key form.
      LookupTable<String, DynamicColumnMetadataCommand.AttributeDefinition> attributeTypes = new LookupTable<string, AttributeDefinition>();
      for (int i = 0; i < attributeTypeCount; i++)
      {
        String definitionText = schemaResults[0].QO("attributeTypes", i);

        DynamicColumnMetadataCommand.AttributeDefinition definition = ParseAttributeType(definitionText);
        attributeTypes.j(definition.Names, definition);
      }

      LookupTable<String, LdapSchemaDefinition> objectClasses = new LookupTable<string, LdapSchemaDefinition>();
      for (int i = 0; i < objectClassCount; i++)
      {
        LdapSchemaDefinition objectClass = new LdapSchemaDefinition();
        objectClass.ParseDefinition(schemaResults[0].QO("objectClasses", i));

        // Object classes are keyed through StringUtil.Gn. Table names and superior names go
        // through Gn too, so all three lookups share one key form.
        objectClasses.j(StringUtil.Gn(objectClass.GetName()), objectClass);
      }
      


      Trace("Completed processing " + objectClassCount + " object classes and " + attributeTypeCount + " attribute types.",3,true,false,true);
      // This pass is the only place IsIncluded becomes true. Without a schema naming context, or
      // if this search fails, every attribute is later skipped and each table gets only the four
      // standard columns.
      if (schemaNamingContext != null)
      {
        IStringList attributeSchemaQuery = input.aa();
        StringUtil.Vf(connectionProperties, attributeSchemaQuery, false);

        attributeSchemaQuery.QU("scope", "wholesubtree");
        attributeSchemaQuery.QU("dn", schemaNamingContext);
        attributeSchemaQuery.QU("filter", "(objectcategory=attributeSchema)");

        IStringList[] attributeSchemas = null;

        try
        {
          // at this point we need to annotate the _known_ attribute types with any
          // active directory data we can get
          attributeSchemas = input.le(new LdapSearchEntriesOperation(), attributeSchemaQuery);           
          // skipped counts only entries that threw. Entries matching no known definition leave
          // through continue and are not counted.
          long skipped = 0;
          
          foreach (IStringList entry in attributeSchemas)
          {
            try
            {
              bool systemOnly = StringUtil.nO(entry.Hg("systemonly"), false);
              String displayName = entry.Hg("ldapdisplayname");
              String[] entryObjectClasses;

              // The objectclass values are copied into entryObjectClasses but not consulted
              // afterwards.
              entryObjectClasses = new String[entry.Hy("objectclass")];

              for (int i = 0; i < entryObjectClasses.Length; i++)
              {
                entryObjectClasses[i] = entry.QO("objectclass", i);
              }

              // searchflags goes through StringUtil.nJ with 0 as the second argument, and
              // IsConstructedFlag then tests one bit of the result.
              bool isConstructed = this.IsConstructedFlag(StringUtil.nJ(entry.Hg("searchflags"), 0));

              String adminDisplayName = entry.Hg("admindisplayname");

              bool singleValued = StringUtil.nO(entry.Hg("issinglevalued"), false);
              String adminDescription = entry.Hg("admindescription");

              // The definition is found by ldapdisplayname first, then by admindisplayname. If
              // both miss, the entry is skipped.
              DynamicColumnMetadataCommand.AttributeDefinition definition = attributeTypes.t(displayName);
              if (definition == null)
              {
                if (attributeTypes.t(adminDisplayName) == null)
                {
                  continue;
                }
                definition = attributeTypes.t(adminDisplayName);
              }

              // IsConstructed, Description and IsSystemOnly are overwritten from the entry.
              // IsSingleValued is only ever raised here, so a SINGLE-VALUE flag from the parser is
              // kept even when issinglevalued is false.
              definition.IsConstructed = isConstructed;
              if (singleValued)
              {
                definition.IsSingleValued=true;
              }

              definition.Description=(adminDescription);
              definition.IsSystemOnly = systemOnly;
              definition.IsIncluded = true;
            }
            catch (Exception)
            {
              skipped++;
            }
          }
          this.Trace("Completed attribute flag processing with " + skipped + " attributes skipped.", 3,true,false,true);
        }
        catch (Exception)
        {
        }

      }

      // Any exception in this block, including ThrowMetadataError for an unknown table or parent
      // class, lands in the catch below. Rows already written for earlier tables stay in place.
      try
      {
        for (int i = 0; i < tables.Length; i++)
        {
          String tableName = tables[i].t();

          LdapSchemaDefinition tableClass = objectClasses.t(StringUtil.Gn(tableName));
          if (tableClass == null)
          {
            ThrowMetadataError("Unable to find an object class matching the requested table '" + tableName + "'");
          }

          LdapSchemaDefinition parentClass = null;

          // Walks the superior chain one level at a time until a class has no superior. Each
          // parent's may and must lists are added to tableClass itself. For example, a chain from
          // table to parent to top merges both ancestors before any column is written.
          while (true)
          {
            String superior;
            if (parentClass == null)
            {
              superior = tableClass.GetSuperior();
            }
            else
            {
              superior = parentClass.GetSuperior();
            }

            if (StringUtil.uu(superior))
            {
              break;
            }

            parentClass = objectClasses.t(StringUtil.Gn(superior));
            if (parentClass == null)
            {
              ThrowMetadataError("Unable to find the parent object class '" + superior + "'.");
            }

            tableClass.AddMayAttributes(parentClass.GetMayAttributes());
            tableClass.AddMustAttributes(parentClass.GetMustAttributes());
          }

          // The standard columns are written before the attribute columns, so every table's rows
          // begin with id, DN, RDN and BaseDN.
          this.AddStandardColumns(tableName);
          
          foreach (String attributeName in tableClass.GetMustAttributes())
          {
            DynamicColumnMetadataCommand.AttributeDefinition attribute = attributeTypes.t(attributeName);
            // An attribute is skipped when it has no parsed definition, is constructed, or was
            // never annotated by the attributeSchema pass.
            if (attribute == null || attribute.IsConstructed || !attribute.IsIncluded)
            {
              // the attribute didn't come back from active directory as a valid attribute type
              // so ignore it
              continue;
            }
            H.lg("TableName", tableName);
            H.lg("ColumnName", attributeName);
            H.lg("other:dataFormat", "delimitedData");

            // Must attributes use the result of SyntaxNames.i for their Syntax as ldapType. That
            // result drives the datetime test, the BINARY test and other:ldaptype.
            String ldapType = (String)SyntaxNames.i(attribute.Syntax);

            // The datetime type needs both a date-like ldapType and a single value. A multi-valued
            // Generalized Time attribute is reported as string.
            if (StringUtil.nU(DateTimeAttributes,ldapType) || StringUtil.nk("Generalized Time",ldapType))
            {
              if (attribute.IsSingleValued)
              {
                H.lg("DataTypeName", "datetime");
              }
              else
              {
                H.lg("DataTypeName", "string");
              }
            }
            else
            {
              H.lg("DataTypeName", "string");
            }
            H.lg("other:encoding", StringUtil.nk("BINARY",ldapType)?"BASE64":"UTF8");
            // IsReadOnly holds when either IsSystemOnly or IsReadOnly is set, while IsDBGenerated
            // follows IsSystemOnly alone. IsInsertable and IsUpdateable are written only when
            // neither flag is set.
            H.lg("IsReadOnly", attribute.IsSystemOnly||attribute.IsReadOnly ? "true" : "false");
            H.lg("IsDBGenerated", attribute.IsSystemOnly ? "true" : "false");
            H.lg("IsKey", "false");
            H.lg("IsRequired", "false");
            H.lg("other:filterable", "true");
            H.lg("other:ldaptype", ldapType);
            // Must attributes carry the definition's Description, which may come from DESC or from
            // admindescription.
            H.lg("Description", attribute.Description);
            H.lg("IsStandardColumn", "false");
            
            if (!attribute.IsSystemOnly && !attribute.IsReadOnly)
            {
              H.lg("IsInsertable", "true");
              H.lg("IsUpdateable", "true");
            }
            H.ac();
          }

          foreach (String attributeName in tableClass.GetMayAttributes())
          {
            DynamicColumnMetadataCommand.AttributeDefinition attribute = attributeTypes.t(attributeName);
            if (attribute == null || attribute.IsConstructed || !attribute.IsIncluded)
            {
              // the attribute didn't come back from active directory as a valid attribute type
              // so ignore it
              continue;
            }
            H.lg("TableName", tableName);
            H.lg("ColumnName", attributeName);
            H.lg("other:dataFormat", "delimitedData");
            // May attributes use the raw Syntax value as ldapType, with no SyntaxNames step. Their
            // Description is fixed at N/A.
            String ldapType = attribute.Syntax;
            H.lg("other:encoding", StringUtil.nk("BINARY",ldapType)?"BASE64":"UTF8");
            if (StringUtil.nU(DateTimeAttributes,ldapType) || StringUtil.nk("Generalized Time",ldapType))
            {
              if (attribute.IsSingleValued)
              {
                H.lg("DataTypeName", "datetime");
              }
              else
              {
                H.lg("DataTypeName", "string");
              }
            }
            else
            {
              H.lg("DataTypeName", "string");
            }
            H.lg("IsReadOnly", attribute.IsSystemOnly || attribute.IsReadOnly ? "true" : "false");
            H.lg("IsDBGenerated", attribute.IsSystemOnly ? "true" : "false");
            H.lg("IsKey", "false");
            H.lg("IsRequired", "false");
            H.lg("other:filterable", "true");
            H.lg("other:ldaptype", ldapType);
            H.lg("Description", "N/A");
            H.lg("IsStandardColumn", "false");
            
            if (!attribute.IsSystemOnly && !attribute.IsReadOnly)
            {
              H.lg("IsInsertable", "true");
              H.lg("IsUpdateable", "true");
            }
            H.ac();
          }
        }
      }
      catch (Exception)
      {
        // The failure is only traced. The method still returns normally after the completion
        // trace.
        Trace("Unable to complete metadata processing",3,true,false,true);
      }
      Trace("Completed dynamic metadata processing",3,true,false,true);
    }

    // Certain connection string properties can be specified as part of connection string
    // or as provider-config properties. Connection string helper attributes take precedence.
    private String GetConnectionProperty(String name)
    {
      // Returns the input's value when the uu test on it fails. Otherwise it returns the
      // connection's ym value when that is non-null, and otherwise an empty string.
      if (!(StringUtil.uu(H.Xa(name))))
      {
        return H.Xa(name);
      }
      
      ConfigReader connection = (ConfigReader)H.HV("connection");

      if (connection.ym(name) != null)
      {
        return connection.ym(name);
      }
      
      return "";
    }
    
    /// <summary>
    /// Tests bit 2048 of the flags value. For example, 2049 gives true and 1 gives false.
    /// </summary>
    private bool IsConstructedFlag(int flags)
    {
      // see: https://msdn.microsoft.com/en-us/library/ms679706(v=vs.85).aspx
      return ((flags & 2048)==2048?true:false);
    }

    /// <summary>
    /// Writes four fixed rows for the table. Only RDN is writable and required, while id is the
    /// sole key column.
    /// </summary>
    private void AddStandardColumns(String tableName)
    {
      H.lg("TableName", tableName);
      H.lg("ColumnName", "id");
      H.lg("DataTypeName", "string");
      H.lg("IsReadOnly", "true");
      H.lg("IsKey", "true");
      H.lg("IsRequired", "false");
      H.lg("Description", "A combined index and Distinguished Name (DN) uniquely identifying the group. Multiple indices are supported if the column is set to 'SplitDataByRow'.");
      H.lg("IsStandardColumn", "true");
      H.ac();

      H.lg("TableName", tableName);
      H.lg("ColumnName", "DN");
      H.lg("DataTypeName", "string");
      H.lg("IsReadOnly", "true");
      H.lg("IsKey", "false");
      H.lg("IsRequired", "false");
      H.lg("other:ldaptype", "OID");
      H.lg("Description", "The full Distinguished Name (DN) that uniquely identifies the group in the LDAP directory.");
      H.lg("IsStandardColumn", "true");
      H.ac();
      
      H.lg("TableName", tableName);
      H.lg("ColumnName", "RDN");
      H.lg("DataTypeName", "string");
      H.lg("IsReadOnly", "false");
      H.lg("IsKey", "false");
      H.lg("IsRequired", "true");
      H.lg("other:ldaptype", "Directory String");
      H.lg("Description", "The Relative Distinguished Name (RDN), representing the unique portion of the DN within its parent container.");
      H.lg("IsStandardColumn", "true");
      H.lg("IsInsertable", "true");
      H.lg("IsUpdateable", "true");
      H.ac();

      H.lg("TableName", tableName);
      H.lg("ColumnName", "BaseDN");
      H.lg("DataTypeName", "string");
      H.lg("IsReadOnly", "true");
      H.lg("IsKey", "false");
      H.lg("IsRequired", "false");
      H.lg("other:ldaptype", "OID");
      H.lg("Description", "The base Distinguished Name (BaseDN) indicating the starting point for LDAP operations related to the group.");
      H.lg("IsStandardColumn", "true");
      H.ac();
    }

    /// <summary>
    /// Builds the error record with code 0 and the given message and throws it through
    /// ExceptionFactory.r. Inside the column loop, that exception is caught by Execute's outer
    /// handler.
    /// </summary>
    private static void ThrowMetadataError(String message)
    {
      throw ExceptionFactory.r(new EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder().SetCode(0).SetMessage(message).BuildWithSource());
    }

    /// <summary>
    /// The text goes through StringSlice.s with bounds 1 and Length - 1, and is then split on
    /// spaces by StringUtil.FQ. Token 0 becomes Identifier. The remaining tokens either start a new
    /// keyword clause or extend the current value.
    /// </summary>
    private DynamicColumnMetadataCommand.AttributeDefinition ParseAttributeType(String definitionText)
    {
      // based on https://www.ietf.org/rfc/rfc4512.txt
      String[] parts = StringUtil.FQ(StringSlice.s(definitionText, 1, definitionText.Length - 1), " ");

      DynamicColumnMetadataCommand.AttributeDefinition attribute = new AttributeDefinition();
      attribute.Identifier = parts[0];

      String keyword = "";
      String value = "";

      // Example with the tokens NAME, 'cn', SYNTAX, x, SINGLE-VALUE. NAME starts a clause with
      // nothing to store, and 'cn' accumulates. SYNTAX then stores Names from 'cn', and x
      // accumulates. SINGLE-VALUE then stores Syntax and sets IsSingleValued.
      for (int i = 1; i < parts.Length; i++)
      {

        if (StringUtil.nU(AttributeKeywords, parts[i]))
        {
          if (value.Length > 0)
          {
            // Only NAME, SYNTAX and DESC values are stored. Values gathered under any other
            // keyword are dropped when the next keyword arrives.
            switch (keyword)
            {
              case "NAME":
                attribute.Names = StringUtil.M(value);
                break;
              case "SYNTAX":
                attribute.Syntax = StringUtil.M(value);
                break;
              case "DESC":
                attribute.Description = StringUtil.M(value);
                break;

            }
            value = "";
          }

          keyword = parts[i];

          if (StringUtil.nk("SINGLE-VALUE",keyword))
          {
            attribute.IsSingleValued=true;
          }
          if (StringUtil.nk("NO-USER-MODIFICATION",keyword))
          {
            attribute.IsReadOnly=true;
          }
        }
        else
        {
          // Multi-token values are rejoined with single spaces. For example, 'cn' followed by
          // 'commonName' becomes 'cn' 'commonName' before StringUtil.M is applied.
          value += value.Length>0?" " + parts[i]:parts[i];
        }         
      }
      // After the loop, only a trailing SYNTAX clause is flushed. A value left under NAME or DESC
      // at the end is not stored.
      if (StringUtil.nk("SYNTAX",keyword))
      {
        attribute.Syntax = StringUtil.M(value);
      }
      return attribute;
    }
  }
}
