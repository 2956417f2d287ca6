/*
 * Collects column definitions for TableName into Columns and then emits one metadata record per
 * column. Initialize5 runs InitializeSettings and then ExecuteRequest. ExecuteRequest calls the
 * subclass's PrepareRequest and loads columns from the query string that CreateAttributeMap holds
 * for the lowercase table name. When IncludeCustomFields is set it also calls ApplyOperation with
 * itself as an argument, and it finishes by walking Columns in ApplyColumnMetadata.
 * ReadColumnAttributes and ApplyColumnMetadata are linked only through the FieldDescriptor
 * properties, so an attribute read into a property must be read back from that same property on
 * output.
 */
namespace ProviderMetadata {
    using System;

/// <summary>
/// Provides a default implementation of column metadata queries that can be inherited from.
/// </summary>
internal abstract class ColumnMetadataSource : CoreCommand, IRecordOperation, IOperationSink, IMetadataSource {
  /// <summary>
  /// Filled by LoadColumnMetadata and open to subclasses; ApplyColumnMetadata emits one record per
  /// entry, in list order.
  /// </summary>
  protected internal ItemList<FieldDescriptor> Columns = new ItemList<FieldDescriptor>();
  /// <summary>
  /// Set in InitializeSettings; when true, ExecuteRequest runs ApplyOperation between loading and
  /// emitting columns.
  /// </summary>
  protected internal bool IncludeCustomFields;
  public abstract void PrepareRequest();

  public abstract void ProcessRow(OperationContext doc);

  /// <summary>
  /// Always returns null, since the local is never assigned anything else.
  /// </summary>
  public string GetDefaultValue() {
    string currentTableName = null;
    return currentTableName;
  }

  /// <summary>
  /// ExecuteRequest reads IncludeCustomFields, Path and HttpMethod, so InitializeSettings has to
  /// run first.
  /// </summary>
  public virtual void Initialize5(ExecutionContext connProps) {
    InitializeSettings(connProps);
    ExecuteRequest();
  }

  public virtual void InitializeSettings(ExecutionContext connProps) {
    Initialize(connProps);
    // Reads the IncludeCustomFields connection property through StringHelper.hV, with true as the
    // second argument.
    IncludeCustomFields = StringHelper.hV(Connection.Fb("IncludeCustomFields"), true);
    this.HttpMethod = "get";
    this.Path = "/";
  }

  /// <summary>
  /// Loading comes before the operation and emission comes last, so every column loaded earlier in
  /// the call is in Columns when ApplyColumnMetadata walks it.
  /// </summary>
  public virtual void ExecuteRequest() {
    this.PrepareRequest();

    LoadColumnMetadata();
    if (IncludeCustomFields) {
      this.Settings.BX(ObjectId);
      this.Settings.h(this.Path);
      this.Settings.C(this.HttpMethod);
      ApplyOperation(Registry, Properties, this, this.Settings);
    }
    ApplyColumnMetadata();
  }

  public virtual void LoadColumnMetadata() {
    // The base CreateAttributeMap returns a new, empty ElementMap. A subclass that wants columns
    // loaded here overrides it with entries keyed by lowercase table name, because the lookup uses
    // TableName.ToLower(); for example, "Orders" is looked up as "orders".
    var fieldNames = CreateAttributeMap();
    var output = (string) fieldNames.t(this.TableName.ToLower());
    if (!StringHelper.Tm(output)) {
      QueryExecutor builder;
      // Any exception inside this try ends loading without reaching the caller, and columns added
      // before it stay in Columns.
      try {
        builder = new QueryExecutor(Connection, null);
        var rootQuery = builder.R(builder.d(output));
        // we do not know if any configuration is desired so it's null
        foreach (var fieldMapping in rootQuery) {
          var itemType = fieldMapping.ar("info:type");
          // the list of fields returned is a bit too much at the moment
          // so we just get the data + input ones.
          if (itemType != null && (StringHelper2.i(itemType, "data") || StringHelper2.i(itemType, "input"))) {
            // Each column starts with its info:name, the current table name and the connection's
            // GM() and Gw() values, and then gets the rest of its attributes from
            // ReadColumnAttributes.
            var newField = new FieldDescriptor(fieldMapping.ar("info:name"), this.TableName, Connection.GM(), Connection.Gw());
            this.ReadColumnAttributes(fieldMapping, newField);
            this.Columns.Add(newField);
          }
        }
      }
      catch (Exception) {
      }
    }
  }

  /// <summary>
  /// Copies each attribute into a property whose name often differs from it, for example
  /// info:columnsize into Order and info:values into Id. ApplyColumnMetadata reads those properties
  /// back under its own output keys, so changing one mapping needs the matching change there.
  /// Returns the same newField it was given.
  /// </summary>
  public virtual FieldDescriptor ReadColumnAttributes(OperationContext srcField, FieldDescriptor newField) {
    newField.IsPinned = StringHelper.hV(srcField.ar("info:iskey"), false);
    newField.DataType = StringHelper.hS(srcField.ar("info:datatype"), "string");
    newField.Alias = StringHelper.hS(srcField.ar("info:description"), "");
    newField.IsSortable = StringHelper.hV(srcField.ar("info:filterable"), false);
    newField.Format = StringHelper.hS(srcField.ar("other:internalname"), "");
    newField.Unit = StringHelper.hS(srcField.ar("other:filtername"), "");
    newField.DefaultValue = StringHelper.hS(srcField.ar("other:aggregate"), "");
    // -1 is passed to hC here, and ApplyColumnMetadata writes ColumnSize only for an Order above
    // -1; an Order of 0 is still written.
    newField.Order = StringHelper.hC(srcField.ar("info:columnsize"), -1);
    newField.IsRequired = StringHelper.hV(srcField.ar("info:isreadonly"), false);
    newField.IsReadOnly = StringHelper.hV(srcField.ar("info:required"), false);
    newField.Group = StringHelper.hS(srcField.ar("info:references"), "");
    newField.Id = StringHelper.hS(srcField.ar("info:values"), "");
    newField.IsNullable = StringHelper.hJ(srcField.ar("info:type"), "input");
    newField.Tag = StringHelper.hS(srcField.ar("info:precision"), "");
    newField.Precision = StringHelper.hS(srcField.ar("info:scale"), "");
    // Every name srcField.aI gives for other:* is also stored in the descriptor's metadata map,
    // which ApplyColumnMetadata appends after the fixed keys.
    foreach (var attribute in srcField.aI("other:*")) {
      newField.SetMetadata(attribute, srcField.ar(attribute));
    }
    return newField;
  }

  public virtual ElementMap CreateAttributeMap() {
    var fieldNames = new ElementMap();
    return fieldNames;
  }

  // Loop through each column building a metadata record.
  public virtual void ApplyColumnMetadata() {
    foreach (FieldDescriptor columnDef in this.Columns) {
      // set table name to class table if blank
      if (StringHelper.Tm(columnDef.GetCategory())) {
        columnDef.SetCategory(this.TableName);
      }
      // Blank labels and descriptions take the connection's GM() and Gw() values, which are then
      // passed on as BaseSchemaName and BaseCatalogName.
      if (StringHelper.Tm(columnDef.GetLabel())) {
        columnDef.SetLabel(Connection.GM());
      }
      if (StringHelper.Tm(columnDef.GetDescription())) {
        columnDef.SetDescription(Connection.Gw());
      }
      Request.FM("TableName", columnDef.GetCategory());
      Request.FM("BaseSchemaName", columnDef.GetLabel());
      Request.FM("BaseCatalogName", columnDef.GetDescription());
      Request.FM("IsKey", columnDef.IsPinnedValue() + "");
      Request.FM("IsReadOnly", columnDef.GetIsRequired() + "");
      Request.FM("IsRequired", columnDef.GetIsReadOnly() + "");
      Request.FM("IsHidden", columnDef.GetIsSearchable() + "");
      Request.FM("ColumnName", columnDef.GetName());
      Request.FM("DataTypeName", columnDef.GetDataType());
      Request.FM("IsPseudoColumn", columnDef.GetIsNullable() + "");
      Request.FM("other:internalname", columnDef.GetFormat());
      Request.FM("other:filterable", columnDef.GetIsSortable() + "");
      Request.FM("other:filtername", columnDef.GetUnit());
      Request.FM("other:aggregate", columnDef.GetDefaultValue());
      Request.FM("Description", columnDef.GetAlias());
      Request.FM("Values", columnDef.GetId());
      Request.FM("References", columnDef.GetGroup());
      Request.FM("NumericPrecision", columnDef.GetTag());
      Request.FM("NumericScale", columnDef.GetPrecision());
      // Keeps ColumnSize out of the record when Order is -1 or less.
      if (columnDef.GetOrder() > -1) {
        Request.FM("ColumnSize", columnDef.GetOrder() + "");
      }
      // Metadata entries come after the fixed keys, so a metadata key equal to a fixed one, such
      // as other:aggregate, goes to FM a second time for the same column.
      var others = columnDef.GetMetadata().n();
      while (others.Ja()) {
        var attribute = (string) others.JD();
        Request.FM(attribute, (string) columnDef.GetMetadata().t(attribute));
      }
      // Request.Jo() is called once per column, after all of that column's FM calls.
      Request.Jo();
    }
  }
}
}
