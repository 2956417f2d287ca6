namespace rno150c
{
    #region using

    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Data.Common;
    using System.Runtime.CompilerServices;
    using System.Xml.Serialization;

    #endregion

    /// <summary>
    /// Represents a set of data commands and a database connection that are used to fill a DataSet and update a data source.
    /// </summary>
    [ToolboxItem(false)]
    class BAt : DbDataAdapter
    {
        private BoB rowUpdatedHandler;
        private Boi rowUpdatingHandler;

        /// <summary>
        ///  Represents the method that will handle the RowUpdating event.
        /// </summary>
        public event Boi RowUpdating
        {
            // MethodImplOptions.Synchronized locks on this adapter, so concurrent subscribe and
            // unsubscribe calls cannot lose a delegate while combining.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                rowUpdatingHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                rowUpdatingHandler -= value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BAt"/> class.
        /// </summary>
        public BAt()
        {}

        /// <summary>
        /// Fill reads its rows through SelectCommand, so this overload sets up a fill-only adapter
        /// in one step.
        /// </summary>
        public BAt(DbCommand cmd) : base()
        {
            this.SelectCommand = cmd;
        }

        /// <summary>
        /// Returns new <see cref="RowUpdatedEventArgs"/>
        /// </summary>
        /// <remarks>
        /// This allows for you to cast EventArgs in RowUpdated as a <see cref="Bon"/>.
        /// </remarks>
        protected override RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
        {
            // Handlers of RowUpdated receive this Bon instance and can cast to it.
            RowUpdatedEventArgs retValue = new Bon(row, command, statementType, tableMapping);
            return retValue;
        }

        /// <summary>
        /// Returns new <see cref="RowUpdatingEventArgs"/>
        /// </summary>
        /// <remarks>
        /// This allows for you to cast EventArgs in RowUpdating as a <see cref="Bog"/>.
        /// </remarks>
        protected override RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
        {
            // Handlers of RowUpdating receive this Bog instance and can cast to it.
            RowUpdatingEventArgs retValue = new Bog(row, command, statementType, tableMapping);
            return retValue;
        }

        /// <summary>
        /// Calls the RowUpdating event
        /// </summary>
        /// <param name="value"></param>
        protected override void OnRowUpdating(RowUpdatingEventArgs value)
        {
            // With no subscribers the row is written without any notification.
            if (null != this.rowUpdatingHandler)
            {
                this.rowUpdatingHandler(this, value);
            }
        }

        /// <summary>
        /// Calls the RowUpdated event
        /// </summary>
        /// <param name="value"></param>
        protected override void OnRowUpdated(RowUpdatedEventArgs value)
        {
            // With no handler assigned nothing is raised for the row.
            if (null != this.rowUpdatedHandler)
            {
                this.rowUpdatedHandler(this, value);
            }
        }
    }
}
