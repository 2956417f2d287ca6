using System;
using System.Data.Common;
using System.ComponentModel;
using QueryRewriting;

namespace System.Data.CData.ServiceNow {
  /// <summary>
  /// Represents a data adapter for a ServiceNow connection.
  /// </summary>
  [System.ComponentModel.Designer("System.Data.CData.ServiceNow.ServiceNowDataAdapterDesigner, System.Data.CData.ServiceNow.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
  [System.ComponentModel.ToolboxItem("System.Data.CData.ServiceNow.ServiceNowDataAdapterToolboxItem, System.Data.CData.ServiceNow.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
  public class ServiceNowDataAdapter : QueryRewriting.DataAdapterBase, System.Data.IDbDataAdapter, System.Data.IDataAdapter {

    /// <summary>
    /// Keys for the component's Events list; each event's handlers are stored and looked up by the
    /// identity of these objects, so they must stay distinct.
    /// </summary>
    static readonly object EventRowUpdated = new object();
    static readonly object EventRowUpdating = new object();

    /// <summary>
    /// Any of the four commands may be null; GetConnection takes the connection from the first one
    /// that has a connection set.
    /// </summary>
    private ServiceNowCommand selectCommand, insertCommand, updateCommand, deleteCommand;

    /// <summary>
    /// Gets information about the component.
    /// </summary>
    [System.ComponentModel.DefaultValue("CData ODBC Driver for ServiceNow 2024 - www.provider.example")]
    [System.ComponentModel.Editor(typeof(AboutServiceNowConnectionTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [System.ComponentModel.ParenthesizePropertyName(true)]
    [System.ComponentModel.Description("Information about the component. Click to visit the product web page.")]
    public string About { get {
       // The getter always returns this fixed text and the setter ignores its value.
       return "CData ADO.NET Provider for ServiceNow 2024 [Build 9175]";
    } set {
      //no-op
   } }

    /// <summary>
    /// Creates a new ServiceNowDataAdapter.
    /// </summary>
    public ServiceNowDataAdapter() {}
    /// <summary>
    /// Creates a new ServiceNowDataAdapter using the given command.
    /// </summary>
    public ServiceNowDataAdapter(ServiceNowCommand command) {
      this.selectCommand = command;
    }
    /// <summary>
    /// Creates a new ServiceNowDataAdapter using the given SQL statement and connection.
    /// </summary>
    public ServiceNowDataAdapter(string commandText, ServiceNowConnection connection) {
      this.selectCommand = new ServiceNowCommand(commandText, connection);
    }
    /// <summary>
    /// Creates a new ServiceNowDataAdapter using the given SQL statement and connection string.
    /// </summary>
    public ServiceNowDataAdapter(string commandText, string connectionString) {
      this.selectCommand = new ServiceNowCommand(commandText, new ServiceNowConnection(connectionString));
    }

    /// <summary>
    /// Gets or sets the maximum number of rows that are updated per batch. 
    /// </summary>    
    public override int UpdateBatchSize {
      // Batch size is stored and read through members of the base adapter, not through a field of
      // this class.
      get { return h(); }
      set { L(value); }
    }

    /// <summary>
    /// Gets or sets the command used for selecting query results in a ServiceNow database.
    /// </summary>
    public ServiceNowCommand SelectCommand {
      get { return selectCommand; }
      set { selectCommand = value; }
    }
    /// <summary>
    /// Gets or sets the command used for selecting query results in a ServiceNow database.
    /// </summary>
    System.Data.IDbCommand System.Data.IDbDataAdapter.SelectCommand {
      get { return selectCommand; }
      // The cast throws InvalidCastException if a command of another provider's type is assigned
      // through the interface.
      set { selectCommand = (ServiceNowCommand)value; }
    }

    /// <summary>
    /// Gets or sets the command used for inserting new rows in a ServiceNow database.
    /// </summary>
    public ServiceNowCommand InsertCommand {
      get { return insertCommand; }
      set { insertCommand = value; }
    }
    /// <summary>
    /// Gets or sets the command used for inserting new rows in a ServiceNow database.
    /// </summary>
    System.Data.IDbCommand System.Data.IDbDataAdapter.InsertCommand {
      get { return insertCommand; }
      // The cast throws InvalidCastException if a command of another provider's type is assigned
      // through the interface.
      set { insertCommand = (ServiceNowCommand)value; }
    }

    /// <summary>
    /// Gets or sets the command used for updating rows in a ServiceNow database.
    /// </summary>
    public ServiceNowCommand UpdateCommand {
      get { return updateCommand; }
      set { updateCommand = value; }
    }
    /// <summary>
    /// Gets or sets the command used for updating rows in a ServiceNow database.
    /// </summary>
    System.Data.IDbCommand System.Data.IDbDataAdapter.UpdateCommand {
      get { return updateCommand; }
      // The cast throws InvalidCastException if a command of another provider's type is assigned
      // through the interface.
      set { updateCommand = (ServiceNowCommand)value; }
    }
    
    /// <summary>
    /// Gets or sets the command used for deleting rows from the ServiceNow database.
    /// </summary>
    public ServiceNowCommand DeleteCommand {
      get { return deleteCommand; }
      set { deleteCommand = value; }
    }
    /// <summary>
    /// Gets or sets the command used for deleting rows from the ServiceNow database.
    /// </summary>
    System.Data.IDbCommand System.Data.IDbDataAdapter.DeleteCommand {
      get { return deleteCommand; }
      // The cast throws InvalidCastException if a command of another provider's type is assigned
      // through the interface.
      set { deleteCommand = (ServiceNowCommand)value; }
    }

    /// <summary>
    /// Event raised before a row is updated using the command associated with the ServiceNowDataAdapter.
    /// </summary>
    public event RowUpdatingEventHandler RowUpdating {
      add { Events.AddHandler(EventRowUpdating, value); }
      remove { Events.RemoveHandler(EventRowUpdating, value); }
    }

    /// <summary>
    /// Event raised after a row is updated using the command associated with the ServiceNowDataAdapter.
    /// </summary>
    public event RowUpdatedEventHandler RowUpdated {
      add { Events.AddHandler(EventRowUpdated, value); }
      remove { Events.RemoveHandler(EventRowUpdated, value); }
    }

    /// <summary>
    /// Updates the rows in the supplied DataTable. 
    /// </summary>
    public new int Update(DataTable dataTable) {
      // Hides the base overload so it can be called with a DataTable directly; the work is still
      // done by the base Update.
      return base.Update(dataTable);
    }

    /// <summary>
    /// Fires after a row is updated in the database.
    /// </summary>
    protected override RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, System.Data.IDbCommand command, StatementType statementType, DataTableMapping tableMapping) {
      return new TemplateRowUpdatedEventArgs(dataRow, command, statementType, tableMapping);
    }

    /// <summary>
    /// Fires before a row is updated in the database. 
    /// </summary>
    protected override RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, System.Data.IDbCommand command, StatementType statementType, DataTableMapping tableMapping) {
      return new TemplateRowUpdatingEventArgs(dataRow, command, statementType, tableMapping);
    }

    /// <summary>
    /// Called before a row is updated in the database. 
    /// </summary>
    protected override void OnRowUpdating(RowUpdatingEventArgs value) {
      RowUpdatingEventHandler handler = (RowUpdatingEventHandler)Events[EventRowUpdating];
      // With no subscribers, or with null event args, nothing is raised and the update goes ahead
      // unchanged.
      if (null != handler && null != value) {
        handler(this, value);
      }
    }

    /// <summary>
    /// Called after a row is updated in the database.
    /// </summary>
    protected override void OnRowUpdated(RowUpdatedEventArgs value) {
      RowUpdatedEventHandler handler = (RowUpdatedEventHandler)Events[EventRowUpdated];
      // With no subscribers, or with null event args, nothing is raised.
      if (null != handler && null != value) {
        handler(this, value);
      }
    }

    /// <summary>
    /// Creates a DbException.
    /// </summary>
    protected override DbException CreateDbException(string message, Exception innerException) {
      // Every adapter-level failure is reported with error code 500, whatever its cause.
      return ServiceNowMessages.CreateError(500, message, innerException);
    }

    /// <summary>
    /// Gets the ServiceNowConnection in use by the ServiceNowDataAdapter.
    /// </summary>
    protected override QueryRewriting.ConnectionBase GetConnection() {
      // Checks in a fixed order: select, insert, update, delete. A connection on the select
      // command wins even if the other commands use different connections.
      if (selectCommand != null && selectCommand.Connection != null) {
        return selectCommand.Connection;
      } else if (insertCommand != null && insertCommand.Connection != null) {
        return insertCommand.Connection;
      } else if (updateCommand != null && updateCommand.Connection != null) {
        return updateCommand.Connection;
      } else if (deleteCommand != null && deleteCommand.Connection != null) {
        return deleteCommand.Connection;
      } else {
        // Returns null when no command has a connection; callers must handle this.
        return null;
      }
    }
  }
}
