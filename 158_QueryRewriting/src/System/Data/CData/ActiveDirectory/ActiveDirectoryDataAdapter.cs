/*
 * Data adapter that holds select, insert, update and delete commands of the provider's command
 * type. Each command is exposed both as a typed property and through IDbDataAdapter. The adapter
 * supplies the DataAdapterBase overrides that create row-update event arguments, raise RowUpdating
 * and RowUpdated, build exceptions and find a connection. Handlers are kept in the component's
 * Events list under two static key objects, so the public events and the On methods meet only
 * through those keys.
 */
using System;
using System.ComponentModel;
using System.Data; 
using System.Drawing.Design;
using QueryRewriting;

namespace System.Data.CData.ActiveDirectory
{
	[
	ToolboxItem("System.Data.CData.ActiveDirectory.ActiveDirectoryDataAdapterToolboxItem, System.Data.CData.ActiveDirectory.Designer, Version=26.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076"),
    Designer("System.Data.CData.ActiveDirectory.ActiveDirectoryDataAdapterDesigner, System.Data.CData.ActiveDirectory.Designer, Version=26.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")
	]
	public class ActiveDirectoryDataAdapter:
		DataAdapterBase, IDbDataAdapter, IDataAdapter
	{
		/// <summary>
		/// Static keys shared by all instances. Their object identity, not any value, selects the
		/// handler list in Events.
		/// </summary>
		private static readonly object EventRowUpdated = new Object();
		private static readonly object EventRowUpdating = new Object();

        public ActiveDirectoryDataAdapter() {
        }

		/// <summary>
		/// The command is stored as given; passing null leaves the adapter with no select command.
		/// </summary>
		public ActiveDirectoryDataAdapter(ActiveDirectoryCommand command) {
			this.selectCommand = command;
		}

		public ActiveDirectoryDataAdapter(String commandText, ActiveDirectoryConnection connection)
		{
			this.selectCommand = new ActiveDirectoryCommand(commandText, connection);
		}

		/// <summary>
		/// Each call creates a new connection object, so two adapters built this way do not share a
		/// connection.
		/// </summary>
		public ActiveDirectoryDataAdapter(String commandText, String connectionString) {
			this.selectCommand = new ActiveDirectoryCommand(commandText, new ActiveDirectoryConnection(connectionString));
		}

		[
		Editor(typeof(AboutActiveDirectoryConnectionTypeEditor), typeof(UITypeEditor)),
		ParenthesizePropertyName(true),
		DefaultValue("CData ODBC Driver for Microsoft Active Directory 2026 - www.cdata.example"),
		Description("Information about the component. Click to visit the product web page.")
		]
		public String About {
			// The setter discards any value assigned, so reads always return this fixed text.
			get {
				return "CData ADO.NET Provider for Microsoft Active Directory 2026 [Build 9796]";
			}
			set {
			}
		}

        public override int UpdateBatchSize {
			get {return N();   }
			set {E(value); }
		}

        private ActiveDirectoryCommand selectCommand;
		public ActiveDirectoryCommand SelectCommand {
			get {return selectCommand;  }
			set {this.selectCommand = value; }
		}

		/// <summary>
		/// Assigning a command of another IDbCommand type throws InvalidCastException; null is
		/// accepted. The same holds for the other three interface properties.
		/// </summary>
		IDbCommand IDbDataAdapter.SelectCommand {
			get {return selectCommand;  }
			set {this.selectCommand = (ActiveDirectoryCommand)value; }
		}

		
        private ActiveDirectoryCommand insertCommand;
		public ActiveDirectoryCommand InsertCommand {
			get {return insertCommand;  }
			set {this.insertCommand = value; }
		}

		IDbCommand IDbDataAdapter.InsertCommand {
			get {return insertCommand;  }
			set {this.insertCommand = (ActiveDirectoryCommand)value; }
		}
		
        private ActiveDirectoryCommand updateCommand;
		public ActiveDirectoryCommand UpdateCommand {
			get {return updateCommand;  }
			set {this.updateCommand = value; }
		}

		IDbCommand IDbDataAdapter.UpdateCommand {
			get {return updateCommand;  }
			set {this.updateCommand = (ActiveDirectoryCommand)value; }
		}

		private ActiveDirectoryCommand deleteCommand;
		public ActiveDirectoryCommand DeleteCommand {
			get {return deleteCommand;  }
			set {this.deleteCommand = value; }
		}

		IDbCommand IDbDataAdapter.DeleteCommand {
			get {return deleteCommand; }
			set {this.deleteCommand = (ActiveDirectoryCommand)value; }
		}

		public int Update(DataTable dataTable) {
			return base.Update(dataTable);
		}

		/// <summary>
		/// Returns TemplateRowUpdatedEventArgs, so handlers receive that type behind the base
		/// RowUpdatedEventArgs.
		/// </summary>
		protected override System.Data.Common.RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, StatementType statementType, System.Data.Common.DataTableMapping tableMapping) {
			return new TemplateRowUpdatedEventArgs(dataRow, command, statementType, tableMapping);
		}

		protected override System.Data.Common.RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, IDbCommand command, StatementType statementType, System.Data.Common.DataTableMapping tableMapping) {
			return new TemplateRowUpdatingEventArgs(dataRow, command, statementType, tableMapping);
		}

		/// <summary>
		/// Fetches the delegate stored under EventRowUpdating. Nothing runs when no handler is
		/// attached or the args are null.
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

		protected override System.Data.Common.DbException CreateDbException(String message, Exception innerException) {
			return ExceptionFactory2.CreateActiveDirectoryExceptionWithInner(message, innerException);
		}

		/// <summary>
		/// Checks the commands in a fixed order (select, insert, update, delete) and returns the
		/// first non-null connection. Example: with no select command and an update command that
		/// has a connection, that connection is returned. Returns null when no command has one.
		/// </summary>
		protected override ConnectionBase GetConnection() {
			if (selectCommand != null && selectCommand.Connection != null) {
				return selectCommand.Connection;
			} else if (insertCommand != null && insertCommand.Connection != null) {
				return insertCommand.Connection;
			} else if (updateCommand != null && updateCommand.Connection != null) {
				return updateCommand.Connection;
			} else if (deleteCommand != null && deleteCommand.Connection != null) {
				return deleteCommand.Connection;
			}
			return null;
		}

		/// <summary>
		/// Handlers are combined in the Events list under the static key, which OnRowUpdating
		/// reads; RowUpdated works the same way with its own key.
		/// </summary>
		public event RowUpdatingEventHandler RowUpdating {
			add     { Events.AddHandler(EventRowUpdating, value); }
			remove  { Events.RemoveHandler(EventRowUpdating, value); }
		}
		public event RowUpdatedEventHandler RowUpdated {
			add     { Events.AddHandler(EventRowUpdated, value); }
			remove  { Events.RemoveHandler(EventRowUpdated, value); }
		}
	}
}
