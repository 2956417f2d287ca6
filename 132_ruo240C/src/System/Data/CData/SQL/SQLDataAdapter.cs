using System;
using System.Data;
using System.Data.Common;
using System.ComponentModel;
using System.Transactions;

using App.Connection;

namespace System.Data.CData.SQL
{
  /// <summary>
  ///Represents a DataAdapter for the SQL ADO.NET Provider.
  /// </summary>
  [DesignerAttribute("System.Data.CData.SQL.SQLDataAdapterDesigner, System.Data.CData.SQL.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
  [ToolboxItem("System.Data.CData.SQL.SQLDataAdapterToolboxItem, System.Data.CData.SQL.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
  public class SQLDataAdapter : DbDataAdapterEx, IDbDataAdapter, IDataAdapter
  {
    /// <summary>
    /// The public command properties and the IDbDataAdapter properties below read and write these
    /// same four fields, so a command set through either one is seen through the other.
    /// </summary>
    private SQLCommand selectCommand;
    private SQLCommand insertCommand;
    private SQLCommand updateCommand;
    private SQLCommand deleteCommand;

    /// <summary>
    /// Information about the component. Click to visit the product web page.
    /// </summary>
    [ParenthesizePropertyNameAttribute(true)]
    [DescriptionAttribute("Information about the component. Click to visit the product web page.")]
    [EditorAttribute(typeof(AboutSQLConnectionTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [DefaultValue("CData ODBC Driver for SQL Server 2024 - www.cdata.example")]
    public string About
    {
      // The getter always returns the same fixed text, whatever was assigned.
      get
      {
        string tA = "CData ADO.NET Provider for SQL Server 2024 [Build 9175]";
        return tA;
      }
      // Assigned values are discarded.
      set
      {}
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SQLDataAdapter"/> class.
    /// </summary>
    public SQLDataAdapter()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SQLDataAdapter"/> class with a SQLCommand object as the SelectCommand property value.
    /// </summary>
    /// <param name="command">A SQLCommand object to use as the SelectCommand property.</param>
    public SQLDataAdapter(SQLCommand command) : base()
    {
      // The command is stored as passed, including null. GetConnection then moves on to the
      // insert, update and delete commands.
      this.selectCommand = command;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SQLDataAdapter"/> class with a SQL select statement and a SQLConnection object.
    /// </summary>
    /// <param name="commandText">A SQL select statement to use as the SelectCommand property.</param>
    /// <param name="connection">An SQLConnection object.</param>
    public SQLDataAdapter(string commandText, SQLConnection connection) : base()
    {
      // The connection is only attached to the new select command here. Whether it is open is left
      // as the caller made it.
      this.selectCommand = new SQLCommand(commandText, connection);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SQLDataAdapter"/> class with a SQL select statement and a connection string.
    /// </summary>
    /// <param name="commandText">A SQL select statement to use as the SelectCommand property.</param>
    /// <param name="connectionString">The connection string used to open the connection.</param>
    public SQLDataAdapter(string commandText, string connectionString) : base()
    {
      // Each adapter built this way creates its own SQLConnection from the string, so two such
      // adapters never share a connection.
      this.selectCommand = new SQLCommand(commandText, new SQLConnection(connectionString));
    }

    /// <summary>
    /// Sets or gets the number of rows that are processed in each round-trip to the server.
    /// </summary>
    public override int UpdateBatchSize
    {
      get
      {
        // The batch size is kept by the base class. This property only forwards to it, and there
        // is no copy here to keep in step.
        int tI = GetBatchSize();
        return tI;
      }
      set
      {
        SetBatchSize(value);
      }
    }

    /// <summary>
    /// Gets or sets a SQL statement for selecting rows in the data source.
    /// </summary>
    public SQLCommand SelectCommand
    {
      get
      {
        SQLCommand tA = this.selectCommand;
        return tA;
      }
      set
      {
        this.selectCommand = value;
      }
    }

    IDbCommand IDbDataAdapter.SelectCommand
    {
      get
      {
        IDbCommand tA = this.selectCommand;
        return tA;
      }
      set
      {
        // The cast throws InvalidCastException for any IDbCommand that is not a SQLCommand. Null
        // passes through and clears the field. The same holds for the insert, update and delete
        // setters below.
        this.selectCommand = (SQLCommand)value;
      }
    }

    /// <summary>
    /// Gets or sets a SQL statement for inserting new rows in the data source.
    /// </summary>
    public SQLCommand InsertCommand
    {
      get
      {
        SQLCommand tA = this.insertCommand;
        return tA;
      }
      set
      {
        this.insertCommand = value;
      }
    }

    IDbCommand IDbDataAdapter.InsertCommand
    {
      get
      {
        IDbCommand tA = this.insertCommand;
        return tA;
      }
      set
      {
        // The cast throws InvalidCastException for a command from another provider.
        this.insertCommand = (SQLCommand)value;
      }
    }

    /// <summary>
    /// Gets or sets a SQL statement for updating rows in the data source.
    /// </summary>
    public SQLCommand UpdateCommand
    {
      get
      {
        SQLCommand tA = this.updateCommand;
        return tA;
      }
      set
      {
        this.updateCommand = value;
      }
    }

    IDbCommand IDbDataAdapter.UpdateCommand
    {
      get
      {
        IDbCommand tA = this.updateCommand;
        return tA;
      }
      set
      {
        this.updateCommand = (SQLCommand)value;
      }
    }

    /// <summary>
    /// Gets or sets a SQL statement for deleting rows in the data source.
    /// </summary>
    public SQLCommand DeleteCommand
    {
      get
      {
        SQLCommand tA = this.deleteCommand;
        return tA;
      }
      set
      {
        this.deleteCommand = value;
      }
    }

    IDbCommand IDbDataAdapter.DeleteCommand
    {
      get
      {
        IDbCommand tA = this.deleteCommand;
        return tA;
      }
      set
      {
        this.deleteCommand = (SQLCommand)value;
      }
    }

    /// <summary>
    /// Updates the data source with the inserted, updated and deleted rows of the specified DataTable.
    /// </summary>
    /// <returns>The number of rows affected.</returns>
    /// <param name="dataTable">The DataTable to use for update.</param>
    public new int Update(DataTable dataTable)
    {
      // This hides the base method rather than overriding it. A call through a base-typed
      // reference goes straight to the base, which gives the same result because this only
      // forwards.
      int tA = base.Update(dataTable);
      return tA;
    }

    #region Operation

    // RowUpdated is raised after an update of the current row
    private static readonly object EventRowUpdated = new object();

    /// <summary>Occurs during Update after a command is executed against the data source.</summary>
    public event RowUpdatedEventHandler RowUpdated
    {
      add
      {
        // The key is a static object shared by every adapter. The handler list itself lives in
        // this instance's Events, so subscribing on one adapter does not affect another.
        Events.AddHandler(EventRowUpdated, value);
      }
      remove
      {
        Events.RemoveHandler(EventRowUpdated, value);
      }
    }

    // RowUpdating is raised before an update of the current row
    private static readonly object EventRowUpdating = new object();

    /// <summary>Occurs during Update before a command is executed against the data source.</summary>
    public event RowUpdatingEventHandler RowUpdating
    {
      add
      {
        Events.AddHandler(EventRowUpdating, value);
      }
      remove
      {
        Events.RemoveHandler(EventRowUpdating, value);
      }
    }

    /// <summary>
    /// Initializes a new instance of the row updated event.
    /// </summary>
    /// <returns>A new instance of the row updated EventArgs.</returns>
    /// <param name="dataRow">The DataRow used in the update.</param>
    /// <param name="command">The SQLCommand executed during the update.</param>
    /// <param name="statementType">Whether the command is an UPDATE, INSERT, DELETE, or SELECT statement.</param>
    /// <param name="tableMapping">The DataTableMapping used in the update.</param>
    protected override RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
    {
      // Update hands these args to OnRowUpdated. The handlers receive the provider's own args
      // type.
      RowUpdatedEventArgs tA = new TemplateRowUpdatedEventArgs(dataRow, command, statementType, tableMapping);
      return tA;
    }

    /// <summary>
    /// Initializes a new instance of the row updating event.
    /// </summary>
    /// <returns>A new instance of the row updating EventArgs.</returns>
    /// <param name="dataRow">The DataRow used in the update.</param>
    /// <param name="command">The SQLCommand executed during the update.</param>
    /// <param name="statementType">Whether the command is an UPDATE, INSERT, DELETE, or SELECT statement.</param>
    /// <param name="tableMapping">The DataTableMapping used in the update.</param>
    protected override RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
    {
      // Update hands these args to OnRowUpdating, where handlers can inspect or change the row
      // before the command runs.
      RowUpdatingEventArgs tA = new TemplateRowUpdatingEventArgs(dataRow, command, statementType, tableMapping);
      return tA;
    }

    /// <summary>
    /// Raises the RowUpdating event.
    /// </summary>
    /// <param name="value">The RowUpdatingEventArgs passed to the event.</param>
    protected override void OnRowUpdating(RowUpdatingEventArgs value)
    {
      // The delegate is copied to a local before the null test, so the test and the call use the
      // same handler list.
      RowUpdatingEventHandler tA = (RowUpdatingEventHandler)Events[EventRowUpdating];
      // Handlers are skipped, without an error, when no one subscribed or when the args are null.
      if ((null != tA) && (null != value))
      {
        tA(this, value);
      }
    }

    /// <summary>
    /// Raises the RowUpdated event.
    /// </summary>
    /// <param name="value">The RowUpdatedEventArgs passed to the event.</param>
    protected override void OnRowUpdated(RowUpdatedEventArgs value)
    {
      // The same rules as OnRowUpdating apply: copy the delegate first, and skip the call on null
      // handlers or null args.
      RowUpdatedEventHandler tA = (RowUpdatedEventHandler)Events[EventRowUpdated];
      if ((null != tA) && (null != value))
      {
        tA(this, value);
      }
    }

    /// <summary>
    /// Initializes a new instance of the Exception class with a specified error message and a reference to the inner exception 
    /// that is the cause of this exception.
    /// </summary>
    /// <param name="message">The error message that explains the reason for the exception.</param>
    /// <param name="innerException">The exception that is the cause of the current exception.</param>
    /// <returns>A instance of the Exception class with specified error message.</returns>
    protected override DbException CreateDbException(string message, Exception innerException)
    {
      // Every adapter-level failure gets code 500, whatever the message. The inner exception is
      // kept for the caller.
      DbException tA = ErrorFactory.CreateException(500, message, innerException);
      return tA;
    }

    /// <summary>
    /// Get the connection from the associated commands.
    /// </summary>
    /// <returns>The SQLConnection used by the selectCommand, insertCommand, updateCommand, or deleteCommand.</returns>
    protected override ConnectionBase GetConnection()
    {
      ConnectionBase tA;
      // Precedence is select, then insert, then update, then delete. The first command that exists
      // and has a connection wins, so when the commands use different connections only the first
      // one found is returned.
      if (this.selectCommand != null && this.selectCommand.Connection != null)
        tA = this.selectCommand.Connection;
      else
        if (this.insertCommand != null && this.insertCommand.Connection != null)
        tA = this.insertCommand.Connection;
      else
        if (this.updateCommand != null && this.updateCommand.Connection != null)
        tA = this.updateCommand.Connection;
      else
        if (this.deleteCommand != null && this.deleteCommand.Connection != null)
        tA = this.deleteCommand.Connection;
      else
        tA = null;
      // This is null when no command has a connection.
      return tA;
    }

    #endregion
  }
}
