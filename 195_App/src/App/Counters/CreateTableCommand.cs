/*
 * Implements CREATE TABLE, taking the table name either from a parsed statement (mode "statement",
 * the default) or from session attributes (mode "attrs"). The name is split into bucket, scope and
 * collection when collection DDL is enabled and supported, or into bucket and flavor value
 * otherwise, and a KeyspaceProvisioner is built for that keyspace. Statement mode builds column
 * definitions and stores an EntityDefinition plus columns in the connection's MetadataCache; attrs
 * mode has MetadataXmlBuilder collect attributes into schema XML. Provisioning runs before the
 * metadata step, and a CouchbaseException from either triggers Rollback before it is rethrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace App.Counters {
internal class CreateTableCommand : CouchbaseContext, IProcedure {
  private string bucketName;
  private string scopeName;
  private string collectionName;
  private string flavorField;
  private string flavorValue;
  /// <summary>
  /// Lowercased in Execute and read again by CreateMetadata to choose between the XML builder and
  /// the metadata cache.
  /// </summary>
  private string mode;
  /// <summary>
  /// Assigned only in statement mode; BuildColumns, which reads it, is called only in that mode.
  /// </summary>
  private CreateTableStatement statement;

  public string GetSqlText() {
    string sql = "";
    return sql;
  }

  public void Execute(ProcedureSession session) {
    this.Initialize(session);

    this.SetConnectionProperty("CreateTable", LogLevel.N);

    string tableName;
    bool createIfMissing;
    ParsedQuery parsedQuery;
    KeyspaceProvisioner provisioner;
    bool useCollections;
    string dataverseSeparator;
    int firstSeparator, secondSeparator;
    string typeDetectionScheme, flavorSeparator;
    int flavorIndex;
    ColumnInfo2 columns;
    MetadataXmlBuilder builder;

    // The CreateTableRamQuota setting is checked before the mode is even read, so a missing quota
    // fails every CREATE TABLE.
    bool flag = !StringHelper.ji(Settings.fR("CreateTableRamQuota"));
    if (!flag) {
      throw new CouchbaseException("Couchbase", "CreateTableRamQuota must be set when using a CREATE TABLE syntax");
    };

    createIfMissing = false;

    // The mode is lowercased, so the case of the session value does not matter; only "statement"
    // and "attrs" are accepted and any other value throws below.
    mode = StringHelper.tQ(session.YG("mode"), "statement").ToLower();
    flag = !mode.Equals("statement");
    if (!flag) {
      parsedQuery = (ParsedQuery)session.fJ("query");
      statement = parsedQuery.o();

      // A null statement means the parsed query yielded no CREATE TABLE target.
      flag = statement != (CreateTableStatement)null;
      if (!flag) {
        throw new CouchbaseException("Couchbase", "Could not determine the CREATE TABLE target table");
      };

      tableName = statement.Z();
      createIfMissing = statement.o();
    }
    else {
      flag = !mode.Equals("attrs");
      if (!flag) {
        tableName = session.YG("TableName");
        createIfMissing = StringHelper.tG(session.YG("CreateNotExist"), false);
      }
      else {
        throw new CouchbaseException("Couchbase", "Could not determine CREATE TABLE operational mode");
      }
    };

    useCollections = StringHelper.tG(Settings.fR("UseCollectionsForDDL"), false);

    // The collection branch runs only when both SupportsCollections and UseCollectionsForDDL are
    // true; otherwise the flavor branch below runs.
    flag = !SupportsCollections || !useCollections;
    if (!flag) {
      dataverseSeparator = Settings.fR("DataverseSeparator");

      this.bucketName = tableName;

      // Both separators must be present for a three-part name; e.g. with separator "." the name
      // "b.s.c" gives firstSeparator 1 and secondSeparator 3, and those positions bound the
      // NameMatcher calls that fill bucketName, scopeName and collectionName.
      firstSeparator = tableName.IndexOf(dataverseSeparator);
      secondSeparator = tableName.IndexOf(dataverseSeparator, firstSeparator + 1);

      // With fewer than two separators the whole table name stays the bucket and the provisioner
      // overload taking a bool is used with false.
      flag = firstSeparator == -1 || secondSeparator == -1;
      if (!flag) {
        this.bucketName = NameMatcher.hO(tableName, 0, firstSeparator);
        this.scopeName = NameMatcher.hO(tableName, firstSeparator + 1, secondSeparator);
        this.collectionName = NameMatcher.r(tableName, secondSeparator + 1);

        provisioner = new KeyspaceProvisioner(Host, Settings, this.bucketName, this.scopeName, this.collectionName, createIfMissing);
      }
      else {
        provisioner = new KeyspaceProvisioner(Host, Settings, this.bucketName, false, createIfMissing);
      };
    }
    else {
      typeDetectionScheme = Settings.fR("TypeDetectionScheme");
      flavorSeparator = Settings.fR("FlavorSeparator");

      this.bucketName = tableName;

      // Without a flavor separator the whole name is the bucket and flavorField and flavorValue
      // stay unset.
      flavorIndex = tableName.IndexOf(flavorSeparator);
      flag = flavorIndex == -1;
      if (!flag) {
        this.bucketName = NameMatcher.hO(tableName, 0, flavorIndex);
        flavorValue = NameMatcher.r(tableName, flavorIndex + 1);

        // A TypeDetectionScheme starting with "doctype=" in any case gives the flavor field
        // through NameMatcher.r at offset 8, the length of that prefix; any other scheme falls
        // back to "docType".
        flag = !typeDetectionScheme.ToLower().StartsWith("doctype=");
        if (!flag) {
          flavorField = NameMatcher.r(typeDetectionScheme, 8);
        }
        else {
          flavorField = "docType";
        };

        provisioner = new KeyspaceProvisioner(Host, Settings, this.bucketName, true, createIfMissing);
      }
      else {
        provisioner = new KeyspaceProvisioner(Host, Settings, this.bucketName, false, createIfMissing);
      }
    };

    columns = null;
    builder = null;

    // Both builders run before Provision is called, so a validation error from them skips both
    // Provision and Rollback.
    flag = !mode.Equals("attrs");
    if (!flag) {
      builder = new MetadataXmlBuilder(Settings.fR("PeriodsSeparator"), this.bucketName, scopeName, collectionName, flavorField, flavorValue);
      builder.BuildAttributes(Host);
    }
    else {
      columns = BuildColumns();
    };

    // Only a CouchbaseException triggers Rollback, and it is rethrown unchanged.
    try {
      provisioner.Provision();
      CreateMetadata(tableName, builder, columns);
    } catch (CouchbaseException) {
      provisioner.Rollback();
      throw;
    }
  }

  /// <summary>
  /// In statement mode, writes an EntityDefinition whose property list records bucket, scope,
  /// collection and flavor settings, then stores the columns under a TableReference for the same
  /// catalog, schema and name; attrs mode hands off to the builder's xl. Other exception types are
  /// wrapped in a CouchbaseException, so the caller's Rollback also covers them.
  /// </summary>
  private void CreateMetadata(string tableName, MetadataXmlBuilder builder, ColumnInfo2 columns) {
    MetadataCache store;
    ItemList<string> properties;
    EntityDefinition table;
    TableReference reference;

    bool flag = !mode.Equals("attrs");
    if (!flag) {
      builder.xl(Host);
    }
    else {
      try {
        store = ((ConnectionInfo)Connection).FG();
        // The flavor expression is blank when ji returns true for flavorField; otherwise it is the
        // quoted field name compared with flavorValue in double quotes after StringHelper.xc.
        properties = StringHelper.Mr(new string[] {
          CouchbaseContext.BucketKey, bucketName,
          CouchbaseContext.ScopeKey, StringHelper.tQ(this.scopeName, ""),
          CouchbaseContext.CollectionKey, StringHelper.tQ(this.collectionName, ""),
          CouchbaseContext.FlavorExprKey, StringHelper.ji(this.flavorField) ? "" : CouchbaseContext.QuoteIdentifier(this.flavorField) + " = \"" + StringHelper.xc(flavorValue, true) + "\"",
          CouchbaseContext.FlavorValueKey, StringHelper.tQ(flavorValue, ""),
          CouchbaseContext.ChildPathKey, "",
          CouchbaseContext.IsExternalKey, "",
          CouchbaseContext.IsArrayKey, "false" });
        table = new EntityDefinition(Connection.Jz(), Connection.hl(), tableName, "TABLE", "", "This table was created using a CREATE TABLE statement", false, properties);

        store.dM(table);

        reference = TableReference.j(Connection.Jz(), Connection.hl(), tableName).N();
        store.iM(reference, columns.A());
      } catch (CouchbaseException) {
        throw;
      } catch (Exception ex) {
        throw new CouchbaseException("Couchbase", "Could not create metadata for new table: " + StringHelper.Mq(ex), ex);
      }
    }
  }

  /// <summary>
  /// Walks the parsed column specs in order, numbering them from 0, and requires exactly one column
  /// with u set, no UNIQUE columns, and the flavor field among the names. Key columns get blank
  /// field and path-spec properties; the others get their own name and a marker path built with
  /// PeriodsSeparator.
  /// </summary>
  private ColumnInfo2 BuildColumns() {
    ColumnInfo2 columns = new ColumnInfo2();
    TypeDefaults typeDefaults = ((ConnectionInfo)Connection).dK();
    string periodsSeparator = Settings.fR("PeriodsSeparator");
    bool hasKey = false;
    bool hasFlavor = StringHelper.ji(flavorField);
    int ordinal = 0;
    bool flag;

    foreach (ColumnSpec item in statement.u()) {
      ColumnSpec column = item;

      // A second column with u set throws the compound-key error; a non-key column with N set
      // throws the UNIQUE error.
      flag = !column.u;
      if (!flag) {
        flag = !hasKey;
        if (!flag) {
          throw new CouchbaseException("Couchbase", "Couchbase does not support compound primary keys");
        };

        hasKey = true;
      }
      else {
        flag = !column.N;
        if (!flag) {
          throw new CouchbaseException("Couchbase", "Couchbase does not support UNIQUE constraints");
        };
      }

      // hasFlavor starts from ji(flavorField), so the name match is needed only when that returned
      // false.
      flag = hasFlavor || !flavorField.Equals(column.Q);
      if (!flag) {
        hasFlavor = true;
      };

      int dataType;
      string length, precision, scale;

      dataType = DataTypeMapper.A(column.v);
      length = null;
      precision = null;
      scale = null;

      // Types 7 and 21 take F and K as precision and scale; every other type passes F as the
      // length.
      flag = dataType != 7 && !(dataType == 21);
      if (!flag) {
        precision = column.F;
        scale = column.K;
      }
      else {
        length = column.F;
      };

      int columnSize, numericPrecision, numericScale;

      try {
        // Failures other than CouchbaseException are replaced by one that names the column whose
        // type defaults could not be resolved.
        ExpressionTypeInfo typeInfo = typeDefaults.t(dataType, length, precision, scale, column.u);
        columnSize = typeInfo.h;
        numericPrecision = typeInfo.C;
        numericScale = typeInfo.i;
      } catch (CouchbaseException) {
        throw;
      } catch (Exception) {
        throw new CouchbaseException("Couchbase", "Could not determine data type defaults for column " + column.Q);
      };

      ItemList<string> properties;
      properties = StringHelper.Mr(new string[] { CouchbaseContext.KeyFlagKey, column.u ? "true" : "false", CouchbaseContext.FieldKey, column.u ? "" : column.Q, CouchbaseContext.PathSpecKey, column.u ? "" : NestedPathHelper.BuildMarkerPath(column.Q, periodsSeparator, false) });

      columns.C(new ColumnDefinition(ordinal, Connection.Jz(), Connection.hl(), statement.Z(), column.Q, dataType, 0, columnSize, numericPrecision, numericScale, false, false, false, column.V, column.u, column.u, false, "This column was created with a CREATE TABLE statement", (string)null, (IList<string>)properties));
      ordinal++;
    }

    // Both checks run after the loop, so an empty column list fails on the missing key.
    flag = hasKey;
    if (!flag) {
      throw new CouchbaseException("Couchbase", "Cannot create table without a primary key");
    };

    flag = hasFlavor;
    if (!flag) {
      throw new CouchbaseException("Couchbase", "Expected table to have flavor column named " + flavorField + " but did not find it");
    };

    ColumnInfo2 result = columns;
    return result;
  }
}

/// <summary>
/// Generates schema XML pieces for attrs mode: BuildAttributes turns the session's attribute rows
/// into attr elements, and the overrides supply table-level keyspace and flavor attributes, the
/// attribute body, an empty footer and a push element for certain HTTP methods.
/// </summary>
internal sealed class MetadataXmlBuilder : SchemaXmlBuilderBase {
  private string periodsSeparator;
  private string bucket;
  private string scope;
  private string collection;
  private string flavorField;
  private string flavorValue;
  private QueryBuilder attributes;

  internal MetadataXmlBuilder(string periodsSeparator, string bucket, string scope, string collection, string flavorField, string flavorValue) {
    this.periodsSeparator = periodsSeparator;
    this.bucket = bucket;
    this.scope = scope;
    this.collection = collection;
    this.flavorField = flavorField;
    this.flavorValue = flavorValue;
    this.attributes = new QueryBuilder();
  }

  /// <summary>
  /// The session is stored on base.Y before the loop reads attribute rows through I() and A().
  /// </summary>
  public void BuildAttributes(ProcedureSession session) {
    base.Y = session;

    bool hasKey = false;
    bool hasFlavor = StringHelper.ji(flavorField);
    int index = 0;
    string[] attribute;
    bool isKey;
    bool flag;

    while (true) {

      if (index >= I()) {
        break;
      };

      string name, dataType, pathSpec;
      attribute = this.A(index);
      // Position 4 of each row is parsed as the key flag, position 0 as the name and position 1 as
      // the type.
      isKey = StringHelper.tG(attribute[4], false);
      name = attribute[0];
      dataType = attribute[1];

      flag = !isKey;
      // The key attribute is written with key="true" and other:iskey, and with empty field and
      // pathspec values; a second key throws.
      if (!flag) {
        flag = !hasKey;
        if (!flag) {
          throw new CouchbaseException("Couchbase", "Only one primary key allowed in CREATE TABLE statement");
        };

        hasKey = true;
        attributes.Ti("  <attr name=\"").Ti(name).Ti("\" xs:type=\"").Ti(dataType).Ti("\" key=\"true\"")
          .Ti(" other:iskey=\"true\"").Ti(" other:field=\"\"")
          .Ti(" other:pathspec=\"\"").Ti(" desc=\"Generated by a CREATE TABLE statement\" /> \n");
      }
      else {
        // Non-key attributes map to a field of the same name, with a marker path built from
        // PeriodsSeparator.
        hasFlavor = hasFlavor || name.Equals(flavorField);
        pathSpec = NestedPathHelper.BuildMarkerPath(name, periodsSeparator, false);
        attributes.Ti("  <attr name=\"").Ti(name).Ti("\" xs:type=\"").Ti(dataType).Ti("\" other:field=\"")
          .Ti(name).Ti("\" other:pathspec=\"").Ti(pathSpec).Ti("\" desc=\"Generated by a CREATE TABLE statement\" />\n");
      };

      ++index;
    };

    flag = hasKey;
    if (!flag) {
      throw new CouchbaseException("Couchbase", "All created tables must include a primary key");
    };

    flag = hasFlavor;
    if (!flag) {
      throw new CouchbaseException("Couchbase", "To create a flavor table, the field " + flavorField + " must be included");
    }
  }

  /// <summary>
  /// Returns table-level attributes: bucket, encoded flavor expression and flavor value, fixed
  /// blank or false values, and scope and collection only when ji returns false for each.
  /// </summary>
  protected internal override string GetFlavorAttributes() {
    string flavorExpr = "";

    bool flag = StringHelper.ji(flavorValue);
    if (!flag) {
      // Built only when ji returns false for flavorValue: the field goes in backticks and the
      // value in double quotes before RestRequestBase.EncodeValue.
      flavorExpr = RestRequestBase.EncodeValue("`" + flavorField + "` = \"" + flavorValue + "\"");
    };

    QueryBuilder builder = new QueryBuilder();
    builder.Ti("other:bucket=\"" + bucket + "\"");
    builder.Ti(" other:flavorexpr=\"" + StringHelper.tQ(flavorExpr, "") + "\"");
    builder.Ti(" other:flavorvalue=\"" + StringHelper.tQ(flavorValue, "") + "\"");
    builder.Ti(" other:childpath=\"\"");
    builder.Ti(" other:pathspec=\"\"");
    builder.Ti(" other:isarray=\"false\"");
    builder.Ti(" other:isexternal=\"false\"");

    flag = StringHelper.ji(scope);
    if (!flag) {
      builder.Ti(" other:scope=\"" + scope + "\"");
    };

    flag = StringHelper.ji(collection);
    if (!flag) {
      builder.Ti(" other:collection=\"" + collection + "\"");
    };

    string result = builder.ToString();
    return result;
  }

  protected internal override string GetAttributesXml() {
    string result = attributes.ToString();
    return result;
  }

  protected internal override string GetFooterXml() {
    string result = "";
    return result;
  }

  protected internal override string GetRequestPushdown(string method) {
    string pushdown;

    // GET, POST, DELETE and MERGE, each compared through StringHelper.tw, get the
    // couchbaseadoExecuteRequest push element; any other method gets an empty string.
    bool flag = !StringHelper.tw("GET", method) && !StringHelper.tw("POST", method) && !StringHelper.tw("DELETE", method) && !StringHelper.tw("MERGE", method);
    if (!flag) {
      pushdown = " <api:push op=\"couchbaseadoExecuteRequest\" input=\"_input\" />";
    }
    else {
      pushdown = "";
    }

    return pushdown;
  }
}
}
