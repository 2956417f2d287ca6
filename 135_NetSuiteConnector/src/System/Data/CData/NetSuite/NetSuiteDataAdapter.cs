/*
 * Adapts DataAdapterBase to NetSuite by holding four NetSuiteCommand objects for select, insert,
 * update and delete. It exposes them both as typed properties and through IDbDataAdapter. Row
 * events are stored in the component's Events list under two static key objects. The On methods
 * call a handler only when one is registered. GetConnection gives the base class a connection
 * taken from the first command that has one. Database errors are turned into NetSuite exceptions
 * with code 500.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using NetSuiteConnector;

namespace System.Data.CData.NetSuite {
  [ToolboxItem("System.Data.CData.NetSuite.NetSuiteDataAdapterToolboxItem, System.Data.CData.NetSuite.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
  [Designer("System.Data.CData.NetSuite.NetSuiteDataAdapterDesigner, System.Data.CData.NetSuite.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
  public class NetSuiteDataAdapter : DataAdapterBase, IDbDataAdapter {
    /// <summary>
    /// The four command fields back both the typed properties and the explicit IDbDataAdapter
    /// properties, so both ways of access always see the same command.
    /// </summary>
    private NetSuiteCommand selectCommand;
    private NetSuiteCommand insertCommand;
    private NetSuiteCommand updateCommand;
    private NetSuiteCommand deleteCommand;

    /// <summary>
    /// Private key objects used to store and look up each event's handlers in the Events list; only
    /// their identity matters.
    /// </summary>
    private static readonly object EventRowUpdated = new object();
    private static readonly object EventRowUpdating = new object();

    [Description("Information about the component. Click to visit the product web page.")]
    [DefaultValue("CData ODBC Driver for NetSuite 2024 - www.cdata.com")]
    [Editor(typeof(AboutNetSuiteConnectionTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [ParenthesizePropertyName(true)]
    public string About {
      // The getter always returns a fixed text, and the setter discards any value assigned to it.
      get { return "CData ADO.NET Provider for NetSuite 2024 [Build 9175]"; }
      set { }
    }

    /// <summary>
    /// Both accessors hand the work to helpers in the base class, which hold the batch size.
    /// </summary>
    public override int UpdateBatchSize{
      get{
        return GetUpdateBatchSize();
      }

      set{
        SetUpdateBatchSize(value);
      }
    }

    public NetSuiteDataAdapter() {

    }

    public NetSuiteDataAdapter(NetSuiteCommand command) {
      selectCommand = command;
    }

    public NetSuiteDataAdapter(string commandText, NetSuiteConnection connection) {
      selectCommand = new NetSuiteCommand(commandText, connection);
    }

    public NetSuiteDataAdapter(string commandText, string connectionString) {
      // Builds a new connection from the connection string, and the adapter's select command holds
      // it.
      selectCommand = new NetSuiteCommand(commandText, new NetSuiteConnection(connectionString));
    }

    public NetSuiteCommand SelectCommand {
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
        // Assigning any IDbCommand that is not a NetSuiteCommand throws InvalidCastException; the
        // same holds for the other three interface setters.
        selectCommand = (NetSuiteCommand)value;
      }
    }

    public NetSuiteCommand InsertCommand {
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
        insertCommand = (NetSuiteCommand)value;
      }
    }

    public NetSuiteCommand UpdateCommand {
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
        updateCommand = (NetSuiteCommand)value;
      }
    }

    public NetSuiteCommand DeleteCommand {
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
        deleteCommand = (NetSuiteCommand)value;
      }
    }

    /// <summary>
    /// Hands the work to the base Update, which runs the insert, update and delete commands for the
    /// changed rows in the table.
    /// </summary>
    public int Update(DataTable dataTable) {
      return base.Update(dataTable);
    }

    override protected RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping) {
      // Gives the base class NetSuite-specific event argument objects for each row it processes.
      return new TemplateRowUpdatedEventArgs(dataRow, command, statementType, tableMapping);
    }

    override protected RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping) {
      return new TemplateRowUpdatingEventArgs(dataRow, command, statementType, tableMapping);
    }

    override protected void OnRowUpdating(RowUpdatingEventArgs value) {
      // Looks up the combined handler stored under the key; it is null when no subscriber is
      // attached, and in that case nothing is called.
      RowUpdatingEventHandler handler = (RowUpdatingEventHandler)Events[EventRowUpdating];
      if ((null != handler) && (null != value)) {
        handler(this, value);
      }
    }

    override protected void OnRowUpdated(RowUpdatedEventArgs value) {
      RowUpdatedEventHandler handler = (RowUpdatedEventHandler)Events[EventRowUpdated];
      if ((null != handler) && (null != value)) {
        handler(this, value);
      }
    }

    override protected System.Data.Common.DbException CreateDbException(string message, Exception innerException){
      // Every database error raised through the adapter is wrapped with error code 500 and keeps
      // the inner exception.
      return NetSuiteErrors.CreateNetSuiteException(500, message, innerException);
    }

    /// <summary>
    /// Checks the commands in the order select, insert, update, delete and returns the first
    /// connection it finds; it returns null when no command has a connection.
    /// </summary>
    override protected ConnectionBase GetConnection() {
      ConnectionBase conn;

      if (selectCommand != null && selectCommand.Connection != null)
        conn = selectCommand.Connection;
      else if (insertCommand != null && insertCommand.Connection != null)
        conn = insertCommand.Connection;
      else if (updateCommand != null && updateCommand.Connection != null)
        conn = updateCommand.Connection;
      else if (deleteCommand != null && deleteCommand.Connection != null)
        conn = deleteCommand.Connection;
      else {
        conn = null;
      }
      return conn;
    }
    
    /// <summary>
    /// Custom accessors keep handlers in the Events list instead of a delegate field, under the
    /// same key that OnRowUpdating reads.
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
