/*
 * An adapter that fills and updates DataTables through ExcelCommand objects, inheriting batching,
 * connection handling and batch-size logic from BatchDataAdapterBase. Each of the four command
 * properties has a typed public form and an IDbDataAdapter form backed by the same field.
 * GetConnection takes the connection from the first of them that has one. The base class uses that
 * connection for batch settings and for opening during Update. Row events are stored in the
 * component's Events list under private keys and raised with the provider's event argument types.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Drawing.Design;
using ExcelCore.Internal;

namespace System.Data.CData.Excel
{
    [ToolboxItem("System.Data.CData.Excel.ExcelDataAdapterToolboxItem, System.Data.CData.Excel.Designer, Version=22.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
    [Designer("System.Data.CData.Excel.ExcelDataAdapterDesigner, System.Data.CData.Excel.Designer, Version=22.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
    public class ExcelDataAdapter : BatchDataAdapterBase, IDbDataAdapter, IDataAdapter
    {

        private ExcelCommand selectCommand;

        private ExcelCommand insertCommand;

        private ExcelCommand updateCommand;

        private ExcelCommand deleteCommand;

        /// <summary>
        /// Identity-only keys for the Events list; the object reference alone tells the two events
        /// apart.
        /// </summary>
        private static readonly object EventRowUpdated = new object();

        private static readonly object EventRowUpdating = new object();

        /// <summary>
        /// The getter returns a fixed text and the setter discards any assignment.
        /// </summary>
        [Editor(typeof(AboutExcelConnectionTypeEditor), typeof(UITypeEditor))]
        [DefaultValue("CData ODBC Driver for Microsoft Excel 2022 - www.cdata.example")]
        [ParenthesizePropertyName(true)]
        [Description("Information about the component. Click to visit the product web page.")]
        public string About
        {
            get
            {
                string text = "CData ADO.NET Provider for Microsoft Excel 2022 [Build 8322]";
                return text;
            }
            set
            {
            }
        }

        public ExcelDataAdapter()
        {
        }

        public ExcelDataAdapter(ExcelCommand command)
        {
            selectCommand = command;
        }

        /// <summary>
        /// Builds a select command bound to the given connection; the connection is not opened
        /// here.
        /// </summary>
        public ExcelDataAdapter(string commandText, ExcelConnection connection)
        {
            selectCommand = new ExcelCommand(commandText, connection);
        }

        public ExcelDataAdapter(string commandText, string connectionString)
        {
            // Creates a new connection from the string for the select command; the adapter keeps
            // no separate reference to it.
            selectCommand = new ExcelCommand(commandText, new ExcelConnection(connectionString));
        }

        /// <summary>
        /// Reads and writes go to the base class, so any assignment here, including 0, stops Update
        /// from deriving the size from connection settings. Negative values throw.
        /// </summary>
        public override int UpdateBatchSize
        {
            get
            {
                int result = GetUpdateBatchSize();
                return result;
            }
            set
            {
                SetUpdateBatchSize(value);
            }
        }

        public ExcelCommand SelectCommand
        {
            get
            {
                ExcelCommand result = selectCommand;
                return result;
            }
            set
            {
                selectCommand = value;
            }
        }

        IDbCommand IDbDataAdapter.SelectCommand
        {
            get
            {
                IDbCommand result = selectCommand;
                return result;
            }
            set
            {
                // Assigning a command that is not an ExcelCommand throws InvalidCastException,
                // while null is stored as null.
                selectCommand = (ExcelCommand)value;
            }
        }

        public ExcelCommand InsertCommand
        {
            get
            {
                ExcelCommand result = insertCommand;
                return result;
            }
            set
            {
                insertCommand = value;
            }
        }

        IDbCommand IDbDataAdapter.InsertCommand
        {
            get
            {
                IDbCommand result = insertCommand;
                return result;
            }
            set
            {
                insertCommand = (ExcelCommand)value;
            }
        }

        public ExcelCommand UpdateCommand
        {
            get
            {
                ExcelCommand result = updateCommand;
                return result;
            }
            set
            {
                updateCommand = value;
            }
        }

        IDbCommand IDbDataAdapter.UpdateCommand
        {
            get
            {
                IDbCommand result = updateCommand;
                return result;
            }
            set
            {
                updateCommand = (ExcelCommand)value;
            }
        }

        public ExcelCommand DeleteCommand
        {
            get
            {
                ExcelCommand result = deleteCommand;
                return result;
            }
            set
            {
                deleteCommand = value;
            }
        }

        IDbCommand IDbDataAdapter.DeleteCommand
        {
            get
            {
                IDbCommand result = deleteCommand;
                return result;
            }
            set
            {
                deleteCommand = (ExcelCommand)value;
            }
        }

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

        public event RowUpdatedEventHandler RowUpdated
        {
            add
            {
                Events.AddHandler(EventRowUpdated, value);
            }
            remove
            {
                Events.RemoveHandler(EventRowUpdated, value);
            }
        }

        /// <summary>
        /// Delegates to DbDataAdapter, which reaches the Update(DataRow[], DataTableMapping)
        /// override in the base class for the connection and batch-size handling.
        /// </summary>
        public int Update(DataTable dataTable)
        {
            int result = base.Update(dataTable);
            return result;
        }

        /// <summary>
        /// Supplies provider-specific arguments, so RowUpdated handlers receive
        /// TemplateRowUpdatedEventArgs instances.
        /// </summary>
        protected override RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
        {
            RowUpdatedEventArgs result = new TemplateRowUpdatedEventArgs(dataRow, command, statementType, tableMapping);
            return result;
        }

        protected override RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
        {
            RowUpdatingEventArgs result = new TemplateRowUpdatingEventArgs(dataRow, command, statementType, tableMapping);
            return result;
        }

        /// <summary>
        /// Raises nothing when no handler is registered or the arguments are null.
        /// </summary>
        protected override void OnRowUpdating(RowUpdatingEventArgs value)
        {
            RowUpdatingEventHandler handler = (RowUpdatingEventHandler)Events[EventRowUpdating];
            if (handler != null && value != null)
            {
                handler(this, value);
            }
        }

        protected override void OnRowUpdated(RowUpdatedEventArgs value)
        {
            RowUpdatedEventHandler handler = (RowUpdatedEventHandler)Events[EventRowUpdated];
            if (handler != null && value != null)
            {
                handler(this, value);
            }
        }

        /// <summary>
        /// Wraps errors from batch execution in the provider's exception type through
        /// ExceptionFactory.r, keeping the original as the inner exception.
        /// </summary>
        protected override DbException CreateDbException(string message, Exception innerException)
        {
            DbException result = ExceptionFactory.r(500, message, innerException);
            return result;
        }

        /// <summary>
        /// The order of preference is select, insert, update, delete. The first command whose
        /// Connection is non-null wins, and null means none has one. For example, with no
        /// SelectCommand and an UpdateCommand on connection A, A is returned even if DeleteCommand
        /// uses another connection.
        /// </summary>
        protected override ConnectionBase GetConnection()
        {
            if (selectCommand != null && selectCommand.Connection != null)
            {
                return selectCommand.Connection;
            }
            if (insertCommand != null && insertCommand.Connection != null)
            {
                return insertCommand.Connection;
            }
            if (updateCommand != null && updateCommand.Connection != null)
            {
                return updateCommand.Connection;
            }
            if (deleteCommand != null && deleteCommand.Connection != null)
            {
                return deleteCommand.Connection;
            }
            return null;
        }
    }
}
