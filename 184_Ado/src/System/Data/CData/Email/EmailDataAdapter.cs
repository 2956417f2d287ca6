/*
 * Adapts EmailCommand objects to the ADO.NET data adapter model. It keeps four command slots, each
 * exposed both as a typed property and through IDbDataAdapter, and both views share the same
 * field. The constructors fill only the select command, building a command and, when given a
 * string, a connection as needed. Row-updating and row-updated handlers are kept in the
 * component's Events list under two static keys. The On* overrides look them up there, and the
 * Create*Event overrides supply the event argument types. GetConnection picks the connection from
 * the first command that has one, and every exception built here carries code 500.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Drawing.Design;
using System.Runtime.Versioning;
using System.Windows.Forms;

using Ado.Email;

namespace System.Data.CData.Email {
  #pragma warning disable 1591

  [System.ComponentModel.ToolboxItem("System.Data.CData.Email.EmailDataAdapterToolboxItem, System.Data.CData.Email.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
  [System.ComponentModel.Designer("System.Data.CData.Email.EmailDataAdapterDesigner, System.Data.CData.Email.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
  public class EmailDataAdapter : DataAdapterBase, IDbDataAdapter, IDataAdapter {

    /// <summary>
    /// Display-only: the getter always returns the same build string and the setter discards
    /// whatever is assigned.
    /// </summary>
    [Description("Information about the component. Click to visit the product web page.")]
    [ParenthesizePropertyName(true)]
    [DefaultValue("CData ODBC Driver for Email 2024 - www.cdata.example")]
    [Editor(typeof(AboutEmailConnectionTypeEditor), typeof(UITypeEditor))]
    public string About {
      get { return "CData ADO.NET Provider for Email 2024 [Build 9175]"; }
      set { /* Ignored */ }
    }

    /// <summary>
    /// Only their reference identity matters. One instance per event is shared by all adapters as
    /// the key into each adapter's own Events list.
    /// </summary>
    private static readonly Object EventRowUpdated = new Object();
    private static readonly Object EventRowUpdating = new Object();

    private EmailCommand selectCommand;
    private EmailCommand insertCommand;
    private EmailCommand updateCommand;
    private EmailCommand deleteCommand;

    public EmailDataAdapter() {
    }

    public EmailDataAdapter(EmailCommand command) {
      this.selectCommand = command;
    }

    /// <summary>
    /// The adapter uses the given connection as is and does not open it here.
    /// </summary>
    public EmailDataAdapter(string commandText, EmailConnection connection) {
      this.selectCommand = new EmailCommand(commandText, connection);
    }

    /// <summary>
    /// Each call builds a new EmailConnection from the string, used only by this select command.
    /// </summary>
    public EmailDataAdapter(string commandText, string connectionString) {
      this.selectCommand = new EmailCommand(commandText, new EmailConnection(connectionString));
    }

    /// <summary>
    /// Reads and writes go through DataAdapterBase's helpers instead of a field of this class.
    /// </summary>
    override
    public int UpdateBatchSize {
      get { return GetUpdateBatchSize(); }
      set { SetUpdateBatchSize(value); }
    }

    /// <summary>
    /// Hides the inherited property with a typed one. The explicit IDbDataAdapter property below
    /// reads and writes the same field.
    /// </summary>
    public new EmailCommand SelectCommand {
      get { return this.selectCommand; }
      set { this.selectCommand = value; }
    }

    IDbCommand IDbDataAdapter.SelectCommand {
      get { return this.selectCommand; }
      // The cast throws InvalidCastException for a command of any other type; null is accepted and
      // clears the slot.
      set { this.selectCommand = (EmailCommand)value; }
    }

    public new EmailCommand InsertCommand {
      get { return this.insertCommand; }
      set { this.insertCommand = value; }
    }

    IDbCommand IDbDataAdapter.InsertCommand {
      get { return this.insertCommand; }
      set { this.insertCommand = (EmailCommand)value; }
    }

    public new EmailCommand UpdateCommand {
      get { return this.updateCommand; }
      set { this.updateCommand = value; }
    }

    IDbCommand IDbDataAdapter.UpdateCommand {
      get { return this.updateCommand; }
      set { this.updateCommand = (EmailCommand)value; }
    }

    public new EmailCommand DeleteCommand {
      get { return this.deleteCommand; }
      set { this.deleteCommand = value; }
    }

    IDbCommand IDbDataAdapter.DeleteCommand {
      get { return this.deleteCommand; }
      set { this.deleteCommand = (EmailCommand)value; }
    }

    /// <summary>
    /// Forwards to the base Update for a single table and returns its result unchanged.
    /// </summary>
    public int Update(DataTable dataTable) {
      return base.Update(dataTable);
    }

    override
    protected RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping) {
      // The arguments created here are what OnRowUpdated receives during the update.
      return new TemplateRowUpdatedEventArgs(dataRow, command, statementType, tableMapping);
    }

    override
    protected RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping) {
      return new TemplateRowUpdatingEventArgs(dataRow, command, statementType, tableMapping);
    }

    protected override void OnRowUpdating(RowUpdatingEventArgs value) {
      // Handlers are found by the same static key the RowUpdating event's add accessor used.
      RowUpdatingEventHandler handler = (RowUpdatingEventHandler)Events[EventRowUpdating];

      // Does nothing when no handler is subscribed or the arguments are null.
      if ((handler != null) && (value != null)) {
        handler(this, value);
      }
    }

    protected override void OnRowUpdated(RowUpdatedEventArgs value) {
      RowUpdatedEventHandler handler = (RowUpdatedEventHandler)Events[EventRowUpdated];

      if ((handler != null) && (value != null)) {
        handler(this, value);
      }
    }

    override
    protected DbException CreateDbException(string message, System.Exception innerException) {
      // Every exception built here carries code 500 and keeps the original exception as its inner
      // exception.
      return ErrorFactory.BuildException(500, message, innerException);
    }

    /// <summary>
    /// Checks select, insert, update and delete in that order. For example, if the select command
    /// has no connection but the insert command has one, the insert command's connection is
    /// returned. If none of them has a connection, the result is null.
    /// </summary>
    override
    protected ConnectionBase GetConnection() {
      if((this.selectCommand != null) && (this.selectCommand.Connection != null)) {
        return this.selectCommand.Connection;
      }

      if((this.insertCommand != null) && (this.insertCommand.Connection != null)) {
        return this.insertCommand.Connection;
      }

      if((this.updateCommand != null) && (this.updateCommand.Connection != null)) {
        return this.updateCommand.Connection;
      }

      if((this.deleteCommand != null) && (this.deleteCommand.Connection != null)) {
        return this.deleteCommand.Connection;
      }

      return null;
    }


    /// <summary>
    /// Occurs during Update before a command is executed against the data source.</summary>
    public event RowUpdatingEventHandler RowUpdating {
      // Storing the handler under EventRowUpdating is what lets OnRowUpdating find and call it.
      add { Events.AddHandler(EventRowUpdating, value); } 
      remove { Events.RemoveHandler(EventRowUpdating, value); }
    }

    /// <summary>
    /// Occurs during Update after a command is executed against the data source.</summary>
    public event RowUpdatedEventHandler RowUpdated {
      add { Events.AddHandler(EventRowUpdated, value); }
      remove { Events.RemoveHandler(EventRowUpdated, value); }
    }
  }
}
