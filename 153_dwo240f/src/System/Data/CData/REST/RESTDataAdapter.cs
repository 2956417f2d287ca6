/*
 * Connects the four REST commands to the ADO.NET data adapter pattern. Each command lives in one
 * field that both the typed property and the explicit IDbDataAdapter property read and write.
 * During an update, the adapter builds per-row event arguments with the two Create*Event factories
 * and raises them through OnRowUpdating and OnRowUpdated. Handlers for these are kept in Events
 * under static keys. When a connection is needed, GetConnection takes it from the commands,
 * checking them in a fixed order.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.CData.REST;
using dwo240f;
using System.Drawing.Design;

namespace System.Data.CData.REST {
  [DesignerAttribute("System.Data.CData.REST.RESTDataAdapterDesigner, System.Data.CData.REST.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076", "System.ComponentModel.Design.IDesigner"),
  ToolboxItemAttribute("System.Data.CData.REST.RESTDataAdapterToolboxItem, System.Data.CData.REST.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")
  ]
  public class RESTDataAdapter : dwo240f.gI, IDbDataAdapter, IDataAdapter
  {
    /// <summary>
    /// The two static objects act as distinct lookup keys in Events, so RowUpdating and RowUpdated
    /// handlers are stored and fetched separately and never mix.
    /// </summary>
    private static readonly object EventRowUpdated = new object();
    private static readonly object EventRowUpdating = new object();
    /// <summary>
    /// Each command field backs both its typed property and its IDbDataAdapter property, so
    /// assigning through either view replaces the same command.
    /// </summary>
    private System.Data.CData.REST.RESTCommand selectCommand;
    private System.Data.CData.REST.RESTCommand insertCommand;
    private System.Data.CData.REST.RESTCommand updateCommand;
    private System.Data.CData.REST.RESTCommand deleteCommand;

    [Description("Information about the component. Click to visit the product web page."), EditorAttribute(typeof(AboutRESTConnectionTypeEditor), typeof(UITypeEditor)), DefaultValueAttribute("CData ODBC Driver for REST 2024 - www.vendor.example"), ParenthesizePropertyNameAttribute(true)]
    public string About {
      get {
        return "CData ADO.NET Provider for REST 2024 [Build 9175]";
      }
      set {
      }
    }

    public RESTDataAdapter() : base() {
    }

    /// <summary>
    /// Only the select command is set here; insert, update and delete stay null until assigned.
    /// </summary>
    public RESTDataAdapter(System.Data.CData.REST.RESTCommand command) : base() {
      this.SelectCommand = command;
    }

    public RESTDataAdapter(string commandText, System.Data.CData.REST.RESTConnection connection) : base() {
      this.SelectCommand = new System.Data.CData.REST.RESTCommand(commandText, connection);
    }

    /// <summary>
    /// The new connection is built from the string and is reachable afterwards only as
    /// SelectCommand.Connection.
    /// </summary>
    public RESTDataAdapter(string commandText, string connectionString) : base() {
      System.Data.CData.REST.RESTConnection connection = new System.Data.CData.REST.RESTConnection(connectionString);
      this.SelectCommand = new System.Data.CData.REST.RESTCommand(commandText, connection);
    }

    public override int UpdateBatchSize {
      get { return v(); }
      set { T(value); }
    }

    /// <summary>
    /// The new modifier hides the inherited property, so code holding a RESTDataAdapter reference
    /// gets a RESTCommand without casting.
    /// </summary>
    public new RESTCommand SelectCommand {
      get { return this.selectCommand; }
      set { this.selectCommand = value; }
    }
    IDbCommand IDbDataAdapter.SelectCommand {
      get { return this.selectCommand; }
      set {
        // A non-null IDbCommand that is not a RESTCommand makes this cast throw
        // InvalidCastException; null is stored as is.
        this.selectCommand = (RESTCommand)value;
      }
    }

    public new RESTCommand InsertCommand {
      get { return this.insertCommand; }
      set { this.insertCommand = value; }
    }
    IDbCommand IDbDataAdapter.InsertCommand {
      get { return this.insertCommand; }
      set {
        this.insertCommand = (RESTCommand)value;
      }
    }

    public new RESTCommand UpdateCommand {
      get { return this.updateCommand; }
      set { this.updateCommand = value; }
    }
    IDbCommand IDbDataAdapter.UpdateCommand {
      get { return this.updateCommand; }
      set {
        this.updateCommand = (RESTCommand)value;
      }
    }

    public new RESTCommand DeleteCommand {
      get { return this.deleteCommand; }
      set { this.deleteCommand = value; }
    }
    IDbCommand IDbDataAdapter.DeleteCommand {
      get { return this.deleteCommand; }
      set {
        this.deleteCommand = (RESTCommand)value;
      }
    }

    /// <summary>
    /// Handlers are added to Events under EventRowUpdating, which is the key OnRowUpdating reads
    /// back.
    /// </summary>
    public event RowUpdatingEventHandler RowUpdating {
      add { this.Events.AddHandler(EventRowUpdating, value); }
      remove { this.Events.RemoveHandler(EventRowUpdating, value); }
    }

    public event RowUpdatedEventHandler RowUpdated {
      add { this.Events.AddHandler(EventRowUpdated, value); }
      remove { this.Events.RemoveHandler(EventRowUpdated, value); }
    }

    /// <summary>
    /// Hides the inherited Update and passes the table straight to base.Update.
    /// </summary>
    public new int Update(DataTable dataTable) {
      return base.Update(dataTable);
    }

    /// <summary>
    /// Each row processed by an update gets its arguments from this factory, so handlers receive
    /// the TemplateRowUpdatedEventArgs type.
    /// </summary>
    protected override RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping) {
      return new TemplateRowUpdatedEventArgs(dataRow, command, statementType, tableMapping);
    }

    protected override RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping) {
      return new TemplateRowUpdatingEventArgs(dataRow, command, statementType, tableMapping);
    }

    /// <summary>
    /// The event is raised only when a handler is registered and the arguments are non-null;
    /// otherwise the call does nothing.
    /// </summary>
    protected override void OnRowUpdating(RowUpdatingEventArgs value) {
      RowUpdatingEventHandler handler = (RowUpdatingEventHandler)this.Events[EventRowUpdating];
      if ((null != handler) && (null != value)) {
        handler(this, value);
      }
    }

    protected override void OnRowUpdated(RowUpdatedEventArgs value) {
      RowUpdatedEventHandler handler = (RowUpdatedEventHandler)this.Events[EventRowUpdated];
      if ((null != handler) && (null != value)) {
        handler(this, value);
      }
    }

    protected override DbException CreateDbException(string message, Exception innerException) {
			DbException dbException = dwo240f.O.m(500, message, innerException);
    	
	    return dbException;
    }

    /// <summary>
    /// Checks select, insert, update and delete in that order and returns the first non-null
    /// connection. For example, with no select command and an update command that has a connection,
    /// the update command's connection is returned; if no command has one, the result is null.
    /// </summary>
    protected override gk GetConnection() {
      if(selectCommand != null && selectCommand.Connection != null){
      	return selectCommand.Connection;
      }
      if(insertCommand != null && insertCommand.Connection != null){
      	return insertCommand.Connection;
      }
      if(updateCommand != null && updateCommand.Connection != null){
      	return updateCommand.Connection;
      }
      if(deleteCommand != null && deleteCommand.Connection != null){
      	return deleteCommand.Connection;
      }
      return null;
    }
  }
}
