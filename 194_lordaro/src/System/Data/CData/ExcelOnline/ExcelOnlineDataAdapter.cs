/*
 * Wraps four commands (select, insert, update and delete) into an ADO.NET data adapter built on
 * the base class UX. The constructors set only the select command. Depending on the overload, they
 * also create that command and, for the two-string form, its connection from the arguments. The
 * overrides supply the row event arguments, raise the RowUpdating and RowUpdated events, build
 * exceptions and pick a connection for the base to use.
 */
namespace System.Data.CData.ExcelOnline {
  [System.ComponentModel.Designer("System.Data.CData.ExcelOnline.ExcelOnlineDataAdapterDesigner, System.Data.CData.ExcelOnline.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
  [System.ComponentModel.ToolboxItem("System.Data.CData.ExcelOnline.ExcelOnlineDataAdapterToolboxItem, System.Data.CData.ExcelOnline.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
  public class ExcelOnlineDataAdapter : lordaro.UX, IDbDataAdapter, IDataAdapter {
    #region Fields

    ExcelOnlineCommand selectCommand;

    ExcelOnlineCommand insertCommand;

    ExcelOnlineCommand updateCommand;

    ExcelOnlineCommand deleteCommand;

    #endregion Fields

    #region Events

    /// <summary>
    /// Static keys shared by every adapter instance; each instance's handlers are stored under them
    /// in the inherited Events list, so add, remove and the matching On method must all use the
    /// same key.
    /// </summary>
    static readonly object EventRowUpdated = new object();

    static readonly object EventRowUpdating = new object();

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

    #endregion Events

    #region Constructors

    public ExcelOnlineDataAdapter() {
    }

    public ExcelOnlineDataAdapter(ExcelOnlineCommand command) {
      this.selectCommand = command;
    }

    public ExcelOnlineDataAdapter(string commandText, ExcelOnlineConnection connection) {
      this.selectCommand = new ExcelOnlineCommand(commandText, connection);
    }

    /// <summary>
    /// The connection built here is reachable only through the select command; the adapter keeps no
    /// other reference to it.
    /// </summary>
    public ExcelOnlineDataAdapter(string commandText, string connectionString) {
      this.selectCommand = new ExcelOnlineCommand(commandText, new ExcelOnlineConnection(connectionString));
    }

    #endregion Constructors

    #region Properties

    [System.ComponentModel.ParenthesizePropertyName(true)]
    [System.ComponentModel.Editor(typeof(AboutExcelOnlineConnectionTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [System.ComponentModel.DefaultValue("CData ODBC Driver for Microsoft Excel Online 2024 - www.cdata.com")]
    [System.ComponentModel.Description("Information about the component. Click to visit the product web page.")]
    public string About {
      get { return "CData ADO.NET Provider for Microsoft Excel Online 2024 [Build 9175]"; }
      set {}
    }

      /// <summary>
      /// Both accessors forward to the base members E and N; the adapter keeps no batch size of its
      /// own.
      /// </summary>
      public override int UpdateBatchSize {
        get {
          return E();
        }
        set {
          N(value);
        }
      }

      public ExcelOnlineCommand SelectCommand {
        get { return selectCommand; }
        set { selectCommand = value; }
      }
      /// <summary>
      /// The explicit interface setters cast to ExcelOnlineCommand, so assigning another IDbCommand
      /// type throws InvalidCastException, while null passes through.
      /// </summary>
      IDbCommand IDbDataAdapter.SelectCommand {
        get { return selectCommand; }
        set { selectCommand = (ExcelOnlineCommand)value; }
      }

      public ExcelOnlineCommand InsertCommand {
        get { return insertCommand; }
        set { insertCommand = value; }
      }
      IDbCommand IDbDataAdapter.InsertCommand {
        get { return insertCommand; }
        set { insertCommand = (ExcelOnlineCommand)value; }
      }

      public ExcelOnlineCommand UpdateCommand {
        get { return updateCommand; }
        set { updateCommand = value; }
      }
      IDbCommand IDbDataAdapter.UpdateCommand {
        get { return updateCommand; }
        set { updateCommand = (ExcelOnlineCommand)value; }
      }

      public ExcelOnlineCommand DeleteCommand {
        get { return deleteCommand; }
        set { deleteCommand = value; }
      }
      IDbCommand IDbDataAdapter.DeleteCommand {
        get { return deleteCommand; }
        set { deleteCommand = (ExcelOnlineCommand)value; }
      }

    #endregion Properties

    #region Methods

    public int Update(DataTable dataTable) {
      return base.Update(dataTable);
    }

    protected override System.Data.Common.RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, StatementType statementType, System.Data.Common.DataTableMapping tableMapping) {
      return new TemplateRowUpdatedEventArgs(dataRow, command, statementType, tableMapping);
    }

    protected override System.Data.Common.RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, IDbCommand command, StatementType statementType, System.Data.Common.DataTableMapping tableMapping) {
      return new TemplateRowUpdatingEventArgs(dataRow, command, statementType, tableMapping);
    }

    /// <summary>
    /// Raises the event only when a handler is registered and the arguments are not null; otherwise
    /// the call does nothing.
    /// </summary>
    protected override void OnRowUpdating(System.Data.Common.RowUpdatingEventArgs value) {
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

    /// <summary>
    /// Exceptions are built by the helper I.L, with the message and inner exception passed through.
    /// </summary>
    protected override System.Data.Common.DbException CreateDbException(string message, Exception innerException) {
      return lordaro.I.L(500, message, innerException);
    }

    /// <summary>
    /// Returns the connection of the first command, checked in select, insert, update, delete
    /// order, that exists and has a connection. For example, with no select command and an insert
    /// command without a connection, the update command's connection is used. Returns null when no
    /// command has one.
    /// </summary>
    protected override lordaro.UY GetConnection() {
      return 
         (null != selectCommand && null != selectCommand.Connection) ? selectCommand.Connection :
         (null != insertCommand && null != insertCommand.Connection) ? insertCommand.Connection :
         (null != updateCommand && null != updateCommand.Connection) ? updateCommand.Connection :
         (null != deleteCommand && null != deleteCommand.Connection) ? deleteCommand.Connection :
         (null);
    }

    #endregion Methods
  }
}
