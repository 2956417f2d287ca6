using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.CData.ExcelServices;
using DataProviderCore;
namespace System.Data.CData.ExcelServices {
/// <summary>
/// Represents a SQL statement or stored procedure and connection that are used to fill the <see cref="DataSet" /> and update a SharePoint Excel 2024 data source.
/// </summary>
[System.ComponentModel.ToolboxItem("System.Data.CData.ExcelServices.ExcelServicesDataAdapterToolboxItem, System.Data.CData.ExcelServices.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
[System.ComponentModel.Designer("System.Data.CData.ExcelServices.ExcelServicesDataAdapterDesigner, System.Data.CData.ExcelServices.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
public class ExcelServicesDataAdapter : DataAdapterBase, IDbDataAdapter, IDataAdapter {
  /// <summary>
  /// Each event has its own key object, so RowUpdating and RowUpdated handlers are kept apart in
  /// the shared Events list and never called for the wrong event.
  /// </summary>
  private static readonly object EventRowUpdated = new object();
  private static readonly object EventRowUpdating = new object();

  /// <summary>
  /// The four commands are held as the provider's own command type, and the IDbDataAdapter setters
  /// cast to it, so assigning any other IDbCommand there throws InvalidCastException.
  /// </summary>
  private ExcelServicesCommand selectCommand;
  private ExcelServicesCommand insertCommand;
  private ExcelServicesCommand updateCommand;
  private ExcelServicesCommand deleteCommand;

	#region Constructors

  /// <summary>
  /// Initializes a new instance of ExcelServicesDataAdapter.
  /// </summary>
  public ExcelServicesDataAdapter() : base() { }
  /// <summary>
  /// Initializes a new instance of ExcelServicesDataAdapter with the specified ExcelServicesCommand as the SelectCommand property.
  /// </summary>
  /// <param name="command">A ExcelServicesCommand that is a SELECT statement or stored procedure and is set as the SelectCommand property of the ExcelServicesDataAdapter.</param>
  public ExcelServicesDataAdapter(ExcelServicesCommand command) : base() {
    // The SelectCommand setter stores the reference as given; a null command is accepted and
    // leaves the adapter with no select command.
    this.SelectCommand = command;
  }
  /// <summary>
  /// Initializes a new instance of ExcelServicesDataAdapter with a SelectCommand and a ExcelServicesConnection object.
  /// </summary>
  /// <param name="commandText">A String that is an SQL SELECT statement or stored procedure to be used by the SelectCommand property of The ExcelServicesDataAdapter.</param>
  /// <param name="connection">A ExcelServicesConnection that represents the connection.</param>
  public ExcelServicesDataAdapter(string commandText, ExcelServicesConnection connection) : base() {
    // The adapter builds a new command on the given connection and does not open that connection
    // itself.
    this.SelectCommand = new ExcelServicesCommand(commandText, connection);
  }
  /// <summary>
  /// Initializes a new instance of ExcelServicesDataAdapter with a SelectCommand and a connection string.
  /// </summary>
  /// <param name="commandText">A String that is an SQL SELECT statement or stored procedure to be used by the SelectCommand property of The ExcelServicesDataAdapter.</param>
  /// <param name="connectionString">The connection string.</param>
  public ExcelServicesDataAdapter(string commandText, string connectionString) : base() {
    // A new connection is made from the string each time this constructor runs, so two adapters
    // built this way never share a connection.
    this.SelectCommand = new ExcelServicesCommand(commandText, new ExcelServicesConnection(connectionString));
  }

	#endregion
 
  /// <summary>
  /// Information about the component. Click to visit the product web page.
  /// </summary>
  [
  System.ComponentModel.Description("Information about the component. Click to visit the product web page."),
  System.ComponentModel.ParenthesizePropertyName(true),
  System.ComponentModel.Editor(typeof(AboutExcelServicesConnectionTypeEditor), typeof(System.Drawing.Design.UITypeEditor)),
  System.ComponentModel.DefaultValue("CData ODBC Driver for Microsoft SharePoint Excel 2024 - www.provider.example")]
  public string About {
    get {
      return "CData ADO.NET Provider for Microsoft SharePoint Excel 2024 [Build 9175]";
    }
    // The setter ignores any value, so that designers which write this property back see no error
    // while the text stays fixed.
    set { }
  }

  /// <summary>
  /// Gets or sets the maximum query batch size.
  /// </summary>
  public override int UpdateBatchSize {
    get {
      // The batch size is read from and written to the base class through c and k, so no copy is
      // held on this adapter.
      return c();
    }
    set {
      k(value);
    }
  }

	#region Properties

  public ExcelServicesCommand SelectCommand {
    get {
      return this.selectCommand;
    }
    set {
      this.selectCommand = value;
    }
  }

  IDbCommand IDbDataAdapter.SelectCommand {
    get { return this.selectCommand; }
    // The cast fails for a command from another provider; a null value passes the cast and clears
    // the select command.
    set { this.selectCommand = (ExcelServicesCommand)value; }
  }

  public ExcelServicesCommand InsertCommand {
    get {
      return this.insertCommand;
    }
    set {
      this.insertCommand = value;
    }
  }

  IDbCommand IDbDataAdapter.InsertCommand {
    get { return this.insertCommand; }
    // The same cast rule applies as for SelectCommand: only null or the provider's own command
    // type is accepted.
    set { this.insertCommand = (ExcelServicesCommand)value; }
  }

  public ExcelServicesCommand UpdateCommand {
    get {
      return this.updateCommand;
    }
    set {
      this.updateCommand = value;
    }
  }

  IDbCommand IDbDataAdapter.UpdateCommand {
    get { return this.updateCommand; }
    set { this.updateCommand = (ExcelServicesCommand)value; }
  }

  public ExcelServicesCommand DeleteCommand {
    get {
      return this.deleteCommand;
    }
    set {
      this.deleteCommand = value;
    }
  }

  IDbCommand IDbDataAdapter.DeleteCommand {
    get { return this.deleteCommand; }
    set { this.deleteCommand = (ExcelServicesCommand)value; }
  }

	#endregion
        
	#region Methods 

  /// <summary>
  /// Updates the data source with the changes in the specified <see cref="System.Data.DataTable" />.
  /// </summary>
  /// <param name="dataTable">The <see cref="System.Data.DataTable" /> to update.</param>
  /// <returns>Returns the number of rows of updated.</returns>
  public new int Update(DataTable dataTable) {
    // This hides the base overload under the same name so callers holding this type get a
    // DataTable overload, while the work is done by the base class.
    return base.Update(dataTable);
  }

  protected override System.Data.Common.RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, StatementType statementType, System.Data.Common.DataTableMapping tableMapping)
  {
    // Row events use the provider's own argument types, so handlers that cast the arguments to
    // them keep working.
    return new TemplateRowUpdatedEventArgs(dataRow, command, statementType, tableMapping);
  }

  protected override System.Data.Common.RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, IDbCommand command, StatementType statementType, System.Data.Common.DataTableMapping tableMapping)
  {
    return new TemplateRowUpdatingEventArgs(dataRow, command, statementType, tableMapping);
  }

  protected override void OnRowUpdating(System.Data.Common.RowUpdatingEventArgs value)
  {
    // The handler is read once into a local before the test, so a handler removed on another
    // thread between test and call cannot cause a null call.
    RowUpdatingEventHandler handler = (RowUpdatingEventHandler) this.Events[EventRowUpdating];
    // A null argument object is dropped without raising the event instead of handing null to
    // subscribers.
    if ((null != handler) && (null != value))
    {
        handler(this, value);
    }
  }

  protected override void OnRowUpdated(System.Data.Common.RowUpdatedEventArgs value)
  {
    RowUpdatedEventHandler handler = (RowUpdatedEventHandler) this.Events[EventRowUpdated];
    if ((null != handler) && (null != value))
    {
        handler(this, value);
    }
  }

  protected override System.Data.Common.DbException CreateDbException(string message, Exception innerException)
  {
    // Every adapter error is built with code 500 from the catalog, so callers see the same error
    // type whatever the cause.
    return ErrorMessageCatalog.BuildException(500, message, innerException);
  }

  /// <summary>
  /// The connection is taken from the first command that has one, in the order select, insert,
  /// update, delete; null is returned when none has a connection.
  /// </summary>
  protected override ConnectionBase GetConnection() {
    if (this.selectCommand != null && this.selectCommand.Connection != null) {
      return this.selectCommand.Connection;
    } else if (this.insertCommand != null && this.insertCommand.Connection != null) {
      return this.insertCommand.Connection;
    } else if (this.updateCommand != null && this.updateCommand.Connection != null) {
      return this.updateCommand.Connection;
    } else if (this.deleteCommand != null && this.deleteCommand.Connection != null) {
      return this.deleteCommand.Connection;
    } else {
      return null;
    }
  }

  public event RowUpdatingEventHandler RowUpdating
  {
    add { this.Events.AddHandler(EventRowUpdating, value); }
    remove { this.Events.RemoveHandler(EventRowUpdating, value); }
  }

  public event RowUpdatedEventHandler RowUpdated
  {
    add { this.Events.AddHandler(EventRowUpdated, value); }
    remove { this.Events.RemoveHandler(EventRowUpdated, value); }
  }

	#endregion

}
}
