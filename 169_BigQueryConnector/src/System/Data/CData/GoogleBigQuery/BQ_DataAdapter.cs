using System.Data;

namespace System.Data.CData.GoogleBigQuery
{
    /// <summary>
    /// The GoogleBigQueryDataAdapter overrides the OnRowUpdating and OnRowUpdated events.
    /// </summary>
    [System.ComponentModel.Designer("System.Data.CData.GoogleBigQuery.GoogleBigQueryDataAdapterDesigner, System.Data.CData.GoogleBigQuery.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
    [System.ComponentModel.ToolboxItem("System.Data.CData.GoogleBigQuery.GoogleBigQueryDataAdapterToolboxItem, System.Data.CData.GoogleBigQuery.Designer, Version=24.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
    public class GoogleBigQueryDataAdapter : BigQueryConnector.ProviderDataAdapter, IDbDataAdapter, IDataAdapter
    {
        /// <summary>
        /// Returns a string of the CData ADO.NET Provider for Google BigQuery's full product and version name.
        /// </summary>
        /// <remarks>One may want to reference the GoogleBigQueryDataAdapter version and licensing information as recorded in this property when reporting product issues.</remarks>
		[System.ComponentModel.Editor(typeof(AboutGoogleBigQueryConnectionTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.DefaultValue("CData ODBC Driver for Google BigQuery 2024 - www.cdata.example")]
		[System.ComponentModel.ParenthesizePropertyName(true)]
		[System.ComponentModel.Description("Information about the component. Click to visit the product web page.")]
        public string About
        {
            // The getter always returns this fixed build string, so the DefaultValue attribute
            // text never matches what is read back.
            get 
            {
              return "CData ADO.NET Provider for Google BigQuery 2024 [Build 9175]";
            }
            // Assignments are accepted and discarded so designers and serializers that write the
            // property back do not fail.
            set
            {
                //The About property is read-only and cannot be set.
            }
        }
		
        /// <summary>
        /// A reference to a SelectCommand object.
        /// </summary>
        private GoogleBigQueryCommand selectCommand;

        /// <summary>
        /// A reference to an InsertCommand object.
        /// </summary>
        private GoogleBigQueryCommand insertCommand;

        /// <summary>
        /// A reference to an UpdateCommand object.
        /// </summary>
        private GoogleBigQueryCommand updateCommand;

        /// <summary>
        /// A reference to a DeleteCommand object.
        /// </summary>
        private GoogleBigQueryCommand deleteCommand;
		
		/// <summary>
		/// These objects are only identity keys into the component's Events list; each event must
		/// use its own key or handlers of one event would be invoked as the other.
		/// </summary>
		private static readonly object EventRowUpdated = new object();
		private static readonly object EventRowUpdating = new object();
		
		/// <summary>
		/// Initializes a new instance of the <see cref="GoogleBigQueryDataAdapter"/> class. 
		/// </summary>
		public GoogleBigQueryDataAdapter() : base()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="GoogleBigQueryDataAdapter"/> with
		/// the specified <see cref="GoogleBigQueryCommand"/>.
		/// </summary>
		public GoogleBigQueryDataAdapter(GoogleBigQueryCommand command) : this()
		{
			// Only the select command is set; insert, update and delete commands stay null until
			// assigned.
			this.selectCommand = command;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="GoogleBigQueryDataAdapter"/> with
		/// the specified command text and <see cref="GoogleBigQueryConnection"/> object.
		/// </summary>
		public GoogleBigQueryDataAdapter(string commandText, GoogleBigQueryConnection connection) : this()
		{
			this.selectCommand = new GoogleBigQueryCommand(commandText, connection);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="GoogleBigQueryDataAdapter"/> with
		/// the specified command text and connection string.
		/// </summary>
		public GoogleBigQueryDataAdapter(string commandText, string connectionString) : this()
		{
			// The adapter creates this connection itself, so nothing else holds a reference to it.
			this.selectCommand = new GoogleBigQueryCommand(commandText, new GoogleBigQueryConnection(connectionString));
		}
		
		/// <summary>
		/// Gets or sets the batch size.
		/// </summary>
		/// <value>The batch size.</value>
		public override int UpdateBatchSize
		{
			get 
			{
			    // Batch size is held by the base class; this override only routes the public
			    // property to it.
			    return this.GetUpdateBatchSize();
			}
			set 
			{
				this.SetUpdateBatchSize(value);
			}
		}
		
		/// <summary>
		/// Gets or sets the <see cref="GoogleBigQueryCommand"/> the DataAdapter will
		/// use to process rows in a SELECT. statement.
		/// </summary>
		public new GoogleBigQueryCommand SelectCommand
		{
			get
			{
				return selectCommand;
			}
			set
			{
				selectCommand = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the IDbCommand the DataAdapter will use to process rows in a SELECT. statement
		/// in the <see cref="IDbDataAdapter.SelectCommand"/> property.
		/// </summary>
		IDbCommand IDbDataAdapter.SelectCommand
		{
			get
			{
				return (IDbCommand)selectCommand;
			}
			set
			{
				// A command of any other IDbCommand type throws InvalidCastException here; null is
				// accepted and clears the command.
				this.selectCommand = (GoogleBigQueryCommand)value;
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="GoogleBigQueryCommand"/> the DataAdapter will use
		/// to process rows in an INSERT. statement.
		/// </summary>
		public new GoogleBigQueryCommand InsertCommand
		{
			get
			{
				return insertCommand;
			}
			set
			{
				insertCommand = value;
			}
		}

		/// <summary>
		/// Gets or sets the IDbCommand the DataAdapter will use to process rows in a INSERT. statement
		/// in the <see cref="IDbDataAdapter.InsertCommand"/> property.
		/// </summary>
		IDbCommand IDbDataAdapter.InsertCommand
		{
			get
			{
				return (IDbCommand)insertCommand;
			}
			set
			{
				// Same cast rule as SelectCommand: only GoogleBigQueryCommand or null is accepted.
				this.insertCommand = (GoogleBigQueryCommand)value;
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="GoogleBigQueryCommand"/> the DataAdapter will 
		/// use to process rows in a UPDATE. statement.
		/// </summary>
		public new GoogleBigQueryCommand UpdateCommand
		{
			get
			{
				return updateCommand;
			}
			set
			{
				updateCommand = value;
			}
		}

		/// <summary>
		/// Gets or sets the IDbCommand the DataAdapter will use to process rows in a UPDATE. statement
		/// in the <see cref="IDbDataAdapter.UpdateCommand"/> property.
		/// </summary>
		IDbCommand IDbDataAdapter.UpdateCommand
		{
			get
			{
				return (IDbCommand)updateCommand;
			}
			set
			{
				// Same cast rule as SelectCommand: only GoogleBigQueryCommand or null is accepted.
				this.updateCommand = (GoogleBigQueryCommand)value;
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="GoogleBigQueryCommand"/> the DataAdapter will 
		/// use to process rows in a DELETE statement.
		/// </summary>
		public new GoogleBigQueryCommand DeleteCommand
		{
			get
			{
				return deleteCommand;
			}
			set
			{
				deleteCommand = value;
			}
		}

		/// <summary>
		/// Gets or sets the IDbCommand the DataAdapter will use to process rows in a DELETE. statement
		/// in the <see cref="IDbDataAdapter.DeleteCommand"/> property.
		/// </summary>
		IDbCommand IDbDataAdapter.DeleteCommand
		{
			get
			{
				return (IDbCommand)deleteCommand;
			}
			set
			{
				// Same cast rule as SelectCommand: only GoogleBigQueryCommand or null is accepted.
				this.deleteCommand = (GoogleBigQueryCommand)value;
			}
		}
		
        /// <summary>
        /// Calls the base Update method to save the changed rows of the specified System.Data.DataTable.
        /// </summary>
		public new int Update(DataTable dataTable)
		{
			return base.Update(dataTable);
		}
				
		/// <summary>
		/// Implements the DbDataAdapter's RowUpdated functionality.
		/// </summary>
		protected override System.Data.Common.RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, StatementType statementType, System.Data.Common.DataTableMapping tableMapping)
		{
			// Supplies the event argument object that OnRowUpdated later receives during Update.
			return new TemplateRowUpdatedEventArgs(dataRow, command, statementType, tableMapping);
		}

		/// <summary>
		/// Implements the DbDataAdapter's RowUpdating functionality.
		/// </summary>
		protected override System.Data.Common.RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, IDbCommand command, StatementType statementType, System.Data.Common.DataTableMapping tableMapping)
		{
			return new TemplateRowUpdatingEventArgs(dataRow, command, statementType, tableMapping);
		}
		
		/// <summary>
		/// Raises the RowUpdating event of a .NET Framework data provider.
		/// </summary>
		protected override void OnRowUpdating(System.Data.Common.RowUpdatingEventArgs value)
		{
			// The handler is read from the keyed Events list, so it is null when no one has
			// subscribed.
			RowUpdatingEventHandler handler = (RowUpdatingEventHandler)this.Events[GoogleBigQueryDataAdapter.EventRowUpdating];
			// A null argument is skipped silently instead of being passed to subscribers.
			if (handler != null && value != null)
			{
				handler(this, value);
			}
		}
		
		/// <summary>
		/// Raises the RowUpdated event of a .NET Framework data provider.
		/// </summary>
		protected override void OnRowUpdated(System.Data.Common.RowUpdatedEventArgs value)
		{
			// Reads the handler stored under the RowUpdated key; it is null when there are no
			// subscribers.
			RowUpdatedEventHandler handler = (RowUpdatedEventHandler)this.Events[GoogleBigQueryDataAdapter.EventRowUpdated];
    		if (handler != null  && value != null)
    		{
        		handler(this, value);
    		}
		}
		
		/// <summary>
		/// Creates a <see cref="System.Data.Common.DbException"/> for the specified message and inner exception.
		/// </summary>
		protected override System.Data.Common.DbException CreateDbException(string message, Exception innerException)
		{
			// Every adapter error is built with the fixed code 500, whatever the cause.
			return BigQueryConnector.BigQueryErrors.BuildException(500, message, innerException);
		}
		
		/// <summary>
		/// Gets a <see cref="System.Data.CData.GoogleBigQuery.GoogleBigQueryConnection"/> object to use for the command.
		/// </summary>
		protected override BigQueryConnector.DriverConnectionBase GetConnection()
		{
			// Commands are tried in select, insert, update, delete order, and the first one with a
			// connection wins; if two commands use different connections, only the earlier one is
			// returned.
			if (this.selectCommand != null && this.selectCommand.Connection != null)
			{
                return this.selectCommand.Connection;
			}
			else if (this.insertCommand != null && this.insertCommand.Connection != null)
			{
				return this.insertCommand.Connection;
			}
			else if (this.updateCommand != null && this.updateCommand.Connection != null)
			{
				return this.updateCommand.Connection;
			}
			else if (this.deleteCommand != null && this.deleteCommand.Connection != null)
			{
				return this.deleteCommand.Connection;
			}
			else
			{
				// Null is returned when no command is set or none has a connection.
				return null;
			}
		}
		
		/// <summary>
		/// Occurs during Update before a command is executed against the data source. The attempt to update is made, so the event fires.
		/// </summary>
		public event RowUpdatingEventHandler RowUpdating
		{
			// Handlers are kept in the shared Events list under EventRowUpdating, which is the
			// same key OnRowUpdating reads.
			add { this.Events.AddHandler(GoogleBigQueryDataAdapter.EventRowUpdating, value); }
			remove { this.Events.RemoveHandler(GoogleBigQueryDataAdapter.EventRowUpdating, value); }
		}
		
		/// <summary>
		/// Occurs during Update after a command is executed against the data source. The attempt to update is made, so the event fires.
		/// </summary>
		public event RowUpdatedEventHandler RowUpdated
		{
			// Must use the same key that OnRowUpdated reads, or subscribers would never be called.
			add { this.Events.AddHandler(GoogleBigQueryDataAdapter.EventRowUpdated, value); }
			remove { this.Events.RemoveHandler(GoogleBigQueryDataAdapter.EventRowUpdated, value); }
		}
    }
}

namespace BigQueryConnector
{
	/// <summary>
	/// Represents a collection of parameters relevant to a <see cref="System.Data.Common.DbCommand"/> as well as their
	/// respective mappings to columns in a <see cref="System.Data.DataSet"/>.
	/// </summary>
	public abstract class ProviderParameterCollection : System.Data.Common.DbParameterCollection
	{	
		/// <summary>
		/// Default constructor.
		/// </summary>
		protected ProviderParameterCollection()
		{
		}
	}
}
