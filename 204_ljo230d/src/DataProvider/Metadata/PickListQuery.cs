/*
 * Queries the option sets of a table's attributes from the EntityDefinitions web endpoint. Execute
 * reads the TableName condition and resolves the logical entity name. It then builds a GET request
 * that carries the OAuth token and a JSON accept header, and maps aggregate attributes to reader
 * headers. Finally it hands the reader, the request settings and itself to dqh.eG. Finish caches
 * data from the first record it receives and sets TableName on every call.
 */
using System;

namespace DataProvider.Metadata {
  class PickListQuery : EntityHandlerBase, ICommand, IConfigurable {
    protected internal EntityInfo entityMetadata;
    private IStatement statement;
    private string attributeUrl;
    private string tableName;
    private string viewName;
    private global::ConnectionSettings connection;
    public ConnectionSettings metadataBuilder;
    /// <summary>
    /// True when UseEntityDefinitions is set or YM() equals "Entities"; this value chooses the
    /// lookup path in ResolveEntityName.
    /// </summary>
    private bool useEntityDefinitions = false;
    /// <summary>
    /// Filled from the first record that Finish receives and kept for later calls.
    /// </summary>
    protected internal HeaderCollection optionSetCache = null;
    public void Execute(ExecutionContext context) {
      base.BB(context);
      connection = (global::ConnectionSettings)context.RG("CONNECTION");
      statement = ((QueryCommand)context.RG("query")).b();
      viewName = this.statement.S();
      // An injected metadataBuilder is kept; a new ConnectionSettings is created only when none
      // was set.
      this.metadataBuilder = this.metadataBuilder == null ? new ConnectionSettings() : this.metadataBuilder;
      this.useEntityDefinitions = connection.dM("UseEntityDefinitions", false) || StringUtil.Mh(connection.YM(), "Entities");
      entityMetadata = ConnectionHelper.x(context, viewName);
      // TableName comes from the statement's conditions and defaults to "", so a missing condition
      // reaches the error below.
      tableName = StringUtil.MS(ConnectionHelper.bN(this.statement.LC(), "TableName"), "");
      string entityName;
      HttpStreamReader reader;
      string aggregate;
      bool flag = !StringUtil.Xp(tableName);
      if(!flag) {
        throw new HttpStatusException("500", "The TableName column is a required condition to query this table. The tableName column supports only [=] and [IN] operators.");
      }
      entityName = this.ResolveEntityName().ToLower();
      this.dqi.TO("httpmethod", "GET");
      this.dqi.TO("url", this.BuildAttributesUrl(entityName));
      this.dqi.TO("token", this.dqi.wY("oauthaccesstoken"));
      this.dqi.TO("header:name", "accept");
      this.dqi.TO("header:value", "application/json");
      reader = new HttpStreamReader();
      // Each attribute with a non-empty "other:aggregate" value maps that value to the attribute's
      // name on the reader; attributes without one are skipped.
      foreach (AttributeMetadata attribute in entityMetadata.c()) {
        aggregate = attribute.pX("other:aggregate");
        flag = StringUtil.Xp(aggregate);
        if(!flag) {
          reader.AddHeader(aggregate, attribute.S());
        }
      }
      reader.AddItem("/json/value/");
      // Views that match "Options" also read the nested list under OptionSet/Options.
      flag = !StringUtil.wt(viewName, "Options", true);
      if(!flag) {
        reader.AddItem("/json/value/OptionSet/Options/");
      }
      this.dqh.eG((ICommand)reader, this.dqi, (IConfigurable)this);
    }
    /// <summary>
    /// With UseEntityDefinitions, ConnectionHelper.N must find the table and its type must match
    /// "TABLE"; the table name is then returned as given. Otherwise the entity name is read from
    /// the "other:entityname" value of the first column that ConnectionHelper.h returns. Any lookup
    /// exception becomes ExecutionException("PickListSearch"). A result that is not a table, or an
    /// empty entity name, raises the navigation-views error.
    /// </summary>
    public string ResolveEntityName() {
      EntityResult table;
      string entityName;
      EntityInfo info;
      string result;
      bool flag = !useEntityDefinitions;
      if(!flag) {
        try {
          table = ConnectionHelper.N((ConnectionInfo)connection, tableName, false);
        }
        catch(System.Exception) {
          throw new ExecutionException("PickListSearch");
        }
        flag = StringUtil.Mh(table.F(), "TABLE");
        if(!flag) {
          throw new HttpStatusException("", "Results could not be retrieved for table [" + this.viewName + "] This operation is not supported on navigation views!");
        }
        result = this.tableName;
      }
      else {
        entityName = null;
        try {
          info = ConnectionHelper.h((ConnectionInfo)connection, tableName);
          entityName = info.dO(0, "other:entityname");
        }
        catch(System.Exception) {
          throw new ExecutionException("PickListSearch");
        }
        flag = !StringUtil.Xp(entityName);
        if(!flag) {
          throw new HttpStatusException("", "Results could not be retrieved for table [" + this.viewName + "] This operation is not supported on navigation views!");
        }
        result = entityName;
      }
      return result;
    }
    /// <summary>
    /// Sets dqj to the versioned base URL plus EntityDefinitions(LogicalName='name')/Attributes/,
    /// then appends a cast chosen from viewName: MultiSelectPicklist, State, Status, or Picklist by
    /// default. For example, entity "account" with a view matching none of these gives a URL ending
    /// in
    /// Attributes/Microsoft.Dynamics.CRM.PicklistAttributeMetadata?$select=LogicalName&amp;$expand=OptionSet.
    /// </summary>
    private string BuildAttributesUrl(string entityName) {
      this.dqj = this.metadataBuilder.ApplyApiVersion(this.metadataBuilder.GetBaseUrl(connection), this.connection.Ye("ApiVersion"), connection) + "EntityDefinitions(LogicalName='" + entityName + "')/Attributes/";
      string url;
      bool flag = !StringUtil.wt(this.viewName, "Multiselect", true);
      if(!flag) {
        this.attributeUrl = this.dqj + "Microsoft.Dynamics.CRM.MultiSelectPicklistAttributeMetadata";
      }
      else {
        string[] names = new string[2];
        names[0] = "StateAttributeMetadata";
        names[1] = "StateAttributeOptions";
        flag = !StringUtil.ww(names, this.viewName, true);
        if(!flag) {
          this.attributeUrl = this.dqj + "Microsoft.Dynamics.CRM.StateAttributeMetadata";
        }
        else {
          names = new string[2];
          names[0] = "StatusAttributeMetadata";
          names[1] = "StatusAttributeOptions";
          flag = !StringUtil.ww(names, this.viewName, true);
          if(!flag) {
            this.attributeUrl = this.dqj + "Microsoft.Dynamics.CRM.StatusAttributeMetadata";
          }
          else {
            this.attributeUrl = this.dqj + "Microsoft.Dynamics.CRM.PicklistAttributeMetadata";
          }
        }
      }
      url = this.attributeUrl + "?$select=LogicalName&$expand=OptionSet";
      return url;
    }
    /// <summary>
    /// The first call stores record.Bk() as optionSetCache and applies it to entityMetadata by
    /// "other:internalname"; later calls reuse the cache. Every call sets TableName and then calls
    /// dqh.Bq.
    /// </summary>
    public void Finish(EntityRecord record) {
      bool loaded = !(optionSetCache == null);
      if(!loaded) {
        optionSetCache = (HeaderCollection)(object)record.Bk();
        ConnectionHelper.J(this.optionSetCache, this.entityMetadata, "other:internalname");
      }
      this.dqh.HZ("TableName", this.tableName);
      this.dqh.Bq();
    }
    public string GetDefaultText() {
      string text = "";
      return text;
    }
  }
}
