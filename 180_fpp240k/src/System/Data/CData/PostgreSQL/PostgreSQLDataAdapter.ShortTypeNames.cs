/*
 * Data adapter that holds four PostgreSQLCommand slots (select, insert, update and delete) and
 * exposes each one twice: as a typed property and as an explicit IDbDataAdapter member that casts
 * on assignment. Row-update notifications use the Events handler list under two static key
 * objects. The RowUpdating and RowUpdated accessors add and remove handlers there, and the
 * OnRowUpdating and OnRowUpdated overrides read the handlers back and invoke them. GetConnection
 * gives the base class a connection by checking the command slots in a fixed order.
 * CreateDbException sends error creation through ExceptionFactory.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;

using fpp240k;

namespace System.Data.CData.PostgreSQL {
  /// <summary>
  /// The toolbox item and designer are named by assembly-qualified strings, so those types are
  /// loaded only when a design surface asks for them.
  /// </summary>
  [ToolboxItem("System.Data.CData.PostgreSQL.PostgreSQLDataAdapterToolboxItem, System.Data.CData.PostgreSQL.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
  [Designer("System.Data.CData.PostgreSQL.PostgreSQLDataAdapterDesigner, System.Data.CData.PostgreSQL.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
  public class PostgreSQLDataAdapter : DataAdapterBase, IDbDataAdapter, IDataAdapter {
    /// <summary>
    /// Each new object() has its own identity, so it is a key that cannot collide with another in
    /// Events. The keys are static, but each adapter keeps its own handler list.
    /// </summary>
    private static readonly object EventRowUpdated = new object();
    private static readonly object EventRowUpdating = new object();

    /// <summary>
    /// All four slots start null, and the constructors fill only the select slot.
    /// </summary>
    private PostgreSQLCommand selectCommand;
    private PostgreSQLCommand insertCommand;
    private PostgreSQLCommand updateCommand;
    private PostgreSQLCommand deleteCommand;

    [ParenthesizePropertyName(true)]
    [Editor(typeof(AboutPostgreSQLConnectionTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [Description("Information about the component. Click to visit the product web page.")]
    [DefaultValue("CData ODBC Driver for PostgreSQL 2024 - www.driver-vendor.example")]
    public string About {
      get { return "CData ADO.NET Provider for PostgreSQL 2024 [Build 9175]"; }
      // Assignments are discarded, so reading About always returns the fixed text from the getter.
      set {}
    }

    public PostgreSQLDataAdapter() : base() {
    }

    public PostgreSQLDataAdapter(PostgreSQLCommand command) {
      this.selectCommand = command;
    }

    public PostgreSQLDataAdapter(string commandText, PostgreSQLConnection connection) {
      this.selectCommand = new PostgreSQLCommand(commandText, connection);
    }

    public PostgreSQLDataAdapter(string commandText, string connectionString) {
      // The connection is built from the string and handed to the new command. Nothing here opens
      // it.
      this.selectCommand = new PostgreSQLCommand(commandText, new PostgreSQLConnection(connectionString));
    }

    public override System.Int32 UpdateBatchSize {
      get { return this.GetUpdateBatchSize(); }
      set { this.SetUpdateBatchSize(value); }
    }

    public PostgreSQLCommand SelectCommand {
      get { return this.selectCommand; }
      set { this.selectCommand = value; }
    }

    IDbCommand IDbDataAdapter.SelectCommand {
      get { return this.selectCommand; }
      // A value that is not a PostgreSQLCommand throws InvalidCastException here. Null passes the
      // cast and empties the slot.
      set { this.selectCommand = (PostgreSQLCommand)value; }
    }

    public PostgreSQLCommand InsertCommand {
      get { return this.insertCommand; }
      set { this.insertCommand = value; }
    }

    IDbCommand IDbDataAdapter.InsertCommand {
      get { return this.insertCommand; }
      set { this.insertCommand = (PostgreSQLCommand)value; }
    }

    public PostgreSQLCommand UpdateCommand {
      get { return this.updateCommand; }
      set { this.updateCommand = value; }
    }

    IDbCommand IDbDataAdapter.UpdateCommand {
      get { return this.updateCommand; }
      set { this.updateCommand = (PostgreSQLCommand)value; }
    }

    public PostgreSQLCommand DeleteCommand {
      get { return this.deleteCommand; }
      set { this.deleteCommand = value; }
    }

    IDbCommand IDbDataAdapter.DeleteCommand {
      get { return this.deleteCommand; }
      set { this.deleteCommand = (PostgreSQLCommand)value; }
    }

    public new int Update(DataTable dataTable) {
      return base.Update(dataTable);
    }

    protected override RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping) {
      return new TemplateRowUpdatedEventArgs(dataRow, command, statementType, tableMapping);
    }

    protected override RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping) {
      return new TemplateRowUpdatingEventArgs(dataRow, command, statementType, tableMapping);
    }

    protected override void OnRowUpdating(RowUpdatingEventArgs value) {
      // The stored delegate combines every subscriber, so one call runs them all in the order they
      // subscribed. With no subscribers the lookup yields null and nothing is raised.
      RowUpdatingEventHandler handler = (RowUpdatingEventHandler)Events[EventRowUpdating];
      if ((null != handler) && (null != value)) {
        handler(this, value);
      }
    }

    protected override void OnRowUpdated(RowUpdatedEventArgs value) {
      RowUpdatedEventHandler handler = (RowUpdatedEventHandler)Events[EventRowUpdated];
      if ((null != handler) && (null != value)) {
        handler(this, value);
      }
    }

    protected override DbException CreateDbException(string message, Exception innerException) {
      return ExceptionFactory.CreateException(500, message, innerException);
    }

    /// <summary>
    /// Returns the connection of the first command that has one, checking select, insert, update
    /// and then delete. For example, with no select command and both the update and delete commands
    /// connected, the update command's connection wins. Returns null when no slot has a connection.
    /// </summary>
    protected override ConnectionBase GetConnection() {
      if ((null != this.selectCommand) && (null != this.selectCommand.Connection))
        return this.selectCommand.Connection;
      else if ((null != this.insertCommand) && (null != this.insertCommand.Connection))
        return this.insertCommand.Connection;
      else if ((null != this.updateCommand) && (null != this.updateCommand.Connection))
        return this.updateCommand.Connection;
      else if ((null != this.deleteCommand) && (null != this.deleteCommand.Connection))
        return this.deleteCommand.Connection;
      return null;
    }

    public event RowUpdatingEventHandler RowUpdating {
      // Handlers are combined into the delegate stored under the key, so adding the same handler
      // twice makes it run twice per event.
      add { Events.AddHandler(EventRowUpdating, value); }
      remove { Events.RemoveHandler(EventRowUpdating, value); }
    }

    public event RowUpdatedEventHandler RowUpdated {
      add { Events.AddHandler(EventRowUpdated, value); }
      remove { Events.RemoveHandler(EventRowUpdated, value); }
    }
  }
}
