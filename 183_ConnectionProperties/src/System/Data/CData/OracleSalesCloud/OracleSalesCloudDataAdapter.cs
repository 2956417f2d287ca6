/*
 * Adapts the provider's command types to the ADO.NET DbDataAdapter model. The four command slots
 * are each exposed twice, as typed properties and as IDbDataAdapter members that cast on set, and
 * both views share the same backing fields. During Update the base class asks this class for row
 * event arguments and raises them through OnRowUpdating and OnRowUpdated. Those methods read the
 * handlers registered through the RowUpdating and RowUpdated events from the inherited Events
 * list. GetConnection picks a connection from the first command that has one.
 */
using System.Data;
using System.Drawing.Design;
using System.ComponentModel;
namespace System.Data.CData.OracleSalesCloud {
  [ToolboxItem("System.Data.CData.OracleSalesCloud.OracleSalesCloudDataAdapterToolboxItem, System.Data.CData.OracleSalesCloud.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
  [Designer("System.Data.CData.OracleSalesCloud.OracleSalesCloudDataAdapterDesigner, System.Data.CData.OracleSalesCloud.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
  public class OracleSalesCloudDataAdapter : ConnectionProperties.DataAdapterBase, IDbDataAdapter, IDataAdapter {
    /// <summary>
    /// Identity-only keys into the Events handler list; a separate object per event keeps the two
    /// handler chains apart.
    /// </summary>
    static readonly object EventRowUpdated = new Object();
    static readonly object EventRowUpdating = new Object();
    private OracleSalesCloudCommand selectCommand;
    private OracleSalesCloudCommand insertCommand;
    private OracleSalesCloudCommand updateCommand;
    private OracleSalesCloudCommand deleteCommand;
    /// <summary>
    /// The setter discards its value, so the property always reads the fixed descriptive text.
    /// </summary>
    [Editor(typeof(AboutOracleSalesCloudConnectionTypeEditor), typeof(UITypeEditor))]
      [DefaultValue("CData ODBC Driver for Oracle Sales 2024 - www.cdata.com")]
      [ParenthesizePropertyName(true)]
      [Description("Information about the component. Click to visit the product web page.")]
      public string About { get { return "CData ADO.NET Provider for Oracle Sales 2024 [Build 9175]"; } set { } }
    public OracleSalesCloudDataAdapter() {}
    
    public OracleSalesCloudDataAdapter(OracleSalesCloudCommand command)	{
      selectCommand = command;
    }
    public OracleSalesCloudDataAdapter(string commandText, OracleSalesCloudConnection connection)	{
      selectCommand = new OracleSalesCloudCommand(commandText, connection);
    }
    /// <summary>
    /// Builds a new connection from the string, so each adapter created this way gets its own
    /// connection object.
    /// </summary>
    public OracleSalesCloudDataAdapter(string commandText, string connectionString)	{
      selectCommand = new OracleSalesCloudCommand(commandText, new OracleSalesCloudConnection(connectionString));
    }
    public override int UpdateBatchSize {
      get {
        return r();
      }
      set {
        j(value);
      }
    }
    public OracleSalesCloudCommand SelectCommand {
      get {
        return selectCommand;
      }
      set {
        selectCommand = value;
      }
    }
    IDbCommand IDbDataAdapter.SelectCommand {
      get {
        return selectCommand;
      }
      set {
        // The cast means assigning a command of another type through the interface throws
        // InvalidCastException; null passes through.
        selectCommand = (OracleSalesCloudCommand)value;
      }
    }
    public OracleSalesCloudCommand InsertCommand {
      get {
        return insertCommand;
      }
      set {
        insertCommand = value;
      }
    }
    IDbCommand IDbDataAdapter.InsertCommand {
      get {
        return insertCommand;
      }
      set {
        insertCommand = (OracleSalesCloudCommand)value;
      }
    }
    public OracleSalesCloudCommand UpdateCommand {
      get {
        return updateCommand;
      }
      set {
        updateCommand = value;
      }
    }
    IDbCommand IDbDataAdapter.UpdateCommand {
      get {
        return updateCommand;
      }
      set {
        updateCommand = (OracleSalesCloudCommand)value;
      }
    }
    public OracleSalesCloudCommand DeleteCommand {
      get {
        return deleteCommand;
      }
      set {
        deleteCommand = value;
      }
    }
    IDbCommand IDbDataAdapter.DeleteCommand {
      get {
        return deleteCommand;
      }
      set {
        deleteCommand = (OracleSalesCloudCommand)value;
      }
    }
    public int Update(DataTable dataTable) {
      return base.Update(dataTable);
    }
    
    /// <summary>
    /// Returns the provider's own argument types so handlers receive them; the base passes in the
    /// row, command and mapping.
    /// </summary>
    protected override System.Data.Common.RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, StatementType statementType, System.Data.Common.DataTableMapping tableMapping) {
      return new TemplateRowUpdatedEventArgs(dataRow, command, statementType, tableMapping);
    }
    
    protected override System.Data.Common.RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, IDbCommand command, StatementType statementType, System.Data.Common.DataTableMapping tableMapping) {
      return new TemplateRowUpdatingEventArgs(dataRow, command, statementType, tableMapping);
    }
    
    protected override void OnRowUpdating(System.Data.Common.RowUpdatingEventArgs value) {
      // Looks up the chain stored under this event's key; nothing is invoked when no handler is
      // registered or the args are null.
      RowUpdatingEventHandler handler = (RowUpdatingEventHandler)Events[EventRowUpdating];
      if ((null != handler) && (null != value)) {
        handler(this, value);
      }
    }
    
    protected override void OnRowUpdated(System.Data.Common.RowUpdatedEventArgs value) {
      RowUpdatedEventHandler handler = (RowUpdatedEventHandler)Events[EventRowUpdated];
      if ((null != handler) && (null != value)) {
        handler(this, value);
      }
    }
    
    protected override System.Data.Common.DbException CreateDbException(string message, Exception innerException) {
      // Every adapter error is built with code 500 and keeps the inner exception.
      return ConnectionProperties.ErrorMessages.BuildException(500, message, innerException);
    }
    
    protected override ConnectionProperties.ProviderConnection GetConnection() {
      // Checked in the order select, insert, update, delete, and the first non-null command with a
      // non-null connection wins. For example, a null select command and an insert command with a
      // connection yield the insert's connection. The result is null if no command has one.
      if (null != selectCommand && null != selectCommand.Connection) {
        return selectCommand.Connection;
      } else if (null != insertCommand && null != insertCommand.Connection) {
        return insertCommand.Connection;
      } else if (null != updateCommand && null != updateCommand.Connection) {
        return updateCommand.Connection;
      } else if (null != deleteCommand && null != deleteCommand.Connection) {
        return deleteCommand.Connection;
      } else {
        return null;
      }
    }
    /// <summary>
    /// Handlers are stored in the shared Events list under the static key rather than in a field,
    /// which is where OnRowUpdating reads them.
    /// </summary>
    public event RowUpdatingEventHandler RowUpdating {
      add {
        Events.AddHandler(EventRowUpdating, value);
      }
      remove {
        Events.RemoveHandler(EventRowUpdating, value);
      }
    }
    
    public event RowUpdatedEventHandler RowUpdated {
      add {
        Events.AddHandler(EventRowUpdated, value);
      }
      remove {
        Events.RemoveHandler(EventRowUpdated, value);
      }
    }
  }
}
